/*
 * Signs in as a guest through the login panel's link, then opens the guest's own database file
 * directly and checks that it holds exactly the expected set of tables.
 */
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using Agent;
using Agent.Panels;
using Xunit;

namespace PenManager.Tests
{
    [Collection("App")]
    public class GuestTests
    {
        private readonly AppFixture app;

        public GuestTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void GuestSignInCreatesTheGuestDatabase()
        {
            app.Click(AppFixture.Get<LinkLabel>(LoginPanel.GetInstance(), "linkLabelGuest"));
            AppFixture.WaitFor(() => app.Main.isLogin);

            Assert.False(app.UI(() => LoginPanel.GetInstance().Visible));
            string db = Path.Combine(Settings.Instance.SaveLocation, "GUEST", "data");
            using (var conn = new SQLiteConnection("Data Source=" + db + ";Version=3;"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", conn);
                // Names come from sqlite_master sorted by name, and each is followed by a space,
                // so the expected string means exactly five tables in alphabetical order with a
                // trailing space.
                var tables = "";
                using (var rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                        tables += rdr.GetString(0) + " ";
                Assert.Equal("extra notes pages pens strokes ", tables);
            }
        }
    }
}

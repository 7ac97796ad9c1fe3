using System;
using System.Threading;
using System.Windows.Forms;
using Agent.Dialogs;
using Agent.Models;
using Xunit;

namespace PenManager.Tests
{
    [Collection("App")]
    public class ScreenTests
    {
        private readonly AppFixture app;

        public ScreenTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void DialogsAndToastsOpen()
        {
            // Mono reports an exception raised while a form loads here and still shows the form.
            Exception error = null;
            ThreadExceptionEventHandler report = (s, e) => error = e.Exception;
            Application.ThreadException += report;
            app.UI(() => app.Main.GuestLogin());
            foreach (Func<Form> make in new Func<Form>[] { () => new DlgScan(), () => new DlgPassword(new SollaTro(false)), () => new DlgNewName("pen"), () => new DlgCalibration() })
            {
                Form f = app.UI(() =>
                {
                    Form d = make();
                    d.Show();
                    return d;
                });
                Assert.True(app.UI(() => f.Visible), f.GetType().Name);
                app.UI(() => f.Close());
            }
            app.UI(() => app.Main.ShowNotification("toast"));
            app.UI(() => new ToastMessage("toast", 1500, true));
            AppFixture.Open<ToastMessage>();
            Application.ThreadException -= report;
            Assert.Null(error);
        }
    }
}

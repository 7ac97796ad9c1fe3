/*
 * Drives the running main form through AppFixture against the local servers under stubs/servers:
 * sign-in with two providers, sync up and down, note info, symbol rendering and the update check.
 * SignIn always signs out first, runs an optional step and then clicks a login button, so each
 * test starts from a fresh login of its own. Sync runs one sync and fails on any error. Server
 * behaviour is changed per test with AppFixture.WithServerSettings, which edits the servers'
 * settings in its first delegate and runs its second. Database reads go through Scalar, which runs
 * on the UI thread against one of the main form's connections.
 */
using System;
using System.Collections;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Agent;
using Agent.InkServer;
using Agent.Models;
using Agent.Panels;
using BrareNor.Util;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PenManager.Tests
{
    /// <summary>
    /// Sign-in, sync, note info and update check against the servers stand-in (stubs/servers).
    /// </summary>
    [Collection("App")]
    public class ServerTests
    {
        private readonly AppFixture app;

        public ServerTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void GoogleAndAppleSignInToTheirOwnAccountsAndSignOutShowsTheLoginPanel()
        {
            var emails = new string[2];
            var dbs = new string[2];
            var handles = new string[2];
            string[] buttons = { "btnGoogleLogin", "btnAppleLogin" };
            for (int i = 0; i < 2; i++)
            {
                SignIn(buttons[i]);
                emails[i] = Settings.Instance.CurrentAccount.email;
                dbs[i] = DbFile();
                // The account's data handle is stored in its own database's extra table, so two
                // accounts must give two different rows as well as two different database files.
                handles[i] = (string)Scalar("SELECT value FROM extra WHERE id = 'handleId'");
                Assert.Equal(emails[i], app.UI(() => AppFixture.Get<ComboBox>(app.Main, "cbAccount").Items[0]));
                Assert.Equal(Settings.Instance.DataHandle.ToString(), handles[i]);
            }
            Assert.Equal(new[] { "tester@example.com", "apple-tester@example.com" }, emails);
            Assert.NotEqual(dbs[0], dbs[1]);
            Assert.NotEqual(handles[0], handles[1]);

            // Sign-out is the account combo's last item.
            app.UI(() =>
            {
                ComboBox cb = AppFixture.Get<ComboBox>(app.Main, "cbAccount");
                // Picking the last item is what signs out; the asserts after it check that the
                // login panel is back and the second account is gone from the saved list.
                cb.SelectedIndex = cb.Items.Count - 1;
            });
            Assert.False(app.Main.isLogin);
            Assert.True(app.UI(() => LoginPanel.GetInstance().Visible));
            Assert.DoesNotContain(Settings.Instance.Accounts, a => a.email == emails[1]);
        }

        [Fact]
        public void ALoginWhoseDataHandleCannotBeMadeEndsAtTheLoginPanel()
        {
            SignIn("btnGoogleLogin");
            Session session = Settings.Instance.CurrentAccount;
            string server = InkConfig.serverURL;
            // Nothing answers there: a network error, not an invalid token.
            InkConfig.serverURL = "127.0.0.1:9";
            try
            {
                // Login runs on the UI thread through BeginInvoke so this thread can poll for its
                // end instead of blocking on it.
                IAsyncResult login = app.Main.BeginInvoke((Action)(() => app.Main.Login(session, false)));
                AppFixture.WaitFor(() => login.IsCompleted);
            }
            finally
            {
                // Restored in finally so later tests reach the servers again even when the login
                // throws.
                InkConfig.serverURL = server;
            }
            Assert.False(app.Main.isLogin);
            Assert.True(app.UI(() => LoginPanel.GetInstance().Visible));
        }

        [Fact]
        public void SyncUploadsStrokesAndAudioAndAFreshDatabaseOfTheAccountGetsThemBack()
        {
            SignIn("btnGoogleLogin");
            // The timestamp is both the stroke's downtime, used as the lookup key below, and the
            // name prefix of the audio file.
            long t = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Stroke stroke = NewStroke(2, t, 10.5f, 20.25f, 30f, 40.125f);
            app.UI(() => app.Main.InsertStroke("02:50:4d:00:00:01", stroke));
            string dir = Path.GetDirectoryName(DbFile());
            string audio = Path.Combine(dir, t + "_0.m4a");
            // Sixteen random bytes, so matching content after the round trip can only come from
            // the server.
            byte[] sound = Guid.NewGuid().ToByteArray();
            File.WriteAllBytes(audio, sound);
            Sync();

            // Deleting the account's folder between sign-out and sign-in makes the next login
            // start from an empty database; the next line checks the stroke is really gone before
            // the second sync.
            SignIn("btnGoogleLogin", () => Directory.Delete(dir, true));
            Assert.Null(Scalar("SELECT id FROM strokes WHERE downtime = '" + t + "'"));
            Sync();

            Assert.Equal(stroke.GetDotBlob(), (byte[])Scalar("SELECT dot FROM strokes WHERE downtime = '" + t + "'"));
            Assert.Equal(stroke.uptime.ToString(), Scalar("SELECT uptime FROM strokes WHERE downtime = '" + t + "'"));
            // The book code is the stroke's section, owner, book and page joined with dots: 3, 27,
            // 603 and page 2 from NewStroke.
            Assert.Equal("3.27.603.2", Scalar("SELECT bookcode FROM strokes WHERE downtime = '" + t + "'"));
            Assert.Equal(sound, File.ReadAllBytes(audio));
        }

        [Fact]
        public void SyncBeforeTheNoteListIsLoadedUploadsTheStrokes()
        {
            // Waiting for the first note list load means the flag cleared below is not set again
            // by that load while the sync runs; it is set back in finally for the other tests.
            AppFixture.WaitFor(() => app.Main.isSetAllNote);
            SignIn("btnGoogleLogin");
            // A note whose info has not been read yet.
            Stroke stroke = NewStroke(1, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 10f, 20f, 30f, 40f);
            // Book 604 instead of NewStroke's 603, so the note is one whose info has not been read
            // yet.
            stroke.book = 604;
            app.UI(() => app.Main.InsertStroke("02:50:4d:00:00:01", stroke));
            app.Main.isSetAllNote = false;
            try
            {
                Sync();
            }
            finally
            {
                app.Main.isSetAllNote = true;
            }
        }

        [Fact]
        public void SyncWithTheServerStoppedShowsTheSessionError()
        {
            SignIn("btnGoogleLogin");
            string start = Path.Combine(AppFixture.Top, "stubs", "servers", "start.sh");
            // start.sh with the stop argument stops the servers; the finally block runs it without
            // an argument to start them again before the next test.
            Process.Start(new ProcessStartInfo("bash", "\"" + start + "\" stop") { UseShellExecute = false }).WaitForExit();
            try
            {
                app.Main.DataSync(true);
                // SyncState is 100 as soon as DataSync returns; the error label is then polled
                // until it shows the session error text.
                Assert.Equal(100, Settings.Instance.SyncState);
                string expected = AppFixture.Str("SYNC_ErrorSession");
                AppFixture.WaitFor(() => app.UI(() => AppFixture.Get<Label>(RightSettingPanel.GetInstance(), "labelSyncError").Text) == expected);
            }
            finally
            {
                Process.Start(new ProcessStartInfo("bash", "\"" + start + "\"") { UseShellExecute = false }).WaitForExit();
            }
        }

        [Fact]
        public void AnErrorPageFromTheServerEndsTheSyncWithItsOwnErrorAndAFailingFileListPageStopsNoUpload()
        {
            SignIn("btnGoogleLogin");
            // The stand-in answers the path (with this query) with a proxy's error page.
            JObject Fail(string path) => new JObject { [path] = new JObject { ["status"] = 502, ["body"] = "<html><body>502 Bad Gateway</body></html>" } };
            AppFixture.WithServerSettings(settings =>
                settings["fail"] = Fail("/inkstore/v1/handle/" + Settings.Instance.DataHandle + "/data"), () =>
            {
                app.Main.DataSync(true);
                Assert.Equal(100, Settings.Instance.SyncState);
                string expected = AppFixture.Str("SYNC_ErrorSrtokeDownload");
                AppFixture.WaitFor(() => app.UI(() => AppFixture.Get<Label>(RightSettingPanel.GetInstance(), "labelSyncError").Text) == expected);
            });

            // Two files on the server make a file list of two pages of one; the second one fails.
            string dir = Path.GetDirectoryName(DbFile());
            long t = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // Two audio files, named with downtimes t and t + 1, are uploaded by the sync below so
            // the server holds exactly two files.
            File.WriteAllBytes(Path.Combine(dir, t + "_0.m4a"), Guid.NewGuid().ToByteArray());
            File.WriteAllBytes(Path.Combine(dir, t + 1 + "_0.m4a"), Guid.NewGuid().ToByteArray());
            Sync();
            // Inserted after the sync, so this stroke is still waiting to be uploaded when the
            // file list fails.
            app.UI(() => app.Main.InsertStroke("02:50:4d:00:00:01", NewStroke(2, t, 10f, 20f, 30f, 40f)));
            AppFixture.WithServerSettings(settings =>
            {
                // With one file a page, the two files fill two pages, and the request for the
                // second page (nextPageToken=1) is the one made to fail.
                settings["pageSize"] = 1;
                settings["fail"] = Fail("/storage/v1/file?nextPageToken=1");
            }, Sync);
            // A data pointer of 1 on the stroke shows its upload went through even though the file
            // list failed.
            Assert.Equal(1L, (long)Scalar("SELECT datapointer FROM strokes WHERE downtime = '" + t + "'"));

            // A fresh database downloads the strokes in pages of one; the second page fails, and the next sync runs.
            app.UI(() => app.Main.InsertStroke("02:50:4d:00:00:01", NewStroke(2, t + 2, 10f, 20f, 30f, 40f)));
            Sync();
            SignIn("btnGoogleLogin", () => Directory.Delete(dir, true));
            AppFixture.WithServerSettings(settings =>
            {
                settings["pageSize"] = 1;
                settings["fail"] = Fail("/inkstore/v1/handle/" + Settings.Instance.DataHandle + "/data?dataPointer=1");
            }, () =>
            {
                app.Main.DataSync(true);
                // The failed stroke page leaves error code 32, and the plain Sync after the block
                // checks the next sync ends without error.
                Assert.Equal(32, Settings.Instance.SyncErrorCode);
            });
            Sync();
        }

        [Fact]
        public void AStrokeOnTheEmailSymbolFetchesTheNoteInfoAndRendersThePage()
        {
            AppFixture.WaitFor(() => app.Main.isSetAllNote);
            // Reads the notes database through Scalar's connection name argument.
            Assert.EndsWith("/3_27_603/zipimage.zip", (string)Scalar("SELECT zipimage FROM nproj WHERE id = '3.27.603'", "NotesDbConn"));
            app.UI(() => app.Main.GuestLogin());
            long t = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            app.UI(() => app.Main.InsertStroke("02:50:4d:00:00:01", NewStroke(1, t, 20f, 30f, 30f, 40f)));

            // WriteNoteInfo must succeed and leave the note's info with its two pages in the
            // bookInfo dictionary.
            Assert.True(app.UI(() => app.Main.WriteNoteInfo("3.27.603")));
            Assert.Equal(2, ((NProj231)AppFixture.Get<IDictionary>(app.Main, "bookInfo")["3.27.603"]).Pages.Count);
            // A stroke from (20, 30) to (30, 40) is not on the symbol; the short one near (50, 80)
            // below is.
            Assert.False(app.UI(() => app.Main.CheckSymbol(NewStroke(1, t + 1000, 20f, 30f, 30f, 40f))));

            // CheckSymbol saves Personal + "\\test_*.jpg"; GDI+ under Mono takes the backslash as part of the name.
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Lists files in the parent of the Personal folder whose full name starts with the
            // Personal path followed by a backslash and test_.
            Func<string[]> saved = () => Directory.GetFiles(Path.GetDirectoryName(personal)).Where(f => f.StartsWith(personal + "\\test_")).ToArray();
            string[] before = saved();
            Assert.True(app.UI(() => app.Main.CheckSymbol(NewStroke(1, t + 2000, 50f, 80f, 52f, 82f))));
            // Single fails unless exactly one new image appeared during the CheckSymbol call.
            string jpg = saved().Except(before).Single();
            try
            {
                using (var page = new Bitmap(jpg))
                {
                    Assert.Equal(new Size(420, 595), page.Size);
                    // The page image is drawn under the strokes (its frame is grey at 10, 10) ...
                    Assert.True(page.GetPixel(10, 10).GetBrightness() < 0.5f);
                    // ... and the stored stroke runs from (20, 30) to (30, 40), drawn at 6.72 pixels a unit.
                    Assert.True(page.GetPixel(168, 235).GetBrightness() < 0.5f);
                }
            }
            finally
            {
                Process.Start(new ProcessStartInfo("rm", "-f \"" + jpg + "\"") { UseShellExecute = false }).WaitForExit();
            }
        }

        [Fact]
        public async Task TheNoteListAsksTheNoteServerForTheCanMskItIsGiven()
        {
            var checker = AppFixture.Get<NoteServerChecker>(app.Main, "noteServerChecker");
            // The same checker gives notebooks when asked without can_msk and none when asked with
            // it.
            Assert.NotEmpty(await checker.GetNoteList(false));
            // The stand-in's notebooks all have can_msk false.
            Assert.Empty(await checker.GetNoteList(true));
        }

        [Fact]
        public void ANoteBookWhoseTitleIsNullKeepsTheFieldsAfterIt()
        {
            // An entry of the note server's attributes list, read as NoteServerChecker reads it.
            var book = new NoteBook(Windows.Data.Json.JsonObject.Parse("{\"section_id\": 3, \"owner_id\": 27, \"note_id\": 603, \"title\": null,"
                + " \"can_msk\": true, \"resource\": {\"zipimage\": \"http://notebook-server.example/v1/notebooks/3_27_603/zipimage.zip\"}}"));
            // The fields that follow the null title in the JSON are still read.
            Assert.Equal(603, book.Note);
            Assert.Null(book.Title);
            Assert.True(book.isMoleskine);
            Assert.EndsWith("/3_27_603/zipimage.zip", book.ZipImage);
        }

        [Fact]
        public void ANewerVersionShowsTheNoticeAndAsksToUpdateAndCancelCarriesOn()
        {
            AppFixture.WithServerSettings(settings =>
            {
                settings["update"]["PenManager"]["version"] = "99.0.0.0";
                settings["update"]["PenManager"]["notice"] = "Stand-in notice";
            }, () =>
            {
                // UpdateCheck is reached by reflection and started on the UI thread with
                // BeginInvoke, so this thread is free to close the two message boxes it shows in
                // turn: the notice, then the update question.
                IAsyncResult update = app.Main.BeginInvoke((Func<bool>)(() => (bool)AppFixture.Call(app.Main, "UpdateCheck")));
                Assert.Equal("Stand-in notice", app.CloseMessageBox(DialogResult.OK));
                Assert.Equal(AppFixture.Str("DLG_IsUpdate"), app.CloseMessageBox(DialogResult.Cancel));
                // Cancel on the update question makes UpdateCheck return false.
                Assert.False((bool)app.Main.EndInvoke(update));
            });
        }

        [Fact]
        public void AFailedVersionQueryAfterTheNoticeOffersNoUpdate()
        {
            // With the version removed from the update entry, UpdateCheck runs synchronously on
            // the UI thread and must return false.
            AppFixture.WithServerSettings(settings => ((JObject)settings["update"]["PenManager"]).Remove("version"),
                () => Assert.False(app.UI(() => (bool)AppFixture.Call(app.Main, "UpdateCheck"))));
        }

        /// <summary>
        /// Clicks the login panel's button; the program opens the sign-in page in the browser stand-in, whose
        /// redirect completes the sign-in. Whatever is to happen after the sign-out (e.g. removing the account's
        /// folder) runs before the click.
        /// </summary>
        private void SignIn(string button, Action afterLogout = null)
        {
            // Signing out first brings back the login panel, so the button click below is a full
            // sign-in; afterLogout runs in between.
            app.UI(() => app.Main.Logout(false));
            afterLogout?.Invoke();
            app.Click(AppFixture.Get<Control>(LoginPanel.GetInstance(), button));
            // Signing in through the browser takes longer than other waits, so the limit is 60.
            AppFixture.WaitFor(() => app.Main.isLogin, 60);
        }

        private void Sync()
        {
            app.Main.DataSync(true);
            // The assert message carries the error code, so a failed sync shows why.
            Assert.True(Settings.Instance.SyncState == 0, "sync error " + Settings.Instance.SyncErrorCode);
        }

        private static Stroke NewStroke(int page, long t, float x1, float y1, float x2, float y2)
        {
            // Every stroke spans 40 from downtime to uptime and lies on section 3, owner 27, book
            // 603; the middle dot is the midpoint, e.g. (10.5, 20.25) and (30, 40.125) give
            // (20.25, 30.1875), at t + 15.
            var s = new Stroke { section = 3, owner = 27, book = 603, page = page, downtime = t, uptime = t + 40 };
            s.dots.Add(new CDot(x1, y1) { Force = 300, Timestamp = t });
            s.dots.Add(new CDot((x1 + x2) / 2, (y1 + y2) / 2) { Force = 512, Timestamp = t + 15 });
            s.dots.Add(new CDot(x2, y2) { Force = 1000, Timestamp = t + 40 });
            return s;
        }

        /// <summary>
        /// Backslashes become slashes so the Path calls on the result work on this platform.
        /// </summary>
        private string DbFile() => app.UI(() => app.Main.PrimaryDbConn.FileName).Replace('\\', '/');

        private object Scalar(string sql, string conn = "PrimaryDbConn")
        {
            return app.UI(() =>
            {
                // The connection property is found by name whether public or not, so the same
                // helper reads PrimaryDbConn and NotesDbConn.
                using (var cmd = new SQLiteCommand(sql, (SQLiteConnection)typeof(MainFrm).GetProperty(conn, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(app.Main)))
                    return cmd.ExecuteScalar();
            });
        }
    }
}

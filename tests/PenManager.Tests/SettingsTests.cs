/*
 * Checks the menu tiles and settings behaviour of the running program, and two cases run in a
 * separate copy of the program. SettingsPanelChangesSurviveARestartWhoseCloseEndsTheProgram saves
 * changed settings, starts a copy with them, signs in and closes it through xdotool clicks, then
 * decrypts the settings file the copy wrote on exit.
 * DamagedSettingsFileGivesTheSettingsErrorMessage starts a copy with an unreadable settings file
 * under Mono's call trace and waits for the error text. CopyProgram, Start, Window and Xdo are the
 * shared steps for those copies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Agent;
using Agent.Panels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PenManager.Tests
{
    [Collection("App")]
    public class SettingsTests
    {
        private readonly AppFixture app;

        public SettingsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void MenuTilesBringTheirPanelsToFront()
        {
            app.UI(() => app.Main.GuestLogin());
            app.Click(AppFixture.Get<Control>(LeftRecoPanel.GetInstance(), "tileReco"));
            // Bringing a panel to front moves it to index 0 of the right panel's controls, which
            // is what each assert checks.
            Assert.Same(RightR100Panel.GetInstance(), app.UI(() => RightPanel.GetInstance().Controls[0]));
            app.Click(AppFixture.Get<Control>(LeftSettingPanel.GetInstance(), "tileSetting"));
            Assert.Same(RightSettingPanel.GetInstance(), app.UI(() => RightPanel.GetInstance().Controls[0]));
            app.Click(AppFixture.Get<Control>(LeftPenPanel.GetInstance(), "tilePen"));
            Assert.Same(RightPenPanel.GetInstance(), app.UI(() => RightPanel.GetInstance().Controls[0]));
        }

        [Fact]
        public void FaqTileOpensTheFaqPageInTheBrowserAndTheProgramKeepsRunning()
        {
            string log = "/tmp/penmanager-servers/xdg-open.log";
            // The log's starting length is kept so only lines written after this point are
            // searched.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            app.UI(() => app.Main.GuestLogin());
            app.Click(AppFixture.Get<Control>(LeftCSPanel.GetInstance(), "tileCS"));
            AppFixture.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Substring((int)start).Contains("xdg-open " + AppFixture.Str("FAQ_Page")));
            Assert.True(app.UI(() => app.Main.isLogin));
        }

        [Fact]
        public void SettingsPanelChangesSurviveARestartWhoseCloseEndsTheProgram()
        {
            var panel = RightSettingPanel.GetInstance();
            var tray = AppFixture.Get<CheckBox>(panel, "cbTrayEnable");
            var bgm = AppFixture.Get<CheckBox>(panel, "mtBGM");
            var language = AppFixture.Get<ComboBox>(panel, "comboLanguage");
            // The old values are restored in finally so other tests see the settings unchanged.
            int oldLanguage = (int)Settings.Instance.Language;
            bool oldTray = Settings.Instance.IsTrayEnabled, oldBgm = Settings.Instance.IsBGMEnabled;
            app.UI(() => app.Main.GuestLogin());
            app.Click(AppFixture.Get<Control>(LeftSettingPanel.GetInstance(), "tileSetting"));
            try
            {
                app.UI(() =>
                {
                    tray.Checked = false;
                    bgm.Checked = false;
                    // Swaps between the first two languages, which assumes the current one is
                    // index 0 or 1.
                    language.SelectedIndex = 1 - oldLanguage;
                    // Signing out saves the settings and frees the web socket port for the second copy.
                    app.Main.Logout(false);
                });
                // The copy gets the settings file just written by the sign-out.
                string dir = CopyProgram(File.ReadAllText(app.SettingsFile));
                // The copy must rewrite its settings file after this time, which the assert after
                // it ends checks.
                DateTime started = DateTime.UtcNow;
                using (Process p = Start(dir))
                {
                    try
                    {
                        string guest = app.UI(() => AppFixture.Get<Control>(LoginPanel.GetInstance(), "linkLabelGuest").Text);
                        // The guest link is found as its own window named by its exact text and
                        // clicked just inside its corner.
                        Xdo("mousemove --sync --window " + Window(p, "^" + guest + "$") + " 5 5 click 1");
                        // The link window disappearing means the copy has signed in.
                        AppFixture.WaitFor(() => Xdo("search --onlyvisible --pid " + p.Id + " --name \"^" + guest + "$\"") == "");
                        string main = Window(p, "^Pen Manager$");
                        // xdotool's shell output lists WINDOW, X, Y, WIDTH and more, one per line;
                        // the fourth line minus its "WIDTH=" prefix gives the width.
                        int width = int.Parse(Xdo("getwindowgeometry --shell " + main).Split('\n')[3].Substring(6));
                        // The close button at the top right of the main window.
                        Xdo("mousemove --sync --window " + main + " " + (width - 25) + " 25 click 1");
                        // With the tray turned off, closing the main window must end the process
                        // within 30 seconds.
                        Assert.True(p.WaitForExit(30000), "closing with the tray off did not end the program");
                    }
                    finally
                    {
                        // Killing a copy still running keeps it from holding the web socket port
                        // for later tests.
                        if (!p.HasExited)
                            p.Kill();
                    }
                }

                // What the second copy read is what its Exit saved again.
                string file = Path.Combine(dir, "settings");
                Assert.True(File.GetLastWriteTimeUtc(file) > started);
                // The program's own Decrypt is reached by reflection and given the main form's
                // settings key.
                var decrypt = typeof(MainFrm).Assembly.GetType("BrareNor.Util.Encryption").GetMethod("Decrypt");
                var saved = JObject.Parse((string)decrypt.Invoke(null, new object[] { File.ReadAllText(file), app.Main.encryptKeySettings }));
                Assert.Equal(1 - oldLanguage, (int)saved["Language"]);
                Assert.False((bool)saved["IsTrayEnabled"]);
                Assert.False((bool)saved["IsBGMEnabled"]);
            }
            finally
            {
                app.UI(() =>
                {
                    tray.Checked = oldTray;
                    bgm.Checked = oldBgm;
                    language.SelectedIndex = oldLanguage;
                });
            }
        }

        [Fact]
        public void DamagedSettingsFileGivesTheSettingsErrorMessage()
        {
            // Mono's trace of MessageBox.Show prints the text the box is given.
            var output = new StringBuilder();
            // CopyProgram writes the word damaged as the settings file, which the program cannot
            // read.
            using (Process p = Process.Start(new ProcessStartInfo("mono", "--trace=M:System.Windows.Forms.MessageBox:Show PenManager.exe")
                { WorkingDirectory = CopyProgram("damaged"), UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output arrives on another thread, so the buffer is locked for both writing and
                // reading.
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                try
                {
                    // The message box's button shows while the main window is still loading.
                    Window(p, "^OK$");
                    // The traced call shows the message text between a colon and a closing
                    // bracket.
                    AppFixture.WaitFor(() => { lock (output) return output.ToString().Contains(":" + AppFixture.Str("DLG_SettingsError") + "]"); });
                }
                finally
                {
                    // The copy stays on its message box, so it is always killed.
                    p.Kill();
                }
            }
        }

        /// <summary>A copy of the program in its own folder with the given settings file.</summary>
        private string CopyProgram(string settings)
        {
            // Each copy goes to a new folder under the fixture's directory, so copies never share
            // files.
            string dir = Path.Combine(app.Dir, "copy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Copies every file of the test's base directory, which includes PenManager.exe, next
            // to the new settings file.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(dir, "settings"), settings);
            return dir;
        }

        /// <summary>Starts the copy as the start command does (the environment is this process's).</summary>
        private static Process Start(string dir)
        {
            return Process.Start(new ProcessStartInfo("mono", "PenManager.exe") { WorkingDirectory = dir, UseShellExecute = false });
        }

        /// <summary>The first visible window of the process whose name matches, once it shows.</summary>
        private static string Window(Process p, string name)
        {
            string found = "";
            // xdotool prints matching window ids one per line and nothing when none shows yet, so
            // the search repeats until it prints something.
            AppFixture.WaitFor(() => (found = Xdo("search --onlyvisible --pid " + p.Id + " --name \"" + name + "\"")) != "", 60);
            return found.Split('\n')[0];
        }

        private static string Xdo(string args)
        {
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read to the end before waiting for exit, and trimmed of its trailing
                // newline.
                string output = x.StandardOutput.ReadToEnd().Trim();
                x.WaitForExit();
                return output;
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agent;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PenManager.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does, on its own UI thread, with its save location and
    /// the stand-in pens file in a fresh folder; the tests then drive it through its own controls.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public static readonly string Top = FindTop();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string SettingsFile = Path.Combine(Application.StartupPath, "settings");
        public MainFrm Main => MainFrm.GetInstance();
        /// <summary>The MACs of the spare pens added to the copy of pens.json: "Spare Pen 1" and on.</summary>
        public static readonly string[] Spares = Enumerable.Range(1, 6).Select(i => "02:50:4D:00:01:0" + i).ToArray();

        public AppFixture()
        {
            Directory.CreateDirectory(Dir);
            // The pens of stubs/pens.json, then spare pens like the plate pen without its strokes, so
            // that the pen list can hold more rows than fit.
            JObject pens = JObject.Parse(File.ReadAllText(Path.Combine(Top, "stubs", "pens.json")));
            for (int i = 0; i < Spares.Length; i++)
            {
                JObject spare = (JObject)pens["Pens"][1].DeepClone();
                spare["Name"] = "Spare Pen " + (i + 1);
                spare["MacAddress"] = Spares[i];
                spare["Strokes"] = new JArray();
                ((JArray)pens["Pens"]).Add(spare);
            }
            File.WriteAllText(Path.Combine(Dir, "pens.json"), pens.ToString());
            Environment.SetEnvironmentVariable("PEN_STUB_FILE", Path.Combine(Dir, "pens.json"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Top, "stubs", "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
            File.Delete(SettingsFile);
            Settings.Instance.SaveLocation = Path.Combine(Dir, "save");

            var thread = new Thread(() =>
            {
                try
                {
                    typeof(MainFrm).Assembly.EntryPoint.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Program.Main ended: " + ex);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // MainFrm.GetInstance() would make the form on this thread, so wait on its field.
            FieldInfo instance = typeof(MainFrm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            WaitFor(() => instance.GetValue(null) is MainFrm m && m.IsHandleCreated && m.mDriver != null, 60);
        }

        public void Dispose()
        {
            UI(() => Main.Logout(false));
        }

        public T UI<T>(Func<T> f) => (T)Main.Invoke(f);

        public void UI(Action a) => Main.Invoke(a);

        /// <summary>Raises the control's Click on the UI thread, as a mouse click would.</summary>
        public void Click(Control c) => UI(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty }));

        public static object Call(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            return t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Invoke(target is Type ? null : target, args);
        }

        public static T Get<T>(object target, string field)
        {
            Type t = target.GetType();
            while (t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance) == null)
                t = t.BaseType;
            return (T)t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Presses the button of the shown message box that gives the result; returns the box's text.</summary>
        public string CloseMessageBox(DialogResult result)
        {
            Form box = null;
            WaitFor(() => (box = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm"))) != null);
            return UI(() =>
            {
                Get<Button[]>(box, "buttons").First(b => b != null && b.Text == result.ToString()).PerformClick();
                return Get<string>(box, "msgbox_text");
            });
        }

        /// <summary>The program's text of that name (Str is internal).</summary>
        public static string Str(string name)
        {
            return (string)typeof(MainFrm).Assembly.GetType("Agent.Str").GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Runs with the servers stand-in's settings changed, then puts them back. The stand-in reads them on every
        /// request; .ci/run starts it on a copy named by PM_SERVERS_SETTINGS.
        /// </summary>
        public static void WithServerSettings(Action<JObject> change, Action run)
        {
            string file = Environment.GetEnvironmentVariable("PM_SERVERS_SETTINGS");
            Assert.False(string.IsNullOrEmpty(file), "PM_SERVERS_SETTINGS must name the settings copy the servers stand-in runs on (see .ci/run)");
            string saved = File.ReadAllText(file);
            JObject settings = JObject.Parse(saved);
            change(settings);
            try
            {
                File.WriteAllText(file, settings.ToString());
                run();
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        }

        public static void WaitFor(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(100);
            }
        }

        /// <summary>The first open form of the type, once it is shown.</summary>
        public static T Open<T>(int seconds = 30) where T : Form
        {
            T found = null;
            WaitFor(() =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is T t && f.Visible)
                        found = t;
                }
                return found != null;
            }, seconds);
            return found;
        }

        private static string FindTop()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "stubs", "pens.json")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}

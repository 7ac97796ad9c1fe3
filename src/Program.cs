/*
 * Entry point of a Windows Forms app that allows only one instance of the PenManager process. When
 * another instance is running, it either brings that window to the front and exits, or asks the
 * user and kills the other instances before starting. It then sets up WinForms, starts Sentry
 * error and trace reporting, and runs the single MainFrm instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using Sentry;
using SentryDotnetDiagnostics;

namespace Agent
{
    static class Program
    {
        const int SW_SHOWNORMAL = 1;

        const string processName = "PenManager";	// 프로세스(EXE) 이름
        const string windowName = "Pen Manager";	// 프로세스 창 이름
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [STAThread]
        static void Main()
        {
            // EXE 중복 실행 여부 확인(EXE당 프로세스 2개 이상 생성)
            Process[] pList = Process.GetProcessesByName(processName);	// 프로세스 리스트
            // The list includes this process when its executable is named PenManager, so two or
            // more entries means at least one other copy is running.
            if (pList.Length >= 2) // 프로세스가 실행 중일 때
            {
                // No form exists yet in this process, so a found handle is some top-level window
                // titled "Pen Manager", normally the other instance.
                IntPtr active = FindWindow(null, windowName);	// 실행 중인 프로세스의 윈도우 핸들 확인
                if (active != IntPtr.Zero)	// 핸들이 있을 때
                {
                    //main frame focus
                    ShowWindowAsync(active, SW_SHOWNORMAL);
                    SetForegroundWindow(active);
                    return;
                }
                else // 해당 프로그램을 단일 실행해야 할 때
                {
                    // Without a window to focus, the user chooses between killing the other copies
                    // and continuing (Yes) or quitting (No).
                    DialogResult dr = MessageBox.Show(Str.DLG_AlreadyRunning, processName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dr == DialogResult.Yes)
                    {
                        int nCurprocId = Process.GetCurrentProcess().Id;
                        foreach (var pItem in pList)
                        {
                            // 기존에 실행 중인 프로세스는 종료
                            if (pItem.Id != nCurprocId)
                            {
                                // Failures such as access denied or a process that has already
                                // exited are ignored, so the loop still reaches the remaining
                                // processes.
                                try
                                {
                                    pItem.Kill();
                                    pItem.Dispose();
                                    pItem.Close();
                                }
                                catch { }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Exceptions on the UI thread propagate instead of going to a ThreadException handler,
            // so Sentry's global handling can see them.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

            SentryService.Instance.Init(option =>
            {
                option.Dsn = "https://PUBLIC_KEY@o0000000.ingest.sentry.io/0000000";
                option.Debug = false;
                // A rate of 1 sends every transaction, and SampleRate below sends every error
                // event.
                option.TracesSampleRate = 1;
                option.Environment = "prod";
                option.IsGlobalModeEnabled = true;
                option.SampleRate = 1;
                option.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                option.DiagnosticLevel = Sentry.SentryLevel.Debug;
                option.DiagnosticLogger = new Sentry.Infrastructure.TraceDiagnosticLogger(Sentry.SentryLevel.Debug); // This ensures you see our SDK's debug logs in the Output Window in Visual Studio
                option.AutoSessionTracking = true;
                option.AddEventProcessor(new DiagnosticsEventProcessor());
                option.AddTransactionProcessor(new DiagnosticsTransactionProcessor());
                option.AttachStacktrace = true;
                // Default personal data, such as user identity, is attached to reported events.
                option.SendDefaultPii = true;
            },
            true);
            // launch MainFrm
            Application.Run(MainFrm.GetInstance());
        }
    }
}

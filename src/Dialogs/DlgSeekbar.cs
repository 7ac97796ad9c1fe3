/*
 * Plays an audio file with NAudio in a single shared window that shows a seek bar, elapsed and
 * total time, and a play/pause image. SetMedia opens or reuses a reader at a start offset and
 * calls Play, which starts a 500 ms timer whose ticks are passed to the UI thread to move the bar
 * and labels. Moving the bar by hand seeks the reader, and the fromTimer flag tells those moves
 * apart from the timer's own updates. Closing the window stops the timer, releases the player and
 * reader, and clears the shared instance so GetInstance builds a new one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using MetroFramework;
using MetroFramework.Forms;
using MetroFramework.Controls;
using Agent;
using Agent.Properties;
using NAudio.Wave;
using System.Timers;

namespace Agent.Dialogs
{
    public partial class DlgSeekbar : MetroForm
    {
        /// <summary>
        /// Cleared in FormClosed, so GetInstance after a close creates a fresh dialog.
        /// </summary>
        private static DlgSeekbar instance = null;

        private DirectSoundOut player;
        private AudioFileReader audioReader;
        private System.Timers.Timer timer;
        private bool isEnd = false;

        public enum STATE
        {
            NONE,
            PLAY,
            PAUSE
        }
        public STATE state;
        public string filename;
        public static DlgSeekbar GetInstance()
        {
            if (instance == null)
            {
                instance = new DlgSeekbar();
            }
            return instance;
        }

        /// <summary>
        /// True while code, not the user, is setting trackBar.Value; trackBar_ValueChanged skips
        /// seeking then and resets it to false.
        /// </summary>
        private bool fromTimer = true;
        private DlgSeekbar()
        {
            InitializeComponent();

            player = new DirectSoundOut();
            trackBar.Value = 0;
            timer = null;
            state = STATE.NONE;
        }
        private void DlgSeekbar_Load(object sender, EventArgs e)
        {
            imgPlayPause.Image = Resources.btn_pause;
            imgPlayPause.Name = "PAUSE";
            imgPlayPause.Click += OnClick;

            labelCurrent.Text = "00:00:00";
            labelCurrent.Font = MainFrm.GetInstance().c2;
            labelCurrent.ForeColor = MainFrm.GetInstance().f3;
            labelLength.Text = "00:00:00";
            labelLength.Font = MainFrm.GetInstance().c2;
            labelLength.ForeColor = MainFrm.GetInstance().f3;
        }
        public void SetMedia(string filename, int startTime)  // SetFile player
        {
            if (System.IO.File.Exists(filename) == false) return;

            // The same file is only repositioned; startTime is in milliseconds, so 90000 starts at
            // 1:30.
            if (this.filename == filename)
            {
                audioReader.CurrentTime = new TimeSpan(0, 0, 0, 0, startTime);
            }
            else
            {
                this.filename = filename;
                var previous = audioReader;
                audioReader = new AudioFileReader(filename);
                audioReader.CurrentTime = new TimeSpan(0, 0, 0, 0, startTime);
                player.Init(audioReader);
                // The old reader is disposed only after the player has been initialised with the
                // new one.
                previous?.Dispose();
            }
            Play();
        }
        public async void Play()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer = null;
            }
            // Each Play replaces any earlier timer, so only one keeps firing; setting Enabled
            // starts it.
            timer = new System.Timers.Timer(500);
            timer.Stop();
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);


            this.BeginInvoke(new MethodInvoker(() =>
            {
                imgPlayPause.Image = Resources.btn_pause;
                imgPlayPause.Name = "PAUSE";
                TimeSpan current = audioReader.CurrentTime;
                // Set before trackBar.Value changes, so trackBar_ValueChanged treats the change as
                // playback progress and does not seek. Cleared after it, as an unchanged value
                // raises no ValueChanged to clear it.
                fromTimer = true;
                // With 30 s played of 120 s and a Maximum of 100, the bar is set to 30 × 100 / 120
                // = 25.
                trackBar.Value = (int)(current.TotalSeconds * trackBar.Maximum / audioReader.TotalTime.TotalSeconds);
                fromTimer = false;
                labelCurrent.Text = current.ToString(@"hh\:mm\:ss");
                labelLength.Text = audioReader.TotalTime.ToString(@"hh\:mm\:ss");
                Refresh();
            }));
            player.Play();
            state = STATE.PLAY;
        }
        void OnTimer(Object source, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a worker thread, so the UI and reader work is
            // queued to the form's thread.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                TimeSpan current = audioReader.CurrentTime;
                fromTimer = true;
                // Whole seconds are compared, so 39.2 s of a 39.6 s file already counts as the
                // end.
                if ((int)current.TotalSeconds == (int)audioReader.TotalTime.TotalSeconds)  // Playing the file to the end
                {
                    // At the end the bar resets, playback pauses and the timer stops, and a new
                    // player and reader are opened at zero so the next resume starts over.
                    trackBar.Value = 0;
                    Pause();
                    player.Dispose();
                    audioReader.Dispose();
                    player = new DirectSoundOut();
                    audioReader = new AudioFileReader(filename);
                    current = new TimeSpan(0, 0, 0, 0, 0);
                    audioReader.CurrentTime = current;
                    player.Init(audioReader);
                }
                else
                {
                    trackBar.Value = (int)(current.TotalSeconds * trackBar.Maximum / audioReader.TotalTime.TotalSeconds);
                }
                fromTimer = false;
                labelCurrent.Text = current.ToString(@"hh\:mm\:ss");
                labelLength.Text = audioReader.TotalTime.ToString(@"hh\:mm\:ss");
                Refresh();
            }));
        }
        public virtual void OnClick(Object sender, EventArgs e)
        {
            // The image Name doubles as state: "PLAY" means the play image is shown, so playback
            // is paused and a click resumes it.
            if (imgPlayPause.Name == "PLAY")  // Play image is displayed
            {
                Resume();
            }
            else if (imgPlayPause.Name == "PAUSE")
            {
                Pause();
            }
        }
        public async void Pause()
        {
            player.Pause();
            state = STATE.PAUSE;

            imgPlayPause.Image = Resources.btn_play;
            imgPlayPause.Name = "PLAY";

            if (timer != null)
            {
                // Stopping the timer freezes the bar at its position; Resume starts the same timer
                // again.
                timer.Stop();
            }
        }
        public async void Resume()
        {
            player.Play();
            state = STATE.PLAY;

            imgPlayPause.Image = Resources.btn_pause;
            imgPlayPause.Name = "PAUSE";

            if (timer != null)
            {
                timer.Start();
            }
        }
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            if (fromTimer == false) // from user
            {
                // Seeks in proportion to the bar: value 25 of 100 on a 120 000 ms file moves to 30
                // 000 ms.
                double totalMs = audioReader.TotalTime.TotalMilliseconds * trackBar.Value / trackBar.Maximum;
                audioReader.CurrentTime = new TimeSpan(0, 0, 0, 0, (int)totalMs);
                labelCurrent.Text = audioReader.CurrentTime.ToString(@"hh\:mm\:ss");
                if (isEnd)
                {
                    isEnd = false;
                    Resume();
                }
            }
            fromTimer = false;
        }
        private void DlgSeekbar_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer = null;
            }
            player.Pause();
            player.Dispose();
            audioReader?.Dispose();
            state = STATE.NONE;
            instance.Dispose();
            instance = null;
            this.Close();
        }
    }
}

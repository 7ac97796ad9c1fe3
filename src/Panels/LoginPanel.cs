/*
 * Shows the login screen as one shared UserControl sized to MainFrm, with Google, Apple and guest
 * sign-in, a close button and a service-information link. Load wires the click handlers and then
 * calls RefreshPanels, which reapplies the language, fonts and colors from MainFrm and recomputes
 * every control position from the parent's current size. The Google and Apple handlers check the
 * network before handing off to SessionProvider, while guest login, closing and mouse presses go
 * to MainFrm. Each click handler first records a Sentry breadcrumb.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Agent.InkServer;
using SentryDotnetDiagnostics;

namespace Agent.Panels
{
    /**
     * 로그인 화면
     */
    public partial class LoginPanel : UserControl
    {
        /// <summary>
        /// Holds the panel handed out by GetInstance; it is created on the first request and reused
        /// for every later call.
        /// </summary>
        private static LoginPanel instance = null;
        public static SentryService sentry = SentryService.Instance;

        /// <summary>
        /// Creates the panel lazily; the constructor is private, so this is the only way other code
        /// obtains it.
        /// </summary>
        public static LoginPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LoginPanel();
            }
            return instance;
        }

        private LoginPanel()
        {
            InitializeComponent();
            // Turns off the font-based autoscaling set by InitializeComponent, so the pixel
            // positions computed in RefreshPanels are used as they are.
            AutoScaleMode = AutoScaleMode.None;
        }

        private void LoginPanel_Load(Object sender, EventArgs e)
        {
            Name = "LoginPanel";
            Size = MainFrm.GetInstance().Size;
            // The panel, its icon and its label each get the handler because a click on a child
            // control is raised on that child, not on the containing panel; without all three,
            // clicking the icon or the text would do nothing.
            btnGoogleLogin.Click += OnGoogleLogin;
            imgGoogle.Click += OnGoogleLogin;
            labelGoogleLogin.Click += OnGoogleLogin;
            btnAppleLogin.Click += OnAppleLogin;
            imgApple.Click += OnAppleLogin;
            labelAppleLogin.Click += OnAppleLogin;
            linkLabelGuest.Click += OnGuestLogin;

            RefreshPanels();
        }

        public void RefreshPanels()
        {
            MainFrm parent = MainFrm.GetInstance();
            // Applies the saved language before any Str text below is read.
            parent.SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Size = parent.Size;
            Size size = parent.Size;
            // The vertical positions below are laid out for a 900-pixel-tall parent, and offset
            // shifts them to keep the block centered. For a height of 800, offset is 50 and the
            // title sits at 280 - 50 = 230; for 1000, offset is -50 and it moves down to 330.
            int offset = (900 - size.Height) / 2;
            // LOGO IMAGE
            imgLogo.Image = Properties.Resources.logo_img;
            imgLogo.Location = new Point(0, 0);
            // LOGIN TITLE
            labelLoginTitle.Text = Str.LOGIN_LoginTitle;
            labelLoginTitle.Font = parent.largeTitle;
            labelLoginTitle.ForeColor = parent.f2;
            Size labelSize = TextRenderer.MeasureText(labelLoginTitle.Text, labelLoginTitle.Font);
            // Centers the title by its measured width: a 1250-wide parent and a 109-wide title
            // give X = (1250 - 109) / 2 = 570.
            labelLoginTitle.Location = new Point((size.Width - labelSize.Width) / 2, 280 - offset);
            // NOTICE
            labelFirst.Text = Str.LOGIN_NewGuest;
            labelFirst.Font = parent.c1;
            labelFirst.ForeColor = parent.f3;
            labelSize = TextRenderer.MeasureText(labelFirst.Text, labelFirst.Font);
            labelServiceInfo.Text = Str.LOGIN_ServiceInfo;
            labelServiceInfo.Font = parent.c1;
            labelServiceInfo.ForeColor = parent.f4;
            Size labelSize2 = TextRenderer.MeasureText(labelServiceInfo.Text, labelServiceInfo.Font);
            // Centers the two labels as one line with a 15-pixel gap: widths 87 and 69 in a
            // 1250-wide parent give X = (1250 - 87 - 69 - 15) / 2 = 539, and labelServiceInfo then
            // starts 15 pixels after labelFirst's right edge.
            labelFirst.Location = new Point((size.Width - labelSize.Width - labelSize2.Width - 15) / 2, 350 - offset);
            labelServiceInfo.Location = new Point(labelFirst.Location.X + labelFirst.ClientSize.Width + 15, 350 - offset);
            // BUTTONS
            btnGoogleLogin.BorderStyle = BorderStyle.FixedSingle;
            btnGoogleLogin.Size = new Size(280, 45);
            // Both 280 x 45 buttons are centered, e.g. (1250 - 280) / 2 = 485, with the Apple
            // button placed 61 pixels below the Google one.
            btnGoogleLogin.Location = new Point((size.Width - btnGoogleLogin.Size.Width) / 2, 420 - offset);
            btnAppleLogin.BorderStyle = BorderStyle.FixedSingle;
            btnAppleLogin.Size = new Size(280, 45);
            btnAppleLogin.Location = new Point((size.Width - btnAppleLogin.Size.Width) / 2, 481 - offset);
            // CLOSE
            btnClose.Location = new Point(size.Width - btnClose.Size.Width - 10, 10);
            // GOOGLE LOGO
            imgGoogle.Image = Properties.Resources.google_logo_1;
            imgGoogle.Location = new Point(53, 3);
            // APPLE LOGO
            imgApple.Image = Properties.Resources.logo_apple;
            imgApple.Location = new Point(53, 0);
            // google auth button label
            labelGoogleLogin.Text = Str.LOGIN_LoginGoogle;
            labelSize = TextRenderer.MeasureText(labelGoogleLogin.Text, labelGoogleLogin.Font);
            labelGoogleLogin.Font = parent.c2;
            labelGoogleLogin.ForeColor = Color.Black;
            // Right-aligns the text 65 pixels from the button's right edge and centers it
            // vertically, one pixel lower than exact center.
            labelGoogleLogin.Location = new Point(btnGoogleLogin.Width - 65 - labelGoogleLogin.ClientSize.Width, (btnGoogleLogin.Height - labelGoogleLogin.ClientSize.Height) / 2 + 1);
            // apple auth button label
            labelAppleLogin.Text = Str.LOGIN_LoginApple;
            labelSize = TextRenderer.MeasureText(labelAppleLogin.Text, labelAppleLogin.Font);
            labelAppleLogin.Font = parent.c2;
            labelAppleLogin.ForeColor = Color.Black;
            labelAppleLogin.Location = new Point(btnAppleLogin.Width - 65 - labelAppleLogin.ClientSize.Width, (btnAppleLogin.Height - labelAppleLogin.ClientSize.Height) / 2 + 1);
            // Guest login
            linkLabelGuest.Text = Str.LOGIN_LoginGuest;
            linkLabelGuest.Font = parent.c2;
            // The guest link is left-aligned with the Google button rather than centered.
            linkLabelGuest.Location = new Point(btnGoogleLogin.Location.X, 541 - offset);
            linkLabelGuest.LinkColor = parent.f3;
            labelCopyright.Font = parent.c3b;
            labelCopyright.ForeColor = parent.f3;
            labelSize = TextRenderer.MeasureText(labelCopyright.Text, labelCopyright.Font);
            labelCopyright.Location = new Point((size.Width - labelSize.Width) / 2, 614 - offset);
        }

        private void OnGoogleLogin(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("login as google auth");

            // Without a network connection no login is attempted; the user only sees the offline
            // message.
            if (Util.IsNetworkAvailable())
            {
                SessionProvider.GetInstance().Login(SessionProvider.LOGIN_TYPE.Google);
            }
            else
            {
                MainFrm.GetInstance().MessageBoxShow(Str.COMMON_NetworkOffline, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }
        private void OnAppleLogin(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("login as apple auth");

            if (Util.IsNetworkAvailable())
            {
                SessionProvider.GetInstance().Login(SessionProvider.LOGIN_TYPE.Apple);
            }
            else
            {
                MainFrm.GetInstance().MessageBoxShow(Str.COMMON_NetworkOffline, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }
        /// <summary>
        /// Unlike the Google and Apple handlers, this does not check the network before calling
        /// MainFrm.GuestLogin.
        /// </summary>
        private void OnGuestLogin(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("login as guest");

            MainFrm.GetInstance().GuestLogin();
        }
        private void LoginPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Passes presses on the panel background to MainFrm's TopPanel_MouseDown with the same
            // sender and arguments.
            MainFrm.GetInstance().TopPanel_MouseDown(sender, e);
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("close login panel");

            // Closing the login screen calls MainFrm.Exit rather than only hiding this panel.
            MainFrm.GetInstance().Exit();
        }

        private void labelServiceInfo_Click(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("show service information");

            // Opens the address held in Str.NoticeCenter through Util.ShowURL.
            Util.ShowURL(Str.NoticeCenter);
        }
    }
}

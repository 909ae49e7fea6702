/*
 * The start window: host a new game, join an existing one, or quit. It creates its presenter and
 * is shown again whenever a game window or the host and join forms close.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Presenter;
    using BriveLor.Properties;

    /// <summary>The welcome window</summary>
    class WelcomeView : Form, IWelcomeView {
        private Button hostButton;
        private Button joinButton;
        private Button quitButton;

        public event EventHandler OnHost;
        public event EventHandler OnJoin;
        public event EventHandler OnQuit;

        public WelcomeView() {
            InitializeComponent();
            new WelcomePresenter(this);
        }

        /// <summary>Creates and lays out the controls of the form</summary>
        private void InitializeComponent() {
            this.hostButton = new Button();
            this.joinButton = new Button();
            this.quitButton = new Button();
            this.SuspendLayout();
            Button[] buttons = { this.hostButton, this.joinButton, this.quitButton };
            string[] texts = { Strings.WelcomeHostButton, Strings.WelcomeJoinButton, Strings.WelcomeQuitButton };
            for (int i = 0; i < buttons.Length; i++) {
                buttons[i].Location = new Point(20, 20 + i * 50);
                buttons[i].Size = new Size(200, 40);
                buttons[i].Text = texts[i];
                this.Controls.Add(buttons[i]);
            }
            this.hostButton.Click += delegate { if (this.OnHost != null) this.OnHost(this, new EventArgs()); };
            this.joinButton.Click += delegate { if (this.OnJoin != null) this.OnJoin(this, new EventArgs()); };
            this.quitButton.Click += delegate { if (this.OnQuit != null) this.OnQuit(this, new EventArgs()); };
            this.ClientSize = new Size(240, 180);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Strings.WelcomeTitle;
            this.ResumeLayout(false);
        }

        /// <summary>Hides the view</summary>
        public void HideView() {
            this.Hide();
        }

        /// <summary>Shows the view, unless the program has already closed it on its way out</summary>
        public void ShowView() {
            if (!this.IsDisposed)
                this.Show();
        }
    }
}

/*
 * The form for joining a game: player name, the host's address, port and password. It creates its
 * presenter, which offers this machine's addresses and joins the game.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Presenter;
    using BriveLor.Properties;

    /// <summary>The join game form</summary>
    class JoinView : Form, IJoinView {
        private TextBox nameField = new TextBox();
        /// <summary>
        /// Unlike the host form's combo boxes, this one keeps the default editable style, so an
        /// address not in the list can be typed.
        /// </summary>
        private ComboBox ipAddressField = new ComboBox();
        private TextBox portField = new TextBox();
        private Button defaultPortButton = new Button();
        private TextBox passwordField = new TextBox();
        private Button joinButton = new Button();
        private Button cancelButton = new Button();

        public event EventHandler OnCancel;
        public event EventHandler OnJoin;
        public event EventHandler OnDefaultPort;
        public event EventHandler OnMainViewCreated;

        /// <summary>
        /// The presenter fills the address list and the default port, so it runs after the controls
        /// exist and before Show.
        /// </summary>
        public JoinView() {
            InitializeComponent();
            new JoinPresenter(this);
            Show();
        }

        /// <summary>Creates and lays out the controls of the form</summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            Label headline = new Label();
            headline.Text = Strings.JoinHeadlineLabel;
            headline.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            headline.Location = new Point(10, 10);
            headline.Size = new Size(340, 24);
            this.Controls.Add(headline);
            string[] labels = { Strings.JoinNameLabel, Strings.JoinIPAddressLabel, Strings.JoinPortLabel, Strings.JoinPasswordLabel };
            Control[] fields = { this.nameField, this.ipAddressField, this.portField, this.passwordField };
            for (int i = 0; i < fields.Length; i++) {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(10, 47 + i * 30);
                label.Size = new Size(120, 20);
                this.Controls.Add(label);
                fields[i].Location = new Point(135, 45 + i * 30);
                fields[i].Size = new Size(130, 20);
                this.Controls.Add(fields[i]);
            }
            this.defaultPortButton.Text = Strings.JoinDefaultPortButton;
            this.defaultPortButton.Location = new Point(270, 104);
            this.defaultPortButton.Size = new Size(80, 24);
            this.defaultPortButton.Click += delegate { if (this.OnDefaultPort != null) this.OnDefaultPort(this, new EventArgs()); };
            this.passwordField.UseSystemPasswordChar = true;
            this.joinButton.Text = Strings.JoinJoinButton;
            this.joinButton.Location = new Point(135, 165);
            this.joinButton.Size = new Size(80, 28);
            this.joinButton.Click += delegate { if (this.OnJoin != null) this.OnJoin(this, new EventArgs()); };
            this.cancelButton.Text = Strings.JoinCancelButton;
            this.cancelButton.Location = new Point(225, 165);
            this.cancelButton.Size = new Size(80, 28);
            this.cancelButton.Click += delegate { if (this.OnCancel != null) this.OnCancel(this, new EventArgs()); };
            this.Controls.AddRange(new Control[] { this.defaultPortButton, this.joinButton, this.cancelButton });
            this.AcceptButton = this.joinButton;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(370, 230);
            this.Text = Strings.JoinTitle;
            this.ResumeLayout(false);
        }

        public string PlayerName {
            get { return this.nameField.Text; }
            set { this.nameField.Text = value; }
        }

        public string IPAddress {
            // Text covers both a picked and a typed address; the presenter passes it to Connect,
            // and an address that is not one fails there.
            get { return this.ipAddressField.Text; }
            set { this.ipAddressField.Text = value; }
        }

        public string Port {
            get { return this.portField.Text; }
            set { this.portField.Text = value; }
        }

        /// <summary>The password, or null when none is given</summary>
        public string Password {
            // With no tick box on this form, an empty field means no password, so an empty text
            // becomes null like the host form's unticked case.
            get { return this.passwordField.Text.Length > 0 ? this.passwordField.Text : null; }
            set { this.passwordField.Text = value; }
        }

        /// <summary>
        /// The presenter calls this once for each address of this machine's host name.
        /// </summary>
        public void AddIPAddress(string address) {
            this.ipAddressField.Items.Add(address);
        }

        /// <summary>Hands the new game window to whoever listens to OnMainViewCreated</summary>
        public void MainViewCreated(IMainView mainView) {
            // The game window is the sender; listeners take it from there.
            if (this.OnMainViewCreated != null)
                this.OnMainViewCreated(mainView, new EventArgs());
        }

        public void CloseView() {
            this.Close();
        }
    }
}

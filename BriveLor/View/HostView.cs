/*
 * The form for hosting a new game: player name, port, an optional password, the maximum number of
 * players, the language and the time limits. It creates its presenter, which fills the choices and
 * hosts the game.
 */
namespace BriveLor.View {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Presenter;
    using BriveLor.Properties;

    /// <summary>The host game form</summary>
    class HostView : Form, IHostView {
        /// <summary>
        /// Controls are made at construction, so they exist before InitializeComponent lays them
        /// out and before the presenter fills the combo boxes.
        /// </summary>
        private TextBox nameField = new TextBox();
        private TextBox portField = new TextBox();
        private Button defaultPortButton = new Button();
        private CheckBox usePasswordCheckBox = new CheckBox();
        private TextBox passwordField = new TextBox();
        private ComboBox maxPlayersField = new ComboBox();
        private ComboBox languageField = new ComboBox();
        private ComboBox gameTimeField = new ComboBox();
        private ComboBox turnTimeField = new ComboBox();
        private Button hostButton = new Button();
        private Button cancelButton = new Button();
        /// <summary>The short forms of the languages, in the order of languageField's items</summary>
        private List<string> _shortLanguages = new List<string>();

        /// <summary>
        /// The button click handlers raise these with this form as sender; MainViewCreated raises
        /// OnMainViewCreated instead.
        /// </summary>
        public event EventHandler OnDefault;
        public event EventHandler OnCancel;
        public event EventHandler OnHost;
        public event EventHandler OnMainViewCreated;

        /// <summary>
        /// The presenter adds items to the combo boxes and selects defaults, which needs the
        /// controls built, and Show comes last so the form appears already filled. The presenter is
        /// not stored; the view's events keep it reachable.
        /// </summary>
        public HostView() {
            InitializeComponent();
            new HostPresenter(this);
            Show();
        }

        /// <summary>Creates and lays out the controls of the form</summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            Label headline = new Label();
            headline.Text = Strings.HostHeadlineLabel;
            headline.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            headline.Location = new Point(10, 10);
            headline.Size = new Size(340, 24);
            this.Controls.Add(headline);
            string[] labels = { Strings.HostNameLabel, Strings.HostPortLabel, Strings.HostPasswordLabel,
                Strings.HostMaxPlayersLabel, Strings.HostGameLanguageLabel, Strings.HostGameTimeLabel, Strings.HostTurnTimeLabel };
            Control[] fields = { this.nameField, this.portField, this.passwordField,
                this.maxPlayersField, this.languageField, this.gameTimeField, this.turnTimeField };
            for (int i = 0; i < fields.Length; i++) {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(10, 47 + i * 30);
                label.Size = new Size(120, 20);
                this.Controls.Add(label);
                fields[i].Location = new Point(135, 45 + i * 30);
                fields[i].Size = new Size(130, 20);
                this.Controls.Add(fields[i]);
                if (fields[i] is ComboBox)
                    ((ComboBox)fields[i]).DropDownStyle = ComboBoxStyle.DropDownList;
            }
            this.defaultPortButton.Text = Strings.HostDefaultPortButton;
            this.defaultPortButton.Location = new Point(270, 74);
            this.defaultPortButton.Size = new Size(80, 24);
            this.defaultPortButton.Click += delegate { if (this.OnDefault != null) this.OnDefault(this, new EventArgs()); };
            this.usePasswordCheckBox.Text = Strings.HostUsePasswordCheckBox;
            this.usePasswordCheckBox.Location = new Point(270, 104);
            this.usePasswordCheckBox.Size = new Size(110, 24);
            this.passwordField.UseSystemPasswordChar = true;
            this.hostButton.Text = Strings.HostHostButton;
            this.hostButton.Location = new Point(135, 255);
            this.hostButton.Size = new Size(80, 28);
            this.hostButton.Click += delegate { if (this.OnHost != null) this.OnHost(this, new EventArgs()); };
            this.cancelButton.Text = Strings.HostCancelButton;
            this.cancelButton.Location = new Point(225, 255);
            this.cancelButton.Size = new Size(80, 28);
            this.cancelButton.Click += delegate { if (this.OnCancel != null) this.OnCancel(this, new EventArgs()); };
            this.Controls.AddRange(new Control[] { this.defaultPortButton, this.usePasswordCheckBox, this.hostButton, this.cancelButton });
            this.AcceptButton = this.hostButton;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(390, 320);
            this.Text = Strings.HostTitle;
            this.ResumeLayout(false);
        }

        public string PlayerName {
            get { return this.nameField.Text; }
            set { this.nameField.Text = value; }
        }

        public string Port {
            get { return this.portField.Text; }
            set { this.portField.Text = value; }
        }

        /// <summary>The password, or null when Use Password is not ticked</summary>
        public string Password {
            // The setter writes the field whether or not the box is ticked, so a password set here
            // is used only once the player ticks it.
            get { return this.usePasswordCheckBox.Checked ? this.passwordField.Text : null; }
            set { this.passwordField.Text = value; }
        }

        public string MaxPlayers {
            // Every combo box here is a drop-down list, so Text is the selected item's text, such
            // as "4", which the presenter parses as a number.
            get { return this.maxPlayersField.Text; }
            set { this.maxPlayersField.SelectedItem = value; }
        }

        public string Language {
            get { return this.languageField.Text; }
            set { this.languageField.SelectedItem = value; }
        }

        public string ShortLanguage {
            // Index i of the language box and of _shortLanguages were added together, so English
            // at 0 gives "en"; with nothing selected the index is -1 and the lookup throws.
            get { return _shortLanguages[this.languageField.SelectedIndex]; }
        }

        public string GameTimeLimit {
            // The text is the item as added, for example "5 minutes", whose leading number the
            // presenter reads.
            get { return this.gameTimeField.Text; }
            set { this.gameTimeField.SelectedItem = value; }
        }

        public string TurnTimeLimit {
            get { return this.turnTimeField.Text; }
            set { this.turnTimeField.SelectedItem = value; }
        }

        /// <summary>Hands the new game window to whoever listens to OnMainViewCreated</summary>
        public void MainViewCreated(IMainView mainView) {
            // The game window is the sender, so listeners take it from there, not from this form.
            if (this.OnMainViewCreated != null)
                this.OnMainViewCreated(mainView, new EventArgs());
        }

        public void AddMaxPlayersLimit(string count) {
            this.maxPlayersField.Items.Add(count);
        }

        public void AddLanguage(string lang, string shortLang) {
            // Both lists must grow together to keep ShortLanguage's index lookup in step.
            this.languageField.Items.Add(lang);
            _shortLanguages.Add(shortLang);
        }

        public void AddTurnTimeLimit(string minutes) {
            this.turnTimeField.Items.Add(minutes);
        }

        public void AddGameTimeLimit(string minutes) {
            this.gameTimeField.Items.Add(minutes);
        }

        public void CloseView() {
            this.Close();
        }
    }
}

/*
 * Shows the rules of the game, with clickable links.
 */
namespace BriveLor.View {
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Properties;

    /// <summary>The rules window</summary>
    class RulesViewTitle : Form {
        public RulesViewTitle() {
            RichTextBox rules = new RichTextBox();
            rules.ReadOnly = true;
            rules.DetectUrls = true;
            rules.Dock = DockStyle.Fill;
            rules.Text = Strings.RulesViewField;
            rules.LinkClicked += delegate(object sender, LinkClickedEventArgs e) { Process.Start(e.LinkText); };
            this.Controls.Add(rules);
            this.ClientSize = new Size(520, 400);
            this.Text = Strings.RulesViewTitle;
        }
    }
}

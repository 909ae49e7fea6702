/*
 * Shows the rules of the game, with clickable links.
 */
namespace BriveLor.View {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using BriveLor.Properties;

    /// <summary>The rules window</summary>
    class RulesView : Form {
        public RulesView() {
            RichTextBox rules = new RichTextBox();
            rules.ReadOnly = true;
            rules.DetectUrls = true;
            rules.Dock = DockStyle.Fill;
            rules.Text = Strings.RulesViewField;
            rules.LinkClicked += delegate(object sender, LinkClickedEventArgs e) {
                // Where the system cannot open a link itself (Mono on Linux), xdg-open is asked;
                // a machine with neither leaves the click without effect.
                try {
                    Process.Start(e.LinkText);
                } catch (Win32Exception) {
                    try {
                        Process.Start("xdg-open", e.LinkText);
                    } catch (Win32Exception) {
                    }
                }
            };
            this.Controls.Add(rules);
            this.ClientSize = new Size(520, 400);
            this.Text = Strings.RulesViewTitle;
        }
    }
}

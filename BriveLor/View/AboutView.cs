/*
 * Shows the product, version, copyright and company read from the program's assembly, and the
 * game's description.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using BriveLor.Properties;

    /// <summary>The about window</summary>
    class AboutView : Form {
        /// <summary>
        /// Every attribute read below must be present on the assembly, since each cast result is
        /// dereferenced at once.
        /// </summary>
        public AboutView() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The first four lines pair a label with its value, joined by a space; the last is
            // only a heading for the description box.
            string[] lines = {
                Strings.AboutViewProductNameLabel + " " + ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product,
                Strings.AboutViewVersionLabel + " " + assembly.GetName().Version,
                Strings.AboutViewCopyrightLabel + " " + ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright,
                Strings.AboutViewCompanyLabel + " " + ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company,
                Strings.AboutViewDescriptionLabel };
            for (int i = 0; i < lines.Length; i++) {
                Label label = new Label();
                label.Text = lines[i];
                // Labels stack 25 pixels apart from y 10, so the fifth sits at 110 and, being 20
                // high, ends at 130, just above the box at 135.
                label.Location = new Point(10, 10 + i * 25);
                label.Size = new Size(400, 20);
                this.Controls.Add(label);
            }
            TextBox description = new TextBox();
            description.Multiline = true;
            description.ReadOnly = true;
            description.TabStop = false;
            // A multiline TextBox on Windows breaks lines at Environment.NewLine rather than at a
            // bare line feed, so the resource's line feeds are turned into it.
            description.Text = Strings.AboutViewDescription.Replace("\n", Environment.NewLine);
            description.Location = new Point(10, 135);
            description.Size = new Size(400, 130);
            this.Controls.Add(description);
            // The box's bottom at 135 + 130 = 265 plus a 10-pixel margin gives 275; 10 + 400 + 10
            // gives the width of 420.
            this.ClientSize = new Size(420, 275);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = Strings.AboutViewTitle;
        }
    }
}

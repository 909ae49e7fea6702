/*
 * Lists the words of a game's dictionary, in the game's language.
 */
namespace BriveLor.View {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using BriveLor.Properties;
    using EvvaFen;

    /// <summary>The word list window</summary>
    class WordListView : Form {
        /// <summary>Shows the dictionary of the language given by its short form</summary>
        public WordListView(string language) {
            Label label = new Label();
            label.Text = Strings.WordListLabel;
            label.Location = new Point(10, 10);
            label.AutoSize = true;
            ListBox words = new ListBox();
            words.Location = new Point(10, 35);
            words.Size = new Size(260, 400);
            using (StreamReader reader = new StreamReader(typeof(Game).Assembly.GetManifestResourceStream(
                "EvvaFen.Properties.dictionary_" + language + ".txt"))) {
                words.Items.AddRange(reader.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
            this.Controls.Add(label);
            this.Controls.Add(words);
            this.ClientSize = new Size(280, 445);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = Strings.WordListViewTitle;
        }
    }
}

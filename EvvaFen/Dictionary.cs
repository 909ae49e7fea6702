/*
 * Loads a word list from an embedded UTF-8 text resource into a single string and answers lookups
 * by pattern-matching a word between line breaks.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace EvvaFen
{
    public class Dictionary
    {
        #region Variables
        private string _dictionary; 
        #endregion

        #region Constructors
        public Dictionary(string wordTextFile)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EvvaFen.Properties." + wordTextFile);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);
            _dictionary = reader.ReadToEnd();
            reader.Close();
        } 
        #endregion

        #region Methods
        public bool CheckWord(string word)
        {
            // A match needs CRLF on both sides of the word, and the search is case-sensitive;
            // Word.ToString lowercases words before they are checked here.
            if (Regex.IsMatch(_dictionary, "\r\n" + word + "\r\n"))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NHunspell;

namespace Localization_Editor
{
    /// <summary>
    /// Checks the value column against the English dictionary from hunspell-en-us found beside the
    /// program; words added by the user are kept in user.dic there. Without the dictionary it is
    /// disabled.
    /// </summary>
    public class SpellChecker
    {
        public bool enabled;
        private Hunspell Hunspell;
        private DataGridViewRowCollection Rows;
        private List<string> Words = new List<string>();
        private List<string> MisspelledWords = new List<string>();
        private Dictionary<string, bool> CheckedWords = new Dictionary<string, bool>();
        private static char[] Seperators = { '\n', '\r', ' ' };
        private static Regex Trimmer = new Regex(@"^[\W]+|[\W]+$");
        private static string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private static string UserDictionary = Path.Combine(Folder, "user.dic");

        public SpellChecker()
        {
            string AffFile = Path.Combine(Folder, "en_US.aff");
            string DicFile = Path.Combine(Folder, "en_US.dic");
            enabled = File.Exists(AffFile) && File.Exists(DicFile);
            if (enabled)
            {
                Hunspell = new Hunspell(AffFile, DicFile);
                if (File.Exists(UserDictionary))
                {
                    foreach (string Word in File.ReadAllLines(UserDictionary))
                    {
                        Hunspell.Add(Word);
                    }
                }
            }
        }

        public void init(DataGridViewRowCollection Rows)
        {
            this.Rows = Rows;
        }

        public void ClearData()
        {
            Words.Clear();
            MisspelledWords.Clear();
        }

        public void SetWords(List<string> Words)
        {
            this.Words = new List<string>(Words);
        }

        /// <summary>
        /// Collects the misspelled words of the word list, then marks the value cells of every row
        /// but the comment rows.
        /// </summary>
        public void StartChecking()
        {
            MisspelledWords.Clear();
            foreach (string Word in Words)
            {
                if (!IsCorrect(Word) && !MisspelledWords.Contains(Word))
                {
                    MisspelledWords.Add(Word);
                }
            }
            foreach (DataGridViewRow Row in ValueRows())
            {
                MarkCell(Convert.ToString(Row.Cells[1].Value), Row.Cells[1]);
            }
        }

        /// <summary>
        /// Marks one cell, then counts the misspelled words of the grid again.
        /// </summary>
        public void SetCheckSentence(string Text, DataGridViewCell Cell)
        {
            MarkCell(Text, Cell);
            Reload();
        }

        public List<string> getMisspelledWords()
        {
            return new List<string>(MisspelledWords);
        }

        public int getMisspelledWordsCount()
        {
            return MisspelledWords.Count;
        }

        /// <summary>
        /// Each misspelled word of the text with the dictionary's suggestions; null when none is
        /// misspelled.
        /// </summary>
        public Dictionary<string, List<string>> GetSuggestions(string Text)
        {
            Dictionary<string, List<string>> Suggestions = new Dictionary<string, List<string>>();
            foreach (string Word in SplitWords(Text))
            {
                if (!IsCorrect(Word) && !Suggestions.ContainsKey(Word))
                {
                    Suggestions[Word] = Hunspell.Suggest(Word);
                }
            }
            return (Suggestions.Count > 0) ? Suggestions : null;
        }

        public void AddWordToDictionary(string Word)
        {
            if (enabled)
            {
                Hunspell.Add(Word);
                File.AppendAllText(UserDictionary, Word + Environment.NewLine);
                CheckedWords.Remove(Word);
            }
        }

        /// <summary>
        /// Checks again every value of the grid, so words added to the dictionary stop being
        /// flagged.
        /// </summary>
        public void Reload()
        {
            Words.Clear();
            foreach (DataGridViewRow Row in ValueRows())
            {
                Words.AddRange(SplitWords(Convert.ToString(Row.Cells[1].Value)));
            }
            StartChecking();
        }

        private List<DataGridViewRow> ValueRows()
        {
            List<DataGridViewRow> ValueRows = new List<DataGridViewRow>();
            foreach (DataGridViewRow Row in Rows)
            {
                if (!Row.IsNewRow && !Convert.ToString(Row.Cells[0].Value).StartsWith(";"))
                {
                    ValueRows.Add(Row);
                }
            }
            return ValueRows;
        }

        private void MarkCell(string Text, DataGridViewCell Cell)
        {
            bool Misspelled = false;
            foreach (string Word in SplitWords(Text))
            {
                Misspelled |= !IsCorrect(Word);
            }
            Cell.ErrorText = Misspelled ? "Misspelled words" : "";
        }

        private bool IsCorrect(string Word)
        {
            if (!enabled || Word == "")
            {
                return true;
            }
            if (!CheckedWords.ContainsKey(Word))
            {
                CheckedWords[Word] = Hunspell.Spell(Word);
            }
            return CheckedWords[Word];
        }

        // Splits as SetCurrentLocalization does, stripping leading and trailing non-word
        // characters.
        private static List<string> SplitWords(string Text)
        {
            List<string> Words = new List<string>();
            foreach (string Word in Text.Split(Seperators, StringSplitOptions.RemoveEmptyEntries))
            {
                Words.Add(Trimmer.Replace(Word, ""));
            }
            return Words;
        }
    }
}

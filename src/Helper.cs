using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Localization_Editor
{
    public static class Helper
    {
        // Every colour is made with Color.FromArgb, so a colour read back from its hex text
        // compares equal to the constant.
        public static readonly Color COLOR_TEXT_BLACK = Color.FromArgb(0, 0, 0);
        public static readonly Color COLOR_TEXT_WHITE = Color.FromArgb(255, 255, 255);
        public static readonly Color COLOR_BORDER = Color.FromArgb(191, 191, 191);
        public static readonly Color COLOR_BACK = Color.FromArgb(240, 240, 240);
        public static readonly Color COLOR_SELECTED = Color.FromArgb(178, 178, 178);
        public static readonly Color COLOR_LORVOZA = Color.FromArgb(198, 239, 206);
        public static readonly Color COLOR_GDD = Color.FromArgb(189, 215, 238);
        public static readonly Color COLOR_INACTIVE = Color.FromArgb(217, 217, 217);
        public static readonly Color COLOR_PH = Color.FromArgb(255, 235, 156);
        public static readonly Color COLOR_CLEAR = Color.FromArgb(255, 255, 255);
        public static readonly Color COLOR_BLACK = Color.FromArgb(0, 0, 0);
        public static readonly Color COLOR_REMOVE = Color.FromArgb(255, 199, 206);
        public static readonly Color COLOR_LORVOZA_SELECTED = Darker(COLOR_LORVOZA);
        public static readonly Color COLOR_GDD_SELECTED = Darker(COLOR_GDD);
        public static readonly Color COLOR_INACTIVE_SELECTED = Darker(COLOR_INACTIVE);
        public static readonly Color COLOR_PH_SELECTED = Darker(COLOR_PH);
        public static readonly Color COLOR_CLEAR_SELECTED = Darker(COLOR_CLEAR);
        public static readonly Color COLOR_BLACK_SELECTED = Darker(COLOR_BLACK);

        // The selected colour is the status colour darkened to 70 %, as ColorRow computes it.
        private static Color Darker(Color Color)
        {
            return Color.FromArgb(255, (int)(Color.R * 0.7), (int)(Color.G * 0.7), (int)(Color.B * 0.7));
        }

        public static string ToHex(Color Color)
        {
            return "#" + Color.R.ToString("X2") + Color.G.ToString("X2") + Color.B.ToString("X2");
        }

        /// <summary>
        /// The inverse of ToHex; an entry with no colour is Clear.
        /// </summary>
        public static Color ToColor(string Hex)
        {
            if (string.IsNullOrEmpty(Hex))
            {
                return COLOR_CLEAR;
            }
            int Value = Convert.ToInt32(Hex.TrimStart('#'), 16);
            return Color.FromArgb((Value >> 16) & 255, (Value >> 8) & 255, Value & 255);
        }

        public static string GetRowColor(DataGridViewRow Row)
        {
            Color BackColor = Row.DefaultCellStyle.BackColor;
            return ToHex(BackColor.IsEmpty ? COLOR_CLEAR : BackColor);
        }

        public static void SetRow(DataGridViewRow Row, Entry Entry)
        {
            ((LocalizationGridView)Row.DataGridView).ColorRow(Row, ToColor(Entry.color));
        }

        /// <summary>
        /// The trailing number of the value or -1; "KEY_07" gives 7 with two digits and a leading
        /// zero.
        /// </summary>
        public static int GetNumberPartOfString(string Value, ref int DigitCount, ref bool ShouldAddZero)
        {
            DigitCount = 0;
            while (DigitCount < Value.Length && char.IsDigit(Value[Value.Length - 1 - DigitCount]))
            {
                DigitCount++;
            }
            if (DigitCount == 0)
            {
                ShouldAddZero = false;
                return -1;
            }
            string Digits = Value.Substring(Value.Length - DigitCount);
            ShouldAddZero = Digits.StartsWith("0");
            return int.Parse(Digits);
        }

        /// <summary>
        /// A value with line breaks is copied wrapped in quotes with its inner quotes doubled, so
        /// an odd number of quotes in the last field opens it and an odd number in a line closes it.
        /// </summary>
        public static bool IsStartOfMultieline(string Line)
        {
            string Field = Line.Substring(Line.LastIndexOf('\t') + 1);
            return Field.StartsWith("\"") && CountQuotes(Field) % 2 == 1;
        }

        public static bool IsEndOfMultieline(string Line)
        {
            return CountQuotes(Line) % 2 == 1;
        }

        public static string DealWithQuates(string Value)
        {
            if (Value.Length > 1 && Value.StartsWith("\"") && Value.EndsWith("\"") && Value.Contains("\n"))
            {
                return Value.Substring(1, Value.Length - 2).Replace("\"\"", "\"");
            }
            return Value;
        }

        private static int CountQuotes(string Text)
        {
            int Count = 0;
            foreach (char Character in Text)
            {
                if (Character == '"')
                {
                    Count++;
                }
            }
            return Count;
        }

        /// <summary>
        /// Full paths of the files under the data folder three levels above the working directory
        /// that contain the key; an empty key, as of a row added by Insert, finds none.
        /// </summary>
        public static List<string> FindScript(string Key)
        {
            List<string> Paths = new List<string>();
            string Folder = Path.GetFullPath(Path.Combine("..", "..", "..", "data"));
            if (Key != "" && Directory.Exists(Folder))
            {
                foreach (string File in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
                {
                    if (System.IO.File.ReadAllText(File).Contains(Key))
                    {
                        Paths.Add(File);
                    }
                }
            }
            return Paths;
        }

        /// <summary>
        /// Hands a file to the system's opener. Mono on Linux starts only programs through
        /// Process.Start, so there the file goes to xdg-open.
        /// </summary>
        public static void OpenFile(string Path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", "\"" + Path + "\"");
            }
            else
            {
                Process.Start(Path);
            }
        }
    }
}

/*
 * Builds the main window from a menu bar, a strip holding the search box, search mode, two find
 * buttons, the hide toggle and the section list, and a LocalizationGridView below them that holds
 * the rows. Most handlers pass the work on to the grid. The form keeps the undo history as a list
 * of Localization snapshots, and after AddBackUpStep the last snapshot equals the grid's rows.
 * Opening a spreadsheet clears that history and rebuilds the section list from rows whose key
 * begins with ";".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Localization_Editor
{
    /// <summary>
    /// The main window: menus, the search bar and the section list above one localization grid.
    /// </summary>
    public class Editor : Form
    {
        /// <summary>
        /// Static, so the dictionary is loaded once per process and every Editor, and any code that
        /// reads Editor._spellChecker, shares it.
        /// </summary>
        public static SpellChecker _spellChecker = new SpellChecker();
        /// <summary>
        /// The rows as last recorded by AddBackUpStep. Undo moves the grid from a copy of it, and
        /// the constructor's AddBackUpStep replaces this empty starting value.
        /// </summary>
        public Localization CurrentLocalization = new Localization();
        /// <summary>
        /// When true, the next font choice also repaints the whole grid and resets the flag.
        /// </summary>
        public bool ChangeFont = false;

        private LocalizationGridView Grid;
        /// <summary>
        /// The undo history, oldest first. Undo leaves the first entry in place as the base state.
        /// </summary>
        private List<Localization> BackUpSteps = new List<Localization>();
        private TextBox SearchBox;
        private ComboBox SearchMode;
        private CheckBox HideOnSearchBox;
        private ComboBox Sections;
        /// <summary>
        /// True while HeadlinePopulate rebuilds the list, so the SelectedIndexChanged events raised
        /// by that rebuild don't refilter the grid.
        /// </summary>
        private bool PopulatingSections = false;
        /// <summary>
        /// Parallel to Grid.Fonts by index.
        /// </summary>
        private MenuItem[] FontItems;
        /// <summary>
        /// Parallel to the Statuses array. Its order is the argument order that FilterByStatus
        /// passes to SelectByColor.
        /// </summary>
        private MenuItem[] StatusItems;

        public bool HideOnSearch
        {
            get { return HideOnSearchBox.Checked; }
            set { HideOnSearchBox.Checked = value; }
        }

        public Editor()
        {
            Text = "Localization Editor";
            // The grid is created before the menus because the View menu needs one item per entry
            // of Grid.Fonts.
            Grid = new LocalizationGridView(this);

            MainMenu Menu = new MainMenu();
            MenuItem FileMenu = Menu.MenuItems.Add("File");
            FileMenu.MenuItems.Add("Open...", new EventHandler(OpenFile));
            FileMenu.MenuItems.Add("Save...", new EventHandler(SaveFile));
            MenuItem EditMenu = Menu.MenuItems.Add("Edit");
            EditMenu.MenuItems.Add(new MenuItem("Undo", new EventHandler(Undo), Shortcut.CtrlZ));
            MenuItem ViewMenu = Menu.MenuItems.Add("View");
            FontItems = new MenuItem[Grid.Fonts.Length];
            for (int i = 0; i < FontItems.Length; ++i)
            {
                // SelectFont finds the chosen font by this item's index in FontItems.
                FontItems[i] = ViewMenu.MenuItems.Add("Font size " + Grid.Fonts[i].Size, new EventHandler(SelectFont));
                FontItems[i].RadioCheck = true;
            }
            MenuItem FilterMenu = Menu.MenuItems.Add("Filter");
            // Order matters, because StatusItems[0] to [5] are passed to SelectByColor by
            // position.
            string[] Statuses = { "PH", "LORVOZA Localized", "Calrolio Localized", "Inactive", "Remove", "Clear" };
            StatusItems = new MenuItem[Statuses.Length];
            for (int i = 0; i < Statuses.Length; ++i)
            {
                StatusItems[i] = FilterMenu.MenuItems.Add(Statuses[i], new EventHandler(FilterByStatus));
            }
            this.Menu = Menu;

            // search bar and section list in the strip above the grid
            SearchBox = new TextBox();
            SearchBox.Name = "SearchBox";
            SearchBox.Location = new Point(12, 9);
            SearchBox.Size = new Size(160, 20);
            SearchBox.KeyDown += new KeyEventHandler(SearchBox_KeyDown);

            SearchMode = new ComboBox();
            SearchMode.Name = "SearchMode";
            SearchMode.DropDownStyle = ComboBoxStyle.DropDownList;
            SearchMode.Location = new Point(177, 8);
            SearchMode.Size = new Size(95, 21);
            // Search reads these by index. Index 3 is the exact-key lookup, and indices 0 to 2 go
            // to the grid as the mode number.
            SearchMode.Items.AddRange(new object[] { "Key", "Value", "Key and value", "Exact key" });
            SearchMode.SelectedIndex = 0;

            Button FindButton = new Button();
            FindButton.Text = "Find";
            FindButton.Location = new Point(277, 7);
            FindButton.Size = new Size(50, 23);
            FindButton.Click += new EventHandler(Find);

            Button FindInShownButton = new Button();
            FindInShownButton.Text = "Find in shown rows";
            FindInShownButton.Location = new Point(332, 7);
            FindInShownButton.Size = new Size(120, 23);
            FindInShownButton.Click += new EventHandler(FindInShownRows);

            HideOnSearchBox = new CheckBox();
            HideOnSearchBox.Text = "Hide on search";
            HideOnSearchBox.Location = new Point(459, 9);
            HideOnSearchBox.Size = new Size(110, 20);

            Sections = new ComboBox();
            Sections.Name = "Sections";
            Sections.DropDownStyle = ComboBoxStyle.DropDownList;
            Sections.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Sections.Location = new Point(576, 8);
            Sections.Size = new Size(220, 21);
            Sections.SelectedIndexChanged += new EventHandler(Sections_SelectedIndexChanged);

            // The size comes before the anchored controls, which keep their margins from it.
            ClientSize = new Size(808, 535);
            Controls.AddRange(new Control[] { SearchBox, SearchMode, FindButton, FindInShownButton, HideOnSearchBox, Sections });

            Controls.Add(Grid);

            // Only the check mark is set here; the grid's font isn't assigned.
            FontItems[0].Checked = true;
            // Records the starting rows as the base step.
            AddBackUpStep();
            // The section list is still empty here, so the count check makes it populate. Nothing
            // is selected, IndexOf(null) gives -1, and Math.Max lifts that to 0, which selects
            // "All".
            HeadlinePopulate();
        }

        /// <summary>
        /// Records the grid's rows as an undo step, unless they equal the last step, and keeps
        /// CurrentLocalization equal to the grid, whose words it counts again.
        /// </summary>
        public void AddBackUpStep()
        {
            Localization Step = Grid.GetCurrentLocalization();
            // Only the last step is compared, so repeated calls with unchanged rows don't pile up
            // duplicates. Equal steps that aren't adjacent are still kept.
            if (BackUpSteps.Count == 0 || !SameEntrys(Step, BackUpSteps[BackUpSteps.Count - 1]))
            {
                BackUpSteps.Add(Step);
            }
            // CurrentLocalization is updated even when no new step was added.
            CurrentLocalization = Step;
            Grid.CountWord(Step);
            Grid.SelectionChangedEventUnhandled = true;
        }

        /// <summary>
        /// Compares entries by position on key, value and colour, so the same entries in another
        /// order count as different. The length check comes first so that indexing Second can't go
        /// out of range.
        /// </summary>
        private static bool SameEntrys(Localization First, Localization Second)
        {
            if (First.Count() != Second.Count())
            {
                return false;
            }
            for (int i = 0; i < First.Count(); ++i)
            {
                Entry A = First._Entrys[i];
                Entry B = Second._Entrys[i];
                if (A.textKey != B.textKey || A.textValue != B.textValue || A.color != B.color)
                {
                    return false;
                }
            }
            return true;
        }

        private void Undo(System.Object sender, System.EventArgs e)
        {
            // Needs at least two steps, so the base step is never removed.
            if (BackUpSteps.Count > 1)
            {
                BackUpSteps.RemoveAt(BackUpSteps.Count - 1);
                // With steps [A, B, C] and current rows C, C is dropped and the grid is moved from
                // a copy of C to B. CurrentLocalization itself isn't reassigned here.
                Grid.DiffBetweenLoclizations(new Localization(CurrentLocalization), BackUpSteps[BackUpSteps.Count - 1]);
            }
        }

        /// <summary>
        /// Lists "All" and the title of every section row, keeping the chosen title when the list
        /// changes.
        /// </summary>
        public void HeadlinePopulate()
        {
            List<string> Titles = new List<string>();
            Titles.Add("All");
            foreach (DataGridViewRow Row in Grid.Rows)
            {
                // A null key counts as "", so it is never a section.
                string TextKey = (Row.Cells[0].Value != null) ? Row.Cells[0].Value.ToString() : "";
                if (TextKey.StartsWith(";"))
                {
                    // The ";" is dropped, so the key ";Menu" gives the title "Menu".
                    Titles.Add(TextKey.Substring(1));
                }
            }

            // The list is rebuilt only when the titles differ in count or at some position, so an
            // unchanged list keeps its selection without raising events.
            bool Changed = Titles.Count != Sections.Items.Count;
            for (int i = 0; !Changed && i < Titles.Count; ++i)
            {
                Changed = !Titles[i].Equals(Sections.Items[i]);
            }
            if (Changed)
            {
                PopulatingSections = true;
                // The old selection is taken before Clear empties the list.
                object Selected = Sections.SelectedItem;
                Sections.Items.Clear();
                Sections.Items.AddRange(Titles.ToArray());
                // An old title that still exists is chosen again. For example, "Menu" in ["All",
                // "Intro", "Menu"] gives index 2. A missing or null title gives -1, which becomes
                // 0 ("All").
                Sections.SelectedIndex = Math.Max(0, Titles.IndexOf((string)Selected));
                PopulatingSections = false;
            }
        }

        private void Sections_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (PopulatingSections)
            {
                return;
            }
            // Index 0 ("All") and -1 (nothing chosen) both show every row.
            if (Sections.SelectedIndex <= 0)
            {
                Grid.ShowAllRows();
            }
            else
            {
                Grid.ShowThisHeadLine((string)Sections.SelectedItem);
            }
        }

        private void SearchBox_KeyDown(System.Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter key press from reaching the text box.
                e.SuppressKeyPress = true;
                Search(false);
            }
        }

        private void Find(System.Object sender, System.EventArgs e)
        {
            Search(false);
        }

        private void FindInShownRows(System.Object sender, System.EventArgs e)
        {
            Search(true);
        }

        /// <summary>
        /// An empty search shows every row; a message that the search returns is shown.
        /// </summary>
        private void Search(bool InShownRows)
        {
            // Stays empty when the search is cleared, so no message box appears.
            string Message = "";
            if (SearchBox.Text == "")
            {
                Grid.ClearSearch();
            }
            else if (SearchMode.SelectedIndex == 3)
            {
                Message = Grid.FindExactKey(SearchBox.Text);
            }
            else if (InShownRows)
            {
                Message = Grid.ReSearch(SearchBox.Text, SearchMode.SelectedIndex);
            }
            else
            {
                Message = Grid.SelectBySearchParametars(SearchBox.Text, SearchMode.SelectedIndex);
            }
            if (Message != "")
            {
                MessageBox.Show(this, Message, "Search");
            }
        }

        public Font getCurrentFont()
        {
            return Grid.DefaultCellStyle.Font;
        }

        private void SelectFont(System.Object sender, System.EventArgs e)
        {
            // The clicked item's index in FontItems is the same index into Grid.Fonts, because
            // both arrays are built in step.
            int Index = Array.IndexOf(FontItems, sender);
            foreach (MenuItem Item in FontItems)
            {
                Item.Checked = Item == sender;
            }
            // Mono raises DefaultCellStyleChanged only when a style object is assigned; the grid
            // then flags its rows to be measured again. Repaint them in the new font.
            DataGridViewCellStyle Style = new DataGridViewCellStyle(Grid.DefaultCellStyle);
            Style.Font = Grid.Fonts[Index];
            Grid.DefaultCellStyle = Style;
            // The full repaint happens only when the flag is set, and it consumes the flag.
            if (ChangeFont)
            {
                ChangeFont = false;
                Grid.Invalidate();
            }
        }

        private void FilterByStatus(System.Object sender, System.EventArgs e)
        {
            MenuItem Item = (MenuItem)sender;
            // Each status item toggles independently, so several can be on at once.
            Item.Checked = !Item.Checked;
            bool AnyChecked = false;
            foreach (MenuItem StatusItem in StatusItems)
            {
                AnyChecked |= StatusItem.Checked;
            }
            if (AnyChecked)
            {
                // Filters on all six flags together. For example, with "PH" and "Inactive" checked
                // the call is SelectByColor(true, false, false, true, false, false, true).
                Grid.SelectByColor(StatusItems[0].Checked, StatusItems[1].Checked, StatusItems[2].Checked, StatusItems[3].Checked, StatusItems[4].Checked, StatusItems[5].Checked, true);
            }
            else
            {
                // Unchecking the last status clears the filters and passes on the original sender
                // and arguments.
                Grid.ClearFilters(sender, e);
            }
        }

        /// <summary>
        /// Shows a spreadsheet in the grid and starts the undo steps afresh.
        /// </summary>
        public void OpenLocalization(string Path)
        {
            // The import runs before the history is cleared, so a read that throws leaves the old
            // history and rows as they were.
            Localization Localization = ExcelExporter.ImportFromExcel(Path);
            // This method adds no step itself.
            BackUpSteps.Clear();
            Grid.SetCurrentLocalization(Localization);
            // Rebuilds the section list for the new rows, keeping the chosen title if it still
            // exists.
            HeadlinePopulate();
        }

        public void SaveLocalization(string Path)
        {
            // Commits a cell still being edited, so its text is included in the saved rows.
            Grid.EndEdit();
            // Saves the grid's rows rather than CurrentLocalization, so edits made since the last
            // undo step are included.
            ExcelExporter.ExportToExcel(Grid.GetCurrentLocalization()._Entrys, Path);
        }

        private void OpenFile(System.Object sender, System.EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.Filter = "XLSX files (*.xlsx)|*.xlsx";
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                OpenLocalization(Dialog.FileName);
            }
        }

        private void SaveFile(System.Object sender, System.EventArgs e)
        {
            SaveFileDialog Dialog = new SaveFileDialog();
            Dialog.Filter = "XLSX files (*.xlsx)|*.xlsx";
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                SaveLocalization(Dialog.FileName);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The grid is flagged before the base raises the FormClosed event.
            Grid.FormClosed = true;
            base.OnFormClosed(e);
        }
    }
}

/*
 * Drives the LocalizationGridView inside an Editor through menus and reflected input. It covers
 * typing, duplicate-key errors, insert and delete, clipboard copy, cut and paste, Alt+Enter,
 * status colours, undo, search, sections, spell checking, right-drag fill, Excel export, font size
 * and the word-count header. Protected handlers are called by reflection, and OnRowHeader and
 * Invoke aim mouse events at a cell's display rectangle. Because dialogs and popup menus block the
 * test thread, a Forms Timer answers the insert dialog and a background thread closes menus.
 * WaitForWordCount pumps messages while the background count runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Localization_Editor;
using Xunit;

public class GridTests
{
    private static Entry Row(Color Color, string Key, string Text)
    {
        // Entries hold colours as their Helper.ToHex text.
        return new Entry(Helper.ToHex(Color), Key, Text);
    }

    [Fact]
    public void StartHostsOneGridAndClosingEndsIt()
    {
        // Editor is shown directly, without EditorSession, so the test can close it itself and
        // then check the grid's FormClosed flag.
        Editor Editor = new Editor();
        Editor.Show();
        LocalizationGridView Grid = Editor.Controls.OfType<LocalizationGridView>().Single();
        // The grid sits at (12, 38) and lies wholly inside the client area.
        Assert.Equal(new Point(12, 38), Grid.Location);
        Assert.True(Editor.ClientRectangle.Contains(Grid.Bounds));
        Editor.Close();
        Assert.True(Grid.FormClosed);
    }

    [Fact]
    public void TypingKeyReplacesSpacesMarksPhAndCountsWords()
    {
        using (EditorSession Session = new EditorSession())
        {
            // The space in the key becomes an underscore, a new row gets COLOR_PH, and the text
            // column header reads "Word count: 0/3" for the three-word text.
            Session.Type(0, 0, "menu start");
            Session.Type(1, 0, "Start the game");
            Assert.Equal("menu_start", Session.Key(0));
            Assert.Equal(Helper.COLOR_PH, Session.Grid.Rows[0].DefaultCellStyle.BackColor);
            Assert.Contains("Word count: 0/3", (string)Session.Grid.Columns[1].HeaderCell.Value);
            Assert.Equal("menu_start", Session.Editor.CurrentLocalization._Entrys[0].textKey);
        }
    }

    [Fact]
    public void DuplicateKeysListTheirRows()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_CLEAR, "A", "a"), Row(Helper.COLOR_CLEAR, "B", "b"), Row(Helper.COLOR_CLEAR, "C", "c")))
        {
            // Typing A into row 2 repeats row 0's key. Both cells then list the clashing rows
            // 1-based, 1 and 3, each on its own line; B keeps no error.
            Session.Type(0, 2, "A");
            string Expected = "Duplicate text keys:" + Environment.NewLine + "1" + Environment.NewLine + "3";
            Assert.Equal(Expected, Session.Grid[0, 0].ErrorText);
            Assert.Equal(Expected, Session.Grid[0, 2].ErrorText);
            Assert.Equal("", Session.Grid[0, 1].ErrorText);
        }
    }

    [Fact]
    public void InsertMenuTakesNumberOrOneRow()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_PH, "B", "b")))
        {
            // The timer handler reads Input when it fires, so reassigning it before each Insert
            // click sets the answer for that dialog.
            string Input = "3";
            // The modal insert dialog blocks ClickContextMenu, so a Forms Timer on the same
            // message loop fills the field every 50 ms. Setting DialogResult to OK then closes the
            // dialog.
            Timer Answer = new Timer();
            Answer.Interval = 50;
            Answer.Tick += (Sender, Args) =>
            {
                InsertForm Form = Application.OpenForms.OfType<InsertForm>().FirstOrDefault();
                if (Form != null && Form.Visible)
                {
                    Form.InputField.Text = Input;
                    Form.DialogResult = DialogResult.OK;
                }
            };
            Answer.Start();
            Session.ClickContextMenu("Insert");
            // Answering 3 inserts three blank entries at index 1, between A and B.
            Assert.Equal(new[] { "A", "", "", "", "B" }, Session.Grid.GetCurrentLocalization()._Entrys.Select(e => e.textKey));
            Input = "abc";
            // A non-numeric answer still inserts one row, giving six entries, and inserted rows
            // are COLOR_CLEAR.
            Session.ClickContextMenu("Insert");
            Assert.Equal(6, Session.Grid.GetCurrentLocalization().Count());
            Assert.Equal(Helper.COLOR_CLEAR, Session.Grid.Rows[1].DefaultCellStyle.BackColor);
            Session.Grid.CurrentCell = Session.Grid[0, 1];
            object[] AltW = { new Message(), Keys.W | Keys.Alt };
            // ProcessCmdKey is protected, so Alt+W is sent by reflection with an empty Message
            // while row 1 is current.
            typeof(LocalizationGridView).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Session.Grid, AltW);
            Input = "10001";
            Session.ClickContextMenu("Insert");
            Answer.Stop();
            // After inserting 10001 rows the grid holds 10007, so index 10006 is the last row.
            // Typing a key there still turns the space into an underscore.
            Session.Type(0, 10006, "LAST KEY");
            Assert.Equal("LAST_KEY", Session.Key(10006));
        }
    }

    [Fact]
    public void DeleteMenuAndDoubleClickOnHeader()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_PH, "B", "b"), Row(Helper.COLOR_PH, "C", "c")))
        {
            Control ShownOn = null;
            // The handler records which control the menu opened on, proving a right-click on a row
            // header raises the grid's own menu.
            Session.ContextMenu().Popup += (Sender, Args) => ShownOn = Session.ContextMenu().SourceControl;
            // The popup blocks OnMouseUp until it closes, so the closer thread must be started
            // before the click.
            CloseMenuLater(Session);
            OnRowHeader(Session.Grid, "OnMouseUp", MouseButtons.Right, 1);
            Assert.Same(Session.Grid, ShownOn);
            // Delete removes the right-clicked row B.
            Session.ClickContextMenu("Delete");
            Assert.Equal(new[] { "A", "C" }, Session.VisibleKeys());
            // The header count is done in the background, so messages are pumped before reading
            // it; with B gone the total is 2 words.
            WaitForWordCount();
            Assert.Matches(@"Word count: \d+/2\b", (string)Session.Grid.Columns[1].HeaderCell.Value);

            // Double-clicking row 0's header inserts a blank row after it, giving A, blank, C.
            OnRowHeader(Session.Grid, "OnMouseDoubleClick", MouseButtons.Left, 0);
            Assert.Equal(new[] { "A", "", "C" }, Session.VisibleKeys());
        }
    }

    [Fact]
    public void CopyPasteKeepsMultiLineValuesAndPasteInsertCarriesColours()
    {
        // The quote and line break make copying wrap the value in quotes and double the inner
        // ones, as the expected clipboard text shows.
        string MultiLine = "Say \"hi\"" + Environment.NewLine + "twice";
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_LORVOZA, "A", MultiLine), Row(Helper.COLOR_GDD, "B", "b"), Row(Helper.COLOR_PH, "C", "c")))
        {
            OnRowHeader(Session.Grid, "OnMouseDown", MouseButtons.Left, 0);
            Session.SelectRows(0, 1);
            Session.Grid.CopyDataFromCells();
            // Rows are written as key, tab, value, joined by newlines.
            Assert.Equal("A\t\"Say \"\"hi\"\"" + Environment.NewLine + "twice\"" + Environment.NewLine + "B\tb", Clipboard.GetText());

            Session.Grid.ClearSelection();
            Session.Grid.CurrentCell = Session.Grid[0, 2];
            // With row 2 current, InsertPaste adds the copied rows at 3 and 4. The multi-line text
            // comes back unquoted and each row keeps its original colour.
            Session.Grid.InsertPaste();
            List<Entry> Entrys = Session.Grid.GetCurrentLocalization()._Entrys;
            Assert.Equal(new[] { "A", "B", "C", "A", "B" }, Entrys.Select(e => e.textKey));
            Assert.Equal(MultiLine, Entrys[3].textValue);
            Assert.Equal(Helper.ToHex(Helper.COLOR_LORVOZA), Entrys[3].color);
            Assert.Equal(Helper.ToHex(Helper.COLOR_GDD), Entrys[4].color);

            OnRowHeader(Session.Grid, "OnMouseDown", MouseButtons.Left, 1);
            Session.SelectRows(1);
            // Cut removes row 1 (B), leaving A, C, A, B; pasting onto row 3 leaves its text b.
            Session.Grid.CutDataFromCells();
            Session.Grid.CurrentCell = Session.Grid[0, 3];
            Session.Grid.PasteDataFromClipBoard();
            Assert.Equal(new[] { "A", "C", "A", "B" }, Session.VisibleKeys());
            Assert.Equal("b", Session.Grid[1, 3].Value);

            Rectangle KeyCell = Session.Grid.GetCellDisplayRectangle(0, 3, false);
            // After a click inside a key cell, copying the single current value cell puts only
            // that cell's text on the clipboard.
            Invoke(Session.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, KeyCell.X + 5, KeyCell.Y + 5, 0));
            Session.Grid.CurrentCell = Session.Grid[1, 3];
            Session.Grid.CopyDataFromCells();
            Assert.Equal("b", Clipboard.GetText());
        }
    }

    [Fact]
    public void AltEnterAddsLineBreakWhileEditing()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "first")))
        {
            Session.Grid.CurrentCell = Session.Grid[1, 0];
            Session.Grid.BeginEdit(false);
            Message Key = new Message();
            object[] Args = { Key, Keys.Enter | Keys.Alt };
            // Alt+Enter during an edit inserts a line break at the caret, so text typed next lands
            // on a new line of the same cell.
            typeof(LocalizationGridView).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Session.Grid, Args);
            ((TextBox)Session.Grid.EditingControl).SelectedText = "second";
            Session.Grid.EndEdit();
            Assert.Equal("first" + Environment.NewLine + "second", Session.Grid[1, 0].Value);
        }
    }

    [Fact]
    public void StatusColoursFromContextMenu()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_PH, ";Section", "")))
        {
            Session.SelectRows(0, 1);
            // Both selected rows are set to Inactive, but the ';Section' row shows COLOR_BLACK:
            // section rows keep their own colour.
            Session.ClickContextMenu("Inactive");
            Assert.Equal(Helper.COLOR_INACTIVE, Session.Grid.Rows[0].DefaultCellStyle.BackColor);
            Assert.Equal(Helper.COLOR_BLACK, Session.Grid.Rows[1].DefaultCellStyle.BackColor);
            Session.ClickContextMenu("Clear");
            // Clear writes COLOR_CLEAR's hex into the entry itself, not only into the row style.
            Assert.Equal(Helper.ToHex(Helper.COLOR_CLEAR), Session.Editor.CurrentLocalization._Entrys[0].color);
        }
    }

    [Fact]
    public void UndoGoesBackThroughEditInsertAndDelete()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_GDD, "B", "b")))
        {
            // Three actions happen in order: row 0's text is edited, NEW is inserted at index 1
            // with COLOR_PH, and row 2 (B) is deleted. Each Undo reverses the latest: B returns at
            // index 2 with COLOR_GDD, then NEW goes, then row 0 reads a again.
            Session.Type(1, 0, "changed");
            Session.Grid.EnteringValues = true;
            Session.Grid.InserRow(1, "NEW", "new", Helper.COLOR_PH);
            Session.Grid.EnteringValues = false;
            Session.SelectRows(2);
            Session.ClickContextMenu("Delete");
            Assert.Equal(new[] { "A", "NEW" }, Session.VisibleKeys());

            Session.ClickMenu("Edit", "Undo");
            Assert.Equal(new[] { "A", "NEW", "B" }, Session.VisibleKeys());
            Assert.Equal(Helper.COLOR_GDD, Session.Grid.Rows[2].DefaultCellStyle.BackColor);
            Session.ClickMenu("Edit", "Undo");
            Assert.Equal(new[] { "A", "B" }, Session.VisibleKeys());
            Session.ClickMenu("Edit", "Undo");
            Assert.Equal("a", Session.Grid[1, 0].Value);
            // Two entries remain, so undo leaves nothing extra in the editor's localization.
            Assert.Equal(2, Session.Editor.CurrentLocalization.Count());
        }
    }

    [Fact]
    public void SearchModesHideOnSearchAndShownRows()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "MENU_START", "Start"), Row(Helper.COLOR_PH, "MENU_QUIT", "Quit game"), Row(Helper.COLOR_PH, "GAME_OVER", "Game over")))
        {
            // With HideOnSearch on, non-matching rows are hidden, and "menu" matches MENU_START
            // and MENU_QUIT regardless of case.
            Session.Editor.HideOnSearch = true;
            Assert.Equal("", Session.Grid.SelectBySearchParametars("menu", 0));
            Assert.Equal(new[] { "MENU_START", "MENU_QUIT" }, Session.VisibleKeys());
            // ReSearch filters only rows the previous search left shown, so GAME_OVER stays hidden
            // despite holding "Game".
            Session.Grid.ReSearch("game", 1);
            Assert.Equal(new[] { "MENU_QUIT" }, Session.VisibleKeys());
            Session.Grid.ClearSearch();
            Session.Grid.SelectBySearchParametars("game", 2);
            Assert.Equal(new[] { "MENU_QUIT", "GAME_OVER" }, Session.VisibleKeys());
            // FindExactKey matches menu_start to MENU_START ignoring case and shows only that row.
            Session.Grid.FindExactKey("menu_start");
            Assert.Equal(new[] { "MENU_START" }, Session.VisibleKeys());

            Session.Grid.ClearSearch();
            Session.Editor.HideOnSearch = false;
            // With HideOnSearch off, searching hides nothing and all three rows stay visible.
            Session.Grid.SelectBySearchParametars("over", 1);
            Assert.Equal(3, Session.VisibleKeys().Count);
        }
    }

    [Fact]
    public void SectionsAreListedAndShownOneAtATime()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_BLACK, ";Menu", ""), Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_BLACK, ";Game", ""), Row(Helper.COLOR_PH, "B", "b")))
        {
            ComboBox Sections = (ComboBox)Session.Editor.Controls.Find("Sections", true).Single();
            Assert.Equal(new[] { "All", "Menu", "Game" }, Sections.Items.Cast<string>());
            // Index 2 shows the ;Game row and the entries after it up to the next section.
            Sections.SelectedIndex = 2;
            Assert.Equal(new[] { ";Game", "B" }, Session.VisibleKeys());
            // Editing a row of the shown section must not reset the selector to All.
            Session.Type(1, 3, "bb");
            Assert.Equal("Game", Sections.SelectedItem);
            Sections.SelectedIndex = 0;
            Assert.Equal(4, Session.VisibleKeys().Count);
        }
    }

    [Fact]
    public void SpellCheckFlagsSuggestsAndAcceptsAddedWord()
    {
        string UserDictionary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.dic");
        // Words added by earlier runs would hide the misspelling, so user.dic is removed first.
        File.Delete(UserDictionary);
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "The quick brwn fox"), Row(Helper.COLOR_PH, ";Notes", "brwn"), Row(Helper.COLOR_PH, "B", "The quick fox")))
        {
            Assert.True(Editor._spellChecker.enabled);
            // brwn is flagged in row 0 but not in the ';Notes' row, so section rows are skipped.
            // The correct row 2 has no error, making the misspelled count 1.
            Assert.NotEqual("", Session.Grid[1, 0].ErrorText);
            Assert.Equal("", Session.Grid[1, 1].ErrorText);
            Assert.Equal("", Session.Grid[1, 2].ErrorText);
            Assert.Equal(1, Editor._spellChecker.getMisspelledWordsCount());
            Assert.Contains("Misspelled word count: 1", (string)Session.Grid.Columns[1].HeaderCell.Value);
            // GetSuggestions maps each misspelt word in the text to its suggestions, and returns
            // null when there is none.
            Assert.Contains("brown", Editor._spellChecker.GetSuggestions("brwn fox")["brwn"]);
            Assert.Null(Editor._spellChecker.GetSuggestions("quick fox"));

            // After adding the word and reloading, row 0's error clears and the word appears in
            // user.dic.
            Editor._spellChecker.AddWordToDictionary("brwn");
            Editor._spellChecker.Reload();
            Assert.Equal("", Session.Grid[1, 0].ErrorText);
            Assert.Contains("brwn", File.ReadAllLines(UserDictionary));
        }
        File.Delete(UserDictionary);
    }

    [Fact]
    public void SuggestionReplacesTheWord()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a qick fo(x")))
        {
            MenuItem Spelling = SpellingMenuFor(Session, 1, 0);
            // Each word item holds its suggestions as children, and clicking one replaces that
            // word in the cell.
            Spelling.MenuItems.Cast<MenuItem>().Single(m => m.Text == "qick").MenuItems.Cast<MenuItem>().First(m => m.Text == "quick").PerformClick();
            // fo(x, with a bracket inside, is still replaced in place, so the text ends as "a
            // quick fox".
            Spelling.MenuItems.Cast<MenuItem>().Single(m => m.Text == "fo(x").MenuItems.Cast<MenuItem>().First(m => m.Text == "fox").PerformClick();
            Assert.Equal("a quick fox", Session.Grid[1, 0].Value);
        }
    }

    /// <summary>
    /// Releases the right mouse button on a cell, which builds the spelling suggestions and shows
    /// the context menu.
    /// </summary>
    public static MenuItem SpellingMenuFor(EditorSession Session, int Column, int Row)
    {
        // Started before the click because the menu OnCellMouseUp opens would otherwise block this
        // call.
        CloseMenuLater(Session);
        Session.Grid.CurrentCell = Session.Grid[Column, Row];
        typeof(LocalizationGridView).GetMethod("OnCellMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Session.Grid, new object[] { new DataGridViewCellMouseEventArgs(Column, Row, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)) });
        // The spelling menu is the first item of the grid's context menu.
        return Session.ContextMenu().MenuItems[0];
    }

    /// <summary>
    /// A second thread closes the context menu, once shown, through the form's message loop.
    /// </summary>
    private static void CloseMenuLater(EditorSession Session)
    {
        ContextMenu Menu = Session.ContextMenu();
        System.Threading.Thread Closer = new System.Threading.Thread(() =>
        {
            // One second lets the menu open before Hide is queued with BeginInvoke onto the form's
            // thread, the thread that owns the menu.
            System.Threading.Thread.Sleep(1000);
            Session.Editor.BeginInvoke(new Action(() =>
            {
                typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Menu, null);
            }));
        });
        Closer.Start();
    }

    [Fact]
    public void RightDragFillNumbersTheColumn()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "KEY_07", "a"), Row(Helper.COLOR_PH, "X", "b"), Row(Helper.COLOR_PH, "Y", "c"), Row(Helper.COLOR_PH, "Z", "d")))
        {
            // Right-dragging from KEY_07 down the key column to row 3 numbers the rows below it,
            // keeping two digits: KEY_08, KEY_09, KEY_10. The keys are sorted before comparing.
            Rectangle First = Session.Grid.GetCellDisplayRectangle(0, 0, false);
            Rectangle Last = Session.Grid.GetCellDisplayRectangle(0, 3, false);
            Invoke(Session.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, First.X + 5, First.Y + 5, 0));
            Invoke(Session.Grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, Last.X + 5, Last.Y + 5, 0));
            Invoke(Session.Grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, Last.X + 5, Last.Y + 5, 0));
            Assert.Equal(new[] { "KEY_07", "KEY_08", "KEY_09", "KEY_10" }, Session.VisibleKeys().OrderBy(k => k));

            // A right-drag that starts on a row header selects no cells.
            OnRowHeader(Session.Grid, "OnMouseDown", MouseButtons.Right, 3);
            Invoke(Session.Grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, First.X + 5, First.Y + 5, 0));
            Assert.Empty(Session.Grid.SelectedCells);

            // A blank row goes in at index 4. Right-dragging from its empty value cell up to row 3
            // fills row 3's text with the empty value.
            Session.Grid.InsertRows(4, 1);
            Rectangle Empty = Session.Grid.GetCellDisplayRectangle(1, 4, false);
            Rectangle Above = Session.Grid.GetCellDisplayRectangle(1, 3, false);
            Invoke(Session.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, Empty.X + 5, Empty.Y + 5, 0));
            Invoke(Session.Grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, Above.X + 5, Above.Y + 5, 0));
            Invoke(Session.Grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, Above.X + 5, Above.Y + 5, 0));
            Assert.Equal("", Session.Grid[1, 3].Value);
        }
    }

    private static void OnRowHeader(LocalizationGridView Grid, string Method, MouseButtons Button, int Row)
    {
        // Column -1 is the row-header column, and 5 pixels inside its rectangle lands the event on
        // that row's header.
        Rectangle Header = Grid.GetCellDisplayRectangle(-1, Row, false);
        Invoke(Grid, Method, new MouseEventArgs(Button, 1, Header.X + 5, Header.Y + 5, 0));
    }

    private static void Invoke(LocalizationGridView Grid, string Method, MouseEventArgs Args)
    {
        // The mouse handlers are protected members of Control, so they are looked up there and
        // invoked on the grid.
        typeof(Control).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid, new object[] { Args });
    }

    [Fact]
    public void ExportWritesSelectedRowsWithColours()
    {
        string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_LORVOZA, "A", "a"), Row(Helper.COLOR_GDD, "B", "b"), Row(Helper.COLOR_PH, "C", "c")))
        {
            // Rows are selected as 2 then 1, yet the sheet lists B then C, so the export follows
            // grid order. C's PH fill sits on its value cell, and row 3 is empty because A was not
            // selected.
            Session.SelectRows(2, 1);
            Session.Grid.ExportRowsToExport(Path);
        }
        using (XLWorkbook Workbook = new XLWorkbook(Path))
        {
            IXLWorksheet Sheet = Workbook.Worksheet(1);
            Assert.Equal("B", Sheet.Cell(1, 1).GetString());
            Assert.Equal("b", Sheet.Cell(1, 2).GetString());
            Assert.Equal("C", Sheet.Cell(2, 1).GetString());
            Assert.Equal(Helper.ToHex(Helper.COLOR_PH), Helper.ToHex(Sheet.Cell(2, 2).Style.Fill.BackgroundColor.Color));
            Assert.True(Sheet.Cell(3, 1).IsEmpty());
        }
        File.Delete(Path);
    }

    [Fact]
    public void FontSizeFromViewMenuAndRowsFitTheirLines()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "a"), Row(Helper.COLOR_PH, "B", "one\ntwo\nthree")))
        {
            // Refresh lays out rows, so the three-line row must be more than twice as tall as the
            // one-line row.
            Session.Grid.Refresh();
            int Height = Session.Grid.Rows[0].Height;
            Assert.True(Session.Grid.Rows[1].Height > 2 * Height);
            // Font size 16 makes Fonts[1] the grid's default cell font, and rows grow taller.
            Session.ClickMenu("View", "Font size 16");
            Assert.Equal(16, Session.Editor.getCurrentFont().Size);
            Assert.Same(Session.Grid.Fonts[1], Session.Grid.DefaultCellStyle.Font);
            Session.Grid.Refresh();
            Assert.True(Session.Grid.Rows[0].Height > Height);
        }
    }

    [Fact]
    public void HeaderPaintsWordCountOfCurrentSelection()
    {
        using (EditorSession Session = new EditorSession(Row(Helper.COLOR_PH, "A", "one two three"), Row(Helper.COLOR_PH, "B", "four")))
        {
            string Painted = "";
            // The header's painted text is captured at row -1, column 1. Making row 0 current and
            // letting the count run gives 3 words for "one two three".
            Session.Grid.CellPainting += (Sender, Args) =>
            {
                if (Args.RowIndex == -1 && Args.ColumnIndex == 1)
                {
                    Painted = Convert.ToString(Args.Value);
                }
            };
            Session.Grid.CurrentCell = Session.Grid[1, 0];
            WaitForWordCount();
            Assert.Contains("Word count: 3/", Painted);
        }
    }

    /// <summary>
    /// Runs the message loop while the grid's counting thread, which looks once a second, counts.
    /// </summary>
    private static void WaitForWordCount()
    {
        // 1.5 s gives the once-a-second count a margin, and DoEvents keeps messages flowing
        // instead of blocking the UI thread.
        DateTime End = DateTime.Now.AddSeconds(1.5);
        while (DateTime.Now < End)
        {
            Application.DoEvents();
        }
    }
}

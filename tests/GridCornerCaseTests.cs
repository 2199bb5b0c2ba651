/*
 * Covers edge cases of the grid: a misspelt word with no suggestions, a key edit that changes
 * nothing, and Escape while editing. It also covers colour filtering next to the new-entry row and
 * hidden rows, blank inserted rows, undo of the very first typed row, and inserting a list of
 * entries mid-grid. Each test opens its own EditorSession with one or two entries and drives the
 * grid directly or through its menus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Localization_Editor;
using Xunit;

public class GridCornerCaseTests
{
    [Fact]
    public void WordWithoutSuggestionsCanBeAdded()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_PH), "A", "a qzxjvqk fox")))
        {
            // The premise is checked first: the spell checker has no suggestion at all for this
            // word.
            Assert.Empty(Editor._spellChecker.GetSuggestions("qzxjvqk")["qzxjvqk"]);
            MenuItem Word = GridTests.SpellingMenuFor(Session, 1, 0).MenuItems.Cast<MenuItem>().Single(m => m.Text == "qzxjvqk");
            Word.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Add word to dictionary").PerformClick();
            Assert.Equal("", Session.Grid[1, 0].ErrorText);
        }
        // Adding the word writes user.dic beside the test binaries; deleting it keeps the word out
        // of later spell-check tests.
        System.IO.File.Delete(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "user.dic"));
    }

    [Fact]
    public void KeyEditKeepsStatusUnlessTheKeyChanges()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_LORVOZA), "A", "a")))
        {
            // Entering and leaving edit mode without typing must not count as a key change, so the
            // row keeps COLOR_LORVOZA; only the typed new key turns it to COLOR_PH.
            Session.Grid.CurrentCell = Session.Grid[0, 0];
            Session.Grid.BeginEdit(true);
            Session.Grid.EndEdit();
            Assert.Equal(Helper.COLOR_LORVOZA, Session.Grid.Rows[0].DefaultCellStyle.BackColor);
            Session.Type(0, 0, "B");
            Assert.Equal(Helper.COLOR_PH, Session.Grid.Rows[0].DefaultCellStyle.BackColor);
        }
    }

    [Fact]
    public void EscapeGivesTheKeyboardBackToTheGrid()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_PH), "A", "a")))
        {
            Session.Grid.CurrentCell = Session.Grid[1, 0];
            Session.Grid.BeginEdit(true);
            Session.Grid.EditingControl.Focus();
            // ProcessDialogKey is protected, so Escape is delivered through reflection. Afterwards
            // edit mode is over and the grid itself, not the editing TextBox, is the form's active
            // control.
            typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Session.Grid.EditingControl, new object[] { Keys.Escape });
            Assert.False(Session.Grid.IsCurrentCellInEditMode);
            Assert.Same(Session.Grid, Session.Editor.ActiveControl);
        }
    }

    [Fact]
    public void ColourFilterLeavesNewRowAndHiddenRowsAlone()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_PH), "A", "a"), new Entry(Helper.ToHex(Helper.COLOR_GDD), "B", "b")))
        {
            // B is hidden beforehand and the filter checks only the third colour flag. A is
            // filtered out, hidden B is not brought back, and the new-entry row at index 2 stays
            // visible.
            Session.Grid.Rows[1].Visible = false;
            Session.Grid.SelectByColor(false, false, true, false, false, false, false);
            Assert.Empty(Session.VisibleKeys());
            Assert.True(Session.Grid.Rows[2].Visible);
        }
    }

    [Fact]
    public void BlankInsertedRowsDoNotStopFilterOrExactSearch()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_PH), "A", "a"), new Entry(Helper.ToHex(Helper.COLOR_PH), "B", "b")))
        {
            // Two blank rows go in at index 1, between A and B. Filtering by only the last two
            // colour flags shows just those blanks. FindExactKey("b") still reaches B past them,
            // returns an empty string and shows only B, so the match ignores case.
            Session.Grid.InsertRows(1, 2);
            Session.Grid.SelectByColor(false, false, false, false, false, true, true);
            Assert.Equal(new[] { "", "" }, Session.VisibleKeys());
            Assert.Equal("", Session.Grid.FindExactKey("b"));
            Assert.Equal(new[] { "B" }, Session.VisibleKeys());
        }
    }

    [Fact]
    public void UndoOfFirstTypedRowEmptiesTheGrid()
    {
        using (EditorSession Session = new EditorSession())
        {
            // Typing into an empty grid creates the first entry; one Undo removes that entry
            // entirely, not just its text.
            Session.Type(0, 0, "FIRST");
            Assert.Equal(1, Session.Grid.GetCurrentLocalization().Count());
            Session.ClickMenu("Edit", "Undo");
            Assert.Equal(0, Session.Grid.GetCurrentLocalization().Count());
        }
    }

    [Fact]
    public void InsertRowsPutsEntriesInOrderWithColours()
    {
        using (EditorSession Session = new EditorSession(new Entry(Helper.ToHex(Helper.COLOR_PH), "A", "a"), new Entry(Helper.ToHex(Helper.COLOR_PH), "D", "d")))
        {
            // The list goes in at index 1 in its own order, giving A, B, C, D, and each inserted
            // row keeps its own colour.
            Session.Grid.InsertRows(1, new List<Entry> { new Entry(Helper.ToHex(Helper.COLOR_GDD), "B", "b"), new Entry(Helper.ToHex(Helper.COLOR_INACTIVE), "C", "c") });
            Assert.Equal(new[] { "A", "B", "C", "D" }, Session.VisibleKeys());
            Assert.Equal(Helper.COLOR_GDD, Session.Grid.Rows[1].DefaultCellStyle.BackColor);
            Assert.Equal(Helper.COLOR_INACTIVE, Session.Grid.Rows[2].DefaultCellStyle.BackColor);
        }
    }
}

/*
 * Round-trips localization entries through .xlsx files and checks what the editor then shows. A
 * sample list is exported to a temporary workbook and opened in an editor session, and the test
 * compares rows, row colours, the section list and the entry count. A second test saves typed
 * changes and reopens the file. A third toggles statuses on the Filter menu. Each test gets a
 * fresh temp file name and deletes the file after its session is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Localization_Editor;
using Xunit;

public class FileTests
{
    /// <summary>
    /// Covers each case the tests look at: a section row whose key starts with ';', a value holding
    /// a line break, several status colours, and one entry with an empty colour string.
    /// </summary>
    private static List<Entry> Sample()
    {
        return new List<Entry>
        {
            new Entry(Helper.ToHex(Helper.COLOR_BLACK), ";Menu", ""),
            new Entry(Helper.ToHex(Helper.COLOR_LORVOZA), "MENU_START", "Start" + Environment.NewLine + "the game"),
            new Entry(Helper.ToHex(Helper.COLOR_PH), "MENU_QUIT", "Quit"),
            new Entry(Helper.ToHex(Helper.COLOR_INACTIVE), "MENU_OLD", "Old"),
            new Entry("", "MENU_NEW", "New"),
        };
    }

    [Fact]
    public void OpenShowsRowsColoursAndSections()
    {
        // A GUID file name keeps runs from opening each other's workbook.
        string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        ExcelExporter.ExportToExcel(Sample(), Path);
        using (EditorSession Session = new EditorSession())
        {
            Session.Editor.OpenLocalization(Path);
            Assert.Equal(new[] { ";Menu", "MENU_START", "MENU_QUIT", "MENU_OLD", "MENU_NEW" }, Session.VisibleKeys());
            // The section row shows black with white text, and row 4, saved with an empty colour,
            // opens as COLOR_CLEAR.
            Assert.Equal(Helper.COLOR_BLACK, Session.Grid.Rows[0].DefaultCellStyle.BackColor);
            Assert.Equal(Helper.COLOR_TEXT_WHITE, Session.Grid.Rows[0].DefaultCellStyle.ForeColor);
            Assert.Equal(Helper.COLOR_LORVOZA, Session.Grid.Rows[1].DefaultCellStyle.BackColor);
            Assert.Equal(Helper.COLOR_CLEAR, Session.Grid.Rows[4].DefaultCellStyle.BackColor);
            Assert.Equal("Start" + Environment.NewLine + "the game", Session.Grid[1, 1].Value);
            Assert.Equal(5, Session.Editor.CurrentLocalization.Count());
            ComboBox Sections = (ComboBox)Session.Editor.Controls.Find("Sections", true).Single();
            // The section combo lists All first, then each section key without its semicolon.
            Assert.Equal(new[] { "All", "Menu" }, Sections.Items.Cast<string>());
        }
        File.Delete(Path);
    }

    [Fact]
    public void SaveThenOpenGivesTheSameEntries()
    {
        string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        using (EditorSession Session = new EditorSession(Sample().ToArray()))
        {
            Session.Type(1, 2, "Quit now");
            Session.Editor.SaveLocalization(Path);
            // Saved is read back after saving, so the typed "Quit now" is part of the comparison.
            List<Entry> Saved = Session.Grid.GetCurrentLocalization()._Entrys;
            // Emptying the grid first proves the reopened entries come from the file.
            Session.Grid.SetCurrentLocalization(new Localization());
            Session.Editor.OpenLocalization(Path);
            List<Entry> Opened = Session.Grid.GetCurrentLocalization()._Entrys;
            // Joining key, text and colour with '|' compares whole entries in order in one
            // assertion.
            Assert.Equal(Saved.Select(e => e.textKey + "|" + e.textValue + "|" + e.color), Opened.Select(e => e.textKey + "|" + e.textValue + "|" + e.color));
            Assert.Equal("Quit now", Opened[2].textValue);
        }
        File.Delete(Path);
    }

    [Fact]
    public void FilterShowsCheckedStatusesAndSections()
    {
        using (EditorSession Session = new EditorSession(Sample().ToArray()))
        {
            // PH leaves MENU_QUIT plus the section row; checking Inactive then adds MENU_OLD
            // instead of replacing the first choice.
            Session.ClickMenu("Filter", "PH");
            Assert.Equal(new[] { ";Menu", "MENU_QUIT" }, Session.VisibleKeys());
            Session.ClickMenu("Filter", "Inactive");
            Assert.Equal(new[] { ";Menu", "MENU_QUIT", "MENU_OLD" }, Session.VisibleKeys());
            Session.ClickContextMenu("Clear Filters");
            Assert.Equal(5, Session.VisibleKeys().Count);
        }
    }
}

/*
 * Drives a real Editor in xUnit tests. The constructor shows the form, finds its single grid and
 * loads any given entries, and the helpers type into cells, select rows, read keys and click menu
 * items by their text. The assembly attribute makes every test in the assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Localization_Editor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An Editor shown as Program shows it, with its grid; disposing closes it, which ends the grid's
/// word counting thread.
/// </summary>
public class EditorSession : IDisposable
{
    public Editor Editor;
    public LocalizationGridView Grid;

    public EditorSession(params Entry[] Entrys)
    {
        Editor = new Editor();
        Editor.Show();
        // Single throws unless there is exactly one grid.
        Grid = Editor.Controls.OfType<LocalizationGridView>().Single();
        if (Entrys.Length > 0)
        {
            // With no entries the grid keeps its starting rows.
            Grid.SetCurrentLocalization(new Localization(Entrys.ToList()));
        }
        Application.DoEvents();
    }

    public void Type(int Column, int Row, string Text)
    {
        Grid.CurrentCell = Grid[Column, Row];
        Grid.BeginEdit(true);
        Grid.EditingControl.Text = Text;
        // EndEdit commits the typed text as a user edit would.
        Grid.EndEdit();
    }

    public void SelectRows(params int[] Rows)
    {
        Grid.ClearSelection();
        // Rows must not be empty. The current cell is moved first, after the selection is cleared,
        // and only then are the listed rows selected.
        Grid.CurrentCell = Grid[0, Rows[0]];
        foreach (int Row in Rows)
        {
            Grid.Rows[Row].Selected = true;
        }
    }

    public string Key(int Row)
    {
        return Convert.ToString(Grid[0, Row].Value);
    }

    public List<string> VisibleKeys()
    {
        return Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && r.Visible).Select(r => Convert.ToString(r.Cells[0].Value)).ToList();
    }

    public void ClickMenu(string Menu, string Item)
    {
        Editor.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == Menu).MenuItems.Cast<MenuItem>().Single(m => m.Text == Item).PerformClick();
    }

    public ContextMenu ContextMenu()
    {
        // Reads the private RightClickMenu field by reflection, so renaming that field breaks
        // these tests.
        return (ContextMenu)typeof(LocalizationGridView).GetField("RightClickMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Grid);
    }

    public void ClickContextMenu(string Item)
    {
        ContextMenu().MenuItems.Cast<MenuItem>().Single(m => m.Text == Item).PerformClick();
    }

    public void Dispose()
    {
        // Flags the grid before closing, as Editor.OnFormClosed also does.
        Grid.FormClosed = true;
        Editor.Close();
        Editor.Dispose();
    }
}

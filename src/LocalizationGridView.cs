/*
 * A two-column DataGridView for editing localization entries: each row holds a text key and a text
 * value, and the row's back color records its status. Keys starting with ";" are treated as
 * comment rows and drawn black. SetCurrentLocalization fills the grid from a Localization and
 * GetCurrentLocalization reads it back. Edits, pastes, inserts and deletes go through grid events
 * that end in MarkAllDuplicates and the parent Editor's AddBackUpStep. Batch operations hold
 * EnteringValues true so row events skip that step, and setting it back to false runs it once.
 * Cells are painted by hand with spelling underlines, a background thread refreshes the word count
 * in the value header, and several overrides adjust Mono's event behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using NHunspell;
using System.Collections;


namespace Localization_Editor
{
    public class LocalizationGridView : DataGridView
    {
        /// <summary>
        /// Brushes made once from Helper colors; painting uses TextBlackBrush for row numbers and
        /// the two clear brushes for the new row, while data rows paint with brushes made from each
        /// row's own style.
        /// </summary>
        private Brush TextBlackBrush = new SolidBrush(Helper.COLOR_TEXT_BLACK);
        private Brush TextWhiteBrush = new SolidBrush(Helper.COLOR_TEXT_WHITE);
        private Brush BorderBrush = new SolidBrush(Helper.COLOR_BORDER);
        private Brush BackLORVOZABrush = new SolidBrush(Helper.COLOR_LORVOZA);
        private Brush BackInactiveBrush = new SolidBrush(Helper.COLOR_INACTIVE);
        private Brush BackGDDBrush = new SolidBrush(Helper.COLOR_GDD);
        private Brush BackPHBrush = new SolidBrush(Helper.COLOR_PH);
        private Brush BackClearBrush = new SolidBrush(Helper.COLOR_CLEAR);
        private Brush BackBlackBrush = new SolidBrush(Helper.COLOR_BLACK);
        private Brush BackLORVOZABrushSelected = new SolidBrush(Helper.COLOR_LORVOZA_SELECTED);
        private Brush BackInactiveBrushSelected = new SolidBrush(Helper.COLOR_INACTIVE_SELECTED);
        private Brush BackGDDBrushSelected = new SolidBrush(Helper.COLOR_GDD_SELECTED);
        private Brush BackPHBrushSelected = new SolidBrush(Helper.COLOR_PH_SELECTED);
        private Brush BackClearBrushSelected = new SolidBrush(Helper.COLOR_CLEAR_SELECTED);
        private Brush BackBlackBrushSelected = new SolidBrush(Helper.COLOR_BLACK_SELECTED);

        /// <summary>
        /// One flag per row index meaning the row's height must be measured again; painting the
        /// value column clears it after measuring, and FitRowsBound grows the array when the grid
        /// outgrows it.
        /// </summary>
        public bool[] RowsBound = new bool[10000];
        /// <summary>
        /// Index 0 is the grid's default cell font and is also used for the row numbers.
        /// </summary>
        public Font[] Fonts = new Font[] { new Font("Calibri", 12), new Font("Calibri", 16), new Font("Calibri", 18) };

        /// <summary>
        /// Backing field of EnteringValues; while true, row and cell events skip duplicate marking
        /// and backup steps.
        /// </summary>
        private bool _EnteringValues;
        private ContextMenu RightClickMenu;
        /// <summary>
        /// Set on each right button press; a right drag over more than one cell clears it, so the
        /// release fills cells instead of opening the menu.
        /// </summary>
        private bool ShowRightClickMenu;
        private InsertForm InsertForm;
        /// <summary>
        /// Cell under the pointer when the right button went down, the anchor of a right drag fill.
        /// </summary>
        private int CellRowIndex;
        private int CellCollumnIndex;
        private Editor ParentForm;
        private Pen BorderPen = new Pen(Helper.COLOR_BORDER, 1);
        public List<HistroyContainer> EditHistory = new List<HistroyContainer>();
        /// <summary>
        /// Row last right-clicked with the menu shown; Insert adds its rows below it.
        /// </summary>
        private int ClickedRow;
        /// <summary>
        /// Hex colors of the rows last copied, in copy order; being static, a paste in any grid
        /// instance recolors from the last copy.
        /// </summary>
        public static List<string> CopyColors;
        /// <summary>
        /// While true, value changes are not treated as user edits: no recoloring to PH, no space
        /// replacement in keys, no backup step.
        /// </summary>
        private bool EnteringDefault;
        /// <summary>
        /// Row and column under the pointer at the last press of any button; CopyDataFromCells
        /// reads the column, where a negative value means a row header was pressed.
        /// </summary>
        private int PressedRow;
        private int PressedColumn;
        private int TotalWordCount;
        private int SelectedWordCount;
        /// <summary>
        /// Set by SelectionChanged and cleared by the word counting thread just before it recounts.
        /// </summary>
        public bool SelectionChangedEventUnhandled = false;
        private Thread CountWordsThread;
        /// <summary>
        /// Ends the word counting thread's loop once set.
        /// </summary>
        public bool FormClosed = false;
        public bool FirstEdit = false;
        /// <summary>
        /// A change to the new row held back by OnCellValueChanged until OnUserAddedRow replays it.
        /// </summary>
        private DataGridViewCellEventArgs NewRowChange;
        /// <summary>
        /// Cell value as text when its edit began; OnCellValueChanged drops a change whose
        /// committed text is the same.
        /// </summary>
        private string EditStartValue;
        /// <summary>
        /// True only while a key release message is being processed by the base class.
        /// </summary>
        private bool KeyReleased;
        private static bool IsMono = Type.GetType("Mono.Runtime") != null;
        private MenuItem spellingSuggestions;
        private StringFormat FormatOfHeaders = new StringFormat();
        private StringFormat FormatOfCells = new StringFormat();
        /// <summary>
        /// Changing this from true to false runs MarkAllDuplicates and a backup step through
        /// OnEnteringValuesChange; assigning the value it already holds does nothing, so each true
        /// needs a later false for the step to run.
        /// </summary>
        public bool EnteringValues
        {
            get { return _EnteringValues; }
            set 
            {
                if (_EnteringValues != value)
                {
                    _EnteringValues = value;
                    OnEnteringValuesChange();
                }            
            }
        }
        public int Step = -1;


        /// <summary>
        /// The word counting thread starts here and runs until FormClosed is set. The grid has two
        /// columns, key then value, neither sortable, and the rest of the class indexes them as 0
        /// and 1.
        /// </summary>
        public LocalizationGridView(Editor ParentForm)
        {
            this.ParentForm = ParentForm;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            CountWordsThread = new Thread(CountSelectedText);
            CountWordsThread.Start();
            SetRowSizeChanged();
            InsertForm = new InsertForm();

            // controls setup
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            Location = new Point(12, 38);
            Size = new Size(784, 485);
            BackgroundColor = Helper.COLOR_BACK;
            RowHeadersDefaultCellStyle.SelectionForeColor = System.Drawing.Color.Chocolate;
            RowHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.Bisque;
            DefaultCellStyle.SelectionBackColor = Helper.COLOR_SELECTED;
            RowsDefaultCellStyle.BackColor = Helper.COLOR_CLEAR;
            RowHeadersDefaultCellStyle.BackColor = System.Drawing.Color.Azure;
            DefaultCellStyle.BackColor = Helper.COLOR_CLEAR;
            RowHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            RowHeadersDefaultCellStyle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            RowHeadersVisible = true;
            AllowUserToResizeRows = false;
            AllowUserToResizeColumns = true;
            EnableHeadersVisualStyles = false;
            ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            DefaultCellStyle.Font = Fonts[0];

            // collumns settup
            this.AllowDrop = true;
            Columns.Add("TEXT_KEY", "TEXT KEY");
            Columns.Add("TEXT_VALUE", "TEXT VALUE");
            // The key column keeps its own width, which painting widens to fit its keys; the value
            // column takes the rest under the Fill mode.
            Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            Columns[0].ValueType = typeof(string);
            Columns[1].ValueType = typeof(string);
            ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.Azure;
            foreach (DataGridViewColumn Column in Columns)
            {
                Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            this.MouseDown += new MouseEventHandler(Localization_MouseDown);
            this.MouseMove += new MouseEventHandler(Localization_MouseMove);
            this.MouseUp += new MouseEventHandler(Localization_MouseUp);
            CellMouseUp += new DataGridViewCellMouseEventHandler(Localization_CellMouseUp);
            RowsAdded += new DataGridViewRowsAddedEventHandler(Localization_RowsAdded);
            CellValueChanged += new DataGridViewCellEventHandler(Localization_CellValueChanged);
            CellValidated += new DataGridViewCellEventHandler(LocalizationGridView_CellValidated);
            SelectionChanged += new EventHandler(LocalizationGridView_SelectionChanged);
            CellPainting += new DataGridViewCellPaintingEventHandler(LocalizationGridView_CellPainting);
            RowHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(Localization_RowHeaderMouseDoubleClick);
            DefaultCellStyleChanged += new EventHandler(LocalizationGridView_DefaultCellStyleChanged);
            CellBeginEdit += new DataGridViewCellCancelEventHandler(LocalizationGridView_CellBeginEdit);


            // right click
            RightClickMenu = new ContextMenu();
            // Kept in a field so each right click can refill it with the words the spell checker
            // flags in the selected cell.
            spellingSuggestions = new MenuItem("Spelling Suggestions");
            RightClickMenu.MenuItems.Add(0, spellingSuggestions);

            RightClickMenu.MenuItems.Add("Delete", new System.EventHandler(DeleteRow));
            RightClickMenu.MenuItems.Add("Insert", new System.EventHandler(Insert));
            RightClickMenu.MenuItems.Add("Copy", new System.EventHandler(Copy));
            RightClickMenu.MenuItems.Add("Cut", new System.EventHandler(Cut));
            RightClickMenu.MenuItems.Add("Paste", new System.EventHandler(Paste));
            RightClickMenu.MenuItems.Add("Paste Insert", new System.EventHandler(PasteInsert));
            RightClickMenu.MenuItems.Add("-");
            RightClickMenu.MenuItems.Add("LORVOZA Localized", new System.EventHandler(SetColorLORVOZA));
            RightClickMenu.MenuItems.Add("Calrolio Localized", new System.EventHandler(SetColorGDD));
            RightClickMenu.MenuItems.Add("Inactive", new System.EventHandler(SetColorINACTIVE));
            RightClickMenu.MenuItems.Add("PH", new System.EventHandler(SetColorPH));
            RightClickMenu.MenuItems.Add("Clear", new System.EventHandler(SetColorCLEAR));
            RightClickMenu.MenuItems.Add("-");
            RightClickMenu.MenuItems.Add("Clear Filters", new System.EventHandler(ClearFilters));

            // The project search item is offered only when that data folder exists relative to the
            // working directory.
            if (Directory.Exists("..\\..\\..\\data"))
            {
                RightClickMenu.MenuItems.Add("Find key in project", new System.EventHandler(FindInFiles));
            }

            // init variables
            CopyColors = new List<string>();
            EnteringValues = false;
            ShowRightClickMenu = true;
            EnteringDefault = false;
            ClickedRow = 0;

            FormatOfHeaders.Alignment = StringAlignment.Center;
            FormatOfHeaders.LineAlignment = StringAlignment.Center;
            FormatOfCells.Alignment = StringAlignment.Near;
            FormatOfCells.LineAlignment = StringAlignment.Center;

            // The spell checker receives the row collection before any localization is loaded.
            Editor._spellChecker.init(Rows);
            
        }

        /// <summary>
        /// Mono starts an edit on a letter key even with Ctrl or Alt held, as in Ctrl+C, and on a
        /// right click on the current cell; those are shortcuts and the context menu, not typing.
        /// The value the edit starts from is kept.
        /// </summary>
        private void LocalizationGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = (ModifierKeys & (Keys.Control | Keys.Alt)) != 0 || MouseButtons == MouseButtons.Right || KeyReleased;
            // Compared with the committed text in OnCellValueChanged.
            EditStartValue = Convert.ToString(base[e.ColumnIndex, e.RowIndex].Value);
        }

        /// <summary>
        /// When Escape cancels an edit, Mono leaves the keyboard with the hidden edit box; the
        /// grid takes it back.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Edit mode is read before and after the base call, so focus is taken back only when
            // this Escape actually ended an edit.
            bool Cancelling = keyData == Keys.Escape && IsCurrentCellInEditMode;
            bool Handled = base.ProcessDialogKey(keyData);
            if (Cancelling && !IsCurrentCellInEditMode)
            {
                ParentForm.ActiveControl = null;
                Focus();
            }
            return Handled;
        }

        /// <summary>
        /// Mono also starts an edit when a key is released (WM_KEYUP), as the C of Ctrl+C after
        /// Ctrl; such an edit is cancelled.
        /// </summary>
        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            // Cleared right after the base call, so only a CellBeginEdit raised while handling
            // this message sees it.
            KeyReleased = m.Msg == 0x101;
            bool Handled = base.ProcessKeyEventArgs(ref m);
            KeyReleased = false;
            return Handled;
        }

        /// <summary>
        /// Mono raises no CellMouseUp and no RowHeaderMouseDoubleClick for a row header, and its
        /// OnCellMouseUp does not take one; they are raised here from the hit test.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            HitTestInfo HitInfo = HitTest(e.X, e.Y);
            // Limited to Mono, as the summary describes; a column index of -1 marks the row header
            // as in the regular event arguments.
            if (IsMono && HitInfo.Type == DataGridViewHitTestType.RowHeader)
            {
                Localization_CellMouseUp(this, new DataGridViewCellMouseEventArgs(-1, HitInfo.RowIndex, e.X, e.Y, e));
            }
        }

        /// <summary>
        /// Same approach as OnMouseUp for double clicks: on Mono a double click on a row header
        /// raises RowHeaderMouseDoubleClick, whose handler inserts an empty row below it.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            HitTestInfo HitInfo = HitTest(e.X, e.Y);
            if (IsMono && HitInfo.Type == DataGridViewHitTestType.RowHeader)
            {
                OnRowHeaderMouseDoubleClick(new DataGridViewCellMouseEventArgs(-1, HitInfo.RowIndex, e.X, e.Y, e));
            }
        }

        protected override void OnDefaultValuesNeeded(DataGridViewRowEventArgs e)
        {
            base.OnDefaultValuesNeeded(e);
        }

        /// <summary>
        /// Mono commits a cell typed into the new row while the row is still the new row, whose
        /// values read empty; the change is raised once the next new row has been added.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && Rows[e.RowIndex].IsNewRow)
            {
                NewRowChange = e;
                return;
            }
            // Mono raises a change also when an edit that changed nothing ends.
            if (IsCurrentCellInEditMode && CurrentCell.ColumnIndex == e.ColumnIndex && CurrentCell.RowIndex == e.RowIndex && Convert.ToString(CurrentCell.Value) == EditStartValue)
            {
                return;
            }
            base.OnCellValueChanged(e);
        }

        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            base.OnUserAddedRow(e);
            // The held change is cleared before it is replayed, and the replay calls the base
            // directly so the new row check in OnCellValueChanged is not applied to it again.
            if (NewRowChange != null)
            {
                DataGridViewCellEventArgs Change = NewRowChange;
                NewRowChange = null;
                base.OnCellValueChanged(Change);
            }
        }

        /// <summary>
        /// Asks for a row count and inserts that many empty clear rows below ClickedRow. One
        /// EnteringValues pair makes the batch a single duplicate check and backup step. Example:
        /// input 3 after a right click on row 4 inserts rows 5, 6 and 7.
        /// </summary>
        private void Insert(System.Object sender, System.EventArgs e)
        {
            DialogResult Result = InsertForm.ShowDialog();
            if (Result == DialogResult.OK)
            {
                string Input = InsertForm.InputField.Text;                
                int Number = 1;
                try
                {
                    // Values outside the Int16 range or non-numeric input fall back to inserting
                    // one row; a number below one inserts none.
                    Number = Int16.Parse(Input);
                }
                catch (Exception Ex)
                {
                    Logger.WriteLog(Ex.Message);
                    Number = 1;
                }
                
                if (Number > 0)
                {
                    EnteringValues = true;
                    InsertRows(ClickedRow + 1, Number);
                    EnteringValues = false;
                }
            }
        }

        /// <summary>
        /// Shows every row, the new row included, undoing search and color filters.
        /// </summary>
        public void ClearFilters(System.Object sender, System.EventArgs e)
        {
            foreach (DataGridViewRow Row in Rows)
            {
                Row.Visible = true;
            }
        }

        /// <summary>
        /// Removes each selected row except the new row; the EnteringValues pair gives one
        /// duplicate check and backup step for the whole deletion rather than one per row.
        /// </summary>
        private void DeleteRow(System.Object sender, System.EventArgs e)
        {
            EnteringValues = true;

            foreach (DataGridViewRow Row in SelectedRows)
            {
                if (!Row.IsNewRow)
                {
                    Rows.Remove(Row);
                }
            }

            EnteringValues = false;
        }

        /// <summary>
        /// Status color menu handlers; each passes one Helper color to ColorRows.
        /// </summary>
        private void SetColorINACTIVE(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_INACTIVE);
        }

        private void SetColorCLEAR(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_CLEAR);
        }

        private void SetColorGDD(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_GDD);                
        }

        private void SetColorLORVOZA(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_LORVOZA);      
        }

        private void SetColorREMOVE(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_REMOVE);
        }

        private void SetColorPH(System.Object sender, System.EventArgs e)
        {
            ColorRows(Helper.COLOR_PH);
        }

        /// <summary>
        /// Menu handlers that share the code run by the keyboard shortcuts.
        /// </summary>
        private void PasteInsert(System.Object sender, System.EventArgs e)
        {
            InsertPaste();
        }

        private void Paste(System.Object sender, System.EventArgs e)
        {
            PasteDataFromClipBoard();
        }

        private void Cut(System.Object sender, System.EventArgs e)
        {
            CutDataFromCells();
        }

        private void Copy(System.Object sender, System.EventArgs e)
        {
            CopyDataFromCells();
        }

        /// <summary>
        /// The key is read here on the window's thread; only the search and the opening of files
        /// run on the new thread.
        /// </summary>
        private void FindInFiles(System.Object sender, System.EventArgs e)
        {
            string Key = Convert.ToString(base[0, CurrentCell.RowIndex].Value);
            Thread thread = new Thread(() => FindKeyInProject(Key));
            thread.Start();
        }

        /// <summary>
        /// Writes the rows touched by the selection to a spreadsheet file at path through
        /// ExcelExporter, each row as its back color in hex, key and value, with null cells written
        /// as empty text. Header cells and the new row are skipped, and a row with both cells
        /// selected is written once.
        /// </summary>
        public void ExportRowsToExport(String path)
        {
            List<Entry> entrys = new List<Entry>();
            List<int> indexes = new List<int>();
            List<DataGridViewRow> Selected = new List<DataGridViewRow>();

            foreach (DataGridViewCell cell in SelectedCells)
            {
                                
                if (cell.RowIndex > -1 && cell.ColumnIndex > -1 && !Rows[cell.RowIndex].IsNewRow)
                {
                    // A linear scan of indexes keeps each row once, in the order SelectedCells
                    // first yields it.
                    bool exists = false;
                    for (int i = 0; i < indexes.Count; ++i)
                    {
                        if (cell.RowIndex == indexes[i])
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        indexes.Add(cell.RowIndex);
                        Selected.Add(Rows[cell.RowIndex]);
                    }
                }
            } 

            if (Selected.Count > 0) {

                int StartIndex = Selected[0].Index;
                int EndIndex = Selected[Selected.Count - 1].Index;

                // The order comes from SelectedCells; when the first collected row sits below the
                // last one, the list is written backwards. Example: collected rows 9, 7, 5 are
                // written as 5, 7, 9. Only the two ends are compared, so an order such as 5, 9, 7
                // is written as collected.
                if (StartIndex > EndIndex)
                {
                    for (int i = Selected.Count - 1; i >= 0 ; --i)
                    {
                        string TextKey = (Selected[i].Cells[0].Value != null) ? Selected[i].Cells[0].Value.ToString() : "";
                        string TextValue = (Selected[i].Cells[1].Value != null) ? Selected[i].Cells[1].Value.ToString() : "";
                        string Color = Helper.ToHex(Selected[i].DefaultCellStyle.BackColor);
                        entrys.Add(new Entry(Color, TextKey, TextValue));
                    }
                }
                else
                {
                    foreach (DataGridViewRow Row in Selected)
                    {
                        string TextKey = (Row.Cells[0].Value != null) ? Row.Cells[0].Value.ToString() : "";
                        string TextValue = (Row.Cells[1].Value != null) ? Row.Cells[1].Value.ToString() : "";
                        string Color = Helper.ToHex(Row.DefaultCellStyle.BackColor);
                        entrys.Add(new Entry(Color, TextKey, TextValue));
                    }
                }

                // Nothing is written when no data row is selected.
                ExcelExporter.ExportToExcel(entrys, path);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // All rows are flagged for measuring because a new width changes how values wrap.
            SetRowSizeChanged();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Alt+W on a key cell opens each file Helper.FindScript returns for that key; the
            // shortcut is consumed even outside the key column.
            if (keyData == (Keys.W | Keys.Alt))
            {
                if(CurrentCell.ColumnIndex == 0)
                {
                    List<String> paths = Helper.FindScript(Convert.ToString(base[0, CurrentCell.RowIndex].Value));
                    foreach (String path in paths)
                    {
                        if (path != null)
                        {
                            Helper.OpenFile(path);
                        }
                    }
                }
                    
                return true;
            }
            else if (keyData == (Keys.E | Keys.Alt))
            {
                // Alt+E asks for a file on the window's thread and then exports the selected rows
                // on a separate thread.
                SaveFileDialog SaveFile = new SaveFileDialog();
                SaveFile.Filter = "XLSX files (*.xlsx)|*.xlsx";
                DialogResult result = SaveFile.ShowDialog();
                if (result == DialogResult.OK)
                {
                    string file = SaveFile.FileName;
                    Thread export = new Thread(() => { ExportRowsToExport(file); });
                    export.Start();
                }
                return true;
            }
            else if (keyData == (Keys.Enter | Keys.Alt))
            {
                // Alt+Enter outside edit mode falls through to the base handling.
                if (CurrentCell != null)
                {
                    if (CurrentCell.IsInEditMode)
                    {
                        // The line break goes into the editing box; Mono does not show a value set
                        // on the cell while it is edited, and the box's text would overwrite it.
                        TextBox Box = (TextBox)EditingControl;
                        Box.Text = Box.Text + Environment.NewLine;
                        // The caret moves to the end so typing continues on the new line.
                        Box.SelectionStart = Box.Text.Length;
                        return true;
                    }
                }
            }
            else if (keyData == (Keys.V | Keys.Shift | Keys.Control))
            {
                // Ctrl+Shift+V inserts the clipboard rows below the selection, while Ctrl+V
                // overwrites cells from the selection down; Ctrl+V, Ctrl+C and Ctrl+X leave their
                // keys to the edit box while a cell is being edited.
                InsertPaste();
                return true;
            }
            else if (keyData == (Keys.V | Keys.Control) && !CurrentCell.IsInEditMode)
            {
                PasteDataFromClipBoard();
                return true;
            }
            else if (keyData == (Keys.C | Keys.Control) && !CurrentCell.IsInEditMode)
            {
                CopyDataFromCells();
                return true;
            }
            else if (keyData == (Keys.X | Keys.Control) && !CurrentCell.IsInEditMode)
            {
                CutDataFromCells();
                return true;
            }
            else if (keyData == Keys.Delete)
            {
                // Delete outside edit mode removes the selected rows; when no data row is
                // selected, it blanks each selected cell instead and returns its row to the clear
                // color.
                if (CurrentCell != null && !CurrentCell.IsInEditMode)
                {
                    EnteringValues = true;

                    // Stays true only when no row was removed, which sends the work to the
                    // cell-clearing branch.
                    bool SelectedRow = true;

                    foreach (DataGridViewRow Row in SelectedRows)
                    {
                        if (!Row.IsNewRow)
                        {
                            SelectedRow = false;
                            Rows.Remove(Row);
                        }
                    }

                    if (SelectedRow)
                    {
                        foreach (DataGridViewCell Cell in SelectedCells)
                        {
                            ColorRow(Rows[Cell.RowIndex], Helper.COLOR_CLEAR);
                            Cell.Value = "";
                        }
                    }

                    EnteringValues = false;
                        
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A font change ends any edit, tells the parent form through ChangeFont and flags every
        /// row so heights are measured again with the new font.
        /// </summary>
        private void LocalizationGridView_DefaultCellStyleChanged(object sender, EventArgs e)
        {
            EndEdit();
            ParentForm.ChangeFont = true;
            for (int i = 0; i < RowsBound.Length; ++i)
            {
                RowsBound[i] = true;
            }
        }

        /// <summary>
        /// Measures text as drawn, trailing spaces included, inside a 1000 by 1000 layout box. The
        /// width is the right edge of the measured region plus one pixel, truncated, so the left
        /// offset is counted; empty text gives 0 by 0. Used to place spelling underlines after the
        /// text that precedes a word.
        /// </summary>
        public static Size MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            if (text == "") return new Size(0, 0);

            StringFormat format = new StringFormat();
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);
            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };

            format.SetMeasurableCharacterRanges(ranges);
            format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

            Region[] regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);
            regions[0].Dispose();
            format.Dispose();

            return new Size((int)(rect.Right + 1.0f), (int)rect.Height);
        }

        /// <summary>
        /// Draws every data cell by hand and marks it handled; column headers keep default
        /// painting, and so do all data cells while any cell is in edit mode. Before drawing, a
        /// displayed row gets its height fitted and the key column its width.
        /// </summary>
        private void LocalizationGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // While the parent form cannot take focus, cells are marked handled without anything
            // being drawn.
            if (!ParentForm.CanFocus)
            {
                e.Handled = true;
                return;
            }

            // skip cells outside of the screen
            if (e.CellBounds.Top > Screen.GetBounds(this).Height || e.CellBounds.Bottom < 0)
            {
                e.Handled = true;
                return;
            }

            // Column header cells have a row index of -1 and keep the default painting.
            if (e.RowIndex < 0)
            {
                return;
            }

            // row header with row number
            if (e.ColumnIndex == -1)
            {
                e.PaintBackground(e.ClipBounds, true);
                // Row numbers are one-based and left off the last row, the new row.
                if (e.RowIndex < Rows.Count - 1)
                {
                    e.Graphics.DrawString(Convert.ToString(e.RowIndex + 1), Fonts[0], TextBlackBrush, e.CellBounds, FormatOfHeaders);
                }
                e.Graphics.DrawRectangle(BorderPen, e.CellBounds);
                e.Handled = true;
                return;
            }

            if (CurrentCell == null || !CurrentCell.IsInEditMode)
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // Under Mono a cell's Displayed is always false; its row's is kept.
                    if (Rows[e.RowIndex].Displayed)
                    {

                        DataGridViewRow Row = Rows[e.RowIndex];

                        // fix binding
                        if (e.ColumnIndex == 0)
                        {
                            // The key column grows to fit its displayed keys plus 10 pixels, but
                            // is never narrowed here.
                            int Width = Columns[0].GetPreferredWidth(DataGridViewAutoSizeColumnMode.DisplayedCells, true) + 10;
                            if (Width > Columns[0].Width)
                            {
                                Columns[0].Width = Width;
                            }
                        }

                        // Grows RowsBound before it is indexed with this row.
                        FitRowsBound();
                        // The flag is cleared after measuring, so later paints of the same row
                        // skip the measurement until something flags it again.
                        if (e.ColumnIndex == 1 && RowsBound[e.RowIndex])
                        {
                            Rows[e.RowIndex].Height = Row.GetPreferredHeight(e.RowIndex, DataGridViewAutoSizeRowMode.AllCellsExceptHeader, false);
                            RowsBound[e.RowIndex] = false;
                        }
                    }
                }

                // drawing 
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    string Text = ((e.Value != null) ? e.Value.ToString() : "");
                    // Selected cells use the row's selection colors set by ColorRow or CommentRow
                    // and other cells its normal colors; the new row gets a plain clear fill and
                    // no text.
                    if (base[e.ColumnIndex, e.RowIndex].Selected)
                    {
                        if (Rows[e.RowIndex].IsNewRow)
                        {
                            e.Graphics.FillRectangle(BackClearBrushSelected, e.CellBounds);
                        }
                        else
                        {
                            using (Brush Back = new SolidBrush(Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor), Fore = new SolidBrush(Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor))
                            {
                                e.Graphics.FillRectangle(Back, e.CellBounds);
                                // Text is drawn in the grid's default font, left aligned,
                                // vertically centered and clipped to the cell.
                                e.Graphics.DrawString(Text, DefaultCellStyle.Font, Fore, e.CellBounds, FormatOfCells);
                            }
                        }
                    }
                    else if (Rows[e.RowIndex].IsNewRow)
                    {
                        e.Graphics.FillRectangle(BackClearBrush, e.CellBounds);
                    }
                    else
                    {
                        using (Brush Back = new SolidBrush(Rows[e.RowIndex].DefaultCellStyle.BackColor), Fore = new SolidBrush(Rows[e.RowIndex].DefaultCellStyle.ForeColor))
                        {
                            e.Graphics.FillRectangle(Back, e.CellBounds);
                            e.Graphics.DrawString(Text, DefaultCellStyle.Font, Fore, e.CellBounds, FormatOfCells);
                        }
                    }

                    e.Graphics.DrawRectangle(BorderPen, e.CellBounds);
                    // A key cell with error text, as set by MarkAllDuplicates, shows the warning
                    // image; the error icon bounds are relative to the cell, so the cell's
                    // position is added.
                    if (e.ColumnIndex == 0 && e.ErrorText.Length > 0)
                    {
                        Rectangle r = base[e.ColumnIndex, e.RowIndex].ErrorIconBounds;
                        r.X += e.CellBounds.X;
                        r.Y += e.CellBounds.Y;
                        e.Graphics.DrawImage(Properties.Resources.warning, r);
                    }
                    // A value cell with error text gets the warning image and a red wave under
                    // each misspelled word the spell checker reports that occurs in its value.
                    if (e.ColumnIndex == 1 && e.ErrorText.Length > 0)
                    {
                        Font font = ParentForm.getCurrentFont();
                        List<String> words = Editor._spellChecker.getMisspelledWords();
                        foreach (String word in words)
                        {
                            if (e.Value.ToString().Contains(word))
                            {
                                Rectangle r1 = base[e.ColumnIndex, e.RowIndex].ErrorIconBounds;
                                r1.X += e.CellBounds.X;
                                r1.Y += e.CellBounds.Y;
                                e.Graphics.DrawImage(Properties.Resources.warning, r1);

                                // The word's line is the first line that contains it; its x offset
                                // is the measured width of the text before its whole-word match on
                                // that line.
                                string[] splited = e.Value.ToString().Split('\n');
                                int row = 0;
                                foreach (string line in splited)
                                {
                                    if (line.Contains(word))
                                        break;
                                    row++;
                                }
                                int index = Regex.Match(splited[row], @"\b" + Regex.Escape(word) + @"\b").Index;
                                string begin = splited[row].Substring(0, index);
                                Size size = MeasureDisplayStringWidth(e.Graphics, begin, font);

                                int textHeight = (int)e.Graphics.MeasureString(word, font).Height;

                                // The wave sits 5 pixels above the bottom of that line, counting
                                // lines of the word's measured height. Example: a 20 pixel line
                                // height and a word on the second line place it at the cell top
                                // plus 35.
                                Point StartOfLine = new Point(e.CellBounds.Left, e.CellBounds.Top + (textHeight * (row + 1))-5);
                                Size wordSize = MeasureDisplayStringWidth(e.Graphics, word, font);
                                Point EndOfLine = StartOfLine;
                                EndOfLine.X += wordSize.Width;
                                StartOfLine.X += size.Width;
                                EndOfLine.X += size.Width;
                                DrawWave(e.Graphics, StartOfLine, EndOfLine);
                            }
                        }
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Draws a red zigzag one pixel above the given points. Spans wider than 4 pixels get a
        /// point every 2 pixels, alternating between the line's y and 2 below it: from x 10 to x 20
        /// the points are 10, 12, 14, 16, 18 and 20. Shorter spans get a straight line.
        /// </summary>
        void DrawWave(Graphics graphics, Point StartOfLine, Point EndOfLine)
        {
            StartOfLine.Y -= 1;
            EndOfLine.Y -= 1;
            Pen redPen = Pens.Red;
            if (EndOfLine.X - StartOfLine.X > 4)
            {
                ArrayList points = new ArrayList();
                for (int i = StartOfLine.X; i <= EndOfLine.X - 2; i += 4)
                {
                    points.Add(new Point(i, StartOfLine.Y));
                    points.Add(new Point(i + 2, StartOfLine.Y + 2));
                }
                Point[] p = (Point[])points.ToArray(typeof(Point));
                graphics.DrawLines(redPen, p);
            }
            else
            {
                graphics.DrawLine(redPen, StartOfLine, EndOfLine);
            }
        }

        /// <summary>
        /// Only sets a flag; the word counting thread looks at it once a second, so a run of
        /// selection changes is counted once.
        /// </summary>
        private void LocalizationGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectionChangedEventUnhandled = true;
        }

        /// <summary>
        /// Runs on its own thread, checking the flag once a second until FormClosed is set; the
        /// selection is read and the header painted on the window's thread.
        /// </summary>
        private void CountSelectedText()
        {
            while (!FormClosed)
            {
                if (SelectionChangedEventUnhandled)
                {
                    SelectionChangedEventUnhandled = false;
                    // BeginInvoke needs a window handle, so a flag seen before the handle exists
                    // is cleared without a count.
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            SelectedWordCount = 0;
                            // Only value cells count; words are runs between line breaks and
                            // spaces, so "Hello  world\r\nagain" counts 3.
                            char[] seps = { '\n', '\r', ' ' };

                            foreach (DataGridViewCell Cell in SelectedCells)
                            {
                                if (Cell.ColumnIndex == 1)
                                {
                                    if (Cell.Value != null)
                                    {
                                        string[] words = Cell.Value.ToString().Split(seps, StringSplitOptions.RemoveEmptyEntries);
                                        SelectedWordCount += words.Length;
                                    }
                                }
                            }
                            DisplayWordCount(TotalWordCount, SelectedWordCount);
                        }));
                    }
                }
                Thread.Sleep(1000);
            }
            CountWordsThread.Abort();
        }

        /// <summary>
        /// After a cell is validated, a row still in the clear color becomes PH, the color an
        /// edited key also gets. ColorRow keeps rows with empty keys clear and comment rows black,
        /// so those do not change.
        /// </summary>
        private void LocalizationGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (!EnteringDefault)
            {
                if (Rows[e.RowIndex].DefaultCellStyle.BackColor == Helper.COLOR_CLEAR)
                {
                    ColorRow(Rows[e.RowIndex], Helper.COLOR_PH);
                }
            }
        }

        /// <summary>
        /// A left double click on a row header inserts an empty clear row just below it as one
        /// batch; a failure is logged, and the batch flag is still cleared.
        /// </summary>
        private void Localization_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    EnteringValues = true;
                    InserRow(e.RowIndex + 1, "", "", Helper.COLOR_CLEAR);
                    EnteringValues = false;
                }
                catch (Exception Ex)
                {
                    EnteringValues = false;
                    Logger.WriteLog(Ex.Message);
                }
            }
        }
        
        /// <summary>
        /// A right release on a data row opens the context menu unless a right drag turned
        /// ShowRightClickMenu off. The selection is first adjusted so the menu acts on what was
        /// clicked, and the spelling submenu is rebuilt for the first selected cell.
        /// </summary>
        protected void Localization_CellMouseUp(Object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && ShowRightClickMenu)
            {
                // The last row, the new row, gets no menu.
                if (e.RowIndex >= 0 && e.RowIndex != Rows.Count - 1)
                {
                    bool CurrentIsNotSelected = true;
                    // if column index less than 0 than it's click on row header
                    if (e.ColumnIndex >= 0)
                    {
                        if (!base[e.ColumnIndex, e.RowIndex].IsInEditMode)
                        {
                            foreach (DataGridViewCell Cell in SelectedCells)
                            {
                                if (Cell == base[e.ColumnIndex, e.RowIndex])
                                {
                                    CurrentIsNotSelected = false;
                                    break;
                                }
                            }

                            // Clicking a cell outside the selection replaces the selection with
                            // that cell; clicking inside it keeps a multi-cell selection for the
                            // menu actions.
                            if (CurrentIsNotSelected)
                            {
                                foreach (DataGridViewCell Cell in SelectedCells)
                                {
                                    Cell.Selected = false;
                                }
                                base[e.ColumnIndex, e.RowIndex].Selected = true;
                            }
                        }
                    }
                    else
                    {
                        // On a row header, the row joins the selection when part of it was already
                        // selected; otherwise it replaces the selection.
                        if (!Rows[e.RowIndex].Cells[0].Selected && !Rows[e.RowIndex].Cells[1].Selected)
                        {
                            foreach (DataGridViewCell Cell in SelectedCells)
                            {
                                Cell.Selected = false;
                            }
                        }
                        Rows[e.RowIndex].Selected = true;
                    }
                    Point Point = PointToClient(Cursor.Position);
                    ClickedRow = e.RowIndex;

                    // spelling suggestions for the selected cell
                    spellingSuggestions.Enabled = false;
                    spellingSuggestions.MenuItems.Clear();
                    // Each word the spell checker returns becomes a submenu with an item that adds
                    // it to the dictionary and, after a separator, one item per suggestion; both
                    // carry the word in Tag for the click handlers. Without suggestions, the
                    // submenu stays disabled and empty.
                    DataGridViewCell SelectedCell = SelectedCells[0];
                    if (SelectedCell != null)
                    {
                        Dictionary<string, List<string>> Suggestions = Editor._spellChecker.GetSuggestions(Convert.ToString(SelectedCell.Value));
                        if (Suggestions != null)
                        {
                            spellingSuggestions.Enabled = true;
                            foreach (string Word in Suggestions.Keys)
                            {
                                List<string> WordSuggestions = Suggestions[Word];
                                MenuItem WordItem = new MenuItem(Word);
                                MenuItem AddWordItem = new MenuItem("Add word to dictionary");
                                AddWordItem.Tag = Word;
                                AddWordItem.Click += new System.EventHandler(SubItemAddWord_Click);
                                WordItem.MenuItems.Add(AddWordItem);
                                if (WordSuggestions != null && WordSuggestions.Count > 0)
                                {
                                    WordItem.MenuItems.Add(new MenuItem("-"));
                                    foreach (string Suggestion in WordSuggestions)
                                    {
                                        MenuItem SuggestionItem = new MenuItem(Suggestion);
                                        SuggestionItem.Tag = Word;
                                        SuggestionItem.Click += new System.EventHandler(SubItem_Click);
                                        WordItem.MenuItems.Add(SuggestionItem);
                                    }
                                }
                                spellingSuggestions.MenuItems.Add(WordItem);
                            }
                        }
                    }

                    RightClickMenu.Show(this, Point, LeftRightAlignment.Right);
                }
            }
        }

        /// <summary>
        /// Replaces every whole-word occurrence of the tagged word in the first selected cell with
        /// the suggestion, ignoring case. Example: tag "teh" and suggestion "the" turn "Teh cat and
        /// teh dog" into "the cat and the dog".
        /// </summary>
        private void SubItem_Click(object sender, EventArgs e)
        {
            DataGridViewCell SelectedCell = SelectedCells[0];
            MenuItem Item = (MenuItem)sender;
            if (SelectedCell != null)
            {
                string Corrected = Regex.Replace((string)SelectedCell.Value, @"\b" + Regex.Escape((string)Item.Tag) + @"\b", Item.Text, RegexOptions.IgnoreCase);
                SelectedCell.Value = Corrected;
            }
        }

        /// <summary>
        /// Adds the tagged word to the dictionary and reloads the spell checker so the word stops
        /// being flagged.
        /// </summary>
        private void SubItemAddWord_Click(object sender, EventArgs e)
        {
            MenuItem Item = (MenuItem)sender;
            Editor._spellChecker.AddWordToDictionary((string)Item.Tag);
            Editor._spellChecker.Reload();
        }
        
        /// <summary>
        /// A right release after a drag over several cells fills them through FillOnEndOfDrag.
        /// </summary>
        protected void Localization_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && !ShowRightClickMenu)
            {
                FillOnEndOfDrag();
            }
        }

        /// <summary>
        /// While the right button is held, the selection is redrawn as the run of anchor-column
        /// cells from the anchor row to the row under the pointer, in either direction, leaving out
        /// the new row. Example: anchor at row 5 and pointer at row 8 select rows 5 to 8 in that
        /// column.
        /// </summary>
        protected void Localization_MouseMove(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                HitTestInfo HitInfo = HitTest(e.X, e.Y);
                if (HitInfo.RowIndex != CellRowIndex)
                {
                    if (HitInfo.RowIndex >= 0)
                    {
                        foreach (DataGridViewCell Cell in SelectedCells)
                        {
                            Cell.Selected = false;
                        }

                        // A press on a header gives an anchor index of -1, and then nothing is
                        // selected.
                        if (CellCollumnIndex >= 0 && CellRowIndex >= 0 && CellRowIndex < HitInfo.RowIndex)
                        {
                            for (int i = HitInfo.RowIndex; i >= CellRowIndex; --i)
                            {
                                if (!Rows[i].IsNewRow)
                                {
                                    this[CellCollumnIndex, i].Selected = true;
                                }
                            }
                        }
                        else if (CellCollumnIndex >= 0 && CellRowIndex > HitInfo.RowIndex)
                        {
                            for (int i = HitInfo.RowIndex; i <= CellRowIndex; ++i)
                            {
                                if (!Rows[i].IsNewRow)
                                {
                                    this[CellCollumnIndex, i].Selected = true;
                                }
                            }
                        }
                    }
                    // Once the drag covers more than one cell, the release fills cells instead of
                    // showing the menu.
                    if (SelectedCells.Count > 1)
                    {
                        ShowRightClickMenu = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Every press records the pressed cell for copying; a right press also sets the drag
        /// anchor and re-enables the menu.
        /// </summary>
        protected void Localization_MouseDown(object sender, MouseEventArgs e)
        {
            HitTestInfo HitInfo = HitTest(e.X, e.Y);
            PressedRow = HitInfo.RowIndex;
            PressedColumn = HitInfo.ColumnIndex;
            if (e.Button == MouseButtons.Right)
            {
                CellRowIndex = HitInfo.RowIndex;
                CellCollumnIndex = HitInfo.ColumnIndex;
                ShowRightClickMenu = true;
            }
        }

        /// <summary>
        /// Rows added outside a batch, as by typing into the new row, get a duplicate check and a
        /// backup step at once.
        /// </summary>
        protected void Localization_RowsAdded(Object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (!EnteringValues)
            {
                MarkAllDuplicates();
                ParentForm.AddBackUpStep();
            }
        }


        /// <summary>
        /// Runs after each committed change to a data cell. It flags the row for height fitting and
        /// turns an edited key's row PH. For user edits it replaces spaces in keys, rechecks
        /// spelling of values, marks duplicates after key changes and records a backup step. Word
        /// counts and the parent's headline list are refreshed in every case.
        /// </summary>
        protected void Localization_CellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex > -1 && e.RowIndex > -1)
            {
                FitRowsBound();
                RowsBound[e.RowIndex] = true;
                // While EnteringDefault is set, restored keys keep the color given with them.
                if ((!EnteringDefault) && e.ColumnIndex == 0)
                {
                    ColorRow(Rows[e.RowIndex], Helper.COLOR_PH);
                }

                if (!EnteringValues)
                {
                    if (!EnteringDefault)
                    {
                        bool onSpaceInTextKey = false;
                        if (e.ColumnIndex == 0)
                        {
                            string CurrentTextKey = (base[e.ColumnIndex, e.RowIndex].Value != null) ? base[e.ColumnIndex, e.RowIndex].Value.ToString() : "";
                            // Keys starting with ";" are comment rows and may keep their spaces.
                            if (!CurrentTextKey.StartsWith(";")) // comment
                            {
                                onSpaceInTextKey = CurrentTextKey.Contains(" ");
                                if (onSpaceInTextKey)
                                {
                                    // Writing the key with underscores raises this handler again,
                                    // which does the duplicate check and backup step, so this pass
                                    // skips them.
                                    base[e.ColumnIndex, e.RowIndex].Value = CurrentTextKey.Replace(' ', '_');
                                }
                            }
                        }
                        if (e.ColumnIndex == 1)
                        {
                            string val = (base[e.ColumnIndex, e.RowIndex].Value != null) ? base[e.ColumnIndex, e.RowIndex].Value.ToString() : "";
                            Editor._spellChecker.SetCheckSentence(val, base[e.ColumnIndex, e.RowIndex]);
                        }
                        if (!onSpaceInTextKey)
                        {
                            if (e.ColumnIndex == 0)
                            {
                                MarkAllDuplicates();
                            }
                            ParentForm.AddBackUpStep();
                        }
                    }
                    // A change seen outside a batch clears EnteringDefault, so the flag covers one
                    // change at most.
                    EnteringDefault = false;
                }                
                // The total comes from the parent form's current Localization, not from the grid's
                // rows.
                CountWord(ParentForm.CurrentLocalization);
                DisplayWordCount(TotalWordCount, SelectedWordCount);
                ParentForm.HeadlinePopulate();
            }
        }



        // Some magic to propperly revert changes
        public void DiffBetweenLoclizations(Localization Current, Localization BackUp)
        {

            // Brings the grid and Current in line with BackUp, touching only positions that
            // differ. Equal counts overwrite differing fields in place; when BackUp is longer, the
            // first differing positions get inserted rows; when Current is longer, rows are
            // removed while walking from the end. EnteringDefault keeps restored colors from
            // turning PH, and the EnteringValues pair ends in one duplicate check and backup step.
            EnteringValues = true;
            if (BackUp.Count() == Current.Count())
            {
                EnteringDefault = true;
                for (int i = 0; i < BackUp.Count(); ++i)
                {

                    if (BackUp._Entrys[i].textKey != Current._Entrys[i].textKey)
                    {
                        Rows[i].Cells[0].Value = BackUp._Entrys[i].textKey;
                    }
                    if (BackUp._Entrys[i].textValue != Current._Entrys[i].textValue)
                    {
                        Rows[i].Cells[1].Value = BackUp._Entrys[i].textValue;
                        Editor._spellChecker.SetCheckSentence(Rows[i].Cells[1].Value.ToString(), Rows[i].Cells[1]);
                    }
                    if (BackUp._Entrys[i].color != Current._Entrys[i].color)
                    {
                        ColorRow(Rows[i], Helper.ToColor(BackUp._Entrys[i].color));
                    }
                }
                EnteringDefault = false;

            }
            else if (BackUp.Count() > Current.Count())
            {
                EnteringDefault = true;
                // Example: BackUp A, B, C against Current A, C gives a Difference of 1; index 1
                // differs (B against C), so a row with B is inserted there and into Current, after
                // which index 2 matches. Further differences are overwritten in place.
                int Difference = (BackUp.Count() - Current.Count());
                for (int i = 0; i < BackUp.Count(); ++i)
                {
                    bool Different = false;
                    
                    if (i >= Current.Count())
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[i].color != Current._Entrys[i].color)
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[i].textKey != Current._Entrys[i].textKey)
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[i].textValue != Current._Entrys[i].textValue)
                    {
                        Different = true;
                    }

                    if (Different)
                    {
                        Difference--;
                        if (Difference >= 0)
                        {
                            int row = i;
                            if (i < Rows.Count)
                            {
                                // Inserting into Current._Entrys as well keeps the later indexes
                                // of both lists aligned.
                                Rows.Insert(i, new DataGridViewRow());
                            }
                            else
                            {
                                // Past the grid's rows, the row is appended instead.
                                Rows.Add(new DataGridViewRow());
                                row = Rows.Count - 1;
                            }
                            Rows[row].Cells[0].Value = BackUp._Entrys[i].textKey;
                            Rows[row].Cells[1].Value = BackUp._Entrys[i].textValue;
                            ColorRow(Rows[row], Helper.ToColor(BackUp._Entrys[i].color));
                            Current._Entrys.Insert(i, new Entry(BackUp._Entrys[i]));
                        }
                        else
                        {
                            if (BackUp._Entrys[i].textKey != Current._Entrys[i].textKey)
                            {
                                Rows[i].Cells[0].Value = BackUp._Entrys[i].textKey;
                            }

                            if (BackUp._Entrys[i].textValue != Current._Entrys[i].textValue)
                            {
                                Rows[i].Cells[1].Value = BackUp._Entrys[i].textValue;
                            }
                            if (BackUp._Entrys[i].color != Current._Entrys[i].color)
                            {
                                ColorRow(Rows[i], Helper.ToColor(BackUp._Entrys[i].color));
                            }
                        }
                    }
                }
                EnteringDefault = false;
            }
            else
            {
                // h walks BackUp backwards alongside i in Current. Example: BackUp A, C against
                // Current A, B, C: index 2 matches C and h drops to 0; at index 1, h is 0 with
                // rows above, so B counts as extra and is removed from the grid and Current; index
                // 0 then matches A.
                int h = BackUp.Count() - 1;
                int Difference = (Current.Count() - BackUp.Count());
                EnteringDefault = true;
                for (int i = Current.Count() - 1; i >= 0; --i)
                {
                    bool Different = false;

                    // When h has reached the first backup entry while i still has rows above it, or
                    // has passed it, those rows count as extra.
                    if (h < 0 || (h == 0 && i > 0))
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[h].color != Current._Entrys[i].color)
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[h].textKey != Current._Entrys[i].textKey)
                    {
                        Different = true;
                    }
                    else if (BackUp._Entrys[h].textValue != Current._Entrys[i].textValue)
                    {
                        Different = true;
                    }

                    if (Different)
                    {
                        Difference--;
                        if (Difference >= 0)
                        {
                            // Removing at i leaves the walk valid, since the rows that shift lie
                            // behind it.
                            Rows.RemoveAt(i);
                            Current._Entrys.RemoveAt(i);
                        }
                        else
                        {
                            if (BackUp._Entrys[h].color != Current._Entrys[i].color)
                            {
                                ColorRow(Rows[i], Helper.ToColor(BackUp._Entrys[h].color));
                            }
                            if (BackUp._Entrys[h].textKey != Current._Entrys[i].textKey)
                            {
                                Rows[i].Cells[0].Value = BackUp._Entrys[h].textKey;
                            }

                            if (BackUp._Entrys[h].textValue != Current._Entrys[i].textValue)
                            {
                                Rows[i].Cells[1].Value = BackUp._Entrys[h].textValue;
                                Editor._spellChecker.SetCheckSentence(Rows[i].Cells[1].Value.ToString(),Rows[i].Cells[1]);
                            }
                            h--;
                        }
                    }
                    else
                    {
                        h--;
                    }
                }
                EnteringDefault = false;
            }
            EnteringValues = false;
        }

        /// <summary>
        /// Replaces all rows with the entries of Localization in order, coloring them through
        /// Helper.SetRow or as comment rows, and feeds every value word to the spell checker before
        /// starting it. The total word count covers only non-comment rows. The whole load is one
        /// batch, ending in one duplicate check and backup step.
        /// </summary>
        public void SetCurrentLocalization(Localization Localization)
        {
            Editor._spellChecker.ClearData();
            EnteringValues = true;
            int i = 0;
            Rows.Clear();
            TotalWordCount = 0;
            List<string> AllWords = new List<string>();
            char[] seps = { '\n', '\r', ' ' };
            // Strips runs of non-word characters from both ends of a word: "(hello!)" becomes
            // "hello".
            Regex trimmer = new Regex(@"^[\W]+|[\W]+$");

            foreach (Entry Entry in Localization._Entrys)
            {
                Rows.Add(new object[] { Entry.textKey, Entry.textValue });

                if (Entry.textKey.StartsWith(";"))
                {
                    // Rows[i] is the row just added, since i counts entries into a grid that
                    // started empty.
                    CommentRow(Rows[i]);
                }
                else
                {
                    string[] words = Entry.textValue.Split(seps, StringSplitOptions.RemoveEmptyEntries);
                    // Counted before trimming, so a word made only of punctuation still counts
                    // toward the total.
                    TotalWordCount += words.Length;

                    Helper.SetRow(Rows[i], Entry);

                    for (int w = 0; w < words.Count(); w++)
                    {
                        words[w] = words[w].Replace('\r',' ');
                        words[w] = trimmer.Replace(words[w], @"");
                    }
                    AllWords.AddRange(words);
                }
                i++;
            }
            Editor._spellChecker.SetWords(AllWords);
            Editor._spellChecker.StartChecking();
            DisplayWordCount(TotalWordCount, SelectedWordCount);
            EnteringValues = false;
        }

        /// <summary>
        /// Reads every row except the last, the new row, into a new Localization; null cells become
        /// empty text and the color comes from Helper.GetRowColor.
        /// </summary>
        public Localization GetCurrentLocalization()
        {
            Localization OutLocalization = new Localization();
            string TextKey = "";
            string TextValue = "";
            string Color = "";
            for (int i = 0; i < RowCount - 1; ++i)
            {
                TextKey = (Rows[i].Cells[0].Value != null) ? (string)Rows[i].Cells[0].Value : "";
                TextValue = (Rows[i].Cells[1].Value != null) ? (string)Rows[i].Cells[1].Value : "";

                Color = Helper.GetRowColor(Rows[i]);
                Entry Entry = new Entry(Color, TextKey, TextValue);
                OutLocalization.Add(Entry);
            }
            return OutLocalization;
        }

        /// <summary>
        /// Called by the EnteringValues setter on each change of value; only the change to false
        /// does any work.
        /// </summary>
        public void OnEnteringValuesChange()
        {
            if (!_EnteringValues)
            {
                MarkAllDuplicates();
                ParentForm.AddBackUpStep();
            }
        }
                
        /// <summary>
        /// Fills the cells of a right drag from the anchor cell's value. When
        /// Helper.GetNumberPartOfString finds a number, DigitCount trailing characters are cut off
        /// and each selected cell, in SelectedCells order, gets the rest plus a rising number;
        /// ShouldAddZero pads numbers below 10 with one zero. Example: 7, two digits and padding on
        /// "KEY_07" fill KEY_07, KEY_08, KEY_09, KEY_10. Otherwise every cell gets the anchor's
        /// value.
        /// </summary>
        public void FillOnEndOfDrag()
        {
            if (!ShowRightClickMenu)
            {
                string Value = Convert.ToString(this[CellCollumnIndex, CellRowIndex].Value);
                int DigitCount = 0;
                bool ShouldAddZero = false;
                int Number = Helper.GetNumberPartOfString(Value, ref DigitCount, ref ShouldAddZero);
                // -1 means no number was found, and the value is used whole.
                if (Number != -1)
                {
                    Value = Value.Remove(Value.Length - DigitCount);
                }

                EnteringValues = true;
                foreach (DataGridViewCell Cell in SelectedCells)
                {
                    Cell.Selected = false;
                    if (Number != -1)
                    {
                        if (Number < 10 && ShouldAddZero)
                        {
                            Cell.Value = Value + "0" + Number.ToString();
                        }
                        else
                        {
                            Cell.Value = Value + Number.ToString();
                        }
                        Number++;
                    }
                    else
                    {
                        Cell.Value = Value;
                    }
                }
                EnteringValues = false;
            }
        }

        /// <summary>
        /// Same as ClearFilters: every row becomes visible.
        /// </summary>
        public void ClearSearch()
        {
            foreach (DataGridViewRow Row in Rows)
            {
                Row.Visible = true;
            }
        }

        /// <summary>
        /// Deselects whole selected rows; cells selected on their own stay selected.
        /// </summary>
        public void ClearSelected()
        {
            foreach (DataGridViewRow Row in SelectedRows)
            {
                Row.Selected = false;
            }
        }

        /// <summary>
        /// Runs SearchRow over all data rows, stopping at the first match when search does not hide
        /// rows. Returns an exception's message on failure and empty text otherwise.
        /// </summary>
        public string SelectBySearchParametars(string Word, int SelectedIndex)
        {
            try
            {
                foreach (DataGridViewRow Row in Rows)
                {
                    if (!Row.IsNewRow)
                    {
                        if (SearchRow(Word, Row, SelectedIndex))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Shows only rows whose key equals Key ignoring case, hiding and deselecting the rest; an
        /// empty Key shows all rows. Returns an exception's message or empty text.
        /// </summary>
        public string FindExactKey(string Key)
        {
            if (Key.Equals(""))
            {
                foreach (DataGridViewRow Row in Rows)
                {
                    Row.Visible = true;
                }
                return "";
            }

            try
            {
                foreach (DataGridViewRow Row in Rows)
                {
                    if (!Row.IsNewRow)
                    {
                        if ((Row.Cells[0].Value != null ? Row.Cells[0].Value.ToString() : "").Equals(Key, StringComparison.OrdinalIgnoreCase))
                        {
                            Row.Visible = true;
                        }
                        else
                        {
                            Row.Selected = false;
                            Row.Visible = false;
                        }
                    }                  
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Like SelectBySearchParametars but only over rows still visible, so repeated searches
        /// narrow earlier results.
        /// </summary>
        public string ReSearch(string Word, int SelectedIndex)
        {
            try
            {
                foreach (DataGridViewRow Row in Rows)
                {
                    if (Row != null && !Row.IsNewRow)
                    {
                        if (Row.Visible)
                        {
                            if (SearchRow(Word, Row, SelectedIndex))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// SelectedIndex picks the column: 0 keys, 1 values, 2 either; matching is a substring test
        /// on upper-cased text, so "ok" matches key "BOOK". A match is made visible, and when the
        /// parent form does not hide on search the grid scrolls to it and true stops the caller. A
        /// non-match is deselected, and hidden only when hiding is on.
        /// </summary>
        public bool SearchRow(string Word, DataGridViewRow Row, int SelectedIndex)
        {
            string TextKey = (Row.Cells[0].Value != null) ? Row.Cells[0].Value.ToString().ToUpper() : "";
            string TextValue = (Row.Cells[1].Value != null) ? Row.Cells[1].Value.ToString().ToUpper() : "";
            if (!Row.IsNewRow)
            {
                if ((TextKey.Contains(Word.ToUpper()) && SelectedIndex == 0)
                    || (TextValue.Contains(Word.ToUpper()) && SelectedIndex == 1)
                    || (SelectedIndex == 2 && (TextValue.Contains(Word.ToUpper()) || TextKey.Contains(Word.ToUpper()))))
                {                
                        Row.Visible = true;
                        if (!ParentForm.HideOnSearch)
                        {
                            FirstDisplayedScrollingRowIndex = Row.Index;
                            return true;
                        }
                }
                else
                {
                    Row.Selected = false;
                    if (ParentForm.HideOnSearch)
                    {
                        Row.Visible = false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Filters rows by color: each considered row stays visible when the flag for its exact
        /// back color is set, and is deselected and hidden otherwise, including a color matching
        /// none of the six. Comment rows always stay visible. Hidden rows are considered only with
        /// IncludeHidden.
        /// </summary>
        public void SelectByColor(bool Ph, bool Lorvoza, bool Gdd, bool Inactive, bool Remove, bool Clear, bool IncludeHidden)
        {

            foreach (DataGridViewRow Row in Rows)
            {
                if (!Row.IsNewRow && (Row.Visible || IncludeHidden))
                {
                    if ((Row.Cells[0].Value != null ? Row.Cells[0].Value.ToString() : "").StartsWith(";"))
                    {
                        Row.Visible = true;
                        continue;
                    }
                    if (Row.DefaultCellStyle.BackColor == Helper.COLOR_REMOVE && Remove)
                    {
                        Row.Visible = true;
                    }
                    else if (Row.DefaultCellStyle.BackColor == Helper.COLOR_CLEAR && Clear)
                    {
                        Row.Visible = true;
                    }
                    else if (Row.DefaultCellStyle.BackColor == Helper.COLOR_INACTIVE && Inactive)
                    {
                        Row.Visible = true;
                    }
                    else if (Row.DefaultCellStyle.BackColor == Helper.COLOR_GDD && Gdd)
                    {
                        Row.Visible = true;
                    }
                    else if (Row.DefaultCellStyle.BackColor == Helper.COLOR_LORVOZA && Lorvoza)
                    {
                        Row.Visible = true;
                    }
                    else if (Row.DefaultCellStyle.BackColor == Helper.COLOR_PH && Ph)
                    {
                        Row.Visible = true;
                    }
                    else
                    {
                        Row.Selected = false;
                        Row.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Comment rows get CommentRow's colors whatever color is asked for, and rows with an empty
        /// key get the clear colors. Other rows get the color with black text and a selection color
        /// at 70 percent of each channel, truncated: (200, 100, 50) selects as (140, 70, 35).
        /// </summary>
        public void ColorRow(DataGridViewRow row, Color rowColor)
        {
            string TextKey = (row.Cells[0].Value != null) ? row.Cells[0].Value.ToString() : "";
            if (!TextKey.StartsWith(";"))
            {
                if (!TextKey.Equals(""))
                {
                    row.DefaultCellStyle.BackColor = rowColor;
                    row.DefaultCellStyle.ForeColor = Helper.COLOR_TEXT_BLACK;

                    int red = (int)(row.DefaultCellStyle.BackColor.R * 0.7);
                    int green = (int)(row.DefaultCellStyle.BackColor.G * 0.7);
                    int blue = (int)(row.DefaultCellStyle.BackColor.B * 0.7);
                    Color SelectionColor = Color.FromArgb(255, red, green, blue);

                    row.DefaultCellStyle.SelectionBackColor = SelectionColor;
                    row.DefaultCellStyle.SelectionForeColor = Helper.COLOR_TEXT_BLACK;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = Helper.COLOR_CLEAR;
                    row.DefaultCellStyle.ForeColor = Helper.COLOR_TEXT_BLACK;
                    row.DefaultCellStyle.SelectionBackColor = Helper.COLOR_CLEAR_SELECTED;
                    row.DefaultCellStyle.SelectionForeColor = Helper.COLOR_TEXT_BLACK;
                }
            }
            else
            {
                CommentRow(row);
            }
        }

        /// <summary>
        /// Colors the selected whole rows or, when none is selected, the row of each selected cell.
        /// A backup step is recorded unless a batch is running.
        /// </summary>
        public void ColorRows(Color RowColor)
        {
            bool FoundRow = false;
            foreach (DataGridViewRow Row in SelectedRows)
            {
                if (!Row.IsNewRow)
                {
                    FoundRow = true;
                    ColorRow(Row, RowColor);
                }
            }
            
            if (!FoundRow)
            {
                foreach (DataGridViewCell Row in SelectedCells)
                {
                    ColorRow(Rows[Row.RowIndex], RowColor);
                }
            }

            if (!EnteringValues)
            {
                ParentForm.AddBackUpStep();
            }
        }

        /// <summary>
        /// Shows every row except the new row, which is left as it is.
        /// </summary>
        public void ShowAllRows()
        {
            foreach (DataGridViewRow Row in Rows)
            {
                if (!Row.IsNewRow)
                {
                    Row.Visible = true;
                }
            }
        }

        public void HideAllRows()
        {
            foreach (DataGridViewRow Row in Rows)
            {
                if (!Row.IsNewRow)
                {
                    Row.Visible = false;
                }
            }
        }

        public void HideRowsByIndex(int Index)
        {
            Rows[Index].Visible = false;
        }

        public void ShowRowsByIndex(int Index)
        {
            Rows[Index].Visible = true;
        }

        /// <summary>
        /// Comment rows are black with white text in both normal and selected state.
        /// </summary>
        public void CommentRow(DataGridViewRow Row)
        {
            Row.DefaultCellStyle.BackColor = Helper.COLOR_BLACK;
            Row.DefaultCellStyle.ForeColor = Helper.COLOR_TEXT_WHITE;
            Row.DefaultCellStyle.SelectionBackColor = Helper.COLOR_BLACK_SELECTED;
            Row.DefaultCellStyle.SelectionForeColor = Helper.COLOR_TEXT_WHITE;
        }

        /// <summary>
        /// Clears the duplicate text of every key cell, then gives each row whose non-empty key
        /// also appears on another row a text listing all the one-based rows with that key,
        /// compared with case-sensitive ordinal equality. Example: keys A, B, A, A give rows 1, 3
        /// and 4 "Duplicate text keys:" followed by 1, 3 and 4, each on a new line. The new row is
        /// excluded, as rows come from GetCurrentLocalization.
        /// </summary>
        public void MarkAllDuplicates()
        {
            Localization CurrentLocalization = GetCurrentLocalization();
            List<StringWithIndex> ListOfStringsWithError = new List<StringWithIndex>();
            List<string> Words = new List<string>();
            foreach (Entry Pair in CurrentLocalization._Entrys)
            {
                // Entry k matches row k, and Words.Count equals k before the Add.
                Rows[Words.Count].Cells[0].ErrorText = "";
                Words.Add(Pair.textKey != null ? Pair.textKey : "");
            }
            int i, j;
            for (i = 0; i < Words.Count - 1; i++)
            {
                int indexList = -1;
                for (j = i + 1; j < Words.Count; j++)
                {
                    if (!Words[i].Equals("") && Words[i].Equals(Words[j]))
                    {
                        if (indexList > -1)
                        {
                            ListOfStringsWithError[indexList].Index.Add(j);
                        }
                        else
                        {
                            ListOfStringsWithError.Add(new StringWithIndex());
                            indexList = ListOfStringsWithError.Count - 1;
                            ListOfStringsWithError[indexList].Word = Words[j];
                            ListOfStringsWithError[indexList].Index.Add(i);
                            ListOfStringsWithError[indexList].Index.Add(j);
                            Words[j] = "";
                        }
                    }
                }
            }
            if (ListOfStringsWithError.Count > 0)
            {
                for (i = 0; i < ListOfStringsWithError.Count; i++)
                {
                    string ErrorOutput = "";
                    for (int k = 0; k < ListOfStringsWithError[i].Index.Count; k++)
                    {
                        ErrorOutput += Environment.NewLine + (ListOfStringsWithError[i].Index[k] + 1);
                    }
                    for (int k = 0; k < ListOfStringsWithError[i].Index.Count; k++)
                    {
                        Rows[ListOfStringsWithError[i].Index[k]].Cells[0].ErrorText = "Duplicate text keys:" + ErrorOutput;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one blank row per clipboard line below the first selected cell, pastes into them
        /// from that cell's column, then recolors each pasted row from CopyColors in order while
        /// colors last. Nothing happens when that cell is in the new row or the clipboard holds no
        /// text. One batch covers it all.
        /// </summary>
        public void InsertPaste()
        {
            if (!Rows[SelectedCells[0].RowIndex].IsNewRow)
            {
                if (Clipboard.ContainsText())
                {
                    List<string> RowsInClipboard = FormatCopyTextForPaste();
                    EnteringValues = true;
                    Rows.Insert(SelectedCells[0].RowIndex + 1, RowsInClipboard.Count);
                    PasteData(SelectedCells[0].RowIndex + 1, SelectedCells[0].ColumnIndex, RowsInClipboard);
                    int j = 0;
                    for (int i = SelectedCells[0].RowIndex + 1; i <= RowsInClipboard.Count + SelectedCells[0].RowIndex; ++i)
                    {
                        if (CopyColors.Count > j)
                        {
                            ColorRow(Rows[i], Helper.ToColor(CopyColors[j]));
                        }
                        ++j;
                    }
                    EnteringValues = false;
                }
            }
        }

        /// <summary>
        /// Overwrites cells from the first selected cell down and to the right, adding rows first
        /// when the paste would reach the new row. Example: with 5 rows, the last being the new
        /// row, and a selection in row 3, two lines need rows 3 and 4, so b is 3 + 2 - 5 + 1 = 1
        /// and one clear row is added before the new row.
        /// </summary>
        public void PasteDataFromClipBoard()
        {
            if (Clipboard.ContainsText())
            {
                List<string> RowsInClipboard = FormatCopyTextForPaste();
                EnteringValues = true;
                if (Rows.Count <= SelectedCells[0].RowIndex + RowsInClipboard.Count)
                {
                    int b = (SelectedCells[0].RowIndex + RowsInClipboard.Count) - (Rows.Count) + 1;
                    Rows.Add(b);
                    for (; b > 0; --b)
                    {
                        // Colors the b rows just added, which sit directly above the new row.
                        ColorRow(Rows[Rows.Count - 1 - b], Helper.COLOR_CLEAR);
                    }
                }
                PasteData(SelectedCells[0].RowIndex, SelectedCells[0].ColumnIndex, RowsInClipboard);
                EnteringValues = false;
            }
        }
        // To correct pare string so it looks like like string we copied
        public List<string> FormatCopyTextForPaste()
        {
            // Splits the clipboard text into grid rows. A line for which
            // Helper.IsStartOfMultieline holds opens a row that takes in the following lines,
            // joined with line breaks, up to the first one for which Helper.IsEndOfMultieline
            // holds; every other line is a row of its own. Text ending in a line break yields a
            // last, empty row.
            string[] separator = { Environment.NewLine };
            string sText = Clipboard.GetText();
            string[] words = sText.Split(separator, StringSplitOptions.None);
            List<string> RowsInClipboard = new List<string>();
            bool multilineTextValue = false;
            for (int i = 0; i < words.Length; ++i)
            {
                if (Helper.IsStartOfMultieline(words[i]) && !multilineTextValue)
                {
                    RowsInClipboard.Add(words[i]);
                    multilineTextValue = true;
                }
                else if (!multilineTextValue)
                {
                    RowsInClipboard.Add(words[i]);
                    continue;
                }
                else
                {
                    RowsInClipboard[RowsInClipboard.Count - 1] = RowsInClipboard[RowsInClipboard.Count - 1] + Environment.NewLine +   words[i];
                    multilineTextValue = (Helper.IsEndOfMultieline(words[i])) ? false : true;
                }              
            }
            return RowsInClipboard;
        }
        // writing pasting data into grid
        public void PasteData(int SelectedRowIndex, int SelectedColumnIndex, List<string> RowsInClipboard)
        {
            // Writes rows of tab-separated pieces starting at the given cell, each passed through
            // Helper.DealWithQuates; pieces past the last column are dropped, so "K\tV" pasted
            // into the value column writes only K. A trailing empty row is dropped first. The
            // target rows must already exist.
            char Seperator = '\t';
            List<string> NormelizeredRowsInClipboard = new List<string>();
            foreach (string RowFromClipBoard in RowsInClipboard)
            {
                NormelizeredRowsInClipboard.Add(RowFromClipBoard);
            }
            if (NormelizeredRowsInClipboard[NormelizeredRowsInClipboard.Count - 1].Equals(""))
            {
                NormelizeredRowsInClipboard.RemoveAt(NormelizeredRowsInClipboard.Count - 1);
            }
            for (int i = 0; i < NormelizeredRowsInClipboard.Count; ++i)
            {
                string[] cellsValue = NormelizeredRowsInClipboard[i].Split(Seperator);

                for (int j = 0; j < cellsValue.Length; ++j)
                {
                    if ((this.ColumnCount - 1) >= (SelectedColumnIndex + j))
                    {
                        string CellValue = Helper.DealWithQuates(cellsValue[j]);
                        Rows[SelectedRowIndex + i].Cells[SelectedColumnIndex + j].Value = CellValue;
                    }
                }
            }
        }

        public void CutDataFromCells()
        {
            // Copies the selection, then removes the selected whole rows; only when none is
            // removed are the selected cells that hold a value blanked.
            CopyDataFromCells();

            EnteringValues = true;

            bool SelectedRow = false;

            foreach (DataGridViewRow Row in SelectedRows)
            {
                if (!Row.IsNewRow)
                {
                    SelectedRow = true;
                    Rows.Remove(Row);
                }
            }

            if (SelectedRow)
            {
                EnteringValues = false;
                return;
            }

            foreach (DataGridViewCell Cell in SelectedCells)
            {
                if (Cell.Value != null)
                {
                    Cell.Value = "";
                }
            }

            EnteringValues = false;
        }

        public void CopyDataFromCells()
        {
            // Builds clipboard text from the selection sorted by row, then column. Values with
            // line breaks are quoted with inner quotes doubled, and lines are joined with line
            // breaks without a trailing one. CopyColors gets one hex color per line in two-column
            // mode and per cell otherwise. An empty result leaves the clipboard untouched.
            string CopyData = "";
            CopyColors.Clear();
            List<DataGridViewCell> CopyCells = new List<DataGridViewCell>();
            foreach (DataGridViewCell Cell in SelectedCells)
            {
                CopyCells.Add(Cell);
            }

            // An exchange sort by row, then column.
            for (int i = 0; i < CopyCells.Count - 1; ++i)
            {
                for (int j = i + 1; j < CopyCells.Count; ++j)
                    if (CopyCells[i].RowIndex > CopyCells[j].RowIndex || (CopyCells[i].RowIndex == CopyCells[j].RowIndex && CopyCells[i].ColumnIndex > CopyCells[j].ColumnIndex))
                {
                    DataGridViewCell TaCell = CopyCells[i];
                    CopyCells[i] = CopyCells[j];
                    CopyCells[j] = TaCell;
                }
            }

            // Both columns are copied when the first selected cell is not in the pressed column,
            // or when a row header was pressed, and each row has both of its cells selected.
            bool CopyBothColumns = SelectedCells[0].ColumnIndex != PressedColumn;

            if (PressedColumn < 0)
            {
                CopyBothColumns = true;
                // The reset persists, so a later copy without a new press treats the key column as
                // pressed.
                PressedColumn = 0;
            }

            // Example: rows 2 and 5 fully selected sort into pairs and give "K2\tV2" and "K5\tV5"
            // on two lines; an odd cell left over, or a pair split across rows, switches to one
            // cell per line.
            for (int i = 0; i < CopyCells.Count; i += 2)
            {
                if (i + 1 == CopyCells.Count || CopyCells[i + 1].RowIndex != CopyCells[i].RowIndex)
                {
                    CopyBothColumns = false;
                }
            }

            for (int i = 0; i < CopyCells.Count; ++i)
            {
                if (CopyBothColumns)
                {
                    string Value1 = (CopyCells[i].Value != null) ? CopyCells[i].Value.ToString() : "";
                    CopyData += Value1 + "\t";
                    // In two-column mode cells are taken in pairs, one row each.
                    i++;
                    string Value2 = (CopyCells[i].Value != null) ? CopyCells[i].Value.ToString() : "";
                    CopyColors.Add(Helper.ToHex(Rows[CopyCells[i].RowIndex].DefaultCellStyle.BackColor));
                    if (Value2.Contains(Environment.NewLine))
                    {
                        Value2 = Value2.Replace("\"", "\"\"");
                        CopyData = CopyData + "\"" + Value2 + "\"";
                    }
                    else
                    {
                        CopyData += Value2;
                    }
                    if (i < CopyCells.Count - 1)
                    {
                        CopyData += Environment.NewLine;
                    }

                }
                else
                {
                    string Value = (CopyCells[i].Value != null) ? CopyCells[i].Value.ToString() : "";
                    CopyColors.Add(Helper.ToHex(Rows[CopyCells[i].RowIndex].DefaultCellStyle.BackColor));
                    if (Value.Contains(Environment.NewLine))
                    {
                        Value = Value.Replace("\"", "\"\"");
                        CopyData = CopyData + "\"" + Value + "\"";
                    }
                    else
                    {
                        CopyData += Value;
                    }
                    if (i < CopyCells.Count - 1)
                    {
                        CopyData += Environment.NewLine;
                    }
                }
            }
            if (CopyData.Equals(""))
            {
                return;
            }
            Clipboard.SetText(CopyData);
        }

        /// <summary>
        /// Inserts a row with the given key and text at Index, or appends it when Index is past the
        /// last row; an appended row lands just above the new row, which is why the row at Count -
        /// 2 is colored.
        /// </summary>
        public void InserRow(int Index, string Key, string Text, Color Color)
        {
            if (Index < Rows.Count)
            {
                Rows.Insert(Index, new object[] { Key, Text });
                ColorRow(Rows[Index], Color);
            }
            else
            {             
                Rows.Add(new object[] { Key, Text });
                ColorRow(Rows[Rows.Count - 2], Color);
            }
        }

        public void InsertRows(int Index, int Number)
        {
            // Inserts Number blank rows at Index and colors them clear.
            Rows.Insert(Index, Number);
            for(int i = Index; i < Number + Index; ++i)
            {
                ColorRow(Rows[i], Helper.COLOR_CLEAR);
            }            
        }

        /// <summary>
        /// Inserts the entries one after another from Index, each with its own color.
        /// </summary>
        public void InsertRows(int Index, List<Entry> Entrys)
        {
            for (int i = 0; i < Entrys.Count; ++i)
            {
                InserRow(Index + i, Entrys[i].textKey, Entrys[i].textValue, Helper.ToColor(Entrys[i].color));
            }
        }

        public void ChangeRow(int Index, string Key, string Text, Color Color)
        {
            ColorRow(Rows[Index], Color);
            Rows[Index].Cells[0].Value = Key;
            Rows[Index].Cells[1].Value = Text;
        }

        public void CountWord(Localization Localization)
        {
            // Counts words of non-comment values in the given Localization, split on line breaks
            // and spaces, into TotalWordCount; nothing is shown until DisplayWordCount runs.
            TotalWordCount = 0;
            char[] seps = { '\n', '\r', ' ' };
            for (int i = 0; i < Localization.Count(); ++i)
            {
                if (!Localization._Entrys[i].textKey.StartsWith(";"))
                {
                    string[] words = Localization._Entrys[i].textValue.Split(seps, StringSplitOptions.RemoveEmptyEntries);
                    TotalWordCount += words.Count();
                }
            }       
        }

        public void DisplayWordCount(int TotalNumber, int SelectedNuber)
        {
            // Writes the counts into the value column's header as selected/total, adding the
            // misspelled word count while the spell checker is enabled. Example: 3 selected of 120
            // shows "Word count: 3/120".
            if (Editor._spellChecker.enabled)
            {
                Columns[1].HeaderCell.Value = "TEXT VALUE                Word count: " + SelectedNuber + "/" + TotalNumber + "               Misspelled word count: " + Editor._spellChecker.getMisspelledWordsCount();
            }
            else
            {
                Columns[1].HeaderCell.Value = "TEXT VALUE                Word count: " + SelectedNuber + "/" + TotalNumber;
            }
            // Mono does not repaint a column header when its value changes.
            Invalidate(GetCellDisplayRectangle(1, -1, false));
        }
        
        /// <summary>
        /// Flags every row to be measured again.
        /// </summary>
        public void SetRowSizeChanged()
        {
            for (int i = 0; i < RowsBound.Length; ++i)
            {
                RowsBound[i] = true;
            }
        }

        /// <summary>
        /// RowsBound grows with the rows; once it grows, every row is measured again.
        /// </summary>
        private void FitRowsBound()
        {
            if (RowsBound.Length < Rows.Count)
            {
                // Doubling leaves room for more rows, and every flag, old and new, is set.
                // Example: 10000 flags and 10001 rows give 20002 flags.
                Array.Resize(ref RowsBound, Rows.Count * 2);
                SetRowSizeChanged();
            }
        }

        public void ShowThisHeadLine(string Title)
        {
            // Shows only the sections headed by the comment row ";" + Title: rows before the first
            // matching heading are hidden, and from there each comment row shows the rows after it
            // when it matches and hides them when it does not. Example: rows ";A", k1, ";B", k2,
            // ";A", k3 with Title "A" show ";A", k1, ";A" and k3. Without a match, every data row
            // is hidden.
            bool Founded = false;
            Title = ";" + Title;
            bool IsNotInSection = false;
            for (int i = 0; i < Rows.Count - 1; ++i)
            {
                string TextKey = (Rows[i].Cells[0].Value == null)? "" : Rows[i].Cells[0].Value.ToString();
                if (!Founded)
                {
                    if (TextKey.Equals(Title))
                    {
                        Founded = true;
                        Rows[i].Visible = true;
                    }
                    else
                    {
                        Rows[i].Visible = false;
                    }
                    continue;
                }

                if (TextKey.StartsWith(";"))
                {
                    if (TextKey.Equals(Title))
                    {
                        Founded = true;
                        IsNotInSection = false;
                    }
                    else
                    {
                        Founded = true;
                        IsNotInSection = true;
                    }
                }
                if (IsNotInSection)
                {
                    Rows[i].Visible = false;
                }
                else
                {
                    Rows[i].Visible = true;
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread from the menu with the current row's key, read on the window's
        /// thread.
        /// </summary>
        void FindKeyInProject(string Key)
        {
            // Opens every file Helper.FindScript returns for the key, skipping null entries.
            List<String> paths = Helper.FindScript(Key);
            foreach (String path in paths)
            {
                if (path != null)
                {
                    Helper.OpenFile(path);
                }
            }
        }
    }
}

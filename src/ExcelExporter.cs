using System.Collections.Generic;
using ClosedXML.Excel;

namespace Localization_Editor
{
    /// <summary>
    /// The spreadsheet layout: one row per entry, key in column A, value in column B, and the row
    /// filled with the entry's status colour.
    /// </summary>
    public static class ExcelExporter
    {
        public static void ExportToExcel(List<Entry> Entrys, string Path)
        {
            using (XLWorkbook Workbook = new XLWorkbook())
            {
                IXLWorksheet Sheet = Workbook.Worksheets.Add("Localization");
                for (int i = 0; i < Entrys.Count; ++i)
                {
                    Sheet.Cell(i + 1, 1).Value = Entrys[i].textKey;
                    Sheet.Cell(i + 1, 2).Value = Entrys[i].textValue;
                    Sheet.Range(i + 1, 1, i + 1, 2).Style.Fill.BackgroundColor = XLColor.FromColor(Helper.ToColor(Entrys[i].color));
                }
                Workbook.SaveAs(Path);
            }
        }

        /// <summary>
        /// Reads back the layout ExportToExcel writes; a row with no fill is Clear.
        /// </summary>
        public static Localization ImportFromExcel(string Path)
        {
            Localization Localization = new Localization();
            using (XLWorkbook Workbook = new XLWorkbook(Path))
            {
                IXLWorksheet Sheet = Workbook.Worksheet(1);
                IXLRow LastRow = Sheet.LastRowUsed(XLCellsUsedOptions.All);
                int RowCount = (LastRow != null) ? LastRow.RowNumber() : 0;
                for (int i = 1; i <= RowCount; ++i)
                {
                    IXLRow Row = Sheet.Row(i);
                    IXLFill Fill = Row.Cell(1).Style.Fill;
                    string Color = (Fill.PatternType == XLFillPatternValues.None) ? Helper.ToHex(Helper.COLOR_CLEAR) : Helper.ToHex(Fill.BackgroundColor.Color);
                    Localization.Add(new Entry(Color, Row.Cell(1).GetString(), Row.Cell(2).GetString()));
                }
            }
            return Localization;
        }
    }
}

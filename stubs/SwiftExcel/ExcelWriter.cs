// Stand-in for the SwiftExcel package, which no registry here serves: the members that
// 005_Inspective/src/ExportSpectra.cs calls. The workbook itself is written by ClosedXML.
using System;
using System.Collections.Generic;
using System.Globalization;
using ClosedXML.Excel;

namespace SwiftExcel
{
    public enum DataType
    {
        Text,
        Number
    }

    /// <summary>
    /// The one worksheet of the workbook: its name and the widths of its columns (from column 1 on).
    /// </summary>
    public class Sheet
    {
        public string Name { get; set; }
        public List<double> ColumnsWidth { get; set; }
    }

    /// <summary>
    /// Writes cells into one worksheet; the .xlsx file is saved on Dispose.
    /// </summary>
    public class ExcelWriter : IDisposable
    {
        private readonly string filePath;
        private readonly XLWorkbook workbook = new XLWorkbook();
        private readonly IXLWorksheet worksheet;

        public ExcelWriter(string filePath, Sheet sheet)
        {
            this.filePath = filePath;
            worksheet = workbook.Worksheets.Add(sheet.Name);
            if (sheet.ColumnsWidth != null)
                for (int i = 0; i < sheet.ColumnsWidth.Count; i++)
                    worksheet.Column(i + 1).Width = sheet.ColumnsWidth[i];
        }

        /// <summary>
        /// Writes a value at the 1-based column col and row row. A Number is given as text in the
        /// invariant culture; text that is no finite number stays text.
        /// </summary>
        public void Write(string value, int col, int row, DataType dataType = DataType.Text)
        {
            IXLCell cell = worksheet.Cell(row, col);
            if (dataType == DataType.Number && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                && !double.IsNaN(number) && !double.IsInfinity(number))
                cell.Value = number;
            else
                cell.Value = value;
        }

        public void Dispose()
        {
            workbook.SaveAs(filePath);
            workbook.Dispose();
        }
    }
}

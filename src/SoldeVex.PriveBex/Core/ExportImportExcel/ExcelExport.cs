/*
 * Writes a DataTable to an old-format .xls workbook with NPOI: one sheet named after the table,
 * column names in row 0, data from row 1.
 */
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace SoldeVex.PriveBex.Core.ExportImportExcel
{
    public class ExcelExport
    {
        /// <summary>
        /// Writes the table to an .xls file: a header row of column names, then a row per data row.
        /// </summary>
        public void ExportDataTable(DataTable table, string path)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            // Sheet1 is used when the table has no name.
            ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    // Every cell is written as text via ToString, so numbers and dates lose their
                    // type and DBNull becomes an empty cell.
                    row.CreateCell(c).SetCellValue(table.Rows[r][c].ToString());
                }
            }
            // FileMode.Create replaces an existing file at path.
            using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(file);
            }
        }
    }

    public class UploadResult
    {
    }
}

/*
 * Reads one worksheet of a .xls or .xlsx file into a DataTable of string columns. WorkbookFactory
 * picks the format, the first row supplies column names, and each later cell goes through a
 * DataFormatter with a formula evaluator, so formulas come out as their computed text. The
 * workbook is closed on both return paths.
 */
using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 读取 Excel（.xls / .xlsx）
    /// </summary>
    public class UsExcelRTools
    {
        /// <summary>
        /// 把一个 Sheet 读成 DataTable：第一行为列名，其余各行为数据，所有列为字符串（按单元格显示的文本）。
        /// 没有该名称的 Sheet 时读第一个 Sheet。
        /// </summary>
        /// <param name="sPath">物理路径</param>
        /// <param name="SheetName">Sheet 名</param>
        public static DataTable UsReadExcelFile(string sPath, string SheetName)
        {
            DataTable dt = new DataTable();
            IWorkbook wb;
            // FileShare.ReadWrite lets the file be read while another process still holds it open
            // for writing.
            using (FileStream fs = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                wb = WorkbookFactory.Create(fs);
            }
            // A null, empty or unknown sheet name falls back to the first sheet.
            ISheet sheet = string.IsNullOrEmpty(SheetName) ? null : wb.GetSheet(SheetName);
            if (sheet == null)
            {
                sheet = wb.GetSheetAt(0);
            }
            IRow head = sheet.GetRow(sheet.FirstRowNum);
            if (head == null)
            {
                wb.Close();
                return dt;
            }
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = wb.GetCreationHelper().CreateFormulaEvaluator();
            // LastCellNum is one past the last cell index and -1 for a row without cells, so a
            // header ending in column C gives 3 columns and an empty header gives none; two
            // identical captions make Columns.Add throw.
            int iColumn = head.LastCellNum;
            for (int c = 0; c < iColumn; c++)
            {
                // An empty caption gets the default name Column1, Column2...
                dt.Columns.Add(formatter.FormatCellValue(head.GetCell(c), evaluator));
            }
            // Rows missing from a sparse sheet are skipped, not added as blank rows, and cells
            // beyond the header width are ignored.
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                for (int c = 0; c < iColumn; c++)
                {
                    dr[c] = formatter.FormatCellValue(row.GetCell(c), evaluator);
                }
                dt.Rows.Add(dr);
            }
            wb.Close();
            return dt;
        }
    }
}

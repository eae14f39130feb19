/*
 * Helpers for NPOI spreadsheet work: copying a cell style, parsing text to numbers without
 * throwing, guessing a column type from a value, merging a cell range, sizing columns from their
 * text, rewriting a saved file so it opens on the first visible sheet, and sending a finished file
 * to the browser. The methods are instance methods that keep no state, so any instance behaves the
 * same. The download method gets the request context from UsHttpContext and does nothing outside a
 * request.
 */
using System.Globalization;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// Excel 基础处理（NPOI）
    /// </summary>
    public class UsExcel
    {
        /// <summary>Excel 文件扩展名</summary>
        public static string ExcelExt { get; } = ".xlsx";

        /// <summary>
        /// 复制一个单元格样式（新样式属于同一工作簿）
        /// </summary>
        public ICellStyle ExtExcelStyleCopy(ref IWorkbook workbook, ref ICellStyle style)
        {
            // NPOI styles belong to one workbook, so the copy is created in the target workbook
            // first and then filled from the source style.
            ICellStyle copy = workbook.CreateCellStyle();
            copy.CloneStyleFrom(style);
            return copy;
        }

        /// <summary>
        /// 文本转整数，不能转换时为 0
        /// </summary>
        public int ExtExcelToInt(string sValue)
        {
            int i;
            // Integer style accepts surrounding spaces and a leading sign under the invariant
            // culture, so " -42 " gives -42, while "3.5" or "1,000" gives 0.
            if (!int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                i = 0;
            }
            return i;
        }

        /// <summary>
        /// 文本转小数，不能转换时为 0
        /// </summary>
        public double ExtExcelToDouble(string sValue)
        {
            double d;
            // Float style allows a decimal point and an exponent but no thousands separator, so
            // "1.5e3" gives 1500 and "1,5" gives 0.
            if (!double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                d = 0;
            }
            return d;
        }

        /// <summary>
        /// 按值判断单元格类型：整数、小数（含小数点），其余为字符串
        /// </summary>
        public UsExcel_Column_Type UsExcelColumnTypeV2(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return UsExcel_Column_Type.String;
            }
            // Only an optional sign followed by digits counts as Int, so " 12" (leading space) or
            // "99999999999" (beyond int range) fall through and, having no '.', end as String.
            if (int.TryParse(sValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _))
            {
                return UsExcel_Column_Type.Int;
            }
            // A point is required before decimal is tried, so "-3.25" and "3." are Decimal while
            // "1e5" stays String.
            if (sValue.Contains('.') && decimal.TryParse(sValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _))
            {
                return UsExcel_Column_Type.Decimal;
            }
            return UsExcel_Column_Type.String;
        }

        /// <summary>
        /// 合并单元格（只有一个单元格时不合并）
        /// </summary>
        public void UsExcelSetCellMerge(ISheet sheet, int iFirstRow, int iLastRow, int iFirstCol, int iLastCol)
        {
            // A range of a single cell is returned early instead of being passed to
            // AddMergedRegion.
            if (iFirstRow == iLastRow && iFirstCol == iLastCol)
            {
                return;
            }
            sheet.AddMergedRegion(new CellRangeAddress(iFirstRow, iLastRow, iFirstCol, iLastCol));
        }

        /// <summary>
        /// 按内容设置前 iColumn 列的列宽（中文按两个字符宽，合并的单元格不计）
        /// </summary>
        public void UsAutoWidth(ISheet sheet, int iColumn)
        {
            for (int c = 0; c < iColumn; c++)
            {
                int iMax = 0;
                // Rows and cells can be absent in a sparse sheet, so both are checked before
                // reading; merged cells are skipped because their text belongs to a range of
                // several columns.
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    ICell cell = row == null ? null : row.GetCell(c);
                    if (cell == null || cell.IsMergedCell)
                    {
                        continue;
                    }
                    int iLen = 0;
                    foreach (char ch in cell.ToString())
                    {
                        // Characters below 128 count as one unit and all others as two, so "ab中文"
                        // measures 6.
                        iLen += ch < 128 ? 1 : 2;
                    }
                    if (iLen > iMax)
                    {
                        iMax = iLen;
                    }
                }
                // Widths are in 1/256 of a character: two units of padding are added and the
                // result is capped at 255 characters; "ab中文" gives (6 + 2) * 256 = 2048.
                sheet.SetColumnWidth(c, System.Math.Min(iMax + 2, 255) * 256);
            }
        }

        /// <summary>
        /// 打开时定位到第一个可见 Sheet 的 A1
        /// </summary>
        public void UsExcelCenter(string sFile)
        {
            IWorkbook wb;
            // The read stream is closed here, before File.Create below reopens the same path; the
            // whole workbook is in memory by then.
            using (FileStream fs = new FileStream(sFile, FileMode.Open, FileAccess.Read))
            {
                wb = WorkbookFactory.Create(fs);
            }
            int iSheet = 0;
            // Skips hidden sheets but never moves past the last one, so when every sheet is hidden
            // the last sheet is chosen.
            while (iSheet < wb.NumberOfSheets - 1 && (wb.IsSheetHidden(iSheet) || wb.IsSheetVeryHidden(iSheet)))
            {
                iSheet++;
            }
            // Only the chosen sheet is left selected; several selected tabs would open grouped in
            // Excel.
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                wb.GetSheetAt(i).IsSelected = (i == iSheet);
            }
            wb.SetActiveSheet(iSheet);
            wb.FirstVisibleTab = iSheet;
            wb.GetSheetAt(iSheet).ActiveCell = new CellAddress(0, 0);
            // File.Create truncates the original, so the file afterwards holds only what Write
            // produces.
            using (FileStream fs = File.Create(sFile))
            {
                wb.Write(fs, false);
            }
            wb.Close();
        }

        /// <summary>
        /// 把 Excel 文件作为下载发送给当前请求的客户端（不在请求中时不做任何事）
        /// </summary>
        public void UsExportExcelOut(string sFile, string sShowName)
        {
            HttpContext context = UsHttpContext.Current;
            if (context == null)
            {
                return;
            }
            // SetHttpFileName fills both the filename and filename* parameters, so non-ASCII
            // display names such as Chinese ones survive the download.
            ContentDispositionHeaderValue cd = new ContentDispositionHeaderValue("attachment");
            cd.SetHttpFileName(sShowName);
            context.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            context.Response.Headers[HeaderNames.ContentDisposition] = cd.ToString();
            // The send is waited on synchronously, so the calling thread blocks until the whole
            // file is sent; sFile must be a physical path.
            context.Response.SendFileAsync(sFile).GetAwaiter().GetResult();
        }
    }
}

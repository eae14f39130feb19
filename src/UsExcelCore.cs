/*
 * Writes a DataTable into an XSSF (OOXML) workbook and can add an input-validation layer driven by
 * export settings. UsExcelDataTablenExport settles the file path and names, writing defaults back
 * into the ref UsExcelSet, and loads a template workbook when one exists. It then builds the cell
 * styles and writes optional title and subtitle rows, a header row and one sheet row per DataTable
 * row. A column's type comes first from the Date/Time/DateTime export items
 * (UsExcelCheckColumnGet, UsExcelCheckColumnIsDate), then from the all-string flag or inference
 * from each value, and a Text item forces a text-formatted cell. When the settings carry items,
 * UsExcelData fills a hidden sheet with database lookup values and attaches dropdown, type or
 * length validation to the data sheet, using UsGetAray for named ranges and UsCheckLength for
 * length rules, before the workbook is saved and optionally sent to the client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsDBTools;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Us.Core.FrameWork.ElmeLin;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// Execel核心处理类
    /// </summary>
    public class UsExcelCore : UsExcel
    {
        /// <summary>
        /// DataTable导出Excel
        /// </summary>
        /// <param name="uExcel">UsExcelSet Excel处理元素</param>
        /// <param name="nExport">导出设置</param>
        /// <returns></returns>
        public int UsExcelDataTablenExport(ref UsExcelSet uExcel, Us_N_ExportSettingBLL nExport)
        {
            //影响行数
            int iResult = 0;

            // Holds the physical output path; only the unmapped form is stored back into
            // uExcel.sSavePath.
            string strSErverFile;

            // uExcel.dt must be non-null, since its Rows and Columns are read below without a
            // check.
            DataTable dt = uExcel.dt;
            // Starts at -1 so each section pre-increments to its own row: with both title and
            // subtitle the header lands on row 2, with neither it lands on row 0.
            int iRowIndex = -1;

            if (string.IsNullOrEmpty(uExcel.sSheet))
            {
                // Default sheet name, written back so the caller sees the name that was used.
                uExcel.sSheet = "test";
            }

            strSErverFile = uExcel.sSavePath;

            if (string.IsNullOrEmpty(uExcel.sSavePath))
            {
                // With no path given, the file name is a yyyyMMddHHmmssffff time stamp under the
                // temporary folder, so two exports in the same second still get different names.
                strSErverFile = ExcelPath.FileTmpSavePath + "/" + UsKDateTools.Now().ToString("yyyyMMddHHmmssffff") + UsExcel.ExcelExt;
                // Stored before mapping, so the ref parameter returns the relative form while the
                // file is written to the mapped path from the next step.
                uExcel.sSavePath = strSErverFile;
            }

            strSErverFile = UsKMapPath.UsPath(strSErverFile);

            if (string.IsNullOrEmpty(uExcel.sShowName))
            {
                // Default download name: a fixed prefix plus a stamp to the second; it only
                // matters when bExcelToClient sends the file.
                uExcel.sShowName = KRF_Tools.OBasic_Spreadsheet + UsKDateTools.Now().ToString("yyyyMMddHHmmss") + ExcelExt;
            }

            UsKDirTools.UsKDirCheck_FilePath(strSErverFile, true);
            string[] sTitle;



            ///创建模板
            IWorkbook hssfworkbook;
            ISheet sheet;
            bool bTemplate = false;

            // The template is looked up relative to the mapped application path; when present, its
            // content and its print setup are reused.
            string sTemplateFile = (UsKMapPath.UsPath("./Excel/ExcelExportTemplate" + ExcelExt));
            if (File.Exists(sTemplateFile))
            {
                // The stream is closed as soon as the workbook is loaded, and the template file
                // itself is never written to; output always goes to strSErverFile.
                FileStream rfile = new FileStream(sTemplateFile, FileMode.Open, FileAccess.ReadWrite);
                hssfworkbook = new XSSFWorkbook(rfile, false);
                rfile.Close();
                // A template without a sheet of this name gets one.
                sheet = hssfworkbook.GetSheet(uExcel.sSheet) ?? hssfworkbook.CreateSheet(uExcel.sSheet);
                // Marks the template case so the margins and print settings below are left as the
                // template defines them; only Landscape is still applied.
                bTemplate = true;
            }
            else
            {
                hssfworkbook = new XSSFWorkbook();
                // No template: a new workbook holding just this sheet.
                sheet = hssfworkbook.CreateSheet(uExcel.sSheet);
            }

            // Font size for body and header cells: taken from the export settings, or 10 points
            // without them.
            int iFontSize = nExport != null ? nExport.fontsize : 10;


            ICellStyle cellStyle, cellStyled, cellStyleD, cellStyledate, cellstyledatetime;
            IDataFormat format;
            ///单元格样式
            cellStyle = hssfworkbook.CreateCellStyle();
            // Base body style: left-aligned, vertically centered, thin borders on all sides,
            // wrapped text. The decimal, text, date and date-time styles are copies of it that
            // differ only in their data format.
            cellStyle.Alignment = HorizontalAlignment.Left;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.BorderBottom = BorderStyle.Thin; //边框
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.WrapText = true;
            NPOI.SS.UserModel.IFont font = hssfworkbook.CreateFont();
            font.FontHeightInPoints = iFontSize;
            font.FontName = KRF_Tools.OBasic_SimSun;
            cellStyle.SetFont(font);
            ////单元格样式

            cellStyled = ExtExcelStyleCopy(ref hssfworkbook, ref cellStyle);
            // Decimal cells use the built-in two-place format, so 3.14159 displays as 3.14 while
            // the cell keeps the full value.
            cellStyled.DataFormat = HSSFDataFormat.GetBuiltinFormat("0.00");//小数
            cellStyleD = ExtExcelStyleCopy(ref hssfworkbook, ref cellStyle);
            format = hssfworkbook.CreateDataFormat();
            // Text format for the columns of Text-type export items, so Excel keeps later edits in
            // those cells as text (leading zeros stay).
            cellStyleD.DataFormat = format.GetFormat(@"@");//文本


            // The switch below writes dates and times as formatted strings, so these formats are
            // set on the cells but do not convert the text stored in them.
            cellStyledate = ExtExcelStyleCopy(ref hssfworkbook, ref cellStyle);
            format = hssfworkbook.CreateDataFormat();
            cellStyledate.DataFormat = format.GetFormat("yyyy-MM-dd");//日期


            cellstyledatetime = ExtExcelStyleCopy(ref hssfworkbook, ref cellStyle);
            format = hssfworkbook.CreateDataFormat();
            cellstyledatetime.DataFormat = format.GetFormat(@"yyyy-MM-dd HH:mm:ss");//日期时间


            // Output column indexes of Text-type export items; only the keys are read. The
            // ContainsKey guard lets several items name the same column without Add throwing. In
            // the value-key branch such a column is written as Const with the text style, e.g. an
            // item with iColumn 3 makes every cell in output column 3 text.
            Dictionary<int, bool> dExportClore = new Dictionary<int, bool>();
            if (nExport != null)
            {
                for (int i = 0; i < nExport.list.Count; i++)
                {
                    Us_N_Export_Item exportSetItem = nExport.list[i];
                    if (exportSetItem.type == Us_N_Export_CKType.Text)
                    {
                        //设置常量
                        if (!dExportClore.ContainsKey(exportSetItem.iColumn))
                        {
                            dExportClore.Add(exportSetItem.iColumn, true);
                        }
                    }

                }
            }


            // Maps column index to its Date/DateTime/Time item; empty without settings, so then no
            // column is forced to a date type.
            Dictionary<int, Us_N_Export_Item> dDateColumn = nExport != null ? UsExcelCheckColumnGet(nExport) : new Dictionary<int, Us_N_Export_Item>();


            ICellStyle titleStyleC;
            NPOI.SS.UserModel.IFont spl;
            ICellStyle titleStyle; ICellStyle titleStyle2;
            NPOI.SS.UserModel.IFont spl2;
            NPOI.SS.UserModel.IFont spl3;


            // Header-row style: the body layout and borders with a bold black font.
            titleStyleC = hssfworkbook.CreateCellStyle();

            titleStyleC.Alignment = HorizontalAlignment.Left;
            titleStyleC.VerticalAlignment = VerticalAlignment.Center;
            titleStyleC.BorderBottom = BorderStyle.Thin;   //边框
            titleStyleC.BorderLeft = BorderStyle.Thin;
            titleStyleC.BorderRight = BorderStyle.Thin;
            titleStyleC.BorderTop = BorderStyle.Thin;
            titleStyleC.WrapText = true;


            spl = hssfworkbook.CreateFont();
            spl.FontHeightInPoints = iFontSize;
            spl.Color = NPOI.HSSF.Util.HSSFColor.Black.Index;
            spl.FontName = KRF_Tools.OBasic_SimSun;
            spl.Boldweight = (short)FontBoldWeight.Bold;
            titleStyleC.SetFont(spl);

            ///标题格式
            titleStyle = hssfworkbook.CreateCellStyle();
            // Main title: centered, no borders, 20-point font; it is merged across all header
            // columns further down.
            titleStyle.Alignment = HorizontalAlignment.Center;
            titleStyle.VerticalAlignment = VerticalAlignment.Center;
            titleStyle.BorderBottom = BorderStyle.None;   //边框
            titleStyle.BorderLeft = BorderStyle.None;
            titleStyle.BorderRight = BorderStyle.None;
            titleStyle.BorderTop = BorderStyle.None;
            titleStyle.WrapText = true;
            spl2 = hssfworkbook.CreateFont();

            spl2.FontHeightInPoints = 20;
            spl2.FontName = KRF_Tools.OBasic_SimSun;
            titleStyle.SetFont(spl2);


            ///副标题格式
            titleStyle2 = hssfworkbook.CreateCellStyle();
            // Subtitle: the same layout as the title with an 11-point font.
            titleStyle2.Alignment = HorizontalAlignment.Center;
            titleStyle2.VerticalAlignment = VerticalAlignment.Center;
            titleStyle2.BorderBottom = BorderStyle.None;   //边框
            titleStyle2.BorderLeft = BorderStyle.None;
            titleStyle2.BorderRight = BorderStyle.None;
            titleStyle2.BorderTop = BorderStyle.None;
            titleStyle2.WrapText = true;
            spl3 = hssfworkbook.CreateFont();
            spl3.FontHeightInPoints = 11;
            spl3.FontName = KRF_Tools.OBasic_SimSun;
            titleStyle2.SetFont(spl3);



            // Orientation is applied even to a template sheet; the rest of the page setup is only
            // set when there is no template.
            sheet.PrintSetup.Landscape = uExcel.Landscape;


            if (!bTemplate)
            {
                // Margins come from the shared ExcelPath settings.
                sheet.SetMargin(MarginType.LeftMargin, ExcelPath.ExcelPageLeftMargin);
                sheet.SetMargin(MarginType.RightMargin, ExcelPath.ExcelPageRightMargin);
                sheet.SetMargin(MarginType.BottomMargin, ExcelPath.ExcelPageBottomMargin);
                sheet.SetMargin(MarginType.TopMargin, ExcelPath.ExcelPageTopMargin);



                sheet.PrintSetup.Copies = (short)1;
                sheet.PrintSetup.Landscape = uExcel.Landscape;
                sheet.PrintSetup.PaperSize = (short)ExcelPath.ExcelPageTypeA4;

                // With FitToPage off, Excel prints at the 100% Scale set below; the 1x1 fit counts
                // are stored but only take effect if FitToPage is turned on.
                sheet.FitToPage = false;

                /// <summary>
                /// 调整内容到一页 设置这两项，不能设置自动定义列宽
                /// </summary>
                sheet.PrintSetup.FitHeight = (short)1; ///设置为1*1 则表格在一页中
                sheet.PrintSetup.FitWidth = (short)1;

                sheet.PrintSetup.Scale = 100; //设置打印缩放100%

                sheet.HorizontallyCenter = true;//设置打印页面为水平居中
                // Zero turns repeating rows off. Otherwise rows 0 through iReapterRow inclusive
                // repeat on each printed page, e.g. 2 repeats title, subtitle and header when all
                // three exist.
                if (uExcel.iReapterRow != 0)
                {
                    sheet.RepeatingRows = new CellRangeAddress(0, uExcel.iReapterRow, 0, int.MaxValue);
                }


            }

            ///计算页面列数
            int iCKey = uExcel.sExcelTitleKey.Split(UsDBBase.DBParameterSplit.ToCharArray()).Length;
            ///

            if (!string.IsNullOrEmpty(uExcel.sTitle))
            {
                // The title row exists only when sTitle is set, so every later row index shifts by
                // one.
                iRowIndex++;
                sheet.CreateRow(iRowIndex); ///标题行
                sheet.GetRow(iRowIndex).Height = ExcelPath.ExcelHeightTitle;
                sheet.GetRow(iRowIndex).CreateCell(0).SetCellValue(uExcel.sTitle);
                sheet.GetRow(iRowIndex).GetCell(0).CellStyle = titleStyle;

                // iCKey is the number of header titles split by DBParameterSplit, so three titles
                // merge the title over columns 0 to 2. sExcelTitleKey must be non-null because it
                // is split before any check.
                base.UsExcelSetCellMerge(sheet, iRowIndex, iRowIndex, 0, (iCKey - 1));
            }
            if (!string.IsNullOrEmpty(uExcel.sTitleSub))
            {
                iRowIndex++;
                sheet.CreateRow(iRowIndex); ///标题行2
                sheet.GetRow(iRowIndex).Height = ExcelPath.ExcelHeightTitleChild;
                sheet.GetRow(iRowIndex).CreateCell(0).SetCellValue(uExcel.sTitleSub);
                sheet.GetRow(iRowIndex).GetCell(0).CellStyle = titleStyle2;

                base.UsExcelSetCellMerge(sheet, iRowIndex, iRowIndex, 0, (iCKey - 1));
            }


            ///标题列 宽度样式
            string[] sExcelWidth;
            // Explicit widths are comma-separated character counts, one per header column in
            // order.
            if (!string.IsNullOrEmpty(uExcel.sExcelWidthKey))
            {
                sExcelWidth = uExcel.sExcelWidthKey.Split(',');
            }
            else
            {
                sExcelWidth = "8,24,12,48,24,48,24,24,24,24,100,15,30,30,30,30,30,30,30,30,30,30".Split(',');
            }
            ///
            if (uExcel.sExcelTitleKey != "")
            {
                // Header row: one bold cell per title, in the same order as the value key's
                // columns.
                sTitle = uExcel.sExcelTitleKey.Split(UsDBBase.DBParameterSplit.ToCharArray());
                iRowIndex++;
                sheet.CreateRow(iRowIndex); //标题行
                sheet.GetRow(iRowIndex).Height = ExcelPath.ExcelHeightTitleRow;
                for (int i = 0; i < sTitle.Length; i++)
                {
                    string sft = sTitle[i];
                    sheet.GetRow(iRowIndex).CreateCell(i).SetCellValue(sft);
                    if (!string.IsNullOrEmpty(uExcel.sExcelWidthKey))
                    {
                        // Width units are 1/256 of a character, so an entry of 24 gives 6144.
                        // Having fewer width entries than titles makes sExcelWidth[i] throw.
                        sheet.SetColumnWidth(i, (base.ExtExcelToInt(sExcelWidth[i]) * 256));
                    }
                    else
                    {
                        // Without explicit widths each header column starts at 4096, or 16
                        // characters; UsAutoWidth resizes the columns after the rows are written.
                        sheet.SetColumnWidth(i, 1024 * 4);
                    }
                    sheet.GetRow(iRowIndex).GetCell(i).CellStyle = titleStyleC;
                }
            }
            ///
            int iRow = dt.Rows.Count;
            // Column count passed to UsAutoWidth at the end; it counts DataTable columns, not
            // header titles.
            int iColumn = dt.Columns.Count;

            // Value-key branch: output column j takes the j-th name in sExcelValueKey, so the
            // column order and subset follow the key rather than the DataTable. Export-setting
            // column numbers refer to these output positions.
            if (uExcel.sExcelValueKey != "")
            {
                sTitle = uExcel.sExcelValueKey.Split(UsDBBase.DBParameterSplit.ToCharArray());
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    iRowIndex++;
                    sheet.CreateRow(iRowIndex);
                    sheet.GetRow(iRowIndex).Height = ExcelPath.ExcelHeightContent;//560;

                    for (int j = 0; j < sTitle.Length; j++)
                    {
                        string sCName = ""; string sValue = "";
                        sCName = sTitle[j];
                        // A name that is not in the DataTable leaves that output cell uncreated
                        // instead of failing, so that column stays empty.
                        if (!dt.Columns.Contains(sCName))
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(sCName))
                        {
                            // Every value is read as a string first, and a DBNull gives an empty
                            // string; numbers and dates are parsed back from that string below.
                            sValue = dt.Rows[i][sCName].ToString();
                        }

                        UsExcel_Column_Type sValuetype = UsExcel_Column_Type.String;
                        // Type precedence: a Date/DateTime/Time item for column j wins over
                        // inference. With none, bExcelColumnIsAllString keeps the cell as text,
                        // otherwise UsExcelColumnTypeV2 decides from the value. A Text item for
                        // the column then overrides all of these.
                        sValuetype = UsExcelCheckColumnIsDate(dDateColumn, j);
                        //1 是日期，2 是时间，3 日期时间，0 未知
                        if (sValuetype == UsExcel_Column_Type.Unknowned)
                        {
                            if (uExcel.bExcelColumnIsAllString)
                            {
                                sValuetype = UsExcel_Column_Type.String;
                            }
                            else
                            {
                                sValuetype = UsExcelColumnTypeV2(sValue);
                            }
                        }
                        if (dExportClore.ContainsKey(j))
                        {
                            sValuetype = UsExcel_Column_Type.Const;
                        }
                        sheet.GetRow(iRowIndex).CreateCell(j);
                        switch (sValuetype)
                        {
                            case UsExcel_Column_Type.Date://日期
                                // The value is parsed and re-formatted as yyyy-MM-dd text, so the
                                // cell holds a string rather than an Excel date number.
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.yyyy_MM_dd));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyledate;
                                break;
                            case UsExcel_Column_Type.Time://时间
                                // Time cells take the date-time style, but their text holds only
                                // hours, minutes and seconds.
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.HH_mm_ss));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellstyledatetime;
                                break;
                            case UsExcel_Column_Type.DateTime://日期时间
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.yyyy_MM_dd_HH_mm_ss));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellstyledatetime;
                                break;
                            // Const keeps the raw string and applies the '@' style, so Excel does
                            // not reinterpret it as a number or date.
                            case UsExcel_Column_Type.Const://设置Excel常量
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyleD;
                                break;
                            case UsExcel_Column_Type.Int://整数
                                // Stored as a number; what text that is not numeric turns into
                                // depends on ExtExcelToInt.
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(base.ExtExcelToInt(sValue));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            case UsExcel_Column_Type.Decimal://小数
                                // Stored as a double with the two-decimal style: the display
                                // rounds, but the cell keeps full precision.
                                double data = base.ExtExcelToDouble(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(data);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyled;
                                break;
                            case UsExcel_Column_Type.String://字符串
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            case UsExcel_Column_Type.Unknowned://未知
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            default:
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Without a value key every DataTable column is written in table order. The
                // export-setting date and Text columns are not consulted here, so only the
                // all-string flag or per-value inference decides each type.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    iRowIndex++;
                    sheet.CreateRow(iRowIndex);
                    sheet.GetRow(iRowIndex).Height = ExcelPath.ExcelHeightContent;//560;

                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        string sValue = dt.Rows[i][j].ToString();
                        UsExcel_Column_Type sValuetype;
                        if (uExcel.bExcelColumnIsAllString)
                        {
                            sValuetype = UsExcel_Column_Type.String;
                        }
                        else
                        {
                            sValuetype = UsExcelColumnTypeV2(sValue);
                        }

                        sheet.GetRow(iRowIndex).CreateCell(j);
                        switch (sValuetype)
                        {

                            case UsExcel_Column_Type.Unknowned://未知
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            case UsExcel_Column_Type.Date://日期
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.yyyy_MM_dd));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyledate;
                                break;
                            case UsExcel_Column_Type.Time://时间
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.HH_mm_ss));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellstyledatetime;
                                break;
                            case UsExcel_Column_Type.DateTime://日期时间
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(UsKExten.Ext_ToDateTime(sValue).ToString(UsDateToolsFormatStr.yyyy_MM_dd_HH_mm_ss));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellstyledatetime;
                                break;
                            case UsExcel_Column_Type.Int://整数
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(base.ExtExcelToInt(sValue));
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            case UsExcel_Column_Type.Decimal://小数
                                double data = base.ExtExcelToDouble(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(data);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyled;
                                break;
                            // A Const type here leaves the created cell empty.
                            case UsExcel_Column_Type.Const://设置常量
                                break;
                            case UsExcel_Column_Type.String://字符串
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                            default:
                                sheet.GetRow(iRowIndex).GetCell(j).SetCellValue(sValue);
                                sheet.GetRow(iRowIndex).GetCell(j).CellStyle = cellStyle;
                                break;
                        }
                    }
                }

            }
            // Auto width runs only when no explicit widths were given, and only after all rows
            // exist, so the content sizes are known.
            if (string.IsNullOrEmpty(uExcel.sExcelWidthKey))
            {
                base.UsAutoWidth(sheet, iColumn);
            }
            // Makes Excel recalculate formulas when the file is opened.
            sheet.ForceFormulaRecalculation = true;
            if (nExport != null)
            {
                // The hidden lookup sheet and all validations are added only when the settings
                // list has items.
                if (nExport.list.Count > 0)
                {
                    // nExport.sheetname must differ from every existing sheet name, including any
                    // template sheet, because the workbook rejects a duplicate name.
                    ISheet sheetDict = hssfworkbook.CreateSheet(nExport.sheetname);

                    UsExcelData(ref hssfworkbook, ref sheet, ref sheetDict, ref nExport, cellStyled, cellStyledate);
                }
            }
            // File.Create replaces any existing file at the mapped path; the workbook is fully
            // built before this point.
            FileStream file = File.Create(strSErverFile);
            hssfworkbook.Write(file, false);
            file.Close();

            base.UsExcelCenter(strSErverFile);//生成Excel设置为工作中心点
            if (uExcel.bExcelToClient)
            {
                // The saved file stays at strSErverFile; sShowName is passed along as the name for
                // the client.
                base.UsExportExcelOut(strSErverFile, uExcel.sShowName);
            }


            // iResult is never changed above, so the method returns its initial 0; the results
            // reach the caller through uExcel (sSheet, sSavePath, sShowName) and the written file.
            return iResult;
        }

        /// <summary>
        /// Builds the hidden lookup sheet and the data-entry validations for the exported sheet.
        /// Row 0 of sheetdict gets one label per settings item. For each Dict item the lookup
        /// values go below its label in column i and become a named range that feeds a dropdown on
        /// column iColumn of sheetsrc; every other item gets a type, range or length constraint
        /// instead. It runs after the data rows are written and before the workbook is saved.
        /// </summary>
        public void UsExcelData(ref IWorkbook hssfworkbook, ref ISheet sheetsrc, ref ISheet sheetdict, ref Us_N_ExportSettingBLL nExport, ICellStyle styleD, ICellStyle styleDate)
        {
            // Row indexes already created on sheetdict, starting with the label row 0. Columns are
            // filled one after another, so a row made for an earlier column is reused rather than
            // created again: a first list of 3 values creates rows 1 to 3, and a second list of 5
            // adds only rows 4 and 5.
            List<int> li = new List<int>();
            li.Add(0);
            //创建第一行，用来存放数据字典的类型
            sheetdict.CreateRow(0);
            // Each settings item owns column i of the lookup sheet, 40*192 = 7680 units wide (30
            // characters), even when it is not a Dict item.
            for (int i = 0; i < nExport.list.Count; i++)
            {
                Us_N_Export_Item temp = nExport.list[i];
                //字典行样式
                sheetdict.GetRow(0).CreateCell(i).CellStyle = styleD;
                //设置列宽
                sheetdict.SetColumnWidth(i, 40 * 192);

                string reftp = temp.key.ToString();

                // Only Dict items get a label: the key's enum name and, for W_N_DICT, '=' plus the
                // dictionary type, taken from ext when ckey is DictData_ValueExt.
                if (temp.type == Us_N_Export_CKType.Dict)
                {
                    if (temp.key == Us_N_Export_Enum.W_N_DICT)
                    {
                        if (temp.ckey == Us_N_Export_Dict.DictData_ValueExt)
                        {
                            reftp += "=" + temp.ext;
                        }
                        else
                        {
                            reftp += "=" + temp.ckey.ToString();
                        }
                    }
                    sheetdict.GetRow(0).GetCell(i).SetCellValue(reftp);
                }
            }


            string strSql = string.Empty;
            DataTable dt = new DataTable();
            // One helper serves every validation on the exported sheet; the cast relies on the
            // XSSF workbook this class creates in both branches.
            XSSFDataValidationHelper helper = new XSSFDataValidationHelper((XSSFSheet)sheetsrc);


            for (int i = 0; i < nExport.list.Count; i++)
            {
                Us_N_Export_Item temp = nExport.list[i];
                Us_N_Export_Enum ei = nExport.list[i].key;

                // Dict items become dropdowns filled from the database; all other types get a
                // typed constraint in the else branch.
                if (temp.type == Us_N_Export_CKType.Dict)
                {
                    switch (ei)
                    {
                        case Us_N_Export_Enum.W_N_EQUIP:
                            // Each id-based lookup returns the distinct oid values of one table,
                            // cast to integers.
                            strSql = "Select distinct cast(oid as int) oid from K_Equip";
                            break;
                        case Us_N_Export_Enum.W_N_FLOW:
                            strSql = "Select distinct cast(oid as int) oid from K_Flow";
                            break;
                        case Us_N_Export_Enum.W_N_FLOW_STEP:
                            strSql = "Select distinct cast(oid as int) oid from K_Flow_Step";
                            break;
                        case Us_N_Export_Enum.W_N_FUNC:
                            strSql = "Select distinct cast(oid as int) oid from K_Func";
                            break;
                        case Us_N_Export_Enum.W_N_MENU:
                            strSql = "Select distinct cast(oid as int) oid from K_Menu";
                            break;
                        case Us_N_Export_Enum.W_N_ORG:
                            strSql = "Select distinct cast(oid as int) oid from K_Org";
                            break;
                        case Us_N_Export_Enum.W_N_POSITION:
                            strSql = "Select distinct cast(oid as int) oid from K_Position";
                            break;
                        case Us_N_Export_Enum.W_N_ROLE:
                            strSql = "Select distinct cast(oid as int) oid from K_Role";
                            break;
                        case Us_N_Export_Enum.W_N_DICT:
                            // For W_N_DICT the values are the K_Value entries of the chosen
                            // dictionary type.
                            strSql = "Select distinct K_Value from K_Dict where K_DictType_OID='{0}'";
                            string data = temp.ckey.ToString();
                            if (temp.ckey == Us_N_Export_Dict.DictData_ValueExt)
                            {
                                data = temp.ext;
                            }
                            // Single quotes are doubled so the value stays inside the SQL string
                            // literal, e.g. a'b becomes a''b; a null type becomes an empty string.
                            strSql = string.Format(strSql, (data ?? "").Replace("'", "''"));
                            break;
                        case Us_N_Export_Enum.W_N_DICT_MAX:
                            strSql = "Select distinct cast(oid as int) oid from K_Dict";
                            if (string.IsNullOrEmpty(temp.ext))
                            {
                                temp.ext = KIOPDefault.oid;
                            }
                            strSql = string.Format(strSql, (temp.ext ?? "").Replace("'", "''"));
                            break;
                    }

                    // The query fills dt, which is shared by all Dict items in this loop.
                    nExport.resDB.ExecuteSQL(strSql, ref dt);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        // Only the first result column is used.
                        string strVAlue = dt.Rows[j][0].Ext_IsDBNull();
                        // Values start at row 1 because row 0 holds the labels.
                        int Row = j + 1;
                        if (!li.Contains(Row))
                        {
                            sheetdict.CreateRow(Row);
                            li.Add(Row);
                        }
                        //添加样式
                        sheetdict.GetRow(Row).CreateCell(i).CellStyle = styleD;
                        sheetdict.GetRow(Row).GetCell(i).SetCellValue(strVAlue);
                    }
                    //保存数据条数
                    temp.count = dt.Rows.Count;

                    // The value count sizes the named range below.
                    nExport.list[i].count = dt.Rows.Count;
                    //创建名称

                    try
                    {
                        // For item 1 with 5 values the name refers to sheetname!$B$2:$B$6. The
                        // column letter comes from the item's position i, which matches the column
                        // its values were written to.
                        string refersToFormula = nExport.sheetname + "!" + UsGetAray(i, temp.count);
                        IName range = hssfworkbook.CreateName();
                        range.RefersToFormula = refersToFormula;
                        // The name is 'n_' plus the item index plus the sheet name, so each item
                        // gets its own name within one export.
                        range.NameName = "n_" + i.ToString() + nExport.sheetname;

                        // Validated area: zero-based rows 1 to 65535 of the item's target column,
                        // i.e. Excel rows 2 to 65536, which leaves the first row free.
                        CellRangeAddressList regions = new CellRangeAddressList(1, 0xFFFF, temp.iColumn, temp.iColumn);
                        // A list constraint that refers to the name, so the dropdown shows the
                        // hidden sheet's values.
                        IDataValidationConstraint constraint = helper.CreateFormulaListConstraint(range.NameName);
                        IDataValidation data_validation = helper.CreateValidation(constraint, regions);


                        string infos = KRF_Tools.OBasic_SelectFromDropdown;
                        data_validation.CreateErrorBox(KRF_Tools.OBasic_ErrorHint, infos);
                        // The error box uses the default stop style, so values not in the list are
                        // rejected.
                        data_validation.ShowErrorBox = true;
                        sheetsrc.AddValidationData(data_validation);
                        sheetsrc.ValidateMergedRegions();
                    }
                    catch (Exception e)
                    {
                        // A failure on one Dict item is logged and the loop goes on; that item's
                        // values stay on the lookup sheet without a dropdown.
                        UsKLogTools.E(System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                    }
                }
                else
                {
                    //普通类型校验
                    Us_N_Export_ErrorInfo eInfo = new Us_N_Export_ErrorInfo()
                    {
                        title = KRF_Tools.OBasic_ErrorHint,
                        info = "",
                    };

                    // Generic message, replaced for each type below.
                    eInfo.info = KRF_Tools.OBasic_InvalidFormat;

                    IDataValidationConstraint constraint = null;
                    switch (temp.type)
                    {
                        case Us_N_Export_CKType.Dict:
                            break;
                        case Us_N_Export_CKType.Date:
                            // Date input must be exactly 10 characters, the length of yyyy-MM-dd;
                            // operator 0 is between, here from 10 to 10.
                            constraint = helper.CreateTextLengthConstraint(0, "10", "10");
                            eInfo.info = KRF_Tools.OBasic_InvalidDateFormat;
                            eInfo.promptinfo = KRF_Tools.OBasic_DateFormat;
                            break;
                        case Us_N_Export_CKType.Time:
                            // A time must lie between midnight and 23:59:59.
                            constraint = helper.CreateTimeConstraint(0, "0:0:0", "23:59:59");
                            eInfo.info = KRF_Tools.OBasic_InvalidTimeFormat;
                            eInfo.promptinfo = KRF_Tools.OBasic_TimeFormat;
                            break;
                        case Us_N_Export_CKType.DateTime:
                            // Date-time input must be exactly 19 characters, the length of
                            // yyyy-MM-dd HH:mm:ss.
                            constraint = helper.CreateTextLengthConstraint(0, "19", "19");
                            eInfo.info = KRF_Tools.OBasic_InvalidDateTimeFormat;
                            eInfo.promptinfo = KRF_Tools.OBasic_DateTimeFormat;
                            break;
                        case Us_N_Export_CKType.Int:
                            // Whole numbers across the full Int32 range.
                            constraint = helper.CreateintConstraint(0, (-2147483648).ToString(), 2147483647.ToString());
                            eInfo.info = KRF_Tools.OBasic_InvalidIntegerFormat;
                            eInfo.promptinfo = KRF_Tools.OBasic_IntegerFormat;
                            break;
                        case Us_N_Export_CKType.Decimal:
                            constraint = helper.CreateDecimalConstraint(0, (-3.4028235E+38).ToString(), 3.4028235E+37.ToString());
                            eInfo.info = KRF_Tools.OBasic_InvalidDecimalFormat;
                            eInfo.promptinfo = KRF_Tools.OBasic_DecimalFormat;
                            break;
                        case Us_N_Export_CKType.Text:

                            Us_N_Export_CKType_More more = temp.typemore;
                            string strMin = more.iMin.ToString();
                            string strMax = more.iMax.ToString();

                            // An iMin at or above iMax means a fixed length: operator 2 is equal,
                            // so min 8 with max 0 demands exactly 8 characters. Otherwise the
                            // length must lie between iMin and iMax.
                            if (temp.typemore.iMin >= temp.typemore.iMax)
                            {
                                constraint = helper.CreateTextLengthConstraint(2, strMin, strMin);
                                eInfo.info = more.CName + string.Format(KRF_Tools.OBasic_FixedLength, strMin);
                                eInfo.promptinfo = eInfo.info;
                            }
                            else
                            {
                                UsExcel_Validation_Length vLength = UsCheckLength(helper, more.CName, more.iMin, more.iMax);
                                constraint = vLength.datachk;
                                eInfo.info = vLength.title;
                                eInfo.promptinfo = eInfo.info;
                            }

                            break;
                        case Us_N_Export_CKType.PhoneNumber:
                            // Phone numbers are checked by length only, from 6 to 12 characters,
                            // not by content.
                            UsExcel_Validation_Length len1 = UsCheckLength(helper, KRF_Tools.OBasic_PhoneNumber, 6, 12);
                            constraint = len1.datachk;
                            eInfo.info = len1.title;
                            eInfo.promptinfo = eInfo.info;
                            break;
                        case Us_N_Export_CKType.Email:
                            // Emails are checked by length only, from 6 to 50 characters.
                            UsExcel_Validation_Length len2 = UsCheckLength(helper, KRF_Tools.OBasic_Email, 6, 50);
                            constraint = len2.datachk;
                            eInfo.info = len2.title;
                            eInfo.promptinfo = eInfo.info;
                            break;
                    }


                    // Same area as the dropdowns: rows 1 to 65535 of the item's column.
                    CellRangeAddressList regions = new CellRangeAddressList(1, 0xFFFF, temp.iColumn, temp.iColumn);
                    IDataValidation data_validation = helper.CreateValidation(constraint, regions);

                    data_validation.CreateErrorBox(eInfo.title, eInfo.info);
                    data_validation.ShowErrorBox = true;
                    // Date and time rules use the information style, so Excel shows the message
                    // but lets the user keep the entry; the other types keep the stop style, which
                    // rejects it.
                    if (temp.type == Us_N_Export_CKType.Date || temp.type == Us_N_Export_CKType.DateTime || temp.type == Us_N_Export_CKType.Time)
                    {
                        data_validation.ErrorStyle = ERRORSTYLE.INFO;
                    }
                    // When a cell is selected, the prompt shows promptinfo as both its title and
                    // its text.
                    data_validation.CreatePromptBox(eInfo.promptinfo, eInfo.promptinfo);
                    data_validation.ShowPromptBox = true;
                    sheetsrc.AddValidationData(data_validation);
                    sheetsrc.ValidateMergedRegions();
                }
            }


            // Every row created on the lookup sheet gets the title height.
            foreach (int item in li)
            {
                sheetdict.GetRow(item).Height = ExcelPath.ExcelHeightTitle;
            }

            // The sheet is hidden rather than removed, so the named ranges and dropdowns still
            // resolve.
            int inx = hssfworkbook.GetSheetIndex(sheetdict);
            hssfworkbook.SetSheetHidden(inx, SheetState.Hidden);
        }
        /// <summary>
        /// Builds a between rule on text length from min to max and a message of title plus the
        /// formatted range; the callers put that message in the validation's error and prompt
        /// boxes.
        /// </summary>
        public UsExcel_Validation_Length UsCheckLength(XSSFDataValidationHelper helper, string title, int min, int max)
        {

            IDataValidationConstraint datachk = helper.CreateTextLengthConstraint(0, min.ToString(), max.ToString());
            string info = title + string.Format(KRF_Tools.OBasic_LengthRange, min.ToString(), max.ToString());
            UsExcel_Validation_Length u = new UsExcel_Validation_Length()
            {
                datachk = datachk,
                title = info
            };
            return u;
        }


        /// <summary>
        /// Returns an absolute one-column range from row 2 to row iCount+1, e.g. (2, 4) gives
        /// $C$2:$C$5. An index of 0 or below maps to column A; only A to Z are covered, so an index
        /// of 26 or more makes Substring throw.
        /// </summary>
        public string UsGetAray(int iColumn, int iCount)
        {
            string result = "";
            if (!(iColumn > 0))
            {
                iColumn = 0;
            }
            string strZiMu = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            string strData = strZiMu.Substring(iColumn, 1);

            result = "$" + strData + "$" + "2" + ":" + "$" + strData + "$" + (iCount + 1).ToString();


            return result;
        }

        /// <summary>
        /// 获取导出DataTable中每一列是否是日期或者时间类型
        /// </summary>
        /// <param name="dExportSetDict">日期时间列设置</param>
        /// <param name="iColumn">列序号</param> 
        /// <returns>列类型</returns>
        public UsExcel_Column_Type UsExcelCheckColumnIsDate(Dictionary<int, Us_N_Export_Item> dExportSetDict, int iColumn)
        {
            // Stays Unknowned for any column without a Date/DateTime/Time item, so the caller
            // falls back to inference.
            UsExcel_Column_Type result = UsExcel_Column_Type.Unknowned;
            if (dExportSetDict.ContainsKey(iColumn))
            {
                Us_N_Export_Item temp = dExportSetDict[iColumn];
                if (temp.type == Us_N_Export_CKType.Date)
                {

                    result = UsExcel_Column_Type.Date;
                }
                else if (temp.type == Us_N_Export_CKType.DateTime)
                {
                    result = UsExcel_Column_Type.DateTime;
                }
                else if (temp.type == Us_N_Export_CKType.Time)
                {
                    result = UsExcel_Column_Type.Time;
                }
            }
            return result;

        }

        /// <summary>
        /// Collects Date/DateTime/Time items by target column. Add throws if two such items name
        /// the same column, and a null list throws when it is enumerated.
        /// </summary>
        public Dictionary<int, Us_N_Export_Item> UsExcelCheckColumnGet(Us_N_ExportSettingBLL nExport)
        {
            Dictionary<int, Us_N_Export_Item> Result = new Dictionary<int, Us_N_Export_Item>();
            foreach (Us_N_Export_Item item in nExport.list)
            {
                if (item.type == Us_N_Export_CKType.Date || item.type == Us_N_Export_CKType.DateTime || item.type == Us_N_Export_CKType.Time)
                {
                    Result.Add(item.iColumn, item);
                }
            }
            return Result;


        }
    }
}

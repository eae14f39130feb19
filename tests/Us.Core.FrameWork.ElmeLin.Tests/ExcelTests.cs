/*
 * Tests the export path, which builds an xlsx from SQL or a DataTable plus per-column settings,
 * and the import path, which turns a sheet into a DataTable and then renames, cleans, translates
 * and flags its rows. Each test gets its own temp folder through the constructor and Dispose. Each
 * test builds its service with Svc, which points the test database at SQLite and runs any seed SQL
 * first. The import tests call the service steps in this order: read the sheet, rename captions to
 * field names, drop empty rows, translate dictionary columns, add ids and check existence. Later
 * steps use the English column names that UsImport_TitleCToEName sets. Exported files are reopened
 * with NPOI and checked through helpers that flatten rows and find validations by column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Us.Standard.UsTools;
using Xunit;
using CK = Us.Core.Entity.Us_N_Export_CKType;
using Item = Us.Core.Entity.Us_N_Export_Item;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>Excel export and import (issue 7): OBaseImportService, UsExcelCore, UsExcelRTools.</summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes into its own folder. The
        /// trailing slash lets a file name be appended directly, as the path assertions below do
        /// with the show name.
        /// </summary>
        public ExcelTests() => ExcelPath.FileTmpSavePath = Path.Combine(Path.GetTempPath(), "elmelin-xlsx-" + Guid.NewGuid().ToString("N")) + "/";
        /// <summary>
        /// Removes the folder and everything exported into it; a test that wrote nothing leaves no
        /// folder, hence the existence check.
        /// </summary>
        public void Dispose() { if (Directory.Exists(ExcelPath.FileTmpSavePath)) Directory.Delete(ExcelPath.FileTmpSavePath, true); }

        /// <summary>A caller's resolver: exports an edited copy of the table, forces one existence answer.</summary>
        class Resolver : UsImportContractResolverDefault
        {
            /// <summary>
            /// Works on a copy and swaps the ref, so the exported sheet shows Blue in the first
            /// data row while the query result itself still says Red.
            /// </summary>
            public override void Def_EXP_DataTableUpdate(ref DataTable dt) { DataTable c = dt.Copy(); c.Rows[0]["color"] = "Blue"; dt = c; }
            /// <summary>
            /// With MainKey force the answer becomes Yes even when the query found nothing, as the
            /// record-form existence test shows.
            /// </summary>
            public override void Def_IMP_CheckIsExist(ref UsImport_IsExist Key) { if (Key.MainKey == "force") Key.IsExist = UsImport_DataType.Yes; }
        }

        /// <summary>
        /// Every statement must report 0 from ExecuteSQL or the test fails before it starts; with
        /// no arguments it only points the test database at SQLite.
        /// </summary>
        static OBaseImportService Svc(params string[] sql)
        {
            TestDb.UseSqlite();
            var svc = new OBaseImportService();
            foreach (string s in sql) Assert.Equal(0, svc.res.ExecuteSQL(s));
            return svc;
        }

        /// <summary>
        /// The stream is only needed while NPOI parses the file, so it is closed as soon as the
        /// workbook exists.
        /// </summary>
        static XSSFWorkbook Open(string path) { using (var fs = File.OpenRead(path)) return new XSSFWorkbook(fs); }
        /// <summary>
        /// Formats cells 0 to LastCellNum - 1 as Excel would show them, with date and number
        /// formats applied, and joins them with semicolons; a missing cell in between formats as an
        /// empty string, and a missing row throws.
        /// </summary>
        static string Row(ISheet sh, int r) => string.Join(";", Enumerable.Range(0, sh.GetRow(r).LastCellNum).Select(c => new DataFormatter().FormatCellValue(sh.GetRow(r).GetCell(c))));
        /// <summary>
        /// Rows are joined with | and fields with ;, and DBNull prints as nothing, so an empty
        /// field between semicolons marks a cleared value.
        /// </summary>
        static string Rows(DataTable dt) => string.Join("|", dt.Rows.Cast<DataRow>().Select(r => string.Join(";", r.ItemArray)));
        /// <summary>
        /// Picks the one validation whose first range starts in column col; Single throws if a
        /// column has none or more than one.
        /// </summary>
        static IDataValidationConstraint Rule(ISheet sh, int col) => sh.GetDataValidations().Single(v => v.Regions.CellRangeAddresses[0].FirstColumn == col).ValidationConstraint;
        static (int, string) R(APIResult ar) => (ar.result, ar.msg);

        static DataTable Table(string cols, params string[] rows)
        {
            var dt = new DataTable();
            foreach (string c in cols.Split(';')) dt.Columns.Add(c);
            // Each row string is split on ; and added as an object array, so every value is a
            // string and no row may have more parts than there are columns; with no row strings
            // the table has columns only.
            foreach (string r in rows) dt.Rows.Add(r.Split(';'));
            return dt;
        }

        /// <summary>
        /// Maps the three captions to code, name and sex, turns blank cells into null and checks
        /// existence against K_Province with oid exposed as code. existKey chooses which of those
        /// columns must match, and updateToNull turns on the not-found flag 2 seen in the existence
        /// tests.
        /// </summary>
        static UsImportSet_Object Imp(string existKey = "code", bool updateToNull = false, string dictSql = null) => new UsImportSet_Object
        {
            isImport = true,
            ImpSetting = { FieldChina = "编号|姓名|性别", FieldEnglish = "code|name|sex", DictionarySQL = dictSql, ExcelFieldSpaceToNull = true,
                           RowIsExistSQL = "select oid code, K_Name name from K_Province", RowIsExistKey = existKey, IsCheckUpdateKey = updateToNull }
        };

        /// <summary>
        /// Reseeds dictionary type xi1 with two entries, so every translate test starts from the
        /// codes 9201 for M and 9202 for F.
        /// </summary>
        const string Dict = "DELETE FROM K_Dict WHERE K_DictType_OID='xi1'; INSERT INTO K_Dict VALUES ('9201','xi1','M'),('9202','xi1','F')";
        /// <summary>
        /// Selects type, oid and value of the xi1 entries under the aliases CodeOf, CodeName and
        /// C__, and is passed as DictionarySQL below.
        /// </summary>
        const string DictSql = "select K_DictType_OID CodeOf, oid CodeName, K_Value C__ from K_Dict where K_DictType_OID='xi1'";
        /// <summary>
        /// Translates column sex through dictionary xi1: the cell text moves to sex_name and the
        /// matching code replaces it, so M becomes 9201 with sex_name M. With split set, a cell in
        /// code|name form is cut into those two parts instead.
        /// </summary>
        static List<UsImport_FieldTranslate> Sex(bool split = false) => new List<UsImport_FieldTranslate> { new UsImport_FieldTranslate { ChinaKey = "sex_name", EnglishKey = "sex", DictionaryKey = "xi1", IsSplitDict = split } };

        [Fact]
        public void Export_WritesDataSheetLookupSheetNamedRangesAndDropdowns()
        {
            // Seeds xe1 with two values, type 9177 with three and two org rows, so every drop-down
            // column has a known number of entries for the range sizes checked below.
            var svc = Svc("DELETE FROM K_Dict WHERE K_DictType_OID IN ('xe1','9177'); INSERT INTO K_Dict VALUES ('9101','xe1','M'),('9102','xe1','F'),('9103','9177','Red'),('9104','9177','Blue'),('9105','9177','Green')",
                "DELETE FROM K_Org; INSERT INTO K_Org VALUES (31),(32)");
            // The query yields one row per xe1 entry ordered by oid, so M comes before F; widths
            // are given in characters and the show name starts the file name.
            var set = new UsImportSet_Object
            {
                ExpSetting = { FieldChina = "编号|性别|颜色|日期", FieldEnglish = "code|sex|color|d", sExcelWidthKey = "10,12,14,16", sShowName = "人员",
                    ExportSQL = "select '007' code, K_Value sex, 'Red' color, '2024-03-05 10:20:30' d from K_Dict where K_DictType_OID='xe1' order by oid" },
                ResolverSettings = new UsImportResolverSettings { ContractResolver = new Resolver() }
            };
            // Lookup values go to a sheet named dict. Column 0 takes text of exactly three
            // characters. Columns 1, 2 and 4 are drop-downs fed from xe1, type 9177 and the org
            // list, and column 3 is a date.
            var n = new Us_N_ExportSettingBLL { resDB = svc.res, sheetname = "dict" };
            n.list.Add(new Item { iColumn = 0, type = CK.Text, typemore = { CName = "编号", iMin = 3, iMax = 3 } });
            n.list.Add(new Item { iColumn = 1, type = CK.Dict, ckey = Us_N_Export_Dict.DictData_ValueExt, ext = "xe1" });
            n.list.Add(new Item { iColumn = 2, type = CK.Dict, ckey = (Us_N_Export_Dict)9177 });
            n.list.Add(new Item { iColumn = 3, type = CK.Date });
            n.list.Add(new Item { iColumn = 4, type = CK.Dict, key = Us_N_Export_Enum.W_N_ORG });

            // On success result is 0 and msg holds the full path of the written file.
            APIResult ar = svc.UsExport_Interface(ref set, n);

            Assert.Equal(0, ar.result);
            Assert.StartsWith(ExcelPath.FileTmpSavePath + "人员", ar.msg);
            using var wb = Open(ar.msg);
            ISheet sh = wb.GetSheet("test"), dict = wb.GetSheet("dict");
            Assert.Equal("编号;性别;颜色;日期", Row(sh, 0));
            // NPOI stores widths in 1/256 of a character, so the setting 12 for column 1 reads
            // back as 3072.
            Assert.Equal(12 * 256, sh.GetColumnWidth(1));
            Assert.Equal("007;M;Blue;2024-03-05|007;F;Red;2024-03-05", Row(sh, 1) + "|" + Row(sh, 2)); // the resolver's copy
            // Text format @ keeps the leading zeros of 007, and the date column shows only
            // yyyy-MM-dd although the query also returned a time.
            Assert.Equal(("@", "yyyy-MM-dd"), (sh.GetRow(1).GetCell(0).CellStyle.GetDataFormatString(), sh.GetRow(1).GetCell(3).CellStyle.GetDataFormatString()));

            Assert.True(wb.IsSheetHidden(wb.GetSheetIndex(dict)));
            // Row 0 of the lookup sheet names the source of each column and is empty for columns
            // without a drop-down.
            Assert.Equal(";W_N_DICT=xe1;W_N_DICT=9177;;W_N_ORG", Row(dict, 0));
            // Reads rows 1 to c of column c: two xe1 values in column 1 and three colour values in
            // column 2, sorted so their written order does not matter.
            Assert.Equal("F,M|Blue,Green,Red", string.Join("|", new[] { 1, 2 }.Select(c => string.Join(",", Enumerable.Range(1, c + 1).Select(r => dict.GetRow(r).GetCell(c)?.ToString()).OrderBy(s => s)))));
            // Each name is n_ plus the column index plus the sheet name and spans just the filled
            // cells: two xe1 entries give B2:B3 and three for 9177 give C2:C4.
            Assert.Equal(("dict!$B$2:$B$3", "dict!$C$2:$C$4", "dict!$E$2:$E$3"), (wb.GetName("n_1dict").RefersToFormula, wb.GetName("n_2dict").RefersToFormula, wb.GetName("n_4dict").RefersToFormula));
            // The org column is filled from K_Org, and its list rule points at the named range
            // rather than at the cells.
            Assert.Equal(("31", "32", "n_4dict"), (dict.GetRow(1).GetCell(4).ToString(), dict.GetRow(2).GetCell(4).ToString(), Rule(sh, 4).Formula1));
            Assert.Equal((ValidationType.LIST, "n_1dict", "n_2dict"), (Rule(sh, 1).GetValidationType(), Rule(sh, 1).Formula1, Rule(sh, 2).Formula1));
            // iMin equal to iMax gives an EQUAL length rule with 3 as its single bound.
            Assert.Equal((OperatorType.EQUAL, "3"), (Rule(sh, 0).Operator, Rule(sh, 0).Formula1));
            // The date column carries a text-length rule whose upper bound 10 is the length of
            // yyyy-MM-dd.
            Assert.Equal((ValidationType.TEXT_LENGTH, "10"), (Rule(sh, 3).GetValidationType(), Rule(sh, 3).Formula2));
        }

        [Fact]
        public void Export_TemplateRequest_GivesEmptyTemplateEvenWithoutSettings()
        {
            var svc = Svc("DELETE FROM K_Dict WHERE oid='9301'; INSERT INTO K_Dict VALUES ('9301','xt1','T')");
            var set = new UsImportSet_Object { ExpSetting = { FieldChina = "编号|值", FieldEnglish = "oid|K_Value", sShowName = "字典", ExportSQL = "select oid, K_Value from K_Dict " } };
            // The isModel flag is read from the current request through the service locator. The
            // test installs a provider carrying a request with isModel=1 and puts the old provider
            // back in finally, even if the export throws.
            IServiceProvider old = UsServiceLocator.Instance;
            ServiceProvider sp = new ServiceCollection().AddHttpContextAccessor().BuildServiceProvider();
            sp.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { Request = { QueryString = new QueryString("?isModel=1") } };
            UsServiceLocator.Instance = sp;
            APIResult ar;
            try { ar = svc.UsExport_Interface(ref set); }
            finally { UsServiceLocator.Instance = old; }

            // The template marker follows the show name in the file name.
            Assert.StartsWith(ExcelPath.FileTmpSavePath + "字典" + KRF_Tools.OBasic_Template, ar.msg);
            using var wb = Open(ar.msg);
            // One sheet and LastRowNum 0 mean that only the caption row was written: no data rows
            // and, without column settings, no lookup sheet.
            Assert.Equal((0, 1, 0, "编号;值"), (ar.result, wb.NumberOfSheets, wb.GetSheetAt(0).LastRowNum, Row(wb.GetSheetAt(0), 0)));
        }

        [Fact]
        public void Export_ColumnTypes_GiveCellFormatsAndValidations()
        {
            Svc();
            // No resDB is given, and none of these columns is a dictionary column.
            var n = new Us_N_ExportSettingBLL { sheetname = "lk" };
            // Columns 0 to 3 get Int, Decimal, Time and Text in that order, and column 4 gets no
            // setting. All four share the 2 to 20 limits, but only the text column's rule uses
            // them, as the last assertion shows.
            foreach (CK t in new[] { CK.Int, CK.Decimal, CK.Time, CK.Text })
                n.list.Add(new Item { iColumn = n.list.Count, type = t, typemore = { CName = "备注", iMin = 2, iMax = 20 } });
            var x = new UsExcelSet
            {
                dt = Table("i;m;t;txt;n", "5;1.5;2024-03-05 08:09:10;0012;42"), sExcelTitleKey = "i|m|t|txt|n", sExcelValueKey = "i|m|t|txt|n",
                sSavePath = ExcelPath.FileTmpSavePath + "types.xlsx"
            };

            // Returns 0 and writes the workbook to x.sSavePath.
            Assert.Equal(0, new UsExcelCore().UsExcelDataTablenExport(ref x, n));

            using var wb = Open(x.sSavePath);
            ISheet sh = wb.GetSheetAt(0);
            Assert.Equal("5;1.50;08:09:10;0012;42", Row(sh, 1)); // numbers guessed, text kept
            // A template without the data sheet gets it added.
            string tpl = UsKMapPath.UsPath("./Excel/ExcelExportTemplate.xlsx");
            // The template folder under the application path may not exist in the test output yet.
            Directory.CreateDirectory(Path.GetDirectoryName(tpl));
            using (var t = new XSSFWorkbook()) { t.CreateSheet("cover"); using var fs = File.Create(tpl); t.Write(fs); }
            // The template is deleted in finally so that no later export in other tests picks it
            // up.
            try { Assert.Equal(0, new UsExcelCore().UsExcelDataTablenExport(ref x, n)); }
            finally { File.Delete(tpl); }
            using var wb2 = Open(x.sSavePath);
            // The cover sheet stays first and the data sheet is added after it with the same
            // values.
            Assert.Equal("5;1.50;08:09:10;0012;42", Row(wb2.GetSheetAt(1), 1));
            // ValidationType INTEGER = 1, DECIMAL = 2, TIME = 5, TEXT_LENGTH = 6
            Assert.Equal("1 -2147483648 2147483647|2 -3.4028235E+38 3.4028235E+37|5 0:0:0 23:59:59|6 2 20",
                string.Join("|", Enumerable.Range(0, 4).Select(i => $"{Rule(sh, i).GetValidationType()} {Rule(sh, i).Formula1} {Rule(sh, i).Formula2}")));
        }

        [Fact]
        public void Import_ReadsSheetRenamesTranslatesClearsAndFlagsRows()
        {
            var svc = Svc(Dict);
            string file = ExcelPath.FileTmpSavePath + "in.xlsx";
            Directory.CreateDirectory(ExcelPath.FileTmpSavePath);
            using (var wb = new XSSFWorkbook())
            {
                ISheet sh = wb.CreateSheet("Sheet1");
                // The first caption has a trailing space that the rename must ignore. The remark
                // column has no mapping, and the last row holds only a remark, so the cleanup
                // drops it.
                string[] rows = { "编号 ;姓名;性别;备注", "110000;张三;M;", "990000;李四;F;x", ";;;y" };
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) (sh.GetRow(r) ?? sh.CreateRow(r)).CreateCell(c).SetCellValue(rows[r].Split(';')[c]);
                using var fs = File.Create(file);
                wb.Write(fs);
            }

            DataTable dt = svc.UsToolsExcel2DataTable(file);
            UsImportSet_Object set = Imp(dictSql: DictSql);
            Assert.Equal(0, svc.UsImport_TitleCToEName(ref dt, ref set).result);
            // Mapped captions become code, name and sex; the unmapped remark column keeps its
            // caption.
            Assert.Equal("code;name;sex;备注", string.Join(";", dt.Columns.Cast<DataColumn>()));
            // ExcelFieldSpaceToNull turns the blank remark of the first data row into DBNull.
            Assert.Equal(DBNull.Value, dt.Rows[0]["备注"]);
            // Rows blank in both code and name are removed, which drops the remark-only row and
            // leaves two.
            dt = svc.UsImport_ClearNULLRow(dt, "code|name");
            Assert.Equal(0, svc.UsImport_FieldTranslate(ref dt, ref set, Sex()).result);
            // Adds an id column numbering the rows -1, -2 and so on.
            svc.UsImport_DataTableIDAdd(ref dt);
            Assert.Equal(0, svc.UsImport_CheckIsExist(ref dt, ref set).result);
            // 110000 is in K_Province and 990000 is not, so the flags are 1 and 0; M and F became
            // 9201 and 9202 with their text kept in sex_name.
            Assert.Equal("9201,M,1,-1|9202,F,0,-2", string.Join("|", dt.Rows.Cast<DataRow>().Select(r => $"{r["sex"]},{r["sex_name"]},{r["isexist"]},{r["id"]}")));
            // Confirms that the province row the existence check matched is present in the test
            // database.
            Assert.Contains(svc.UsGetProvince().Rows.Cast<DataRow>(), r => r["oid"].ToString() == "110000" && r["K_Name"].ToString() == "北京市");
        }

        [Fact]
        public void Import_DataCheck_FormatsEachCheckedColumn()
        {
            var svc = Svc();
            // The first row fills every checked column; the second has blanks and a non-number, so
            // the defaults can be seen.
            DataTable dt = Table("ym;ymd;full;dbl;money;y", "2024-03-05 10:20:30;2024-03-05 10:20:30;2024/3/5 10:20:30;12.7;12345678.91;2024", ";;;abc;;");
            // absent names no column of dt, yet the check still returns 0, so missing columns are
            // passed over.
            var keys = new[] { ("ym", CK.YYYY_MM), ("ymd", CK.YYYY_MM_DD), ("full", CK.YYYY_MM_DD_HH_mm_ss),
                ("dbl", CK.Double), ("money", CK.Money), ("y", CK.YYYY), ("absent", CK.Money) }
                .Select(k => new Us_N_Export_DBCheckType { rname = k.Item1, ctype = k.Item2 }).ToList();

            Assert.Equal(0, svc.UsImport_DataCheck(ref dt, keys).result);
            // Date types are cut or normalised to their pattern, so 2024/3/5 becomes 2024-03-05
            // 10:20:30. Double keeps 12.7 and turns abc into 0, Money gives two decimals with
            // blank becoming 0.00, and blank dates and years stay blank.
            Assert.Equal("2024-03;2024-03-05;2024-03-05 10:20:30;12.7;12345678.91;2024|;;;0;0.00;", Rows(dt));
        }

        [Fact]
        public void Import_CheckIsExist_TableAndRecordForms()
        {
            var svc = Svc();
            // Builds four rows each time: a full match on code and name, the same code with
            // another name, an unknown code and a blank code. Returns the flags, or the error code
            // followed by the message if the check fails.
            string Flags(string key, bool upd)
            {
                DataTable dt = Table("编号;姓名", "110000;北京市", "110000;X", "990000;Y", ";Z");
                UsImportSet_Object set = Imp(key, upd);
                svc.UsImport_TitleCToEName(ref dt, ref set);
                APIResult ar = svc.UsImport_CheckIsExist(ref dt, ref set);
                return ar.result != 0 ? ar.result + ar.msg : string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["isexist"].ToString()));
            }
            // With code as the key the first two rows match 110000 and the unknown code gets 0;
            // the blank code is not looked up and its flag stays empty.
            Assert.Equal("1,1,0,", Flags("code", false));
            Assert.Equal("1,1,2,", Flags("code", true)); // unknown key: update to null; empty key: not flagged
            // With code|name both fields must match, so only the first row does, and the
            // blank-code row is flagged because its key still holds a name.
            Assert.Equal("1,2,2,2", Flags("code|name", true));
            // A key field the table lacks stops the check with -1 before any row is flagged.
            Assert.Equal("-1" + KRF_Tools.OBasic_NoTableFields, Flags("code|oid", false));

            (UsImport_DataType, string, int, string) Check(string main, string where, bool upd = false)
            {
                // Record form: MainKey is the value looked up, ExistSQL the query, and ExistKey
                // the column copied into ExistValue on a match.
                var k = new UsImport_IsExist { MainKey = main, ExistSQL = "select K_Name from K_Province " + where, ExistKey = "K_Name", IsCheckUpdateKey = upd };
                APIResult ar = svc.UsImport_CheckIsExist(ref k, new UsImportSet_Object { ResolverSettings = new UsImportResolverSettings { ContractResolver = new Resolver() } });
                return (k.IsExist, k.ExistValue, ar.result, ar.msg);
            }
            Assert.Equal((UsImport_DataType.Yes, "北京市", 0, ""), Check("110000", "where oid='110000'"));
            Assert.Equal((UsImport_DataType.No, null, 0, ""), Check("", "bad sql")); // no main key: no query
            Assert.Equal((UsImport_DataType.No, UsImport_DataType.UpdateToNull, UsImport_DataType.Yes), // the resolver decides last
                (Check("9", "where oid='x'").Item1, Check("9", "where oid='x'", true).Item1, Check("force", "where oid='x'").Item1));
            // A non-empty key with a broken query fails with -1 instead of counting the row as
            // absent.
            var bad = Check("9", "bad sql");
            Assert.Equal((-1, KRF_Tools.OBasic_CannotCheckExistence), (bad.Item3, bad.Item4));
        }

        [Fact]
        public void Import_Translate_SplitAndUnknownValues_AndRefusals()
        {
            var svc = Svc(Dict);
            // The rows hold an unknown value, a code|name pair whose code is not in the
            // dictionary, and a known value.
            DataTable dt = Table("编号;性别", "1;X", "2;9203|Other", "3;M");
            UsImportSet_Object set = Imp(dictSql: DictSql);
            Assert.Equal(0, svc.UsImport_TitleCToEName(ref dt, ref set).result);
            Assert.Equal(0, svc.UsImport_FieldTranslate(ref dt, ref set, Sex(true)).result);
            Assert.Equal("1;;|2;9203;Other|3;9201;M", Rows(dt)); // unknown: both cleared; "code|name": split

            UsImportSet_Object noDict = Imp();
            // dt already carries English names, so the rename succeeds again; without
            // DictionarySQL the translation then returns -3.
            Assert.Equal(0, svc.UsImport_TitleCToEName(ref dt, ref noDict).result);
            Assert.Equal(-3, svc.UsImport_FieldTranslate(ref dt, ref noDict, Sex()).result);

            // A table with captions but no rows is refused as an invalid file.
            DataTable empty = Table("编号"), one = Table("编号", "1");
            Assert.Equal((-2, KRF_Tools.OBasic_InvalidExcelFile), R(svc.UsImport_TitleCToEName(ref empty, ref set)));
            // When the dictionary query fails the rename returns -1 and leaves the captions as
            // they were, as the next line checks.
            UsImportSet_Object badDict = Imp(dictSql: "select nothing from nowhere");
            Assert.Equal((-1, KRF_Tools.OBasic_CannotGetTranslateDataDictionary), R(svc.UsImport_TitleCToEName(ref one, ref badDict)));
            Assert.Equal("编号", one.Columns[0].ColumnName);
            UsImportSet_Object extraCaption = Imp();
            // A fourth caption against three English names means the two lists no longer pair up.
            extraCaption.ImpSetting.FieldChina += "|备注";
            Assert.Equal((-1, KRF_Tools.OBasic_MismatchedFieldLength), R(svc.UsImport_TitleCToEName(ref one, ref extraCaption)));
        }
    }
}

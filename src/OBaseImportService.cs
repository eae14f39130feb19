/*
 * Turns spreadsheet data into tables ready for the database, and exports query results to Excel
 * files. For import, UsImport_TitleCToEName calls UssImportCore, which builds the header map and
 * loads the dictionary and existence tables into InSetting.ImpSettingRun. UsImport_FieldTranslate
 * and UsImport_CheckIsExist read that shared run state, so UsImport_TitleCToEName must run first
 * on the same settings object. The other import helpers rewrite rows in place: they drop rows that
 * are empty in given columns, blank empty cells, number new rows and reformat values. For export,
 * UsExport_Interface adjusts the settings for template downloads, runs the export query, lets a
 * resolver change the table and writes an .xlsx file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;
using Us.Standard.UsTools.UsFile;
using Us.Core.FrameWork.UsTools.WebMVC;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;

namespace Us.Core.FrameWork.ElmeLin
{
    //基础Excel导出导入类
    public class OBaseImportService : OBaseService
    {
        //1 通用，导入，对Excel标题转英文
        public APIResult UsImport_TitleCToEName(ref DataTable dt, ref UsImportSet_Object InSetting)
        {
            // A table that is present but has no rows is rejected with -2 before any settings are
            // loaded.
            APIResult ar = new APIResult();
            if (dt != null)
            {
                if (dt.Rows.Count == 0)
                {
                    ar.result = -2;
                    ar.msg = KRF_Tools.OBasic_InvalidExcelFile;
                    return ar;
                }
            }
            //如果转换成功，则把列的标题抬头进行转换
            ar = UssImportCore(ref InSetting);
            if (ar.result == 0)
            {
                List<UsImportSet_Dictionary> FSet = InSetting.ImpSettingRun.FieldList;
                foreach (DataColumn dc in dt.Columns)
                {
                    // Headers are compared trimmed and lowercased, and the first FieldList entry
                    // that matches wins. For example, a header ' Name ' matches an entry 'name',
                    // and the column takes that entry's FieldEnglish. Headers with no match keep
                    // their original name.
                    string LChinaKey = dc.ColumnName.Trim().ToLower();
                    foreach (UsImportSet_Dictionary dtc in FSet)
                    {
                        if (dtc.FieldChina.Trim().ToLower() == LChinaKey)
                        {
                            LChinaKey = dtc.FieldEnglish;
                            dc.ColumnName = LChinaKey;
                            break;
                        }
                    }
                }
                //如果要把excel空格转换成null则执行转换
                if (InSetting.ImpSetting.ExcelFieldSpaceToNull)
                {
                    // Runs after renaming, so every column is covered whatever its new name; cells
                    // that read as empty are replaced with null.
                    dt = UsImport_ExcelFieldSpaceToNull(dt);
                }
            }
            //转换为英文完毕
            return ar;
        }
        //2 转换字典键值
        public APIResult UsImport_FieldTranslate(ref DataTable dt,
                                                 ref UsImportSet_Object InSetting,
                                                 List<UsImport_FieldTranslate> TransKey)
        {
            APIResult AR = new APIResult();
            // Reads the dictionary table loaded by UssImportCore. When it has no rows, nothing in
            // dt is changed and -3 is returned.
            DataTable dtDict = InSetting.ImpSettingRun.dtDictionary;
            if (!(dtDict.Rows.Count > 0))
            {
                AR.result = -3;
                AR.msg = KRF_Tools.OBasic_NoDataToTranslate;
                return AR;
            }

            //1.将旧值当作中文进行转换

            //1.2 判断是否有中文字典表字段，如果有则添加
            for (int i = 0; i < TransKey.Count; i++)
            {
                UsImport_FieldTranslate TfDict = TransKey[i];
                // Each ChinaKey column receives the display text that goes with its coded
                // EnglishKey column. Missing ones are added as string columns so the per-row
                // writes below have a target.
                if (!dt.Columns.Contains(TfDict.ChinaKey))
                {
                    dt.Columns.Add(TfDict.ChinaKey, typeof(string));
                }
            }

            #region 在Excel循环中将新值赋值给旧值
            for (int irow = 0; irow < dt.Rows.Count; irow++)
            {
                for (int i = 0; i < TransKey.Count; i++)
                {
                    UsImport_FieldTranslate TfDict = TransKey[i];
                    if (dt.Columns.Contains(TfDict.ChinaKey) && dt.Columns.Contains(TfDict.EnglishKey))
                    {
                        // Copies the raw spreadsheet text into ChinaKey before the EnglishKey cell
                        // is overwritten with its code. This copy pass finishes for the whole row
                        // before the translation pass on that row starts.
                        dt.Rows[irow][TfDict.ChinaKey] = dt.Rows[irow][TfDict.EnglishKey].Ext_IsDBNull();
                    }
                }
                //1.2 清空英文数据
                for (int i = 0; i < TransKey.Count; i++)
                {
                    UsImport_FieldTranslate TfDict = TransKey[i];
                    if (!dt.Columns.Contains(TfDict.EnglishKey))
                    {
                        continue;
                    }
                    string OldValue = dt.Rows[irow][TfDict.EnglishKey].Ext_IsDBNull();
                    //********开始转换***********
                    string NewValue = "";
                    // With IsSplitDict, a value that holds both code and text separated by '|' is
                    // split without a lookup. For example, 'M|Male' stores 'M' as the code and
                    // 'Male' as the text. A value with no '|' falls back to the dictionary lookup.
                    if (TfDict.IsSplitDict)
                    {
                        string[] zDict = OldValue.Split("|".ToCharArray());
                        if (zDict.Length >= 2)
                        {
                            NewValue = zDict[0];
                            dt.Rows[irow][TfDict.ChinaKey] = zDict[1];
                        }
                        else
                        {
                            NewValue = UsImport_DictionaryByType(dtDict, TfDict.DictionaryKey, OldValue);
                        }
                    }
                    else
                    {
                        NewValue = UsImport_DictionaryByType(dtDict, TfDict.DictionaryKey, OldValue);
                    }

                    // An unmatched value clears both the code cell and the text cell, so
                    // untranslatable input leaves no raw text behind.
                    if (!string.IsNullOrEmpty(NewValue))
                    {
                        dt.Rows[irow][TfDict.EnglishKey] = NewValue;
                    }
                    else
                    {
                        //如果没有找到，则空
                        dt.Rows[irow][TfDict.ChinaKey] = null;
                        dt.Rows[irow][TfDict.EnglishKey] = null;
                    }
                }

            }
            #endregion
            return AR;
        }
        //4 通过字典及类型获取字典值
        //***输入值目前没有中文，只有键值***
        public string UsImport_DictionaryByType(DataTable dt, string sCodeOf, string CodeName)
        {
          
            string sResult = CodeName.Trim();
            bool IsFind = false;
            // ZGetCode returns the trimmed input when nothing matches, so only IsFind tells a hit
            // from a miss. A miss is reported as an empty string, which UsImport_FieldTranslate
            // treats as not found.
            sResult = ZGetCode(dt, sCodeOf, CodeName, ref IsFind);
            if (IsFind == false)
            {
                sResult = "";
            }
            return sResult;
        }
        private string ZGetCode(DataTable dTable,
                                   string pCodeOf,
                                   string pCodName,
                                   ref bool IsFind)
        {
            IsFind = false;
            string result = pCodName.Trim();
            // The value is matched, quoted, against the dictionary table's C__ column.
            DataRow[] iRows = dTable.Select("CodeOf='" + pCodeOf.Replace("'", "''") + "' and C__='" + pCodName.Replace("'", "''") + "'");
            if (iRows.Length != 0)
            {
                IsFind = true;
                result = iRows[0]["CodeName"].Ext_IsDBNull();
                //如果有两个相等的，则取第二个的
                if (iRows.Length > 1)
                {
                    // When several rows share the same C__ value, a row whose CodeName equals the
                    // input is preferred. If none does, the first row's CodeName from the earlier
                    // query is kept.
                    iRows = dTable.Select("CodeOf='" + pCodeOf.Replace("'", "''") + "' and CodeName='" + pCodName.Replace("'", "''") + "'");
                    if (iRows.Length != 0)
                    {
                        //如果能找到，找到则用，找不到则用找到的第一个CodeName
                        result = iRows[0]["CodeName"].Ext_IsDBNull();
                    }
                }
            
            }
            return result;
        }
        //5** 判断是否已经存在,解决方案ID姓名，不会重复的问题,不存在:insert; 存在:update
        public APIResult UsImport_CheckIsExist(ref DataTable dt, ref UsImportSet_Object InSetting, string sRowName = "isexist")
        {
            APIResult AR = new APIResult();
            // DataColumnCollection.Add throws on a duplicate name, so this runs once per table.
            // The added column stays even when -1 is returned below.
            dt.Columns.Add(sRowName, typeof(UInt16));
            DataRow[] r;
            //-1: No table; 0: insert; 1: update; 2: updatertonull;
            string sRowIsExistKey = InSetting.ImpSettingRun.RowIsExistKey;
            //如果有多个值的判断
            if (sRowIsExistKey.IndexOf("|") >= 0)
            {
                string[] sKey = Us.Core.FrameWork.UsTools.UsExten.UsSplit(sRowIsExistKey);
                for (int ik = 0; ik < sKey.Length; ik++)
                {
                    string sPKey = sKey[ik];
                    if (!dt.Columns.Contains(sPKey))
                    {
                        AR.result = -1;
                        AR.msg = KRF_Tools.OBasic_NoTableFields;
                        return AR;
                    }
                }
                for (int irow = 0; irow < dt.Rows.Count; irow++)
                {
                    UInt16 ir = 0;
                    string OFilter = "";
                    for (int ik = 0; ik < sKey.Length; ik++)
                    {
                        string sPKey = sKey[ik];
                        string Name = dt.Rows[irow][sPKey].Ext_IsDBNull().Replace("'", "''");
                        if (string.IsNullOrEmpty(OFilter))
                        {
                            // Builds an AND filter over all key columns. For example, keys code
                            // and name with values A1 and O'Neil give code='A1' and
                            // name='O''Neil'.
                            OFilter = sPKey + "='" + Name + "'";
                        }
                        else
                        {
                            OFilter = OFilter + " and " + sPKey + "='" + Name + "'";
                        }
                    }
                    // Matches against the existence table that UssImportCore loaded from
                    // RowIsExistSQL.
                    r = InSetting.ImpSettingRun.dtRowIsExist.Select(OFilter);
                    if (r.Length != 0)
                    {
                        ir = 1;
                    }
                    else
                    {
                        //如果不存在，原本只会插入，现在要判断是否要更新空值
                        if (InSetting.ImpSettingRun.IsCheckUpdateKey)
                        {
                            // With no match, the flag becomes 2 instead of 0 only when
                            // IsCheckUpdateKey was copied in by UssImportCore.
                            ir = 2;
                        }
                    }

                    dt.Rows[irow][sRowName] = ir;
                }
            }
            else
            {
                if (!dt.Columns.Contains(sRowIsExistKey))
                {
                    AR.result = -1;
                    AR.msg = KRF_Tools.OBasic_NoTableFields;
                    return AR;
                }
                for (int irow = 0; irow < dt.Rows.Count; irow++)
                {
                    UInt16 ir = 0;
                    string Name = dt.Rows[irow][sRowIsExistKey].Ext_IsDBNull();
                    // With a single key, rows whose key is empty are skipped, and their flag stays
                    // DBNull rather than 0.
                    if (string.IsNullOrEmpty(Name))
                    {
                        continue;//如果控件为空不执行
                    }
                    r = InSetting.ImpSettingRun.dtRowIsExist.Select(sRowIsExistKey + "='" + Name.Replace("'", "''") + "'");
                    if (r.Length != 0)
                    {
                        ir = 1;
                    }
                    else
                    {

                        if (InSetting.ImpSettingRun.IsCheckUpdateKey)
                        {
                            ir = 2;
                        }
                    }
                    dt.Rows[irow][sRowName] = ir;
                }
            }
            return AR;
        }
        public APIResult UsImport_CheckIsExist(ref UsImport_IsExist Key, UsImportSet_Object ExpSetting = null)
        {

            //-1: No table; 0: insert; 1: update; 2: updatertonull;
            APIResult AR = new APIResult();
            // A record without MainKey is treated as new without running any query.
            if (string.IsNullOrEmpty(Key.MainKey))
            {
                Key.IsExist = UsImport_DataType.No;
                return AR;
            }
            //通过SQL进行判断
            DataTable odt = new DataTable();
            // ExistSQL is optional. When it is empty, odt has no rows, so the outcome depends only
            // on IsCheckUpdateKey. A failed query returns its error code and leaves Key.IsExist
            // unchanged.
            if (!string.IsNullOrEmpty(Key.ExistSQL))
            {
                AR.result = res.ExecuteSQL(Key.ExistSQL, ref odt);
                if (AR.result != 0)
                {
                    AR.msg = KRF_Tools.OBasic_CannotCheckExistence;
                    return AR;
                }
            }
            //如果存在记录
            if (odt.Rows.Count > 0)
            {
                Key.IsExist = UsImport_DataType.Yes;
                if (odt.Columns.Contains(Key.ExistKey))
                {
                    // Only the first returned row supplies ExistValue, and only when the result
                    // has the ExistKey column.
                    Key.ExistValue = odt.Rows[0][Key.ExistKey].Ext_IsDBNull();
                }
            }
            else
            {
                //如果不存在，原本只会插入，现在要判断是否要更新空值
                if (Key.IsCheckUpdateKey)
                {
                    Key.IsExist = UsImport_DataType.UpdateToNull;
                }
                else
                {
                    Key.IsExist = UsImport_DataType.No;
                }
            }

            // The resolver hook runs last, so a custom IUsImportContractResolver can override the
            // IsExist or ExistValue decided above.
            if ((ExpSetting != null) && (ExpSetting.ResolverSettings != null))
            {
                var sd = ExpSetting.ResolverSettings.ContractResolver;
                if (sd != null)
                {
                    sd.IMP_CheckIsExist(ref Key);
                }
            }

            return AR;
        }

        //6** 清空NULL空行
        public DataTable UsImport_ClearNULLRow(DataTable dt, string sFieldKey)
        {
            // A null or empty key list leaves the table untouched.
            if (!string.IsNullOrEmpty(sFieldKey))
            {
                DataRow drRow;
                string[] FNMap = UsExten.UsSplit(sFieldKey);
                int IsNullNum;
                // Walks backwards so that RemoveAt doesn't shift rows still waiting to be checked.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    drRow = dt.Rows[i];
                    IsNullNum = 0;
                    for (int p = 0; p < FNMap.Length; p++)
                    {
                        string sName = FNMap[p];
                        // Listed names that are not columns are never counted, so the full-count
                        // test below cannot pass. For example, with two names where one column is
                        // missing, at most 1 of 2 is counted and no row is removed.
                        if (dt.Columns.Contains(sName))
                        {
                            if (string.IsNullOrEmpty(drRow[sName].Ext_IsDBNull()))
                            {
                                IsNullNum++;
                            }
                        }
                    }
                    if (IsNullNum == FNMap.Length)
                    {
                        dt.Rows.RemoveAt(i);
                    }
                }
            }
            return dt;
        }
        //7* Excel的字段都为String,所以空字符转换为Null
        public DataTable UsImport_ExcelFieldSpaceToNull(DataTable dt, string sNull = null)
        {
            for (int irow = 0; irow < dt.Rows.Count; irow++)
            {
                for (int icol = 0; icol < dt.Columns.Count; icol++)
                {
                    // Each cell of each column is read as a string through Ext_IsDBNull. Cells it
                    // reports as empty are replaced by sNull, which defaults to null, and the same
                    // table is returned.
                    string Value = dt.Rows[irow][icol].Ext_IsDBNull();
                    if (string.IsNullOrEmpty(Value))
                    {
                        dt.Rows[irow][icol] = sNull;
                    }
                }
            }
            return dt;
        }
        public void UsImport_DataTableIDAdd(ref DataTable dt,
                                               string sColID = "id",
                                               string isexistKey = "isexist")
        {
            // New rows get negative ids counting down from -1, so three blank ids become -1, -2
            // and -3. Rows that already have an id keep it.
            int iID = -1;
            if (!dt.Columns.Contains(sColID))
            {
                dt.Columns.Add(sColID, typeof(int));
            }
            if (dt.Columns.Contains(sColID))
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string IDKey = dt.Rows[i][sColID].Ext_IsDBNull();
                    if (string.IsNullOrEmpty(IDKey))
                    {
                        //处理ID
                        dt.Rows[i][sColID] = iID;
                        iID--;
                        //插入列value
                        if (dt.Columns.Contains(isexistKey))
                        {
                            // A row given a temporary id is also marked 0, meaning insert, which
                            // overrides any flag set earlier by UsImport_CheckIsExist.
                            dt.Rows[i][isexistKey] = 0;
                        }
                    }
                }
            }
        }

        //9* 设置导入导出
        APIResult UssImportCore(ref UsImportSet_Object InSetting)
        {
            // The result starts at 0. A failed query below sets a non-zero code but doesn't stop
            // the method, so a later failure overwrites an earlier code and message.
            APIResult ar = new APIResult
            {
                result = 0
            };

            if (InSetting.isImport)
            {
                UsImportSet_ImpIn FSet = InSetting.ImpSetting;
                InSetting.ImpSettingRun.zFieldChina = UsExten.UsSplit(FSet.FieldChina);
                InSetting.ImpSettingRun.zFieldEnglish = UsExten.UsSplit(FSet.FieldEnglish);
                // Headers and field names pair up by position, so both lists must have the same
                // length. Otherwise -1 is returned before FieldList or any table is touched.
                if (!(InSetting.ImpSettingRun.zFieldChina.Length == InSetting.ImpSettingRun.zFieldEnglish.Length))
                {
                    ar.result = -1;
                    ar.msg = KRF_Tools.OBasic_MismatchedFieldLength;
                    return ar;
                }
                // FieldList is cleared first so that repeated calls don't pile up duplicate pairs.
                InSetting.ImpSettingRun.FieldList.Clear();
                for (int i = 0; i < InSetting.ImpSettingRun.zFieldChina.Length; i++)
                {
                    UsImportSet_Dictionary xFSet = new UsImportSet_Dictionary()
                    {
                        FieldChina = InSetting.ImpSettingRun.zFieldChina[i],
                        FieldEnglish = InSetting.ImpSettingRun.zFieldEnglish[i]
                    };
                    InSetting.ImpSettingRun.FieldList.Add(xFSet);
                }
                //2000A如果字典表查询SQL不为空，则填写到Dt
                if (!string.IsNullOrEmpty(InSetting.ImpSetting.DictionarySQL))
                {
                    // When DictionarySQL is empty, this block is skipped and dtDictionary keeps
                    // whatever it held before.
                    DataTable dt = new DataTable();
                    int i = res.ExecuteSQL(InSetting.ImpSetting.DictionarySQL, ref dt);
                    if (i == 0)
                    {
                        InSetting.ImpSettingRun.dtDictionary = dt;
                    }
                    else
                    {
                        ar.result = i;
                        ar.msg = KRF_Tools.OBasic_CannotGetTranslateDataDictionary;
                    }
                }

                //2000B如果存在判断查询SQL不为空，则填写到Dt
                if (!string.IsNullOrEmpty(InSetting.ImpSetting.RowIsExistSQL))
                {
                    DataTable dt = new DataTable();
                    int i = res.ExecuteSQL(InSetting.ImpSetting.RowIsExistSQL, ref dt);
                    if (i == 0)
                    {
                        InSetting.ImpSettingRun.dtRowIsExist = dt;
                    }
                    else
                    {
                        ar.result = i;
                        ar.msg = KRF_Tools.OBasic_CannotGetFieldExistence;
                    }
                }
                // The key settings are copied into the run state whatever the query results were;
                // UsImport_CheckIsExist reads them from there.
                InSetting.ImpSettingRun.RowIsExistKey = InSetting.ImpSetting.RowIsExistKey;
                InSetting.ImpSettingRun.IsCheckUpdateKey = InSetting.ImpSetting.IsCheckUpdateKey;
                InSetting.ImpSettingRun.RowClearKey = InSetting.ImpSetting.RowClearKey;

            }
            else
            {
                // For export only the export query runs, and its result table becomes dtExport,
                // which UsExport_Interface hands to the Excel writer.
                if (!string.IsNullOrEmpty(InSetting.ExpSetting.ExportSQL))
                {
                    DataTable dt = new DataTable();
                    int i = res.ExecuteSQL(InSetting.ExpSetting.ExportSQL, ref dt);
                    if (i == 0)
                    {
                        InSetting.ExpSetting.dtExport = dt;
                    }
                    else
                    {
                        ar.result = i;
                        ar.msg = KRF_Tools.OBasic_CannotGetExportTableStructure;
                    }
                }
            }
            return ar;
        }


        //10 导出Excel转换为英文
        public APIResult UsExport_Interface(ref UsImportSet_Object ExpSetting, Us_N_ExportSettingBLL nExport = null)
        {
            APIResult AR = new APIResult();
            // Must come before UssImportCore, because for a template download it rewrites the
            // ExportSQL that UssImportCore then executes.
            UsImport_IsModel(ref ExpSetting);//判断是否使用了模板
            AR = UssImportCore(ref ExpSetting);
            if (AR.result == 0)
            {
                string USDateTime = UsKDateTools.UsExportStringDate();
                USDateTime = UsKDateTools.UsExportStringDate();
                UsImportSet_ImpOut ExcelSet = ExpSetting.ExpSetting;
                //2 数据导出---------------------------------------
                UsExcelSet iSet = new UsExcelSet();
                UsExcelCore tUsExcelBasic = new UsExcelCore();
                iSet.Landscape = ExcelSet.Landscape;
                iSet.iReapterRow = ExcelSet.iReapterRow;

                //先获取供应商与用户怎样处理Datatable
                if (ExpSetting.ResolverSettings != null)
                {
                    // The resolver may edit or replace the export table. The possibly new
                    // reference is written back before the Excel settings read it.
                    var sd = ExpSetting.ResolverSettings.ContractResolver;
                    if (sd != null)
                    {
                        var dt = ExcelSet.dtExport;
                        sd.EXP_DataTableUpdate(ref dt);
                        ExcelSet.dtExport = dt;
                    }
                }


                iSet.dt = ExcelSet.dtExport;
                // The timestamp is appended so each export gets its own file name, and
                // FileReplaceError is applied to the full path before saving.
                iSet.sShowName = ExcelSet.sShowName + USDateTime;
                iSet.sExcelTitleKey = ExcelSet.FieldChina;
                iSet.sExcelValueKey = ExcelSet.FieldEnglish;
                iSet.sExcelWidthKey = ExcelSet.sExcelWidthKey;
                iSet.bExcelToClient = false;
                iSet.bExcelColumnIsAllString = true;
                iSet.bExcelColumnIsAllString = ExpSetting.bExcelColumnIsAllString;
                string xPath = ExcelPath.FileTmpSavePath + iSet.sShowName + ".xlsx";
                xPath = ExcelPath.FileReplaceError(xPath);
                iSet.sSavePath = xPath;
                // On success, msg carries the saved file path. On failure it is replaced by the
                // error text, so callers must check result before using msg as a path.
                AR.msg = xPath;
                AR.result = tUsExcelBasic.UsExcelDataTablenExport(ref iSet, nExport);
                if (AR.result != 0)
                {
                    AR.msg = KRF_Tools.OBasic_InternalExportError;
                }
            }
            return AR;
        }
        //11 通用的导出转换Excel
        public APIResult UsImport_DataCheck(ref DataTable dt, List<Us_N_Export_DBCheckType> CheckKey)
        {
            APIResult AR = new APIResult();
            for (int i = 0; i < CheckKey.Count; i++)
            {
                Us_N_Export_DBCheckType Key = CheckKey[i];
                // Checks whose column is missing are skipped. Otherwise every row of that column
                // is rewritten, and the value goes back as a string even for types that leave it
                // unchanged.
                if (dt.Columns.Contains(Key.rname))
                {
                    for (int id = 0; id < dt.Rows.Count; id++)
                    {
                        string Value = dt.Rows[id][Key.rname].Ext_IsDBNull();
                        switch (Key.ctype)
                        {
                            case Us_N_Export_CKType.YYYY:
                                break;
                            case Us_N_Export_CKType.YYYY_MM:
                                // The date formats skip empty values, so blank cells stay blank.
                                if (!string.IsNullOrEmpty(Value))
                                {
                                    Value = Value.Ext_ToDateTime().ToString("yyyy-MM");
                                }
                                break;
                            case Us_N_Export_CKType.YYYY_MM_DD:
                                if (!string.IsNullOrEmpty(Value))
                                {
                                    Value = Value.Ext_ToDateTime().ToString("yyyy-MM-dd");
                                }
                                break;
                            case Us_N_Export_CKType.YYYY_MM_DD_HH_mm_ss:
                                if (!string.IsNullOrEmpty(Value))
                                {
                                    Value = Value.Ext_ToDateTime().ToString(UsDateToolsFormatStr.yyyy_MM_dd_HH_mm_ss);
                                }
                                break;
                            case Us_N_Export_CKType.Double:
                                // The number formats convert even empty values through
                                // Ext_ToDouble. Money always has two decimals, so 3.456 becomes
                                // 3.46.
                                Value = Value.Ext_ToDouble().ToString();
                                break;
                            case Us_N_Export_CKType.Money:
                                Value = Value.Ext_ToDouble().ToString("0.00");
                                break;
                            case Us_N_Export_CKType.Address_Attr:
                                break;
                            case Us_N_Export_CKType.Fun_Set_EmpMng:
                                break;
                            case Us_N_Export_CKType.Fun_Set_EmpType:
                                break;
                            case Us_N_Export_CKType.Fun_Set_JobNature:
                                break;
                            default:
                                break;
                        }
                        dt.Rows[id][Key.rname] = Value;
                    }
                }
            }
            return AR;

        }
        //12 判断是否是导出模板
        public void UsImport_IsModel(ref UsImportSet_Object ExpSetting)
        {
            // Reads the isModel parameter of the current request URL; only the exact value '1'
            // switches to template mode.
            var s = UsURLTools.UsGetURLParaCore("isModel");
            if (s == "1")
            {
                //是模板则直接写名字
                ExpSetting.ExpSetting.sShowName = ExpSetting.ExpSetting.sShowName + KRF_Tools.OBasic_Template;
                // The OBasic_EmptyTable resource text is appended to the trimmed export query. The
                // show name also gets the OBasic_Template suffix, which then ends up in the file
                // name.
                string sdt = ExpSetting.ExpSetting.ExportSQL.Trim();
                sdt = sdt + KRF_Tools.OBasic_EmptyTable;
                ExpSetting.ExpSetting.ExportSQL = sdt;
            }
        }
        //获取国家的省份
        public DataTable UsGetProvince()
        {
            // Stores the query in the inherited sSQL field. The ExecuteSQL result code is ignored,
            // so a failed query is not reported to the caller.
            sSQL = KRF_Tools.ElmeLin105;
            DataTable dt = new DataTable();
            res.ExecuteSQL(sSQL, ref dt);
            return dt;
        }
    }
}

/*
 * Hands out sequential identifiers and resyncs numeric ID columns, working through the cached
 * helper from DBCacheTools. On SQLite, UsGetAutoID reads a prefix and counter from dbt_autoid and
 * increments the counter with a separate statement. On every other database it calls the stored
 * procedure sp_GetAutoID. A process-wide lock serialises these calls, so two threads cannot read
 * the same counter before either has incremented it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KAutoIDTools
    {
        /// <summary>
        /// The lock object shared by all UsGetAutoID calls in the process.
        /// </summary>
        private static object _objuslock = false;

        public static IDbTools UsGetDBTools()
        {
            return DBCacheTools.GetInstance();
        }

        public static string UsGetAutoID(string sAutoID)
        {
            lock (_objuslock)
            {
                IDbTools dbtools = UsGetDBTools();
                string sAID = "";
                if (dbtools.GetDBType() == UsDBType.SQLite)
                {
                    // Single quotes are doubled because the key is placed inside a quoted SQL
                    // literal.
                    string sSafeAutoID = (sAutoID ?? "").Replace("'", "''");
                    string sSQL = @"
SELECT
	sAID, iMaxLength, iNowNO
FROM
	dbt_autoid
WHERE
	sAutoID ='{0}'
";
                    sSQL = string.Format(sSQL, sSafeAutoID);
                    DataTable ctb = new DataTable();
                    dbtools.ExecuteSQL(sSQL, ref ctb);
                    if (ctb.Rows.Count > 0)
                    {
                        DataRow row = ctb.Rows[0];
                        string sPrefix = row["sAID"].Ext_IsDBNull();
                        string sNowNO = row["iNowNO"].Ext_IsDBNull();

                        // The new ID is the stored counter plus one, joined to the prefix: with
                        // prefix "A" and counter 41 the result is "A42", and the UPDATE then
                        // stores 42.
                        long iNowNO = (Convert.ToInt64(sNowNO) + 1);

                        sAID = sPrefix + iNowNO.ToString();

                        sSQL = @"
UPDATE dbt_autoid SET iNowNO = iNowNO + 1
WHERE
	sAutoID ='{0}'
";

                        sSQL = string.Format(sSQL, sSafeAutoID);
                        dbtools.ExecuteSQL(sSQL);
                    } else
                    {
                        // A key with no row in dbt_autoid gets a GUID-based value instead of a
                        // sequence number.
                        sAID = Us.Standard.UsTools.UsKGUIDTools.UsGetGUID(32);
                    }
                    return sAID;
                } else
                {
                    APIResult ret = new APIResult();
                    DBExecProcSet dbset = new DBExecProcSet();
                    dbset.ProcName = "sp_GetAutoID";
                    List<DBExecPara> listInput = new List<DBExecPara>();
                    listInput.Add(Us.Core.FrameWork.UsDBTools.DBHelpTools.CreateProc_Para("iAutoIDType",
                            sAutoID,
                            DbType.String, 50, ParameterDirection.Input));
                    // The procedure writes the generated ID back into this InputOutput parameter,
                    // so dbp is kept to read ODBValue afterwards.
                    DBExecPara dbp =
                        Us.Core.FrameWork.UsDBTools.DBHelpTools.CreateProc_Para(
                            "sAutoIDValue",
                            "",
                            DbType.String, 500, ParameterDirection.InputOutput
                        );
                    listInput.Add(dbp);
                    dbset.list = listInput;
                    ret.result = dbtools.ExecuteProc(ref dbset);
                    if (ret.result != 0)
                    {
                        ret.msg = dbset.errormsg.ToString();
                        Us.Standard.UsTools.UsKLogTools.SQL(
                            MethodBase.GetCurrentMethod().Name + " EXECUTEPROC ERR!:" + ret.msg, null);
                        // A non-zero result is logged and turned into an empty string, so callers
                        // must treat "" as failure.
                        return "";
                    } else
                    {
                        sAID = dbp.ODBValue.Ext_IsDBNull();
                    }
                    return sAID;
                }
            }
        }

        /// <summary>
        /// Sets the given column on rows matching sAutoID to one more than the column's current
        /// maximum. An empty sAutoID does nothing. The table name is lower-cased, but the table and
        /// column names go into the SQL without escaping.
        /// </summary>
        public static void UsUpdateAutoIDSync(string TB_Name, string ColumnName, string sAutoID)
        {
            if (string.IsNullOrEmpty(sAutoID))
                return;
            TB_Name = TB_Name.ToLower();
            string sSQL = "";
            sSQL =
                @"UPDATE {0} SET {1}=(select i.MaxVale from (select max(convert(bigint,{1} ))+1 as MaxVale from {0}) as i) where  sAutoID='{2}'";

            UsDBType dbType = DBCacheTools.GetInstance().GetDBType();
            if (dbType == UsDBType.Dm)
            {
                // Dm uses to_number instead of convert(bigint, ...) to read the column as a
                // number.
                sSQL = @"update {0} set {1}=(select   max(to_number({1}))+1 from {0} ) where SAutoID='{2}' ";
            }
            sSQL = string.Format(sSQL, TB_Name, ColumnName, sAutoID.Replace("'", "''"));
            IDbTools dbtools = UsGetDBTools();
            string max = "";
            max = dbtools.ExecuteSQLScalar(sSQL);
            // A non-empty scalar is parsed with Ext_ToInt, increased by one and written back as a
            // quoted string; an empty result ends the method without the second UPDATE.
            if (!string.IsNullOrEmpty(max))
                max = (max.Ext_ToInt()
                       + 1).ToString();
            else
                return;
            sSQL = @"UPDATE {0} SET {1} = '{3}' WHERE SAutoID='{2}' ";
            sSQL = string.Format(sSQL, TB_Name, ColumnName, sAutoID.Replace("'", "''"), max);
            dbtools.ExecuteSQL(sSQL);
        }
    }
}

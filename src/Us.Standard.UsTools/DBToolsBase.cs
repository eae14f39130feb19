/*
 * Implements the IDbTools operations once over ADO.NET, so each engine subclass only reports its
 * type and creates a connection. Every public call opens its own connection through OpenConnection
 * and disposes it before returning, so calls share no connection or transaction. Entity writes
 * first read the target table's columns with a query that returns no row. They then build a
 * parameterised INSERT or UPDATE from the entity's non-null public properties, converting each
 * value to the column's reported type. Query results are buffered by ReadTable into a DataTable
 * whose column types are chosen from the values actually read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SqlSugar;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// IDbTools over ADO.NET, shared by every engine: each call opens its own connection. A subclass
    /// names the engine and makes the connection; ODBC also writes parameters as "?".
    /// Errors are written to the SQL log (UsKLogTools.SQL) and reported as -1 (ExecuteSQLScalar: "").
    /// </summary>
    public abstract class DBToolsBase : IDbTools
    {
        /// <summary>
        /// Empty until SetConnString is called; CreateConnection reads it on every call, so a new
        /// value takes effect on the next operation.
        /// </summary>
        protected string sConnString = "";

        public abstract UsDBType GetDBType();

        /// <summary>A new, closed connection on sConnString.</summary>
        protected abstract DbConnection CreateConnection();

        /// <summary>How a parameter appears in SQL text.</summary>
        protected virtual string ParaMark(string sName)
        {
            // With this default, the mark in the text and the @name that NewCommand gives the
            // parameter are the same, so these engines bind by name.
            return "@" + sName;
        }

        public void SetConnString(string sConnString)
        {
            // A null argument is stored as "", so GetConnString never returns null.
            this.sConnString = sConnString ?? "";
        }

        public string GetConnString()
        {
            return sConnString;
        }

        #region 执行 SQL
        public int ExecuteSQL(string sSQL, ref DataTable dt)
        {
            // Set before the try, so a failed query leaves the caller with a new empty table
            // rather than the table it passed in.
            dt = new DataTable();
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = NewCommand(conn, sSQL, null))
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // All rows are copied out while the reader is open, before the reader and the
                    // connection are disposed.
                    dt = ReadTable(reader);
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogError(sSQL, ex);
                return -1;
            }
        }

        public int ExecuteSQL(string sSQL)
        {
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = NewCommand(conn, sSQL, null))
                {
                    cmd.ExecuteNonQuery();
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogError(sSQL, ex);
                return -1;
            }
        }

        public string ExecuteSQLScalar(string sSQL)
        {
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = NewCommand(conn, sSQL, null))
                {
                    return cmd.ExecuteScalar().Ext_IsDBNull();
                }
            }
            catch (Exception ex)
            {
                LogError(sSQL, ex);
                return "";
            }
        }
        #endregion

        #region 存储过程
        public int ExecuteProc(ref DBExecProcSet dbset)
        {
            // Cleared first, so a message from an earlier failed call on the same set does not
            // remain after a success.
            dbset.errormsg = "";
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The two hooks shape the call: the base class sends the bare procedure name
                    // with @-named parameters, PostgreSQL blanks the names, and ODBC sends {call
                    // ...} text.
                    cmd.CommandText = ProcCommandText(dbset);
                    foreach (DBExecPara p in dbset.list)
                    {
                        DbParameter dp = cmd.CreateParameter();
                        dp.ParameterName = ProcParaName(p.ParaName);
                        dp.DbType = p.ParaType;
                        dp.Size = p.ParaSize;
                        dp.Direction = p.ParaDirection;
                        // A null input is sent as DBNull.Value, the form providers take for SQL
                        // NULL.
                        dp.Value = p.ODBValue ?? DBNull.Value;
                        cmd.Parameters.Add(dp);
                    }
                    cmd.ExecuteNonQuery();
                    // Parameters were added in list order, so cmd.Parameters[i] is the parameter
                    // for dbset.list[i]; Output, InputOutput and ReturnValue entries receive the
                    // provider's value, and Input entries keep theirs.
                    for (int i = 0; i < dbset.list.Count; i++)
                    {
                        if (dbset.list[i].ParaDirection != ParameterDirection.Input)
                        {
                            dbset.list[i].ODBValue = cmd.Parameters[i].Value;
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                dbset.errormsg = ex.Message;
                // Logged under the procedure name, because there is no SQL text for this call.
                LogError(dbset.ProcName, ex);
                return -1;
            }
        }

        /// <summary>Command text of a procedure call.</summary>
        protected virtual string ProcCommandText(DBExecProcSet dbset)
        {
            return dbset.ProcName;
        }

        /// <summary>Name of a procedure parameter as the provider binds it.</summary>
        protected virtual string ProcParaName(string sName)
        {
            return "@" + sName;
        }
        #endregion

        #region 实体
        public int AddByEntity(object entity)
        {
            // Declared outside the try so the log shows the statement built so far; a failure
            // before the INSERT text exists, such as a null entity or a missing table, logs an
            // empty statement.
            string sSQL = "";
            try
            {
                // The class name is used as the table name as is, with no mapping.
                string sTable = entity.GetType().Name;
                using (DbConnection conn = OpenConnection())
                {
                    Dictionary<string, DbColumn> columns = ReadColumns(conn, sTable);
                    var names = new List<string>();
                    var pars = new List<KeyValuePair<string, object>>();
                    // Worked case: with pbl_isenable false, an entity { iID = 5, sName = "a",
                    // sNote = null } against a table that has all three columns yields INSERT INTO
                    // <class> (sName) VALUES (@p0); iID is left to the database and the null sNote
                    // is not sent.
                    foreach (PropertyInfo m in Members(entity.GetType()))
                    {
                        object v = m.GetValue(entity);
                        // An identity key is given by the database, and so is the _pbl_id key while
                        // pbl_isenable is false, as in the ORM's entity mapping.
                        if (v == null || IsIdentity(m) || (m.Name == KPblTools._pbl_id && !KPblTools.pbl_isenable)
                            || !columns.TryGetValue(m.Name, out DbColumn col))
                            continue;
                        // col.Name is the table's own spelling of the column; the property name
                        // only has to match it without regard to letter case.
                        names.Add(col.Name);
                        // Parameters are numbered p0, p1, and so on, in the same order as the
                        // column names, which ODBC's positional ? marks depend on.
                        pars.Add(new KeyValuePair<string, object>("p" + pars.Count, ToColumnValue(v, col.Type)));
                    }
                    sSQL = "INSERT INTO " + sTable + " (" + string.Join(",", names) + ") VALUES ("
                        + string.Join(",", pars.Select(p => ParaMark(p.Key))) + ")";
                    using (DbCommand cmd = NewCommand(conn, sSQL, pars))
                    {
                        // Zero affected rows counts as a failure.
                        return cmd.ExecuteNonQuery() > 0 ? 0 : -1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(sSQL, ex);
                return -1;
            }
        }

        public int UpdateByEntity(object entity)
        {
            // The key defaults to KPblTools._pbl_id, that is iID.
            return UpdateByEntity(entity, KPblTools._pbl_id);
        }

        public int UpdateByEntity(object entity, string sKeyName)
        {
            string sSQL = "";
            try
            {
                string sTable = entity.GetType().Name;
                PropertyInfo[] members = Members(entity.GetType());
                // The key property is matched without regard to letter case; if no property
                // matches, key is null and so keyValue is null below.
                PropertyInfo key = members.FirstOrDefault(m => string.Equals(m.Name, sKeyName, StringComparison.OrdinalIgnoreCase));
                object keyValue = key?.GetValue(entity);
                // Checked before connecting: with no key value there is nothing to restrict the
                // UPDATE to, so no statement is sent.
                if (keyValue == null)
                {
                    LogError(sTable, new ArgumentException("no value for key " + sKeyName));
                    return -1;
                }
                using (DbConnection conn = OpenConnection())
                {
                    Dictionary<string, DbColumn> columns = ReadColumns(conn, sTable);
                    // The indexer is used here, not TryGetValue: a table without the key column
                    // throws KeyNotFoundException, which the catch turns into -1.
                    DbColumn keyCol = columns[key.Name];
                    var sets = new List<string>();
                    var pars = new List<KeyValuePair<string, object>>();
                    foreach (PropertyInfo m in members)
                    {
                        object v = m.GetValue(entity);
                        // The key itself never appears in SET. Unlike AddByEntity, iID is not
                        // skipped for pbl_isenable, so it is written whenever it is neither the
                        // key nor an identity column.
                        if (m == key || v == null || IsIdentity(m) || !columns.TryGetValue(m.Name, out DbColumn col))
                            continue;
                        string sPara = "p" + pars.Count;
                        sets.Add(col.Name + "=" + ParaMark(sPara));
                        pars.Add(new KeyValuePair<string, object>(sPara, ToColumnValue(v, col.Type)));
                    }
                    // With nothing to write, success is reported without any database call, even
                    // when no row has that key.
                    if (sets.Count == 0)
                    {
                        return 0;
                    }
                    // The key parameter goes last because its mark comes last in the text, which
                    // positional ODBC binding needs; for example, key iID = 7 with sName = "b"
                    // gives UPDATE <class> SET sName=@p0 WHERE iID=@pkey.
                    pars.Add(new KeyValuePair<string, object>("pkey", ToColumnValue(keyValue, keyCol.Type)));
                    sSQL = "UPDATE " + sTable + " SET " + string.Join(",", sets) + " WHERE " + keyCol.Name + "=" + ParaMark("pkey");
                    using (DbCommand cmd = NewCommand(conn, sSQL, pars))
                    {
                        // A key that matches no row affects 0 rows and so returns -1.
                        return cmd.ExecuteNonQuery() > 0 ? 0 : -1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(sSQL, ex);
                return -1;
            }
        }

        public object DataRowToEntityV2(DataRow dr, object entity, bool isCaseSensitive)
        {
            DataColumnCollection cols = dr.Table.Columns;
            foreach (PropertyInfo m in Members(entity.GetType()))
            {
                // Read-only properties are skipped.
                if (!m.CanWrite)
                    continue;
                // An exact column name is preferred, and a case-insensitive match is tried only
                // when none exists and isCaseSensitive is false; so with columns Name and NAME, a
                // property Name always takes Name.
                DataColumn col = cols.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName == m.Name)
                    ?? (isCaseSensitive ? null : cols.Cast<DataColumn>().FirstOrDefault(c =>
                        string.Equals(c.ColumnName, m.Name, StringComparison.OrdinalIgnoreCase)));
                // A null cell leaves the property's current value, so values the entity set itself
                // survive.
                if (col == null || dr.IsNull(col))
                    continue;
                try
                {
                    // A long 3 going into an int property becomes 3; the string "x" going into an
                    // int raises FormatException and the property is left as it was.
                    m.SetValue(entity, ConvertTo(dr[col], m.PropertyType));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    // A value that does not fit the member leaves it unchanged.
                }
            }
            // Returns the same instance it was given, filled in place.
            return entity;
        }
        #endregion

        #region 内部
        private DbConnection OpenConnection()
        {
            // The caller owns the opened connection and must dispose it; every caller in this
            // class wraps it in using.
            DbConnection conn = CreateConnection();
            conn.Open();
            return conn;
        }

        private DbCommand NewCommand(DbConnection conn, string sSQL, List<KeyValuePair<string, object>> pars)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sSQL;
            if (pars != null)
            {
                foreach (var p in pars)
                {
                    DbParameter dp = cmd.CreateParameter();
                    // The name always carries @, whatever ParaMark wrote into the text; ODBC binds
                    // by position and ignores the name.
                    dp.ParameterName = "@" + p.Key;
                    dp.Value = p.Value ?? DBNull.Value;
                    cmd.Parameters.Add(dp);
                }
            }
            return cmd;
        }

        /// <summary>
        /// Holds the column name as the table spells it and the CLR type the reader reports for it.
        /// </summary>
        private class DbColumn
        {
            public string Name;
            public Type Type;
        }

        /// <summary>The table's columns by name (any letter case), from a query that returns no row.</summary>
        private Dictionary<string, DbColumn> ReadColumns(DbConnection conn, string sTable)
        {
            // Case-insensitive keys let a property iID find a column spelled IID.
            var ret = new Dictionary<string, DbColumn>(StringComparer.OrdinalIgnoreCase);
            // WHERE 1=0 returns the column layout with no rows; the table name is placed into the
            // text as given.
            using (DbCommand cmd = NewCommand(conn, "SELECT * FROM " + sTable + " WHERE 1=0", null))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    ret[reader.GetName(i)] = new DbColumn() { Name = reader.GetName(i), Type = reader.GetFieldType(i) };
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads every row; a column whose values are all of one type gets that type, otherwise
        /// object (SQLite may hold several types in one column).
        /// </summary>
        private static DataTable ReadTable(DbDataReader reader)
        {
            var dt = new DataTable();
            int n = reader.FieldCount;
            var rows = new List<object[]>();
            // All rows are buffered first, because a column's type can only be chosen after every
            // one of its values has been seen.
            while (reader.Read())
            {
                var values = new object[n];
                reader.GetValues(values);
                rows.Add(values);
            }
            for (int i = 0; i < n; i++)
            {
                Type[] types = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).Select(v => v.GetType()).Distinct().ToArray();
                // For one column, the values long 1, long 2 and DBNull give the single type Int64;
                // the values 1 and "x" give two types and so object; values that are all DBNull
                // give none, so the reader's declared type is used.
                Type t = types.Length == 1 ? types[0] : types.Length == 0 ? reader.GetFieldType(i) : typeof(object);
                string sName = reader.GetName(i);
                string sUnique = sName;
                // Duplicate names, as from a join, get a counter appended: three columns named id
                // become id, id1 and id2.
                for (int k = 1; dt.Columns.Contains(sUnique); k++)
                {
                    sUnique = sName + k;
                }
                dt.Columns.Add(sUnique, t);
            }
            foreach (object[] values in rows)
            {
                // DBNull fits any column type, so every buffered row can be added as it is.
                dt.Rows.Add(values);
            }
            return dt;
        }

        /// <summary>The value in the column's type where it converts (PostgreSQL compares types strictly).</summary>
        private static object ToColumnValue(object v, Type columnType)
        {
            try
            {
                // An int 5 for a column whose reader type is Int64 becomes 5L; a value that cannot
                // be converted is sent unchanged and left to the provider.
                return ConvertTo(v, columnType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return v;
            }
        }

        private static object ConvertTo(object v, Type t)
        {
            // InvariantCulture makes text such as "1.5" convert the same way under any thread
            // culture.
            return t.IsInstanceOfType(v) ? v : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        private void LogError(string sSQL, Exception ex)
        {
            // The subclass name is prefixed, for example DBToolsMySql, so the log shows which
            // engine failed.
            UsKLogTools.SQL(GetType().Name + " " + sSQL, ex);
        }

        /// <summary>The entity's public properties.</summary>
        private static PropertyInfo[] Members(Type t)
        {
            // Public instance properties, inherited ones included; fields are not read.
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        private static bool IsIdentity(PropertyInfo p)
        {
            // Only a SugarColumn attribute with IsIdentity = true counts; IsPrimaryKey alone does
            // not.
            return p.GetCustomAttribute<SugarColumn>()?.IsIdentity == true;
        }

        #endregion
    }
}

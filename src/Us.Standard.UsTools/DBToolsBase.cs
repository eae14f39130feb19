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
    /// Errors are written to the console and reported as -1 (ExecuteSQLScalar: "").
    /// </summary>
    public abstract class DBToolsBase : IDbTools
    {
        protected string sConnString = "";

        public abstract UsDBType GetDBType();

        /// <summary>A new, closed connection on sConnString.</summary>
        protected abstract DbConnection CreateConnection();

        /// <summary>How a parameter appears in SQL text.</summary>
        protected virtual string ParaMark(string sName)
        {
            return "@" + sName;
        }

        public void SetConnString(string sConnString)
        {
            this.sConnString = sConnString ?? "";
        }

        public string GetConnString()
        {
            return sConnString;
        }

        #region 执行 SQL
        public int ExecuteSQL(string sSQL, ref DataTable dt)
        {
            dt = new DataTable();
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = NewCommand(conn, sSQL, null))
                using (DbDataReader reader = cmd.ExecuteReader())
                {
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
                    return ToText(cmd.ExecuteScalar());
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
        public virtual int ExecuteProc(ref DBExecProcSet dbset)
        {
            dbset.errormsg = "";
            try
            {
                using (DbConnection conn = OpenConnection())
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = ProcCommandText(dbset);
                    var pairs = new List<KeyValuePair<DBExecPara, DbParameter>>();
                    foreach (DBExecPara p in dbset.list)
                    {
                        DbParameter dp = cmd.CreateParameter();
                        dp.ParameterName = ProcParaName(p.ParaName);
                        dp.DbType = p.ParaType;
                        if (p.ParaSize > 0)
                        {
                            dp.Size = p.ParaSize;
                        }
                        dp.Direction = p.ParaDirection;
                        dp.Value = p.ODBValue ?? DBNull.Value;
                        cmd.Parameters.Add(dp);
                        pairs.Add(new KeyValuePair<DBExecPara, DbParameter>(p, dp));
                    }
                    cmd.ExecuteNonQuery();
                    foreach (var pair in pairs)
                    {
                        if (pair.Key.ParaDirection != ParameterDirection.Input)
                        {
                            pair.Key.ODBValue = pair.Value.Value;
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                dbset.errormsg = ex.Message;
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
            string sSQL = "";
            try
            {
                string sTable = entity.GetType().Name;
                using (DbConnection conn = OpenConnection())
                {
                    Dictionary<string, DbColumn> columns = ReadColumns(conn, sTable);
                    var names = new List<string>();
                    var pars = new List<KeyValuePair<string, object>>();
                    foreach (EntityMember m in EntityMember.Of(entity.GetType()))
                    {
                        object v = m.GetValue(entity);
                        if (v == null || m.IsIgnore || !columns.TryGetValue(m.ColumnName, out DbColumn col))
                            continue;
                        // An identity key, or the iID key left empty, is given by the database.
                        if (m.IsIdentity || (string.Equals(m.Name, KPblTools._pbl_id, StringComparison.OrdinalIgnoreCase) && IsEmptyKey(v)))
                            continue;
                        names.Add(col.Name);
                        pars.Add(new KeyValuePair<string, object>("p" + pars.Count, ToColumnValue(v, col.Type)));
                    }
                    sSQL = "INSERT INTO " + sTable + " (" + string.Join(",", names) + ") VALUES ("
                        + string.Join(",", pars.Select(p => ParaMark(p.Key))) + ")";
                    using (DbCommand cmd = NewCommand(conn, sSQL, pars))
                    {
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
            return UpdateByEntity(entity, KPblTools._pbl_id);
        }

        public int UpdateByEntity(object entity, string sKeyName)
        {
            string sSQL = "";
            try
            {
                string sTable = entity.GetType().Name;
                List<EntityMember> members = EntityMember.Of(entity.GetType());
                EntityMember key = members.FirstOrDefault(m => string.Equals(m.Name, sKeyName, StringComparison.OrdinalIgnoreCase));
                object keyValue = key?.GetValue(entity);
                if (keyValue == null)
                {
                    LogError(sTable, new ArgumentException("no value for key " + sKeyName));
                    return -1;
                }
                using (DbConnection conn = OpenConnection())
                {
                    Dictionary<string, DbColumn> columns = ReadColumns(conn, sTable);
                    DbColumn keyCol = columns[key.ColumnName];
                    var sets = new List<string>();
                    var pars = new List<KeyValuePair<string, object>>();
                    foreach (EntityMember m in members)
                    {
                        object v = m.GetValue(entity);
                        if (m == key || v == null || m.IsIgnore || m.IsIdentity || !columns.TryGetValue(m.ColumnName, out DbColumn col))
                            continue;
                        string sPara = "p" + pars.Count;
                        sets.Add(col.Name + "=" + ParaMark(sPara));
                        pars.Add(new KeyValuePair<string, object>(sPara, ToColumnValue(v, col.Type)));
                    }
                    if (sets.Count == 0)
                    {
                        return 0;
                    }
                    pars.Add(new KeyValuePair<string, object>("pkey", ToColumnValue(keyValue, keyCol.Type)));
                    sSQL = "UPDATE " + sTable + " SET " + string.Join(",", sets) + " WHERE " + keyCol.Name + "=" + ParaMark("pkey");
                    using (DbCommand cmd = NewCommand(conn, sSQL, pars))
                    {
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
            foreach (EntityMember m in EntityMember.Of(entity.GetType()))
            {
                if (!m.CanWrite)
                    continue;
                DataColumn col = cols.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName == m.Name)
                    ?? (isCaseSensitive ? null : cols.Cast<DataColumn>().FirstOrDefault(c =>
                        string.Equals(c.ColumnName, m.Name, StringComparison.OrdinalIgnoreCase)));
                if (col == null || dr.IsNull(col))
                    continue;
                try
                {
                    m.SetValue(entity, ConvertTo(dr[col], m.Type));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    // A value that does not fit the member leaves it unchanged.
                }
            }
            return entity;
        }
        #endregion

        #region 内部
        protected DbConnection OpenConnection()
        {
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
                    dp.ParameterName = "@" + p.Key;
                    dp.Value = p.Value ?? DBNull.Value;
                    cmd.Parameters.Add(dp);
                }
            }
            return cmd;
        }

        private class DbColumn
        {
            public string Name;
            public Type Type;
        }

        /// <summary>The table's columns by name (any letter case), from a query that returns no row.</summary>
        private Dictionary<string, DbColumn> ReadColumns(DbConnection conn, string sTable)
        {
            var ret = new Dictionary<string, DbColumn>(StringComparer.OrdinalIgnoreCase);
            using (DbCommand cmd = NewCommand(conn, "SELECT * FROM " + sTable + " WHERE 1=0", null))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    ret[reader.GetName(i)] = new DbColumn() { Name = reader.GetName(i), Type = FieldType(reader, i) };
                }
            }
            return ret;
        }

        private static Type FieldType(DbDataReader reader, int i)
        {
            try
            {
                return reader.GetFieldType(i) ?? typeof(object);
            }
            catch (Exception)
            {
                return typeof(object);
            }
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
            while (reader.Read())
            {
                var values = new object[n];
                reader.GetValues(values);
                rows.Add(values);
            }
            for (int i = 0; i < n; i++)
            {
                Type[] types = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).Select(v => v.GetType()).Distinct().ToArray();
                Type t = types.Length == 1 ? types[0] : types.Length == 0 ? FieldType(reader, i) : typeof(object);
                string sName = reader.GetName(i);
                string sUnique = sName;
                for (int k = 1; dt.Columns.Contains(sUnique); k++)
                {
                    sUnique = sName + k;
                }
                dt.Columns.Add(sUnique, t);
            }
            foreach (object[] values in rows)
            {
                dt.Rows.Add(values);
            }
            return dt;
        }

        private static bool IsEmptyKey(object v)
        {
            if (v is string s)
                return s.Trim() == "";
            if (v.GetType().IsPrimitive && !(v is bool) && !(v is char))
                return Convert.ToDecimal(v, CultureInfo.InvariantCulture) == 0;
            return false;
        }

        /// <summary>The value in the column's type where it converts (PostgreSQL compares types strictly).</summary>
        private static object ToColumnValue(object v, Type columnType)
        {
            if (v.GetType().IsEnum)
                v = Convert.ToInt64(v, CultureInfo.InvariantCulture);
            if (columnType == typeof(object) || columnType.IsInstanceOfType(v))
                return v;
            try
            {
                return ConvertTo(v, columnType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return v;
            }
        }

        /// <summary>Converts a database value to a member's type.</summary>
        protected static object ConvertTo(object v, Type t)
        {
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsInstanceOfType(v))
                return v;
            if (u == typeof(string))
                return ToText(v);
            if (u.IsEnum)
                return v is string es ? Enum.Parse(u, es, true) : Enum.ToObject(u, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (u == typeof(bool) && v is string bs)
            {
                bs = bs.Trim();
                return bs == "1" || (bs != "0" && bool.Parse(bs));
            }
            if (u == typeof(Guid))
                return v is byte[] bytes ? new Guid(bytes) : Guid.Parse(v.ToString());
            if (u == typeof(DateTime) && v is string ds)
                return DateTime.Parse(ds, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        private static string ToText(object v)
        {
            if (v == null || v is DBNull)
                return "";
            if (v is DateTime d)
                return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private void LogError(string sSQL, Exception ex)
        {
            Console.Error.WriteLine("[" + GetType().Name + "] " + ex.Message + " | " + sSQL);
        }

        /// <summary>A public property or field of an entity, with its SugarColumn settings.</summary>
        private class EntityMember
        {
            private PropertyInfo _p;
            private FieldInfo _f;

            public string Name => _p?.Name ?? _f.Name;
            public Type Type => _p?.PropertyType ?? _f.FieldType;
            public bool CanWrite => _p == null ? !_f.IsInitOnly : _p.CanWrite;
            public string ColumnName { get; private set; }
            public bool IsIgnore { get; private set; }
            public bool IsIdentity { get; private set; }

            public object GetValue(object o) => _p != null ? _p.GetValue(o) : _f.GetValue(o);

            public void SetValue(object o, object v)
            {
                if (_p != null)
                    _p.SetValue(o, v);
                else
                    _f.SetValue(o, v);
            }

            public static List<EntityMember> Of(Type t)
            {
                var ret = new List<EntityMember>();
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.CanRead && p.GetIndexParameters().Length == 0)
                        ret.Add(Make(p, null, p.GetCustomAttribute<SugarColumn>()));
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    ret.Add(Make(null, f, f.GetCustomAttribute<SugarColumn>()));
                }
                return ret;
            }

            private static EntityMember Make(PropertyInfo p, FieldInfo f, SugarColumn attr)
            {
                var m = new EntityMember() { _p = p, _f = f };
                m.ColumnName = string.IsNullOrEmpty(attr?.ColumnName) ? m.Name : attr.ColumnName;
                m.IsIgnore = attr?.IsIgnore ?? false;
                m.IsIdentity = attr?.IsIdentity ?? false;
                return m;
            }
        }
        #endregion
    }
}

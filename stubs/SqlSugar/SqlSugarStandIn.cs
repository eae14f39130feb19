// Stand-in for the SqlSugar ORM, which no registry here serves. It holds only the members that the
// library calls, written from those callers, and hands the real work to served ADO.NET providers:
// Microsoft.Data.Sqlite, MySqlConnector, Npgsql, Microsoft.Data.SqlClient, and System.Data.Odbc for
// every other engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlSugar
{
    public enum DbType
    {
        MySql = 0,
        SqlServer = 1,
        Sqlite = 2,
        Oracle = 3,
        PostgreSQL = 4,
        Dm = 5,
        Kdbndp = 6,
        Access = 7,
        HG = 8,
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }

        public DbType DbType { get; set; }

        /// <summary>
        /// This stub ignores the setting: every command opens and closes its own connection, which
        /// SqlSugar does only when it is true.
        /// </summary>
        public bool IsAutoCloseConnection { get; set; }

        public ConfigureExternalServices ConfigureExternalServices { get; set; }
    }

    /// <summary>Callbacks run while an entity type is mapped to its table and columns.</summary>
    public class ConfigureExternalServices
    {
        public Action<PropertyInfo, EntityColumnInfo> EntityService { get; set; }

        public Action<Type, EntityInfo> EntityNameService { get; set; }
    }

    public class EntityInfo
    {
        public string DbTableName { get; set; }

        public List<EntityColumnInfo> Columns { get; set; } = new List<EntityColumnInfo>();
    }

    public class EntityColumnInfo
    {
        public PropertyInfo PropertyInfo { get; set; }

        public string PropertyName { get; set; }

        public string DbColumnName { get; set; }

        public bool IsIgnore { get; set; }

        public bool IsPrimarykey { get; set; }

        public bool IsIdentity { get; set; }
    }

    /// <summary>Marks the key column of an entity: updates match on it, inserts skip it when it is an identity.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = "@" + name;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>One column value on its way into an insert or update; DataExecuting may replace it.</summary>
    public class DataFilterModel
    {
        public EntityColumnInfo EntityColumnInfo { get; set; }

        internal object NewValue { get; set; }

        internal bool Changed { get; set; }

        public void SetValue(object value)
        {
            NewValue = value;
            Changed = true;
        }
    }

    public class AopProvider
    {
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }

        public Action<object, DataFilterModel> DataExecuting { get; set; }
    }

    public class DbColumnInfo
    {
        /// <summary>
        /// Only the name is filled here; SqlSugar's DbColumnInfo also reports data type, length,
        /// nullability and key flags.
        /// </summary>
        public string DbColumnName { get; set; }
    }

    public class SqlSugarClient
    {
        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
            Aop = new AopProvider();
            Ado = new AdoProvider(this);
            DbMaintenance = new DbMaintenanceProvider(this);
        }

        public ConnectionConfig CurrentConnectionConfig { get; }

        public AopProvider Aop { get; }

        public AdoProvider Ado { get; }

        public DbMaintenanceProvider DbMaintenance { get; }

        /// <summary>Inserts the entity's mapped columns; returns the number of rows written.</summary>
        public int Insertable<T>(T entity) where T : class
        {
            // Runs the INSERT at once and returns the row count; SqlSugar's Insertable returns a
            // builder that writes only when ExecuteCommand is called.
            EntityInfo info = EntityMapper.Map(this, typeof(T));
            var cols = info.Columns.Where(c => !c.IsIgnore && !c.IsIdentity).ToList();
            var pars = cols.Select((c, i) => new SugarParameter("p" + i, ColumnValue(c, entity))).ToArray();
            string sql = "INSERT INTO " + info.DbTableName + " (" + string.Join(",", cols.Select(c => c.DbColumnName))
                + ") VALUES (" + string.Join(",", pars.Select(p => p.ParameterName)) + ")";
            return Ado.ExecuteCommand(sql, pars);
        }

        /// <summary>
        /// Updates the row whose key column (SugarColumn IsPrimaryKey) matches the entity's; columns
        /// whose value is null keep what they hold.
        /// </summary>
        public int Updateable<T>(T entity) where T : class
        {
            EntityInfo info = EntityMapper.Map(this, typeof(T));
            EntityColumnInfo key = info.Columns.FirstOrDefault(c => c.IsPrimarykey)
                ?? throw new InvalidOperationException(typeof(T).Name + " has no primary key column");
            // Columns whose value is null are left out of SET here; SqlSugar's Updateable writes
            // them as NULL unless null columns are explicitly ignored, and it also returns a
            // builder rather than running at once.
            var values = info.Columns.Where(c => !c.IsIgnore && !c.IsPrimarykey)
                .Select(c => new { c, v = ColumnValue(c, entity) })
                .Where(x => x.v != null).ToList();
            var cols = values.Select(x => x.c).ToList();
            var pars = values.Select((x, i) => new SugarParameter("p" + i, x.v)).ToList();
            pars.Add(new SugarParameter("pkey", key.PropertyInfo.GetValue(entity)));
            string sql = "UPDATE " + info.DbTableName + " SET "
                + string.Join(",", cols.Select((c, i) => c.DbColumnName + "=@p" + i))
                + " WHERE " + key.DbColumnName + "=@pkey";
            return Ado.ExecuteCommand(sql, pars.ToArray());
        }

        private object ColumnValue(EntityColumnInfo c, object entity)
        {
            object value = c.PropertyInfo.GetValue(entity);
            if (Aop.DataExecuting != null)
            {
                var model = new DataFilterModel() { EntityColumnInfo = c };
                Aop.DataExecuting(value, model);
                if (model.Changed)
                    value = model.NewValue;
            }
            return value;
        }
    }

    /// <summary>A client that is shared between threads; every call opens its own connection.</summary>
    public class SqlSugarScope : SqlSugarClient
    {
        public SqlSugarScope(ConnectionConfig config, Action<SqlSugarClient> configAction) : base(config)
        {
            configAction?.Invoke(this);
        }
    }

    public class AdoProvider
    {
        private readonly SqlSugarClient _client;

        internal AdoProvider(SqlSugarClient client)
        {
            _client = client;
        }

        public object GetScalar(string sql, object parameters = null)
        {
            return Run(sql, ToParameters(parameters), cmd => cmd.ExecuteScalar());
        }

        public int ExecuteCommand(string sql, params SugarParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public DataTable GetDataTable(string sql, object parameters = null)
        {
            return Run(sql, ToParameters(parameters), cmd =>
            {
                var dt = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader())
                    dt.Load(reader);
                return dt;
            });
        }

        private TResult Run<TResult>(string sql, SugarParameter[] pars, Func<DbCommand, TResult> work)
        {
            pars = pars ?? new SugarParameter[0];
            _client.Aop.OnLogExecuting?.Invoke(sql, pars);
            using (DbConnection conn = ProviderFactory.Create(_client.CurrentConnectionConfig))
            {
                conn.Open();
                using (DbCommand cmd = conn.CreateCommand())
                {
                    bool positional = conn is System.Data.Odbc.OdbcConnection;
                    cmd.CommandText = positional ? Regex.Replace(sql, @"@\w+", "?") : sql;
                    IEnumerable<SugarParameter> ordered = positional
                        ? Regex.Matches(sql, @"@\w+").Select(m => pars.First(p => p.ParameterName == m.Value))
                        : pars;
                    foreach (SugarParameter p in ordered)
                    {
                        DbParameter dp = cmd.CreateParameter();
                        dp.ParameterName = p.ParameterName;
                        dp.Value = p.Value ?? DBNull.Value;
                        cmd.Parameters.Add(dp);
                    }
                    return work(cmd);
                }
            }
        }

        /// <summary>The properties of an anonymous object, as parameters.</summary>
        private static SugarParameter[] ToParameters(object parameters)
        {
            if (parameters == null)
                return new SugarParameter[0];
            return parameters.GetType().GetProperties()
                .Select(p => new SugarParameter(p.Name, p.GetValue(parameters))).ToArray();
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient _client;

        internal DbMaintenanceProvider(SqlSugarClient client)
        {
            _client = client;
        }

        /// <summary>The table's columns, read through a query that returns no row (isCache: nothing is cached).</summary>
        public List<DbColumnInfo> GetColumnInfosByTableName(string tableName, bool isCache)
        {
            DataTable dt = _client.Ado.GetDataTable("SELECT * FROM " + tableName + " WHERE 1=0");
            return dt.Columns.Cast<DataColumn>()
                .Select(c => new DbColumnInfo() { DbColumnName = c.ColumnName })
                .ToList();
        }
    }

    internal static class ProviderFactory
    {
        public static DbConnection Create(ConnectionConfig config)
        {
            string cs = config.ConnectionString;
            switch (config.DbType)
            {
                case DbType.Sqlite:
                    return new Microsoft.Data.Sqlite.SqliteConnection(cs);
                case DbType.MySql:
                    return new MySqlConnector.MySqlConnection(cs);
                case DbType.PostgreSQL:
                    return new Npgsql.NpgsqlConnection(cs);
                case DbType.SqlServer:
                    return new Microsoft.Data.SqlClient.SqlConnection(cs);
                // Oracle, Dm, Kdbndp, Access and HG all go through ODBC here, with @names turned
                // into positional ? marks in Run; SqlSugar drives each engine through its own
                // provider.
                default:
                    return new System.Data.Odbc.OdbcConnection(cs);
            }
        }
    }

    internal static class EntityMapper
    {
        public static EntityInfo Map(SqlSugarClient client, Type type)
        {
            ConfigureExternalServices services = client.CurrentConnectionConfig.ConfigureExternalServices;
            // The mapping is rebuilt on every insert or update, so EntityNameService and
            // EntityService run each time; SqlSugar caches the mapping per type.
            var info = new EntityInfo() { DbTableName = type.Name };
            services?.EntityNameService?.Invoke(type, info);
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                SugarColumn attr = p.GetCustomAttribute<SugarColumn>();
                var col = new EntityColumnInfo()
                {
                    PropertyInfo = p,
                    PropertyName = p.Name,
                    DbColumnName = p.Name,
                    IsPrimarykey = attr?.IsPrimaryKey ?? false,
                    IsIdentity = attr?.IsIdentity ?? false,
                };
                services?.EntityService?.Invoke(p, col);
                info.Columns.Add(col);
            }
            return info;
        }
    }

    public static class UtilMethods
    {
        /// <summary>PascalCase or camelCase to lower-case words joined by underscores: sUserName gives s_user_name.</summary>
        public static string ToUnderLine(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (char.IsUpper(ch) && i > 0 && name[i - 1] != '_')
                    sb.Append('_');
                sb.Append(char.ToLowerInvariant(ch));
            }
            return sb.ToString();
        }

        /// <summary>The SQL with each parameter's value written in its place, as literal text.</summary>
        public static string GetSqlString(DbType dbType, string sql, SugarParameter[] pars)
        {
            if (string.IsNullOrEmpty(sql) || pars == null)
                return sql;
            // Longest names first, so that @p1 does not replace part of @p10.
            foreach (SugarParameter p in pars.OrderByDescending(p => p.ParameterName.Length))
            {
                sql = Regex.Replace(sql, Regex.Escape(p.ParameterName) + @"(?!\w)", Literal(p.Value, dbType).Replace("$", "$$"),
                    RegexOptions.IgnoreCase);
            }
            return sql;
        }

        private static string Literal(object value, DbType dbType)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "'";
                case string s:
                    return Quote(s, dbType);
                case IFormattable f when value.GetType().IsPrimitive || value is decimal:
                    return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return Quote(value.ToString(), dbType);
            }
        }

        /// <summary>A text literal; MySQL and MariaDB also read a backslash as an escape, so it is doubled there.</summary>
        private static string Quote(string s, DbType dbType)
        {
            if (dbType == DbType.MySql)
                s = s.Replace("\\", "\\\\");
            return "'" + s.Replace("'", "''") + "'";
        }
    }
}

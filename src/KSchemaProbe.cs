/*
 * Answers whether a table has a column, caching each table's column names and one SqlSugarClient
 * per database type and connection string.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;

/// <summary>
/// P1：缓存「表结构」查询；
/// P5：对相同连接串复用 <see cref="SqlSugarClient"/>，减少每次新建客户端。
/// </summary>
public static class KSchemaProbe
{
    static readonly ConcurrentDictionary<string, HashSet<string>> _colCache = new();
    static readonly ConcurrentDictionary<string, SqlSugarClient> _clientCache = new();
    static readonly object _clientLock = new();

    static SqlSugarClient GetOrCreateClient(string connString, DbType dbType)
    {
        // The NUL separator keeps the type and the connection string from running together into
        // the same key.
        string key = $"{dbType}\0{connString}";
        if (_clientCache.TryGetValue(key, out var existing) && existing != null)
            return existing;

        // Checked again under the lock so that concurrent first calls for one key build only one
        // client.
        lock (_clientLock)
        {
            if (_clientCache.TryGetValue(key, out existing) && existing != null)
                return existing;
            if (string.IsNullOrWhiteSpace(connString))
                throw new System.ArgumentException(nameof(connString));
            var cfg = new ConnectionConfig { ConnectionString = connString, DbType = dbType, IsAutoCloseConnection = true };
            var client = new SqlSugarClient(cfg);
            return _clientCache.GetOrAdd(key, client);
        }
    }

    /// <summary>
    /// Treats blank names, a failed lookup, and a table with no columns found as "exists". A failed
    /// lookup is cached as an empty set, so it is not retried. The cache key leaves out dbType and
    /// ignores case.
    /// </summary>
    public static bool ColumnExists(string connString, DbType dbType, string tableName, string columnName)
    {
        if (string.IsNullOrWhiteSpace(tableName) || string.IsNullOrWhiteSpace(columnName))
            return true;
        var tKey = (connString + "\0" + tableName).ToUpperInvariant();
        var names = _colCache.GetOrAdd(
            tKey,
            _ =>
            {
                try
                {
                    var client = GetOrCreateClient(connString, dbType);
                    if (client?.DbMaintenance == null)
                        return new HashSet<string>();
                    var list = client.DbMaintenance.GetColumnInfosByTableName(tableName, false);
                    return list?.Select(c => c.DbColumnName.ToUpperInvariant()).ToHashSet() ?? new HashSet<string>();
                }
                catch
                {
                    return new HashSet<string>();
                }
            });
        if (names.Count == 0)
            return true;
        return names.Contains(columnName.ToUpperInvariant());
    }
}

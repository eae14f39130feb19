namespace Us.Core.Entity
{
    /// <summary>
    /// 按键读写的配置存储（TEntity 为保存配置的表实体）
    /// </summary>
    /// <typeparam name="TEntity">配置表实体</typeparam>
    public interface ISysConfig<TEntity>
    {
        /// <summary>
        /// 读取配置并把 JSON 转成对象；没有配置时返回 default(T)
        /// </summary>
        T GetConfig<T>(string sKey);

        /// <summary>
        /// 读取配置的原文；没有配置时返回 null 或空串（按所用的数据库读取方式）
        /// </summary>
        string GetConfigString(string sKey);

        /// <summary>
        /// 保存配置（对象存为 JSON，字符串存原文），返回 0 表示成功
        /// </summary>
        int SetConfig(string sKey, object entity);
    }
}

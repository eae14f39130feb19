namespace Us.Standard.UsTools
{
    /// <summary>
    /// 软件许可证（网站）。只读：没有任何途径设置注册类型或授权码。
    /// </summary>
    public class Usk_Soft_License_Web
    {
        /// <summary>注册类型（始终为空）</summary>
        public string WebRegtype { get; } = "";

        /// <summary>模块授权码（始终为空）</summary>
        public string WebModelLic { get; } = "";
    }
}

namespace Us.Standard.UsTools
{
    /// <summary>
    /// GSP 运行状态
    /// </summary>
    public class UsKGSP_Status
    {
        /// <summary>
        /// true：GSP 不运行配置（KControlTools.KIOP_GSP_UN_Config 据此写入或删除 no_config 标记文件）
        /// </summary>
        public static bool un_run_config = false;
    }

    /// <summary>
    /// GSP 文件（虚拟路径）
    /// </summary>
    public class UsKGSP_Tools
    {
        /// <summary>
        /// 标记文件：存在时 GSP 不运行配置
        /// </summary>
        public const string no_config = "./gsp/no_config";
        /// <summary>
        /// GSP 接口key 文件：请求参数 gspkey 须与其内容一致
        /// </summary>
        public const string gsp_key = "./gsp/gsp_key";
    }
}

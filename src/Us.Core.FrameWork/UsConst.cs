namespace Us.Core.FrameWork
{
    /// <summary>
    /// 页面通用文字（K_I18N_BasicTools.SystemInit 用当前语言覆盖）
    /// </summary>
    public class UsConst
    {
        /// <summary>添加</summary>
        public static string sHTMLAddstr = "添加";
        /// <summary>修改</summary>
        public static string sHTMLEditstr = "修改";
        /// <summary>删除</summary>
        public static string sHTMLDetelestr = "删除";
        /// <summary>保存</summary>
        public static string sHTMLSavestr = "保存";
        /// <summary>成功</summary>
        public static string sHTMLSuccessstr = "成功";
        /// <summary>失败</summary>
        public static string sHTMLFailstr = "失败";
        /// <summary>保存成功</summary>
        public static string sHTMLSaveSuccessstr = "保存成功";
        /// <summary>保存失败</summary>
        public static string sHTMLSaveFailstr = "保存失败";
        /// <summary>导入</summary>
        public static string sHTMLImportstr = "导入";
        /// <summary>导出</summary>
        public static string sHTMLExportstr = "导出";
        /// <summary>上传</summary>
        public static string sHTMLUploadstr = "上传";
        /// <summary>下载</summary>
        public static string sHTMLDownLoadstr = "下载";
        /// <summary>错误</summary>
        public static string sHTMLErrorstr = "错误";
        /// <summary>未实现</summary>
        public static string sHTMLUnrealizedstr = "未实现";
    }
}

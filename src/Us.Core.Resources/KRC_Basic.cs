/*
 * Holds fixed Chinese texts for core pages: the default help answer and the messages shown during
 * an upload. Each is a read-only property that returns the same literal on every read.
 */
namespace Us.Core.Resources
{
    /// <summary>
    /// 核心基础文字
    /// </summary>
    public static class KRC_Basic
    {
        /// <summary>帮助页开启但未填写内容时的默认回答</summary>
        public static string WEB_KB_Default_Answer => "暂无帮助内容，请联系系统管理员。";
        public static string UsUpload_msg_error_ext => "不允许上传该类型的文件";
        public static string UsUpload_msg_error_noext => "文件没有扩展名，不允许上传";
        public static string UsUpload_msg_error_size => "文件大小超出限制";
        public static string UsUpload_msg_success_finish => "上传完成";
        public static string UsUpload_File_Info => "请选择要上传的文件";
    }
}

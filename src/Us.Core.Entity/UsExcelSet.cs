using System.Data;

namespace Us.Core.Entity
{
    /// <summary>
    /// Excel 导出的处理元素
    /// </summary>
    public class UsExcelSet
    {
        /// <summary>导出的数据</summary>
        public DataTable dt { get; set; }
        /// <summary>Sheet 名，空时为 test</summary>
        public string sSheet { get; set; } = "";
        /// <summary>保存路径（虚拟路径），空时存入临时目录</summary>
        public string sSavePath { get; set; } = "";
        /// <summary>下载时的文件名</summary>
        public string sShowName { get; set; } = "";
        /// <summary>大标题</summary>
        public string sTitle { get; set; } = "";
        /// <summary>副标题</summary>
        public string sTitleSub { get; set; } = "";
        /// <summary>列标题，以 | 分隔</summary>
        public string sExcelTitleKey { get; set; } = "";
        /// <summary>列对应的字段名，以 | 分隔；空时按表的列顺序</summary>
        public string sExcelValueKey { get; set; } = "";
        /// <summary>列宽（字符数），以 , 分隔</summary>
        public string sExcelWidthKey { get; set; } = "";
        /// <summary>横向打印</summary>
        public bool Landscape { get; set; }
        /// <summary>打印时重复到第几行（0 不重复）</summary>
        public int iReapterRow { get; set; }
        /// <summary>所有列按字符串写入</summary>
        public bool bExcelColumnIsAllString { get; set; }
        /// <summary>生成后发送到客户端下载</summary>
        public bool bExcelToClient { get; set; }
    }

    /// <summary>
    /// 单元格数据类型（1 日期，2 时间，3 日期时间，0 未知）
    /// </summary>
    public enum UsExcel_Column_Type
    {
        /// <summary>未知</summary>
        Unknowned = 0,
        /// <summary>日期</summary>
        Date = 1,
        /// <summary>时间</summary>
        Time = 2,
        /// <summary>日期时间</summary>
        DateTime = 3,
        /// <summary>整数</summary>
        Int = 4,
        /// <summary>小数</summary>
        Decimal = 5,
        /// <summary>字符串</summary>
        String = 6,
        /// <summary>常量（文本格式 @）</summary>
        Const = 7
    }
}

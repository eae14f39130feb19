using System.Collections.Generic;

namespace Us.Core.Entity
{
    /// <summary>
    /// 仪表盘查询参数（UsAnalyTools.UsGetDashboardInfo 从 URL 读取，不做 SQL 危险字符处理），另带扩展参数
    /// </summary>
    public class DashboardInfo : Us_DashboardInfo_Para
    {
        /// <summary>扩展参数</summary>
        public string sExt { get; set; }
    }

    /// <summary>
    /// 仪表盘查询参数（UsAnalyTools.Us_DashboardInfo_Get_Para 从 URL 读取，已做 SQL 危险字符处理）
    /// </summary>
    public class Us_DashboardInfo_Para
    {
        /// <summary>开始日期</summary>
        public string usdates { get; set; }
        /// <summary>结束日期</summary>
        public string usdatee { get; set; }
        /// <summary>单位ID，放进 in (...)：从 URL 读取时去掉首尾的 ' 与 , 后整体加单引号（多个以 | 连接）</summary>
        public string usegid { get; set; }
        /// <summary>统计方式，默认 day</summary>
        public string ustype { get; set; }
        /// <summary>大屏标记</summary>
        public string usbig { get; set; }
        /// <summary>查询类型</summary>
        public string selecttype { get; set; }
        /// <summary>键ID</summary>
        public string keyid { get; set; }
        /// <summary>键名称</summary>
        public string keyname { get; set; }
    }

    /// <summary>
    /// 分组：k 为键值（明细表的 keyvalue），v 为显示名，add 为按 x 轴逐个累加的统计值
    /// </summary>
    public class Us_Dashboard_Group
    {
        public string k { get; set; }
        public string v { get; set; }
        public List<object> add { get; set; } = new List<object>();
    }

    /// <summary>
    /// 图表数据（图例、x 轴、系列）
    /// </summary>
    public class Us_Dashboard_Info
    {
        /// <summary>图例对应的分组键值</summary>
        public List<string> keyid { get; set; } = new List<string>();
        /// <summary>图例</summary>
        public List<string> legend { get; set; } = new List<string>();
        /// <summary>x 轴显示值</summary>
        public List<string> xaxis { get; set; } = new List<string>();
        /// <summary>x 轴键值（点击后回传，如 keyday）</summary>
        public List<string> xaxiskey { get; set; } = new List<string>();
        /// <summary>系列</summary>
        public List<Us_Dashboard_Info_seriesItem> series { get; set; } = new List<Us_Dashboard_Info_seriesItem>();
    }

    /// <summary>
    /// 图表的一个系列
    /// </summary>
    public class Us_Dashboard_Info_seriesItem
    {
        public string name { get; set; }
        public List<object> data { get; set; } = new List<object>();
    }

    /// <summary>
    /// 统计方法
    /// </summary>
    public enum Us_Dashboard_config_Method
    {
        /// <summary>计数</summary>
        Count = 0,
        /// <summary>求和（列 ii）</summary>
        Sum = 1,
        /// <summary>平均（列 ii）</summary>
        Avg = 2
    }

    /// <summary>
    /// 统计设置
    /// </summary>
    public class Us_Dashboard_config
    {
        /// <summary>统计方法，默认计数</summary>
        public Us_Dashboard_config_Method dtype { get; set; } = Us_Dashboard_config_Method.Count;
        /// <summary>求和、平均值的数字格式</summary>
        public string vfloat { get; set; } = "0.00";
        /// <summary>按天统计时 x 轴键值的日期格式（回传为 keyday）</summary>
        public string xaxiskey_day { get; set; } = "yyyy-MM-dd";
    }

    /// <summary>
    /// 仪表盘常量：日期格式与按天统计的点数
    /// </summary>
    public class Us_Dashboard_Setting
    {
        /// <summary>明细表 yyyyMMdd 列的日期格式</summary>
        public const string yyyyMMdd = "yyyy-MM-dd";
        /// <summary>明细表 HHmmss 列的时间格式</summary>
        public const string HHmmss = "HH:mm:ss";
        /// <summary>按小时统计时 x 轴的格式</summary>
        public const string HH_mm = "HH:mm";
        /// <summary>按天统计时 x 轴的格式</summary>
        public const string MM_dd = "MM-dd";
        /// <summary>超过此天数时不再每天一个点</summary>
        public const int iMaxDay = 31;
        /// <summary>超过 iMaxDay 时 x 轴大约的点数（间隔 = 天数 / iHSDay，向上取整）</summary>
        public const int iHSDay = 30;
    }
}

using System.Collections.Generic;

namespace Us.Core.Entity
{
    /// <summary>
    /// 导出设置（Excel 模板的字体、校验列表与字典 Sheet 名）
    /// </summary>
    public class Us_N_ExportSetting
    {
        /// <summary>内容字号</summary>
        public int fontsize { get; set; } = 10;
        /// <summary>各列的校验/下拉设置</summary>
        public List<Us_N_Export_Item> list { get; set; } = new List<Us_N_Export_Item>();
        /// <summary>存放下拉字典数据的（隐藏）Sheet 名</summary>
        public string sheetname { get; set; } = "dict";
    }

    /// <summary>
    /// 一列的导出校验设置
    /// </summary>
    public class Us_N_Export_Item
    {
        /// <summary>列序号（从 0 开始）</summary>
        public int iColumn { get; set; }
        /// <summary>校验类型</summary>
        public Us_N_Export_CKType type { get; set; }
        /// <summary>下拉数据来源（type 为 Dict 时）</summary>
        public Us_N_Export_Enum key { get; set; }
        /// <summary>字典类型（key 为 W_N_DICT 时）</summary>
        public Us_N_Export_Dict ckey { get; set; }
        /// <summary>扩展值：ckey 为 DictData_ValueExt 时是字典类型OID，W_N_DICT_MAX 时是单位OID</summary>
        public string ext { get; set; }
        /// <summary>文本长度设置（type 为 Text 时）</summary>
        public Us_N_Export_CKType_More typemore { get; set; } = new Us_N_Export_CKType_More();
        /// <summary>下拉数据条数（导出时填写）</summary>
        public int count { get; set; }
    }

    /// <summary>
    /// 文本列的长度设置
    /// </summary>
    public class Us_N_Export_CKType_More
    {
        /// <summary>列中文名</summary>
        public string CName { get; set; }
        /// <summary>最小长度</summary>
        public int iMin { get; set; }
        /// <summary>最大长度；不大于 iMin 时长度须等于 iMin</summary>
        public int iMax { get; set; }
    }

    /// <summary>
    /// 导入数据的检查/格式化设置
    /// </summary>
    public class Us_N_Export_DBCheckType
    {
        /// <summary>列名</summary>
        public string rname { get; set; }
        /// <summary>格式类型</summary>
        public Us_N_Export_CKType ctype { get; set; }
    }

    /// <summary>
    /// 校验失败时的提示
    /// </summary>
    public class Us_N_Export_ErrorInfo
    {
        /// <summary>标题</summary>
        public string title { get; set; }
        /// <summary>错误内容</summary>
        public string info { get; set; }
        /// <summary>输入提示</summary>
        public string promptinfo { get; set; }
    }

    /// <summary>
    /// 列的校验/格式类型
    /// </summary>
    public enum Us_N_Export_CKType
    {
        /// <summary>文本</summary>
        Text = 0,
        /// <summary>整数</summary>
        Int = 1,
        /// <summary>小数</summary>
        Decimal = 2,
        /// <summary>日期</summary>
        Date = 3,
        /// <summary>时间</summary>
        Time = 4,
        /// <summary>日期时间</summary>
        DateTime = 5,
        /// <summary>下拉字典</summary>
        Dict = 6,
        /// <summary>电话号码</summary>
        PhoneNumber = 7,
        /// <summary>电子邮件</summary>
        Email = 8,
        /// <summary>年</summary>
        YYYY = 9,
        /// <summary>年-月</summary>
        YYYY_MM = 10,
        /// <summary>年-月-日</summary>
        YYYY_MM_DD = 11,
        /// <summary>年-月-日 时:分:秒</summary>
        YYYY_MM_DD_HH_mm_ss = 12,
        /// <summary>双精度</summary>
        Double = 13,
        /// <summary>金额</summary>
        Money = 14,
        /// <summary>地址属性</summary>
        Address_Attr = 15,
        /// <summary>员工管理设置</summary>
        Fun_Set_EmpMng = 16,
        /// <summary>员工类型设置</summary>
        Fun_Set_EmpType = 17,
        /// <summary>工作性质设置</summary>
        Fun_Set_JobNature = 18
    }

    /// <summary>
    /// 下拉数据来源表
    /// </summary>
    public enum Us_N_Export_Enum
    {
        /// <summary>字典（K_Dict，按字典类型）</summary>
        W_N_DICT = 0,
        /// <summary>字典（K_Dict，全部）</summary>
        W_N_DICT_MAX = 1,
        /// <summary>设备 K_Equip</summary>
        W_N_EQUIP = 2,
        /// <summary>流程 K_Flow</summary>
        W_N_FLOW = 3,
        /// <summary>流程步骤 K_Flow_Step</summary>
        W_N_FLOW_STEP = 4,
        /// <summary>功能 K_Func</summary>
        W_N_FUNC = 5,
        /// <summary>菜单 K_Menu</summary>
        W_N_MENU = 6,
        /// <summary>组织 K_Org</summary>
        W_N_ORG = 7,
        /// <summary>岗位 K_Position</summary>
        W_N_POSITION = 8,
        /// <summary>角色 K_Role</summary>
        W_N_ROLE = 9
    }

    /// <summary>
    /// 字典类型：DictData_ValueExt 表示类型取自 Us_N_Export_Item.ext；其他数值即字典类型OID
    /// </summary>
    public enum Us_N_Export_Dict
    {
        /// <summary>字典类型取自 ext</summary>
        DictData_ValueExt = 0
    }
}

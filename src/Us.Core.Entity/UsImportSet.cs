using System.Collections.Generic;
using System.Data;
using Us.Core.FrameWork.ElmeLin;

namespace Us.Core.Entity
{
    /// <summary>
    /// 导入/导出设置总对象
    /// </summary>
    public class UsImportSet_Object
    {
        /// <summary>true 导入，false 导出</summary>
        public bool isImport { get; set; }
        /// <summary>导入设置</summary>
        public UsImportSet_ImpIn ImpSetting { get; set; } = new UsImportSet_ImpIn();
        /// <summary>导入运行时数据（由导入过程填写）</summary>
        public UsImportSet_ImpRun ImpSettingRun { get; set; } = new UsImportSet_ImpRun();
        /// <summary>导出设置</summary>
        public UsImportSet_ImpOut ExpSetting { get; set; } = new UsImportSet_ImpOut();
        /// <summary>供应商处理（可为 null）</summary>
        public UsImportResolverSettings ResolverSettings { get; set; }
        /// <summary>导出时所有列按字符串写入</summary>
        public bool bExcelColumnIsAllString { get; set; } = true;
    }

    /// <summary>
    /// 供应商处理设置
    /// </summary>
    public class UsImportResolverSettings
    {
        /// <summary>导出表与存在判断的处理</summary>
        public IUsImportContractResolver ContractResolver { get; set; }
    }

    /// <summary>
    /// 导入设置
    /// </summary>
    public class UsImportSet_ImpIn
    {
        /// <summary>中文标题，以 | 分隔</summary>
        public string FieldChina { get; set; } = "";
        /// <summary>英文字段，以 | 分隔，与 FieldChina 一一对应</summary>
        public string FieldEnglish { get; set; } = "";
        /// <summary>空字符转为 null</summary>
        public bool ExcelFieldSpaceToNull { get; set; }
        /// <summary>字典表查询 SQL（列 CodeOf、CodeName 及要匹配的值 C__）</summary>
        public string DictionarySQL { get; set; }
        /// <summary>存在判断查询 SQL</summary>
        public string RowIsExistSQL { get; set; }
        /// <summary>存在判断的字段，多个以 | 分隔</summary>
        public string RowIsExistKey { get; set; } = "";
        /// <summary>不存在时是否标为更新为空</summary>
        public bool IsCheckUpdateKey { get; set; }
        /// <summary>判断空行的字段，以 | 分隔</summary>
        public string RowClearKey { get; set; }
    }

    /// <summary>
    /// 导入运行时数据
    /// </summary>
    public class UsImportSet_ImpRun
    {
        /// <summary>拆分后的中文标题</summary>
        public string[] zFieldChina { get; set; } = new string[0];
        /// <summary>拆分后的英文字段</summary>
        public string[] zFieldEnglish { get; set; } = new string[0];
        /// <summary>标题与字段对照</summary>
        public List<UsImportSet_Dictionary> FieldList { get; set; } = new List<UsImportSet_Dictionary>();
        /// <summary>字典表数据</summary>
        public DataTable dtDictionary { get; set; } = new DataTable();
        /// <summary>存在判断数据</summary>
        public DataTable dtRowIsExist { get; set; } = new DataTable();
        /// <summary>存在判断的字段</summary>
        public string RowIsExistKey { get; set; } = "";
        /// <summary>不存在时是否标为更新为空</summary>
        public bool IsCheckUpdateKey { get; set; }
        /// <summary>判断空行的字段</summary>
        public string RowClearKey { get; set; }
    }

    /// <summary>
    /// 导出设置
    /// </summary>
    public class UsImportSet_ImpOut
    {
        /// <summary>中文标题，以 | 分隔</summary>
        public string FieldChina { get; set; } = "";
        /// <summary>英文字段，以 | 分隔</summary>
        public string FieldEnglish { get; set; } = "";
        /// <summary>列宽（字符数），以 , 分隔</summary>
        public string sExcelWidthKey { get; set; }
        /// <summary>导出文件显示名</summary>
        public string sShowName { get; set; } = "";
        /// <summary>导出查询 SQL</summary>
        public string ExportSQL { get; set; } = "";
        /// <summary>导出数据</summary>
        public DataTable dtExport { get; set; }
        /// <summary>横向打印</summary>
        public bool Landscape { get; set; }
        /// <summary>打印时重复的标题行</summary>
        public int iReapterRow { get; set; }
    }

    /// <summary>
    /// 中文标题与英文字段对照
    /// </summary>
    public class UsImportSet_Dictionary
    {
        /// <summary>中文标题</summary>
        public string FieldChina { get; set; }
        /// <summary>英文字段</summary>
        public string FieldEnglish { get; set; }
    }

    /// <summary>
    /// 字典转换设置
    /// </summary>
    public class UsImport_FieldTranslate
    {
        /// <summary>保存原值的列</summary>
        public string ChinaKey { get; set; }
        /// <summary>转换的列</summary>
        public string EnglishKey { get; set; }
        /// <summary>字典类型（CodeOf）</summary>
        public string DictionaryKey { get; set; }
        /// <summary>值形如 "代码|名称" 时直接拆分</summary>
        public bool IsSplitDict { get; set; }
    }

    /// <summary>
    /// 单条记录的存在判断
    /// </summary>
    public class UsImport_IsExist
    {
        /// <summary>主键值；为空则视为新增</summary>
        public string MainKey { get; set; }
        /// <summary>判断存在的 SQL</summary>
        public string ExistSQL { get; set; }
        /// <summary>存在时从结果读取的列</summary>
        public string ExistKey { get; set; }
        /// <summary>存在时读取到的值</summary>
        public string ExistValue { get; set; }
        /// <summary>不存在时是否标为更新为空</summary>
        public bool IsCheckUpdateKey { get; set; }
        /// <summary>判断结果</summary>
        public UsImport_DataType IsExist { get; set; }
    }

    /// <summary>
    /// 存在判断结果：0 新增，1 更新，2 更新为空
    /// </summary>
    public enum UsImport_DataType
    {
        /// <summary>不存在（新增）</summary>
        No = 0,
        /// <summary>存在（更新）</summary>
        Yes = 1,
        /// <summary>不存在，更新为空</summary>
        UpdateToNull = 2
    }
}

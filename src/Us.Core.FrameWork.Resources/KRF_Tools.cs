/*
 * Supplies fixed Chinese message texts, a province query and entity property names for the
 * framework. Every member is a static expression-bodied property, so each read returns the same
 * literal and none can be reassigned at run time.
 */
namespace Us.Core.FrameWork.Resources
{
    /// <summary>
    /// 框架工具的提示文字
    /// </summary>
    public static class KRF_Tools
    {
        /// <summary>查询省份的 SQL（K_Province：oid 省份代码，K_Name 省份名称）</summary>
        public static string ElmeLin105 => "select oid,K_Name from K_Province order by oid";

        /// <summary>实体的主键属性名</summary>
        public static string Propname_sAID => "sAID";
        /// <summary>实体的添加人属性名</summary>
        public static string Propname_sAddNameUserID => "sAddNameUserID";
        /// <summary>实体的修改人属性名</summary>
        public static string Propname_sUpdateNameUserID => "sUpdateNameUserID";

        /// <summary>接在导出 SQL 之后，使其不返回数据行（导出模板）</summary>
        public static string OBasic_EmptyTable => " WHERE 1=0";

        /// <summary>
        /// Add and update results come as failed/success pairs.
        /// </summary>
        public static string OBasic_AddFailed => "添加失败";
        public static string OBasic_AddSuccess => "添加成功";
        public static string OBasic_UpdateFailed => "修改失败";
        public static string OBasic_UpdateSuccess => "修改成功";
        /// <summary>
        /// The text speaks of SMS configuration data even though the name is generic.
        /// </summary>
        public static string OBasic_AssignDataFirst => "请先设置短信配置数据";
        public static string OBasic_CallInterfaceReportError => "调用接口出错：该接口未实现";
        /// <summary>
        /// The Cannot* texts below share one pattern, 无法 followed by the thing that could not be
        /// done, one for each kind of data access.
        /// </summary>
        public static string OBasic_CannotCheckExistence => "无法检查数据是否已存在";
        public static string OBasic_CannotDelete => "无法删除数据";
        public static string OBasic_CannotGetData => "无法获取数据";
        public static string OBasic_CannotGetDatabase => "无法获取数据库数据";
        public static string OBasic_CannotGetExportTableStructure => "无法获取导出数据的表结构";
        public static string OBasic_CannotGetFieldExistence => "无法获取字段的存在性检查数据";
        public static string OBasic_CannotGetTranslateDataDictionary => "无法获取翻译用的数据字典";
        public static string OBasic_CannotGetValidData => "无法获取有效数据";
        public static string OBasic_CloudAccountNotEnabled => "云平台账户未开通发送短信功能";
        public static string OBasic_ConflictDetected => "已存在，数据冲突";
        /// <summary>{0}：每日最多发送条数</summary>
        public static string OBasic_DailySMSLimitExceeded => "该手机号今日发送短信已达上限（{0}条）";
        public static string OBasic_DataRetrievalOK => "获取数据成功";
        /// <summary>
        /// Each input prompt names the exact pattern it expects: yyyy-MM-dd here, yyyy-MM-dd
        /// HH:mm:ss for date-time and HH:mm:ss for time further down.
        /// </summary>
        public static string OBasic_DateFormat => "请输入日期，格式：yyyy-MM-dd";
        public static string OBasic_DateTimeFormat => "请输入日期时间，格式：yyyy-MM-dd HH:mm:ss";
        public static string OBasic_DecimalFormat => "请输入数字（可含小数）";
        public static string OBasic_Email => "电子邮箱";
        /// <summary>
        /// Starts with a full-width colon, so it reads as a suffix after a name placed in front of
        /// it.
        /// </summary>
        public static string OBasic_EnterDataForUsKPowerTools => "：开始读取权限数据（UsKPowerTools）";
        public static string OBasic_ErrorHint => "错误提示";
        /// <summary>{0}：固定长度</summary>
        public static string OBasic_FixedLength => "的长度必须为{0}个字符";
        /// <summary>
        /// The "please enter" prompts pair with the Invalid*Format texts below, which state the
        /// error instead of asking for input.
        /// </summary>
        public static string OBasic_IntegerFormat => "请输入整数";
        public static string OBasic_InterfaceNotImplemented => "接口未实现";
        public static string OBasic_InternalExportError => "导出时发生内部错误";
        public static string OBasic_InvalidDateFormat => "日期格式不正确";
        public static string OBasic_InvalidDateTimeFormat => "日期时间格式不正确";
        public static string OBasic_InvalidDecimalFormat => "数字格式不正确";
        public static string OBasic_InvalidExcelFile => "无效的Excel文件或文件中没有数据";
        public static string OBasic_InvalidFormat => "格式不正确";
        public static string OBasic_InvalidGSPkey => "无效的GSP密钥";
        public static string OBasic_InvalidIntegerFormat => "整数格式不正确";
        /// <summary>
        /// This text and the two login-ticket texts below end with a full-width colon, so they read
        /// as prefixes for detail appended after them.
        /// </summary>
        public static string OBasic_InvalidLoginTicket => "无效的登录票据：";
        public static string OBasic_InvalidOrExpiredSMSCode => "短信验证码无效或已过期";
        public static string OBasic_InvalidPhoneNumber => "手机号码不正确";
        public static string OBasic_InvalidTimeFormat => "时间格式不正确";
        /// <summary>{0}：最小长度，{1}：最大长度</summary>
        public static string OBasic_LengthRange => "的长度必须在{0}到{1}个字符之间";
        public static string OBasic_LoginTicketExpired => "登录票据已过期：";
        public static string OBasic_LoginTicketVerificationFailed => "登录票据验证失败：";
        /// <summary>
        /// Refers to Chinese and English field lists whose counts must match.
        /// </summary>
        public static string OBasic_MismatchedFieldLength => "中文字段与英文字段的数量不一致";
        public static string OBasic_NoDataToSave => "没有需要保存的数据";
        public static string OBasic_NoDataToTranslate => "没有可翻译的数据";
        public static string OBasic_NoLoginNoOperation => "未登录，不能操作";
        public static string OBasic_NoPagePermission => "无权限访问该页面";
        public static string OBasic_NoSMSTemplate => "未设置短信模板";
        public static string OBasic_NoTableFields => "表中没有该字段";
        public static string OBasic_PhoneNumber => "手机号码";
        public static string OBasic_PrimaryKeyExists => "主键已存在";
        public static string OBasic_RegenerateConfigOnDBChange => "数据库配置已变更，重新生成数据库连接";
        public static string OBasic_SMSInsertionFailed => "短信记录保存失败";
        public static string OBasic_SaveConfigSuccess => "配置保存成功";
        public static string OBasic_SelectFromDropdown => "请从下拉列表中选择";
        /// <summary>
        /// These are also colon-ended lead-ins, for a request and for an SMS recipient.
        /// </summary>
        public static string OBasic_SendRequestInfo => "发送请求：";
        public static string OBasic_SendSMSTo => "发送短信至：";
        /// <summary>
        /// A font face name (SimSun) rather than a message.
        /// </summary>
        public static string OBasic_SimSun => "宋体";
        public static string OBasic_Spreadsheet => "电子表格";
        public static string OBasic_Template => "模板";
        public static string OBasic_TimeFormat => "请输入时间，格式：HH:mm:ss";
        /// <summary>
        /// Both are wrapped in full-width parentheses so they read as a parenthetical note after
        /// other text.
        /// </summary>
        public static string UsTools_NoOperationPermission => "（无操作权限）";
        public static string UsTools_PrimaryKeyExists => "（主键已存在）";
    }
}

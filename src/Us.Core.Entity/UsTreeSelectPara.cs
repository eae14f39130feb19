namespace Us.Core.Entity
{
    /// <summary>
    /// 树选择窗口的URL参数
    /// </summary>
    public class UsTreeSelectPara
    {
        /// <summary>
        /// 树类型
        /// </summary>
        public string ttype { get; set; }
        /// <summary>
        /// 机构/节点键
        /// </summary>
        public string okey { get; set; }
        /// <summary>
        /// 最少选择数
        /// </summary>
        public string min { get; set; }
        /// <summary>
        /// 最多选择数
        /// </summary>
        public string max { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string kmsg { get; set; }
        /// <summary>
        /// 选择方式
        /// </summary>
        public string ut { get; set; }

        /// <summary>
        /// 校正数值参数：min、max、ut 不是整数时取默认值 1、2、1；max 小于 min 时取 min
        /// </summary>
        public static void TreeSetCheck(ref UsTreeSelectPara ut)
        {
            int iMin = UsToInt(ut.min, 1);
            int iMax = UsToInt(ut.max, 2);
            if (iMax < iMin)
            {
                iMax = iMin;
            }
            ut.min = iMin.ToString();
            ut.max = iMax.ToString();
            ut.ut = UsToInt(ut.ut, 1).ToString();
        }

        private static int UsToInt(string s, int iDefault)
        {
            int i;
            if (int.TryParse(s, out i))
            {
                return i;
            }
            return iDefault;
        }
    }
}

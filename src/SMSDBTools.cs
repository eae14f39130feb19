/*
 * Manages stored SMS verification codes through one shared database tool. It checks a phone
 * number's format, limits how many codes a number can receive in a day, stores each issued code,
 * and checks a submitted code against its stored record and age. It can also mark a code as used.
 * Values placed in SQL text are first passed through UsSQLSearchBadCharV2. Results use APIResult,
 * where 0 means success and a negative value comes with a message.
 */
using System.Data;
using Us.Core.Entity;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class SMSDBTools
    {
        //基础代码服务
        static IDbTools _c = DBCacheTools.GetInstance();

        /// <summary>
        /// 验证码检查
        /// </summary>
        /// <param name="UserTel"></param>
        /// <returns></returns>
        public static APIResult UsK_SMS_UserTelCheck(string UserTel)
        {
            var c = new APIResult();
            c.result = 0;
            // Only null, empty, or a length other than 11 is rejected; the characters themselves
            // are not checked.
            if (string.IsNullOrEmpty(UserTel) || UserTel.Length != 11)
            {
                c.result = -1;
                c.msg = Resources.KRF_Tools.OBasic_InvalidPhoneNumber;
                return c;
            }

            return c;
        }
        /// <summary>
        /// 检查对应手机号是否次数已满
        /// </summary>
        /// <param name="UserTel"></param>
        /// <returns></returns>
        public static APIResult UsK_SMS_UserTelIsSend(string UserTel, int iMaxCount = 5)
        {
            var k = new APIResult();
            k.result = 0;
            // The command template is filled with the cleaned phone number and today's date in
            // year-month-day form, so the count covers the current day only.
            string strCmd = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(~-452502665 ^ 452494994);
            strCmd = string.Format(strCmd, UsSQLCharSearchBad.UsSQLSearchBadCharV2(UserTel), UsKDateTools.UsToolsGetDateNow(0, Standard.UsTools.UsDateToolsFormat.UsYmd));
            var iSendCount = _c.ExecuteSQLScalar(strCmd);
            // The limit is inclusive: with iMaxCount 5, a stored count of 4 passes and a count of
            // 5 returns -99.
            if (!(iMaxCount > iSendCount.Ext_ToInt()))
            {
                k.result = -99;
                k.msg = string.Format(Resources.KRF_Tools.OBasic_DailySMSLimitExceeded, iMaxCount.ToString());
            }

            return k;
        }

        /// <summary>
        /// 插入SMS记录
        /// </summary>
        /// <param name="UserTel"></param>
        /// <param name="SMSCode"></param>
        /// <returns></returns>
        public static APIResult UsK_SMS_Insert(string UserTel, string SMSCode)
        {
            // Stores the code against the phone number with the enable flag set; the age and use
            // checks in UsK_SMS_IsUsed depend on this row.
            var mo = new TB_SysSmsCheck()
            {
                sIsEnable = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(-1686026904 ^ -1686028138),
                sSmsCode = SMSCode,
                sUserTel = UserTel
            };
            var c = new APIResult();
            // The data layer's return value becomes the result directly, so any non-zero value is
            // reported as a failed insert.
            c.result = _c.AddByEntity(mo);
            if (c.result != 0)
            {
                c.msg = Resources.KRF_Tools.OBasic_SMSInsertionFailed;
            }
            return c;
        }

        /// <summary>
        /// 判断此验证码是否被使用了
        /// </summary>
        /// <param name="UserTel"></param>
        /// <param name="sSMSCode"></param>
        /// <returns></returns>
        public static APIResult UsK_SMS_IsUsed(string UserTel, string sSMSCode, int iMaxCount = 5)
        {
            var k = new APIResult();
            bool b = false;
            // The query is filled with the cleaned phone number and code, and only the first
            // returned row is examined.
            string strCmd = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(~-1741890173 ^ 1741881726);
            strCmd = string.Format(strCmd, UsSQLCharSearchBad.UsSQLSearchBadCharV2(UserTel), UsSQLCharSearchBad.UsSQLSearchBadCharV2(sSMSCode));
            var da = new DataTable();
            _c.ExecuteSQL(strCmd, ref da);
            if (da.Rows.Count > 0)
            {
                var d = da.Rows[0];
                // If the flag column holds the expected value, the code is treated as usable
                // unless it is too old.
                if (d[ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(unchecked(1783625134 - 668830782) ^ 1114786518)].ToString() == ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(-1819501998 ^ -1819500628))
                {
                    b = false;

                    // Here iMaxCount is compared in minutes. For example, a row created 6 minutes
                    // ago gives 6 > 5 with the default, so the code is rejected as expired.
                    if ((UsKDateTools.Now() - d[ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(unchecked(-(-1877304751)) ^ 1877296661)].Ext_IsDBNull().Ext_ToDateTime()).TotalMinutes > iMaxCount)
                    {
                        b = true;
                    }
                }
                else
                {
                    // A row whose flag does not match, or no row at all, also rejects the code.
                    b = true;
                }
            } else {
                b = true; }
            if (b)
            {
                k.result = -1;
                k.msg = Resources.KRF_Tools.OBasic_InvalidOrExpiredSMSCode;
            }

            return k;
        }

        /// <summary>
        /// 标记为已使用
        /// </summary>
        /// <param name="UserTel"></param>
        /// <param name="sSMSCode"></param>
        public static void UsK_SMS_BeUsed(string UserTel, string sSMSCode)
        {
            // The update is keyed by the same cleaned phone number and code as the lookup, so a
            // code that passed the check can be marked after use.
            string strSql = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(-177371934 ^ -177363152);
            strSql = string.Format(strSql, UsSQLCharSearchBad.UsSQLSearchBadCharV2(UserTel), UsSQLCharSearchBad.UsSQLSearchBadCharV2(sSMSCode));
            _c.ExecuteSQL(strSql);
        }
    }
}

/*
 * Turns an object into a JSON content response, and builds an APIResult's message from a caller
 * prefix, a success or failure marker and a reason chosen by the result code.
 */
using Microsoft.AspNetCore.Mvc;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KSControlTools
    {
        public static IActionResult Ok(object obj)
        {
            string json = Standard.UsTools.UsKJSONTools.SerializeObjectV3(obj);
            var maiResult = new ContentResult()
            {
                Content = json,
                ContentType = "application/json"
            };
            return maiResult;
        }

        public static APIResult UsReturnAPIResult(APIResult r, string sModeInfo)
        {
            // A result of zero counts as success. Any other code adds the failure marker and then
            // a reason: the duplicate-key resource text, the no-permission resource text, or
            // otherwise the result's own msg.
            if (r.result == 0)
            {
                sModeInfo += UsConst.sHTMLSuccessstr;
            }
            else
            {
                sModeInfo += UsConst.sHTMLFailstr;
                if (r.result == BasicEntity.KeyIDIsHave)
                {
                    sModeInfo += Resources.KRF_Tools.UsTools_PrimaryKeyExists;
                }
                else if (r.result == BasicEntity.NotPowerAdd)
                {
                    sModeInfo += Resources.KRF_Tools.UsTools_NoOperationPermission;
                }
                else
                {
                    sModeInfo += r.msg;
                }
            }
            // msg is overwritten with the built text, so the original msg survives only inside it,
            // in the fallback branch.
            r.msg = sModeInfo;
            return r;
        }
    }
}

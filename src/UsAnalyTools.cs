/*
 * Turns dashboard request parameters and DataTable query results into chart data: axis labels, a
 * legend and one value series per group. The two parameter readers pull values from the request
 * through UsURLTools, settle a date range and quote an id list. The two string builders turn the
 * parameter object into SQL condition fragments. The Run methods then build the group list, copy
 * it into the legend, append one bucket value per x-axis point to every group, and attach each
 * group's values as a series. Buckets are days or hours between the two dates, or the entries of a
 * second group list in V2 mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Us.Core.Entity;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;
using Us.Core.FrameWork.Utils;
namespace Us.Core.FrameWork.ElmeLin
{
    public class UsAnalyTools
    {

        /// <summary>
        /// Reads the request parameters into a DashboardInfo without passing them through
        /// Ext_SQLBadChar. ustype defaults to "day", and only the first five values are trimmed. A
        /// keyday parameter wins over keydate, which in turn wins over usdates and usdatee.
        /// </summary>
        public static DashboardInfo UsGetDashboardInfo()

        {
            String usdates = UsURLTools.UsGetURLParaCore("usdates", "",true);
            String usdatee = UsURLTools.UsGetURLParaCore("usdatee", "",true);
            String usegid = UsURLTools.UsGetURLParaCore("usegid", "",true);
            String ustype = UsURLTools.UsGetURLParaCore("ustype", "day",true);
            String usbig = UsURLTools.UsGetURLParaCore("usbig", "",true);
            DashboardInfo info = new DashboardInfo();
            info.usdates = usdates.Trim();
            info.usdatee = usdatee.Trim();
            info.usegid = usegid.Trim();
            info.ustype = ustype.Trim();
            info.usbig = usbig.Trim();

            info.selecttype = UsURLTools.UsGetURLParaCore("selecttype", "",true);
            info.keyid = UsURLTools.UsGetURLParaCore("keyid", "",true);
            info.keyname = UsURLTools.UsGetURLParaCore("keyname", "",true);

            String sExt = UsURLTools.UsGetURLParaCore("ext", "",true);
            info.sExt = sExt;

            // Rebuilds the id list as a quoted SQL list. Outer spaces, quotes and commas go, each
            // ',' separator becomes |, remaining quotes are doubled, and | turns back into ','.
            // Input 'a','b', gives a','b, then a|b, then 'a','b'; a lone o'x becomes 'o''x'. A
            // literal | inside an id is also treated as a separator.
            if (!string.IsNullOrEmpty(info.usegid))
            {
                info.usegid = info.usegid.Trim().Trim("',".ToArray());
                info.usegid = info.usegid.Replace("','", "|");
                info.usegid = "'" + info.usegid.Replace("'", "''").Replace("|", "','") + "'";
            }

            // A non-empty keyday sets both ends of the range to that one value.
            string keyday = UsURLTools.UsGetURLParaCore("keyday", "",true);

            keyday = keyday.Trim();
            if (!string.IsNullOrEmpty(keyday))
            {
                info.usdates = keyday;
                info.usdatee = keyday;
            }
            else
            {

                // Otherwise keydate holds start|end, and the first and last pieces become the
                // bounds. X|Y gives X to Y, a lone X gives X to X, and middle pieces are ignored.
                // If keyday and keydate are both empty, usdates and usdatee keep their own values.
                String sday = UsURLTools.UsGetURLParaCore("keydate", "",true)??"";
                sday = sday.Trim();
                if (!string.IsNullOrEmpty(sday))
                {
                    string[] usarr = sday.Split("|".ToCharArray());
                    info.usdates = usarr[0].Trim();
                    info.usdatee = usarr[usarr.Length - 1].Trim();
                }
            }
            return info;




        }


        /// <summary>
        /// Same parsing as UsGetDashboardInfo, except that ext is not read and most values pass
        /// through UsKExten.Ext_SQLBadChar. usegid and keyname skip that call; usegid is quoted by
        /// the block below instead. keydate is split first, and each chosen end is passed through
        /// the call separately.
        /// </summary>
        public static Us_DashboardInfo_Para Us_DashboardInfo_Get_Para()

        {
            string usdates = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("usdates", "", true));
            string usdatee = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("usdatee", "", true));
            string usegid = UsURLTools.UsGetURLParaCore("usegid", "", true);
            string ustype = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("ustype", "day", true));
            string usbig = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("usbig", "", true));
            Us_DashboardInfo_Para info = new Us_DashboardInfo_Para();
            info.usdates = usdates.Trim();
            info.usdatee = usdatee.Trim();
            info.usegid = usegid.Trim();
            info.ustype = ustype.Trim();
            info.usbig = usbig.Trim();

            info.selecttype = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("selecttype", "", true));
            info.keyid = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("keyid", "", true));
            info.keyname = UsURLTools.UsGetURLParaCore("keyname", "", true);

            if (!string.IsNullOrEmpty(info.usegid))
            {
                info.usegid = info.usegid.Trim().Trim("',".ToArray());
                info.usegid = info.usegid.Replace("','", "|");
                info.usegid = "'" + info.usegid.Replace("'", "''").Replace("|", "','") + "'";
            }

            string keyday = UsKExten.Ext_SQLBadChar(UsURLTools.UsGetURLParaCore("keyday", "", true));

            keyday = keyday.Trim();
            if (!string.IsNullOrEmpty(keyday))
            {
                info.usdates = keyday;
                info.usdatee = keyday;
            }
            else
            {

                string sday = UsURLTools.UsGetURLParaCore("keydate", "", true) ?? "";
                sday = sday.Trim();
                if (!string.IsNullOrEmpty(sday))
                {
                    string[] usarr = sday.Split("|".ToCharArray());
                    info.usdates = UsKExten.Ext_SQLBadChar(usarr[0].Trim());
                    info.usdatee = UsKExten.Ext_SQLBadChar(usarr[usarr.Length - 1].Trim());
                }
            }
            // Whichever source the dates came from, any pair of adjacent single quotes is removed
            // from both bounds and the result is trimmed again.
            info.usdates = info.usdates.Trim().Replace("''", "").Trim();
            info.usdatee = info.usdatee.Trim().Replace("''", "").Trim();

            return info;
        }


        /// <summary>
        /// Creates one group per DataTable row, in row order, taking k from the keyvalue column and
        /// v from the keyname column, so the table needs both columns. Later steps append one value
        /// per x-axis point to each group's add list.
        /// </summary>
        public static List<Us_Dashboard_Group> UsAnaly_Group_Create(DataTable dtlist)
        {
            List<Us_Dashboard_Group> list = new List<Us_Dashboard_Group>();
            for (int i = 0; i < dtlist.Rows.Count; i++)
            {
                DataRow row = dtlist.Rows[i];
                Us_Dashboard_Group item = new Us_Dashboard_Group() { k = row["keyvalue"].Ext_IsDBNull(), v = row["keyname"].Ext_IsDBNull() };
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Sentinel id meaning all ids: when usegid holds only this value, Us_Dash_EGID_Combine
        /// returns no id filter.
        /// </summary>
        public static string UsEGIDALL = "undefine_all_EGID";
        /// <summary>
        /// Appends each group's k to keyid and v to legend in list order, so legend entry i names
        /// the series that UsAnaly_Group_Combine later builds from group i. It changes and returns
        /// the same dDashboard instance.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Legend_Create(List<Us_Dashboard_Group> listgroup, Us_Dashboard_Info dDashboard)
        {
            for (int i = 0; i < listgroup.Count; i++)
            {
                Us_Dashboard_Group row = listgroup[i];
                dDashboard.keyid.Add(row.k);
                dDashboard.legend.Add(row.v);
            }
            return dDashboard;
        }

        /// <summary>
        /// Fills the x axis and each group's add list, then turns the groups into series. The count
        /// of whole days between the bounds picks the mode: a positive span buckets by day on the
        /// yyyyMMdd column, and zero or a negative span buckets by hour on the HHmmss column. Each
        /// bucket filter also requires keyvalue to equal the group's k, and the bucket value comes
        /// from UsAnaly_Dashboard_GetCount. A group list passed in twice gets its values appended
        /// twice.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Data(Us_DashboardInfo_Para entity, DataTable dtDetail, List<Us_Dashboard_Group> listgroup, Us_Dashboard_Info Dashboard, Us_Dashboard_config config)
        {
            int idiffer = 0;
            DateTime dt1 = entity.usdates.Ext_ToDateTime();
            DateTime dt2 = entity.usdatee.Ext_ToDateTime();
            idiffer = (dt2 - dt1).Days;
            if (idiffer > 0)
            {
                //日期
                int ihs = 1;
                //折线图太密了
                if (idiffer > Us_Dashboard_Setting.iMaxDay)
                {
                    // Above iMaxDay days the step widens to ceil(idiffer / iHSDay) days. For
                    // example, a 95-day span with an iHSDay of 30 gives ceil(3.17) = 4.
                    ihs = (Int32)Math.Ceiling(Convert.ToDecimal(idiffer * 1.0 / Us_Dashboard_Setting.iHSDay));
                }
                //得到每天
                for (DateTime d = dt1; d <= dt2; d = d.AddDays(ihs))
                {
                    // Each point gets a display label in MM_dd format and a key in the config's
                    // xaxiskey_day format, both taken from the bucket's first day.
                    Dashboard.xaxis.Add(d.ToString(Us_Dashboard_Setting.MM_dd));
                    Dashboard.xaxiskey.Add(d.ToString(config.xaxiskey_day));
                    for (int i = 0; i < listgroup.Count; i++)
                    {
                        Us_Dashboard_Group info = listgroup[i];
                        DateTime d2 = d.AddDays(ihs);
                        // The bucket covers [d, d + step) through string comparison, which follows
                        // date order only if the column and format are fixed width with the
                        // largest unit first. When the step does not divide the span, the last
                        // bucket reaches past the end date, so any later rows in dtDetail are
                        // counted there.
                        string ssql = "yyyyMMdd>='" + d.ToString(Us_Dashboard_Setting.yyyyMMdd) + "' and yyyyMMdd<'" + d2.ToString(Us_Dashboard_Setting.yyyyMMdd) + "' and keyvalue='" + info.k + "'";
                        DataRow[] rows = dtDetail.Select(ssql);
                        listgroup[i].add.Add(UsAnaly_Dashboard_GetCount(rows, config));
                    }
                }
                Dashboard = UsAnaly_Group_Combine(listgroup, Dashboard);
                return Dashboard;
            }
            else
            {
                //小时

                int ihs = 1;
                // Hour mode runs from the start to one day after the end, inclusive. With both
                // bounds at midnight of the same day this gives 25 points, 00:00 to 24:00. Only
                // the time column is compared, so rows from different days share hour buckets.
                DateTime d2 = dt2.AddDays(1);
                for (DateTime d = dt1; d <= d2; d = d.AddHours(ihs))
                {
                    string xkey = d.ToString(Us_Dashboard_Setting.HH_mm);
                    // Midnight is labelled 00:00 only while the axis is empty; a later midnight,
                    // the end of the day, becomes 24:00 so the labels stay in order.
                    if (xkey == "00:00")
                    {
                        if (Dashboard.xaxis.Count > 0)
                        {
                            xkey = "24:00";
                        }
                        Dashboard.xaxis.Add(xkey);
                        Dashboard.xaxiskey.Add(xkey);

                    }


                    else
                    {
                        Dashboard.xaxis.Add(xkey);
                        Dashboard.xaxiskey.Add(xkey);
                    }
                    for (int i = 0; i < listgroup.Count; i++)
                    {

                        Us_Dashboard_Group info = listgroup[i];
                        DateTime d2a = d.AddHours(ihs);
                        // An upper bound at midnight becomes 24:00:00 so the 23:00 bucket takes
                        // every time after 23:00:00, which a bound of 00:00:00 would exclude.
                        string nkey = d2a.ToString(Us_Dashboard_Setting.HHmmss);
                        if (nkey == "00:00:00")
                        {
                            nkey = "24:00:00";
                        }
                        // The 24:00 point starts at 24:00:00 and ends at the next point's
                        // 01:00:00, so its range matches no row and it carries the empty-bucket
                        // value from UsAnaly_Dashboard_GetCount.
                        string ssql = "HHmmss>='" + (xkey == "24:00" ? "24:00:00" : d.ToString(Us_Dashboard_Setting.HHmmss)) + "' and HHmmss<'" + nkey + "' and keyvalue='" + info.k + "'";
                        DataRow[] rows = dtDetail.Select(ssql);
                        listgroup[i].add.Add(UsAnaly_Dashboard_GetCount(rows, config));
                    }
                }
                Dashboard = UsAnaly_Group_Combine(listgroup, Dashboard);
                return Dashboard;
            }
        }

        /// <summary>
        /// Adds one series per group, in group order, named by v and using the group's add list as
        /// its data, so series i lines up with legend entry i.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Group_Combine(List<Us_Dashboard_Group> listgroup, Us_Dashboard_Info Dashboard)
        {
            for (int i = 0; i < listgroup.Count; i++)
            {
                Us_Dashboard_Info_seriesItem item = new Us_Dashboard_Info_seriesItem() { name = listgroup[i].v, data = listgroup[i].add };
                Dashboard.series.Add(item);
            }
            return Dashboard;
        }

        /// <summary>
        /// Reduces a bucket's rows to one value according to config.dtype, and Count returns the
        /// row count as an int. Sum and Avg add the ii column as doubles and return a string
        /// formatted with config.vfloat. For ii values 1, 2 and 4 the sum is 7 and the average 7 /
        /// 3 = 2.333..., which a vfloat of 0.00 shows as 2.33. Sum over no rows gives a formatted
        /// zero, while Avg over no rows and any other dtype give the int 0.
        /// </summary>
        public static object UsAnaly_Dashboard_GetCount(DataRow[] drs, Us_Dashboard_config config)
        {
            object vall;
            if (config.dtype == Us_Dashboard_config_Method.Count)
            {
                vall = (int)drs.Length;
            }

            else if (config.dtype == Us_Dashboard_config_Method.Sum || config.dtype == Us_Dashboard_config_Method.Avg)
            {
                double dcc = 0;
                {
                    double dci = 0;
                    for (int i = 0; i < drs.Length; i++)
                    {
                        dci = drs[i]["ii"].Ext_IsDBNull().Ext_ToDouble();
                        dcc += dci;
                    }


                    vall = dcc.ToString(config.vfloat);
                    if (config.dtype == Us_Dashboard_config_Method.Avg)
                    {
                        int dcd = drs.Length;
                        if (dcd > 0)
                        {
                            vall = (dcc / dcd).ToString(config.vfloat);
                        }
                        else
                        {
                            vall = 0;
                        }

                    }
                }
            }
            else
            {
                vall = 0;
            }
            return vall;
        }

        /// <summary>
        /// Uses a new Us_Dashboard_config, so the counting method and formats come from its
        /// defaults.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Date_Run(Us_DashboardInfo_Para entity, DataTable dtGroup, DataTable dtDetail)
        {
            Us_Dashboard_config config = new Us_Dashboard_config();
            return UsAnaly_Dashboard_Date_Run(entity, dtGroup, dtDetail, config);
        }
        /// <summary>
        /// Same defaulting, for callers that already hold a group list.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Date_Run(Us_DashboardInfo_Para entity, List<Us_Dashboard_Group> listgroup, DataTable dtDetail)
        {
            Us_Dashboard_config config = new Us_Dashboard_config();
            return UsAnaly_Dashboard_Date_Run(entity, listgroup, dtDetail, config);
        }
        /// <summary>
        /// Builds the groups from dtGroup, then the legend, then the data, in that order because
        /// the data step appends to the same groups the legend was read from. Any exception is
        /// logged and the partly built result is returned. Legend and axis entries added before the
        /// failure stay, since those steps change dDashboard in place, while series are only
        /// attached at the end.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Date_Run(Us_DashboardInfo_Para entity, DataTable dtGroup, DataTable dtDetail, Us_Dashboard_config config)
        {
            Us_Dashboard_Info dDashboard = new Us_Dashboard_Info();
            try
            {
                List<Us_Dashboard_Group> listgroup = UsAnaly_Group_Create(dtGroup);
                dDashboard = UsAnaly_Legend_Create(listgroup, dDashboard);
                dDashboard = UsAnaly_Dashboard_Data(entity, dtDetail, listgroup, dDashboard, config);
            }
            catch (Exception ex)
            {
                UsKFileLogTools.AddLog(MethodBase.GetCurrentMethod().Name, ex, LogType.Error);
            }
            return dDashboard;
        }


        /// <summary>
        /// Same as the overload above, but uses the caller's group list, whose add lists receive
        /// the values.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Date_Run(Us_DashboardInfo_Para entity, List<Us_Dashboard_Group> listgroup, DataTable dtDetail, Us_Dashboard_config config)
        {
            Us_Dashboard_Info dDashboard = new Us_Dashboard_Info();
            try
            {
                dDashboard = UsAnaly_Legend_Create(listgroup, dDashboard);
                dDashboard = UsAnaly_Dashboard_Data(entity, dtDetail, listgroup, dDashboard, config);
            }
            catch (Exception ex)
            {
                UsKFileLogTools.AddLog(MethodBase.GetCurrentMethod().Name, ex, LogType.Error);
            }
            return dDashboard;
        }

        //传统模式
        public static Us_Dashboard_Info UsAnaly_Dashboard_Run_V2(Us_DashboardInfo_Para entity, List<Us_Dashboard_Group> listgroup, List<Us_Dashboard_Group> listgroup2, DataTable dtDetail)
        {
            // Uses a default Us_Dashboard_config.
            Us_Dashboard_config config = new Us_Dashboard_config();
            return UsAnaly_Dashboard_Run_V2(entity, listgroup, listgroup2, dtDetail, config);
        }
        /// <summary>
        /// listgroup supplies the legend and the series, and listgroup2 supplies the x axis. Errors
        /// are logged and the partial result returned, as in date mode.
        /// </summary>
        public static Us_Dashboard_Info UsAnaly_Dashboard_Run_V2(Us_DashboardInfo_Para entity, List<Us_Dashboard_Group> listgroup, List<Us_Dashboard_Group> listgroup2, DataTable dtDetail, Us_Dashboard_config config)
        {
            Us_Dashboard_Info dDashboard = new Us_Dashboard_Info();
            try
            {
                dDashboard = UsAnaly_Legend_Create(listgroup, dDashboard);
                dDashboard = UsAnaly_Dashboard_Data2(entity, dtDetail, listgroup, listgroup2, dDashboard, config);
            }
            catch (Exception ex)
            {
                UsKFileLogTools.AddLog(MethodBase.GetCurrentMethod().Name, ex, LogType.Error);
            }
            return dDashboard;
        }
        /// <summary>
        /// Builds a category-by-group grid. Each listgroup2 entry is one x point, labelled by its v
        /// and keyed by its k. Each listgroup entry gets one value per point, from the rows whose
        /// keyvalue2 equals the point's k and whose keyvalue equals the group's k.
        /// </summary>
        static Us_Dashboard_Info UsAnaly_Dashboard_Data2(Us_DashboardInfo_Para entity, DataTable dtDetail, List<Us_Dashboard_Group> listgroup, List<Us_Dashboard_Group> listgroup2, Us_Dashboard_Info Dashboard, Us_Dashboard_config config)
        {
            //传统提取数据
            for (int i2 = 0; i2 < listgroup2.Count; i2++)
            {
                Us_Dashboard_Group info = listgroup2[i2];
                Dashboard.xaxis.Add(info.v);
                Dashboard.xaxiskey.Add(info.k);


                for (int i = 0; i < listgroup.Count; i++)
                {
                    Us_Dashboard_Group info1 = listgroup[i];

                    string ssql = "keyvalue2='" + info.k + "' and keyvalue='" + info1.k + "'";
                    DataRow[] rows = dtDetail.Select(ssql);
                    listgroup[i].add.Add(UsAnaly_Dashboard_GetCount(rows, config));
                }

            }
            Dashboard = UsAnaly_Group_Combine(listgroup, Dashboard);
            return Dashboard;
        }

        /// <summary>
        /// Joins the two bounds with " and " and adds no quoting, so bounds X and Y give "X and Y".
        /// The caller supplies the column and any quotes.
        /// </summary>
        public static string Us_Dash_Date_Combine(Us_DashboardInfo_Para entity)
        {
            string SQLWHERE = entity.usdates + " and " + entity.usdatee;
            return SQLWHERE;
        }
        /// <summary>
        /// Builds an id filter fragment from usegid. An empty value gives and EGID = '-1', the
        /// all-ids sentinel gives an empty string, and anything else gives and EGID in (...) with
        /// the quoted list used as is. With the default Key, 'a','b' gives and EGID in ('a','b').
        /// </summary>
        public static string Us_Dash_EGID_Combine(Us_DashboardInfo_Para entity, string Key = "EGID")
        {
            string usegid = "";
            string EGIDAll = UsAnalyTools.UsEGIDALL;
            if (!string.IsNullOrEmpty(entity.usegid))
            {
                // Only the outer quotes are trimmed, so the sentinel matches only when it is the
                // sole id. A list that holds it alongside other ids still becomes an in filter.
                if (entity.usegid.Trim('\'') != EGIDAll)
                {
                    usegid = "and " + Key + " in (" + entity.usegid + ")";
                }
            }
            else
            {
                usegid = "and " + Key + " = '-1'";
            }
            return usegid;

        }



    }
}

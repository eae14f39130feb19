/*
 * Tests the UsAnalyTools dashboard helpers in three areas. They read dashboard parameters from a
 * request query string, build chart data (keys, legend, axis labels, axis keys, series) from a
 * group table and a detail table, and build SQL filter fragments. InRequest puts a temporary
 * service provider holding an HTTP context accessor into the static UsServiceLocator so the
 * parsers can see the query string, then restores the previous provider. Small builders create
 * tables whose columns are all strings. The date-run tests cover a daily range, a range longer
 * than the day limit (stepped), and a single day (hourly). RunV2 uses a second group as the x
 * axis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Us.Core.Entity;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>Dashboard analytics (issue 8): UsAnalyTools.</summary>
    public class DashboardTests
    {
        /// <summary>Runs call inside a request with that query string, as a host would (IHttpContextAccessor via UsServiceLocator).</summary>
        static T InRequest<T>(string query, Func<T> call)
        {
            // The locator is static and shared by every test, so the previous provider is saved
            // here and put back in the finally block.
            IServiceProvider old = UsServiceLocator.Instance;
            ServiceProvider services = new ServiceCollection().AddHttpContextAccessor().BuildServiceProvider();
            IHttpContextAccessor accessor = services.GetRequiredService<IHttpContextAccessor>();
            DefaultHttpContext ctx = new DefaultHttpContext();
            // QueryString requires the leading "?".
            ctx.Request.QueryString = new QueryString("?" + query);
            accessor.HttpContext = ctx;
            UsServiceLocator.Instance = services;
            // The finally block clears the context and restores the locator even if the call
            // throws.
            try { return call(); }
            finally { accessor.HttpContext = null; UsServiceLocator.Instance = old; }
        }

        /// <summary>
        /// Escaping carries quotes, commas and the pipe in test values through to the parser as
        /// literal characters.
        /// </summary>
        static string Q(string s) => Uri.EscapeDataString(s);

        static DataTable Groups() => Table(new[] { "keyvalue", "keyname" }, new[] { "g1", "Group 1" }, new[] { "g2", "Group 2" });

        /// <summary>
        /// Reads the flat list as key/name pairs, so ("g1","Group 1","g2","Group 2") gives two
        /// groups. Because kv.Length / 2 uses integer division, an odd trailing item is dropped.
        /// </summary>
        static List<Us_Dashboard_Group> GroupList(params string[] kv) =>
            Enumerable.Range(0, kv.Length / 2).Select(i => new Us_Dashboard_Group { k = kv[2 * i], v = kv[2 * i + 1] }).ToList();

        /// <summary>
        /// Columns.Add(string) creates string-typed columns, so every cell holds text, including
        /// the numeric ii values.
        /// </summary>
        static DataTable Table(string[] columns, params string[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns) dt.Columns.Add(c);
            foreach (string[] r in rows) dt.Rows.Add(r);
            return dt;
        }

        /// <summary>Detail rows: keyvalue, yyyyMMdd ("yyyy-MM-dd"), HHmmss ("HH:mm:ss"), ii.</summary>
        static DataTable Detail(params string[][] rows) => Table(new[] { "keyvalue", "yyyyMMdd", "HHmmss", "ii" }, rows);

        static Us_DashboardInfo_Para Days(string s, string e) => new Us_DashboardInfo_Para { usdates = s, usdatee = e };

        [Fact]
        public void DashboardParameters_FromUrl_KeydayKeydateQuotingAndCleaning()
        {
            // A keydate of "a | b" replaces usdates and usdatee with its two halves and sets
            // ustype to "day". The trailing comma in "'e1'," is stripped, and ext is read into
            // sExt.
            DashboardInfo info = InRequest("usdates=2024-01-01&usdatee=2024-01-09&usegid=" + Q("'e1',") + "&keydate=" + Q("2024-02-01 | 2024-02-03") + "&ext=x&keyid=k1",
                UsAnalyTools.UsGetDashboardInfo);
            Assert.Equal(("2024-02-01", "2024-02-03", "'e1'", "day", "x", "k1"), (info.usdates, info.usdatee, info.usegid, info.ustype, info.sExt, info.keyid));

            // The stray quote after the start date is dropped. An unquoted usegid is wrapped in
            // quotes and its inner quote doubled ("e'1" becomes "'e''1'"). keyid has its quote
            // doubled but is not wrapped, keyname is kept as given, and a missing usdatee becomes
            // "".
            Us_DashboardInfo_Para p = InRequest("usdates=" + Q("2024-01-01'") + "&usegid=" + Q("e'1") + "&keyid=" + Q("k'1") + "&keyname=" + Q("n'1") + "&ustype=month",
                UsAnalyTools.Us_DashboardInfo_Get_Para);
            Assert.Equal(("2024-01-01", "", "'e''1'", "k''1", "n'1", "month"), (p.usdates, p.usdatee, p.usegid, p.keyid, p.keyname, p.ustype));

            // keyday sets both start and end to that day, with its stray quote removed, and here
            // it wins over keydate. A missing usegid gives "".
            p = InRequest("keyday=" + Q("2024-03-05'") + "&keydate=" + Q("2024-02-01|2024-02-03"), UsAnalyTools.Us_DashboardInfo_Get_Para);
            Assert.Equal(("2024-03-05", "2024-03-05", ""), (p.usdates, p.usdatee, p.usegid));
        }

        [Fact]
        public void DateRun_DayRange_GivesLegendKeysAndOneCountSumOrAveragePerDay()
        {
            // The 2023-12-31 and 2024-01-04 rows fall outside the range and count nowhere. The
            // 23:59:59 row still belongs to 01-03.
            DataTable detail = Detail(
                new[] { "g1", "2024-01-01", "08:00:00", "1" }, new[] { "g1", "2024-01-01", "09:00:00", "2" },
                new[] { "g1", "2024-01-03", "23:59:59", "4" }, new[] { "g2", "2024-01-02", "10:00:00", "5" },
                new[] { "g2", "2023-12-31", "10:00:00", "100" }, new[] { "g2", "2024-01-04", "00:00:00", "100" });

            // With no config, rows are counted as integers: g1 has two rows on 01-01, none on
            // 01-02 and one on 01-03, giving 2, 0, 1.
            Us_Dashboard_Info d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-01-03"), Groups(), detail);
            Assert.Equal(new[] { "g1", "g2" }, d.keyid);
            Assert.Equal(new[] { "Group 1", "Group 2" }, d.legend);
            // Labels drop the year (MM-dd), while the keys keep the full date.
            Assert.Equal(new[] { "01-01", "01-02", "01-03" }, d.xaxis);
            Assert.Equal(new[] { "2024-01-01", "2024-01-02", "2024-01-03" }, d.xaxiskey);
            Assert.Equal(new[] { "Group 1", "Group 2" }, d.series.Select(s => s.name));
            Assert.Equal(new object[] { 2, 0, 1 }, d.series[0].data);
            Assert.Equal(new object[] { 0, 1, 0 }, d.series[1].data);

            // Sum adds the ii values and formats them to two decimals: 1 + 2 = "3.00" on 01-01,
            // and a day without rows still gives "0.00". Passing only g1 limits the output to one
            // series.
            d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-01-03"), GroupList("g1", "Group 1"), detail,
                new Us_Dashboard_config { dtype = Us_Dashboard_config_Method.Sum });
            Assert.Equal(new object[] { "3.00", "0.00", "4.00" }, d.series[0].data);

            // With vfloat "0.0", Avg gives (1 + 2) / 2 = "1.5" and "4.0". A day without rows stays
            // the integer 0 rather than a formatted string. xaxiskey_day reformats the keys as
            // yyyyMMdd.
            d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-01-03"), GroupList("g1", "Group 1"), detail,
                new Us_Dashboard_config { dtype = Us_Dashboard_config_Method.Avg, vfloat = "0.0", xaxiskey_day = "yyyyMMdd" });
            Assert.Equal(new object[] { "1.5", 0, "4.0" }, d.series[0].data);
            Assert.Equal("20240103", d.xaxiskey[2]);
        }

        [Fact]
        public void DateRun_PastMaxDays_StepsDaysSoAboutIHSDayPointsRemain()
        {
            // 31 days (= iMaxDay) still give one point a day.
            Us_Dashboard_Info d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-02-01"), Groups(), Detail());
            // The end date is included, so this span gives 32 labels.
            Assert.Equal(32, d.xaxis.Count);

            // 60 days: step = ceil(60 / iHSDay) = 2 days, each point counting its two days.
            DataTable detail = Detail(new[] { "g1", "2024-01-02", "12:00:00", "1" }, new[] { "g1", "2024-01-03", "12:00:00", "1" },
                new[] { "g1", "2024-01-04", "12:00:00", "1" }, new[] { "g1", "2024-03-01", "12:00:00", "1" });
            d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-03-01"), Groups(), detail);
            // In leap year 2024, 01-01 plus thirty 2-day steps lands exactly on 03-01, which gives
            // 31 points.
            Assert.Equal(31, d.xaxis.Count);
            Assert.Equal(new[] { "01-01", "01-03", "01-05" }, d.xaxis.Take(3));
            Assert.Equal("03-01", d.xaxis.Last());
            // The 01-01 point covers 01-01 and 01-02, which holds one row. The 01-03 point covers
            // 01-03 and 01-04, which holds two rows. The 01-05 point has no rows.
            Assert.Equal(new object[] { 1, 2, 0 }, d.series[0].data.Take(3));
            Assert.Equal(1, d.series[0].data.Last());
        }

        [Fact]
        public void DateRun_SingleDay_GivesHourlyValuesEndingAt2400()
        {
            DataTable detail = Detail(new[] { "g1", "2024-01-01", "00:30:00", "1" }, new[] { "g1", "2024-01-01", "12:00:00", "1" },
                new[] { "g1", "2024-01-01", "23:59:59", "1" }, new[] { "g2", "2024-01-01", "01:00:00", "1" });
            // Equal start and end dates switch the run to hourly slots, with 25 labels from 00:00
            // to 24:00. The keys match the labels.
            Us_Dashboard_Info d = UsAnalyTools.UsAnaly_Dashboard_Date_Run(Days("2024-01-01", "2024-01-01"), Groups(), detail);

            Assert.Equal(Enumerable.Range(0, 25).Select(h => h.ToString("00") + ":00"), d.xaxis);
            Assert.Equal(d.xaxis, d.xaxiskey);
            object[] g1 = Enumerable.Repeat((object)0, 25).ToArray();
            // Each row counts in the slot of its hour: 00:30 in slot 0, 12:00 in slot 12, 23:59:59
            // in slot 23. The 24:00 slot therefore stays 0 here.
            g1[0] = 1; g1[12] = 1; g1[23] = 1;
            Assert.Equal(g1, d.series[0].data);
            object[] g2 = Enumerable.Repeat((object)0, 25).ToArray();
            g2[1] = 1;
            Assert.Equal(g2, d.series[1].data);
        }

        [Fact]
        public void RunV2_TwoGroups_SecondGroupIsTheXAxis()
        {
            // keyvalue picks the series and keyvalue2 picks the x-axis point. m3 is not among the
            // x groups, so g2's m3 row counts nowhere.
            DataTable detail = Table(new[] { "keyvalue", "keyvalue2", "ii" },
                new[] { "g1", "m1", "1" }, new[] { "g1", "m1", "2" }, new[] { "g1", "m2", "3" }, new[] { "g2", "m2", "4" }, new[] { "g2", "m3", "5" });

            Us_Dashboard_Info d = UsAnalyTools.UsAnaly_Dashboard_Run_V2(new Us_DashboardInfo_Para(),
                GroupList("g1", "Group 1", "g2", "Group 2"), GroupList("m1", "Mon", "m2", "Tue"), detail);
            Assert.Equal(new[] { "Group 1", "Group 2" }, d.legend);
            Assert.Equal(new[] { "Mon", "Tue" }, d.xaxis);
            Assert.Equal(new[] { "m1", "m2" }, d.xaxiskey);
            // The counts per pair are: g1/m1 two rows, g1/m2 one row, g2/m1 none, g2/m2 one row.
            Assert.Equal(new object[] { 2, 1 }, d.series[0].data);
            Assert.Equal(new object[] { 0, 1 }, d.series[1].data);

            d = UsAnalyTools.UsAnaly_Dashboard_Run_V2(new Us_DashboardInfo_Para(), GroupList("g1", "Group 1"), GroupList("m1", "Mon", "m2", "Tue"), detail,
                new Us_Dashboard_config { dtype = Us_Dashboard_config_Method.Sum });
            // Sum for g1 gives m1 = 1 + 2 and m2 = 3, both formatted as "3.00".
            Assert.Equal(new object[] { "3.00", "3.00" }, d.series[0].data);

            // A detail table without keyvalue2 is logged, not thrown: the legend stays, no series.
            d = UsAnalyTools.UsAnaly_Dashboard_Run_V2(new Us_DashboardInfo_Para(), GroupList("g1", "Group 1"), GroupList("m1", "Mon"), Detail());
            Assert.Equal(new[] { "Group 1" }, d.legend);
            Assert.Empty(d.series);
        }

        [Fact]
        public void Combine_DatesAndGroups_AllListOrNone()
        {
            // The start and end dates are joined with " and ".
            Assert.Equal("2024-01-01 and 2024-01-05", UsAnalyTools.Us_Dash_Date_Combine(Days("2024-01-01", "2024-01-05")));

            Assert.Equal("", UsAnalyTools.Us_Dash_EGID_Combine(new Us_DashboardInfo_Para { usegid = UsAnalyTools.UsEGIDALL }));
            Assert.Equal("and EGID in ('a','b')", UsAnalyTools.Us_Dash_EGID_Combine(new Us_DashboardInfo_Para { usegid = "'a','b'" }));
            Assert.Equal("and sOrg in ('a')", UsAnalyTools.Us_Dash_EGID_Combine(new Us_DashboardInfo_Para { usegid = "'a'" }, "sOrg"));
            // An empty list gives a fixed EGID = '-1' condition instead of an empty IN list. A
            // named column replaces EGID, as the sOrg case shows.
            Assert.Equal("and EGID = '-1'", UsAnalyTools.Us_Dash_EGID_Combine(new Us_DashboardInfo_Para { usegid = "" }));
            // From the request: a quoted list keeps its ids apart, and the all marker (quoted by the parse) filters nothing.
            Assert.Equal("and EGID in ('a','b')", UsAnalyTools.Us_Dash_EGID_Combine(InRequest("usegid=" + Q("'a','b'"), UsAnalyTools.Us_DashboardInfo_Get_Para)));
            Assert.Equal("", UsAnalyTools.Us_Dash_EGID_Combine(InRequest("usegid=" + UsAnalyTools.UsEGIDALL, UsAnalyTools.Us_DashboardInfo_Get_Para)));
        }
    }
}

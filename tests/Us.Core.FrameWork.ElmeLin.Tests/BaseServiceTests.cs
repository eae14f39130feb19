/*
 * Exercises the base service that a caller's class inherits, the SSO login-link builder, the SQL
 * helper tools and the import resolver, all against the SQLite test database. Tests that touch a
 * table rebuild bst_order through NewServiceWithOrders, which resets it to four fixed rows, and
 * read the outcome back with Ids. Each such test therefore starts from the same data whatever
 * order the tests run in. The delete, sort and dictionary tests drive the service's own methods
 * and compare result codes and message constants. The SSO test shows that provider changes become
 * visible only after an explicit cache refresh.
 */
using System.Collections.Generic;
using System.Data;
using Us.Core.Entity;
using Us.Core.FrameWork.ElmeLin;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    public class BaseServiceTests
    {
        /// <summary>A caller's own service, as an application derives it from the base.</summary>
        private class OrderService : OBaseService { }

        /// <summary>A caller's entity: the class name is the table name.</summary>
        private class bst_order { public int iID { get; set; } public string sName { get; set; } }

        /// <summary>
        /// Switches the library to SQLite and resets bst_order to ids 1 to 4; rows 3 and 4 share
        /// the name 'c' so that name-keyed and filtered deletes can tell rows apart, and the DELETE
        /// before the INSERT keeps rows left by an earlier test from colliding on the primary key.
        /// </summary>
        private static OrderService NewServiceWithOrders()
        {
            TestDb.UseSqlite();
            var svc = new OrderService();
            IDbTools db = svc.UsGetDBTools();
            db.ExecuteSQL("CREATE TABLE IF NOT EXISTS bst_order (iID INTEGER PRIMARY KEY, sName varchar(20))");
            db.ExecuteSQL("DELETE FROM bst_order");
            db.ExecuteSQL("INSERT INTO bst_order VALUES (1,'a'),(2,'b'),(3,'c'),(4,'c')");
            return svc;
        }

        /// <summary>
        /// Returns the remaining ids in ascending order, comma-joined (for example "3,4"), or an
        /// empty string when no row is left, which lets the delete test see the effect of each
        /// step.
        /// </summary>
        private static string Ids(IDbTools db)
        {
            DataTable dt = null;
            db.ExecuteSQL("SELECT iID FROM bst_order ORDER BY iID", ref dt);
            var ids = new List<string>();
            foreach (DataRow r in dt.Rows) ids.Add(r[0].ToString());
            return string.Join(",", ids);
        }

        [Fact]
        public void SsoLogin_EnabledProvidersBecomeDesktopAndH5Buttons()
        {
            TestDb.UseSqlite();
            IDbTools db = DBCacheTools.GetInstance();
            // Empties the provider table and refreshes the cache, so the first call sees no
            // providers and reports result 1.
            db.ExecuteSQL("DELETE FROM TB_SysSSO_config");
            KIOPSSoConfigTools.CacheUpdate();
            Assert.Equal(1, KIOPSSoLoginTools.Login_GetLink(false, "").result);

            // Two keys differ only in case and QQ is disabled: the cache keys come out
            // lower-cased, so the duplicate collapses into one wecom entry, and the disabled
            // provider stays in the cache but gets no button.
            db.ExecuteSQL("INSERT INTO TB_SysSSO_config (SCKey,SCName,SCShort,URL_login,USIcon,iSEnable) VALUES " +
                "('WeCom','企业微信','wecom','https://sso.test/login?app=1','i-wecom',1)," +
                "('wecom','重复','dup','https://dup.test/?a=1','i-dup',1)," +
                "('QQ','QQ号','qq','https://qq.test/?a=1','i-qq',0)");
            Assert.Equal(1, KIOPSSoLoginTools.Login_GetLink(false, "").result); // cached until CacheUpdate
            KIOPSSoConfigTools.CacheUpdate();
            Assert.Equal(new[] { "qq", "wecom" }, new SortedSet<string>(KIOPSSoConfigTools.GetCache().Keys));

            APIResult pc = KIOPSSoLoginTools.Login_GetLink(false, "/home?a=1");
            // The return path is URL-encoded and joined with & because the login URL already
            // carries a query, giving _goToURL=%2Fhome%3Fa%3D1.
            string url = "https://sso.test/login?app=1&_goToURL=%2Fhome%3Fa%3D1";
            Assert.Equal(0, pc.result);
            Assert.Equal("企业微信", Assert.Single((List<SSOConfig_Item>)pc.data).scname);
            Assert.StartsWith("<div class=\"row\"><a ", pc.msg);
            Assert.Contains("onclick=\"linkGo('" + url + "', 'wecom', 'i-wecom', '企业微信');return false\"  href=\"" + url + "\">" +
                "<svg class=\"kialogo\">i-wecom</svg> 企业微信 登录 </a></div>", pc.msg);
            Assert.DoesNotContain("重复", pc.msg);
            Assert.DoesNotContain("QQ号", pc.msg);

            // The H5 variant renders a form-group paragraph with CRLF and adds pcode, icon and
            // scname to the link's query instead of an onclick handler.
            APIResult h5 = KIOPSSoLoginTools.Login_GetLink(true, "");
            Assert.StartsWith("<p class=\"form-group\">\r\n<a class=\"submit ah button-C-F mt-10\" href=\"https://sso.test/login?app=1", h5.msg);
            Assert.EndsWith("/login?app=1&pcode=wecom&icon=i-wecom&scname=企业微信\">" +
                "<svg class=\"kialogo\">i-wecom</svg><span class=\"fmtxt20\">企业微信登录</span></a></p>", h5.msg);
        }

        [Fact]
        public void BaseService_DeleteRemovesRowsAndCheckRefusesWhileARowIsThere()
        {
            OrderService svc = NewServiceWithOrders();
            IDbTools db = svc.UsGetDBTools();
            // A check-only request (isdel "0") deletes nothing: it returns -1 with the
            // cannot-delete message while a row with that id exists, and 0 otherwise.
            dto_entity_delete Check(string id) => new dto_entity_delete { entity = new bst_order(), id = id, isdel = "0", key = "iID" };

            APIResult r = svc.DeleteByEntity_V5(Check("1"));
            Assert.Equal(-1, r.result);
            Assert.Equal(KRF_Tools.OBasic_CannotDelete, r.msg);
            Assert.Equal(0, svc.DeleteByEntity_V5(Check("99")).result);

            // With isdel "1" the rows are actually removed, and the id list may hold several
            // comma-separated ids.
            Assert.Equal(0, svc.V5_DeleteByEntity(new dto_entity_delete { entity = new bst_order(), id = "1,2", isdel = "1", key = "iID" }).result);
            // An id holding a quote and an or-clause removes no row: rows 3 and 4 are both still
            // there afterwards.
            Assert.Equal(0, svc.V5_DeleteByEntity(new dto_entity_delete { entity = new bst_order(), id = "4' or '1'='1", isdel = "1", key = "iID" }).result);
            Assert.Equal("3,4", Ids(db));
            // Once row 1 is gone, the same check passes.
            Assert.Equal(0, svc.DeleteByEntity_V5(Check("1")).result);

            // The table name matches regardless of case, and the extra condition narrows the id
            // list, so of 3 and 4 only 4 (sName 'c' and iID above 3) is removed.
            Assert.Equal(0, svc.DeleteByEntity("BST_Order", "3,4", true, "sName = 'c' and iID > 3").result);
            Assert.Equal("3", Ids(db));
            // The check also works on a non-id key: name 'c' still belongs to row 3, so checking
            // "b,c" against sName is refused.
            Assert.Equal(-1, svc.DeleteByEntity_V5(new dto_entity_delete { entity = new bst_order(), id = "b,c", isdel = "0", key = "sName" }).result);
            Assert.Equal(0, svc.DeleteByEntity("BST_Order", "3").result);
            Assert.Equal("", Ids(db));
        }

        [Fact]
        public void BaseService_ResultHelpersSetCodeAndText()
        {
            var svc = new OrderService();
            APIResult r = svc.V3Basic_AddByEntityHave();
            Assert.Equal((BasicEntity.KeyIDIsHave, KRF_Tools.OBasic_PrimaryKeyExists), (r.result, r.msg));
            // A null entity maps to -100 with no data; any object maps to 0 and is passed through
            // as the data.
            r = svc.V3Basic_GetEntityToAPIResult(null);
            Assert.Equal((-100, KRF_Tools.OBasic_CannotGetValidData, (object)null), (r.result, r.msg, r.data));
            var o = new bst_order();
            r = svc.V3Basic_GetEntityToAPIResult(o);
            Assert.Equal((0, KRF_Tools.OBasic_DataRetrievalOK, (object)o), (r.result, r.msg, r.data));
            r = svc.V3Basic_AddByEntityAPIResult(0);
            Assert.Equal((0, KRF_Tools.OBasic_AddSuccess), (r.result, r.msg));
            r = svc.V3Basic_AddByEntityAPIResult(-1);
            Assert.Equal((-1, KRF_Tools.OBasic_AddFailed), (r.result, r.msg));
            r = svc.V3Basic_UpdateByEntityAPIResult(0);
            Assert.Equal((0, KRF_Tools.OBasic_UpdateSuccess), (r.result, r.msg));
            r = svc.V3Basic_UpdateByEntityAPIResult(-1);
            Assert.Equal((-1, KRF_Tools.OBasic_UpdateFailed), (r.result, r.msg));
            var page = new PaginationPage();
            // A failed list result has its message replaced by the cannot-get-database text, while
            // a successful one keeps its own message.
            r = svc.V3Basic_GetListToAPIResult(new APIResult { result = -1, msg = "x" }, ref page);
            Assert.Equal((-1, KRF_Tools.OBasic_CannotGetDatabase), (r.result, r.msg));
            Assert.Equal("ok", svc.V3Basic_GetListToAPIResult(new APIResult { msg = "ok" }, ref page).msg);
        }

        [Fact]
        public void BaseService_SortAndPagingHelpersShapeAListQuery()
        {
            OrderService svc = NewServiceWithOrders();
            var page = new PaginationPage();
            // SkySortInit on an empty page, together with UsSearchOrderBy, yields an order with
            // the highest iID first, as the check on row 0 (iID 4) shows.
            svc.SkySortInit(ref page);
            string sql = "SELECT ROW_NUMBER() OVER (ORDER BY iID) AS RowNumber, iID, sName FROM bst_order o" + svc.UsSearchOrderBy(page, "o");
            DataTable dt = null;
            int rc = svc.UsGetDBTools().ExecuteSQL(sql, ref dt);
            page.dt = dt;
            // A negative row count leaves the table untouched, so the helper column stays; a real
            // count strips RowNumber, leaving iID and sName.
            svc.UsRemove(-1, ref page);
            Assert.True(page.dt.Columns.Contains("RowNumber"));
            svc.UsRemove(rc, ref page);
            Assert.Equal(new[] { "iID", "sName" }, new[] { page.dt.Columns[0].ColumnName, page.dt.Columns[1].ColumnName });
            Assert.Equal(2, page.dt.Columns.Count);
            // SQLite hands integers back as Int64, hence 4L.
            Assert.Equal(4L, page.dt.Rows[0]["iID"]);

            // A page that names its own key and order keeps them, and without an alias the column
            // is written bare.
            var own = new PaginationPage { sKeyID = "sName", sOrder = "asc" };
            svc.SkySortInit(ref own);
            Assert.Equal(" order by sName asc", svc.UsSearchOrderBy(own));

            // An empty KU_Page falls back to Sequence asc, and a given key gets the alias prefix;
            // once orderbysql is set, a later call does not overwrite it.
            var ku = new KU_Page();
            svc.UsSearchOrderBy(ref ku);
            Assert.Equal("Sequence asc", ku.para.orderbysql);
            ku = new KU_Page { para = new KU_Page_Para { orderkey = "sName", order = "desc" } };
            svc.UsSearchOrderBy(ref ku, "o");
            Assert.Equal("o.sName desc", ku.para.orderbysql);
            ku.para.orderkey = "iID";
            svc.UsSearchOrderBy(ref ku, "o");
            Assert.Equal("o.sName desc", ku.para.orderbysql); // a given clause is kept

            // The delete table name is the entity type's name as written, upper-cased when the
            // client is for Oracle.
            Assert.Equal("bst_order", svc.UsKU_DeleteTableName(typeof(bst_order), svc.res_KDB));
            var oracle = new KSqlSugarClient { para = new KU_SqlSugar_P_Item { dbtype = UsDBType.Oracle } };
            Assert.Equal("BST_ORDER", svc.UsKU_DeleteTableName(typeof(bst_order), oracle));
        }

        [Fact]
        public void BaseService_SQLToDictGivesFirstRowOrMinusOne()
        {
            OrderService svc = NewServiceWithOrders();
            // The first row becomes a dictionary without the column named by the second argument,
            // matched regardless of case (iid drops iID), so only sName 'c' of row 3 remains.
            APIResult r = svc.UsK_SQLToDict("SELECT iID, sName FROM bst_order WHERE sName = 'c' ORDER BY iID", "iid");
            Assert.Equal(0, r.result);
            Assert.Equal(new Dictionary<string, object> { ["sName"] = "c" }, (Dictionary<string, object>)r.data);
            // A query with no rows and a query naming an invalid column both give -1.
            r = svc.UsK_SQLToDict("SELECT iID FROM bst_order WHERE 1=0");
            Assert.Equal((-1, KRF_Tools.OBasic_CannotGetData), (r.result, r.msg));
            Assert.Equal(-1, svc.UsK_SQLToDict("SELECT nothere FROM bst_order").result);
        }

        [Fact]
        public void DBAddTools_SearchClauseAndEqualityCheck()
        {
            OrderService svc = NewServiceWithOrders();
            // An empty fragment yields nothing to splice into the query.
            Assert.Equal("", UsKDBAddTools.UsBLLDataCheck_SQLCheck(""));
            // The ##-marked fragment becomes an extra condition ANDed with the existing WHERE: iID
            // above 1 alone would give three rows, and adding sName 'c' leaves two (3 and 4).
            string sql = "SELECT iID FROM bst_order WHERE iID > 1" + UsKDBAddTools.UsBLLDataCheck_SQLCheck(" ##sName = 'c' ") + "ORDER BY iID";
            DataTable dt = null;
            Assert.Equal(0, svc.UsGetDBTools().ExecuteSQL(sql, ref dt));
            Assert.Equal(2, dt.Rows.Count);

            // Equal non-empty values conflict with -10 and a message of the label, the bracketed
            // value and the conflict text; different values pass, and so do two empty ones.
            APIResult r = UsKDBAddTools.UsBLLDataCheck_IsEqual("p1", "p1", "上级");
            Assert.Equal((-10, "上级[p1]" + KRF_Tools.OBasic_ConflictDetected), (r.result, r.msg));
            Assert.Equal(0, UsKDBAddTools.UsBLLDataCheck_IsEqual("p1", "p2", "上级").result);
            Assert.Equal(0, UsKDBAddTools.UsBLLDataCheck_IsEqual("", "", "上级").result);
        }

        /// <summary>
        /// Overrides both Def_ hooks: the export hook adds an sMark column, and the import hook
        /// marks any key as existing, with its main key as the found value.
        /// </summary>
        private class MarkingResolver : UsImportContractResolverDefault
        {
            public override void Def_EXP_DataTableUpdate(ref DataTable dt) { dt.Columns.Add("sMark"); }
            public override void Def_IMP_CheckIsExist(ref UsImport_IsExist Key) { Key.IsExist = UsImport_DataType.Yes; Key.ExistValue = Key.MainKey; }
        }

        [Fact]
        public void ImportResolver_SubclassOverridesRunThroughTheInterface()
        {
            // Calls go through the interface methods, which reach the subclass's overrides; the
            // default resolver leaves the table without columns and the key marked No with a null
            // value.
            IUsImportContractResolver resolver = new MarkingResolver();
            var dt = new DataTable();
            resolver.EXP_DataTableUpdate(ref dt);
            var key = new UsImport_IsExist { MainKey = "k9" };
            resolver.IMP_CheckIsExist(ref key);
            Assert.True(dt.Columns.Contains("sMark"));
            Assert.Equal((UsImport_DataType.Yes, "k9"), (key.IsExist, key.ExistValue));

            IUsImportContractResolver plain = new UsImportContractResolverDefault();
            var dt2 = new DataTable();
            var key2 = new UsImport_IsExist { MainKey = "k9" };
            plain.EXP_DataTableUpdate(ref dt2);
            plain.IMP_CheckIsExist(ref key2);
            Assert.Equal((0, UsImport_DataType.No, (string)null), (dt2.Columns.Count, key2.IsExist, key2.ExistValue));
        }
    }
}

/*
 * Exercises the static AuthCache against SQLite databases filled with a fixed set of resources and
 * functions. It covers lookups by full code, id and module code, when cached functions get
 * reloaded, switching the data source, load failures, per-user entries taken from the session, and
 * plain key/value entries. AuthCache state lasts across steps and across both tests, so each
 * step's expectations depend on the steps before it.
 */
using System.IO;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.Cache;
using VALRELIO.Auth.Entity;
using VALRELIO.Org.DataService.Entities;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
using VALRELIO.Services.Identification;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    /// <summary>The function cache over SQLite databases built from web/App_Data/auth-schema.sql.</summary>
    public class AuthCacheTests
    {
        private const string Form = "VALRELIO.Sample.EmployeeForm";

        /// <summary>
        /// Opens the named data source for one SQL batch and closes it in finally, even when the
        /// SQL fails.
        /// </summary>
        private static void Execute(string dataSource, string sql)
        {
            GSqlDataAccess db = GSqlDataAccessFactory.GetDataAccess(dataSource);
            db.OpenDatabase();
            try
            {
                db.ExecuteNonQuery(sql);
            }
            finally
            {
                db.CloseDatabase();
            }
        }

        /// <summary>
        /// Deleting the file first makes the schema script run on an empty database, and
        /// File.Delete does not throw for a missing file. The data source and the file are passed
        /// as a pair and must name the same database. The schema path is relative to the working
        /// directory.
        /// </summary>
        private static void CreateDatabase(string dataSource, string file)
        {
            File.Delete(file);
            // Each function row ends with its resource id. So Browse (10, label 1, group "3") uses
            // resource 1, the built-in Employee entity resource, and ManSelf (11) uses resource 2,
            // the bool adapter. Row 12 belongs to the report's module.
            Execute(dataSource, File.ReadAllText("App_Data/auth-schema.sql")
                + "INSERT INTO T_AUTH_RESOURCE VALUES (1, '员工', 'EntityAdapter', '实体适配器', 'VALRELIO.Sample.Employee', '{\"TypeName\":\"VALRELIO.Sample.Employee\"}', 1);"
                + "INSERT INTO T_AUTH_RESOURCE VALUES (2, '是否', 'BoolAdapter', '布尔适配器', '#BoolAdapter', '{}', 0);"
                + "INSERT INTO T_AUTH_FUNCTIONS VALUES (10, '浏览', '" + Form + ".Browse', '3', 1, '" + Form + "', NULL, NULL, 1);"
                + "INSERT INTO T_AUTH_FUNCTIONS VALUES (11, '管理本人数据', '" + Form + ".ManSelf', NULL, 2, '" + Form + "', NULL, NULL, 2);"
                + "INSERT INTO T_AUTH_FUNCTIONS VALUES (12, '打印', 'VALRELIO.Sample.EmployeeReport.Print', NULL, 32, 'VALRELIO.Sample.EmployeeReport', NULL, NULL, 2);");
        }

        [Fact]
        public void FunctionsFromTheDatabaseThenReloaded()
        {
            CreateDatabase("valrelio_org", "auth-test.db");

            FunctionInfo browse = AuthCache.getFunctionInfo(Form + ".Browse");
            Assert.Equal(10L, browse.FunctionID);
            Assert.Equal("浏览", browse.DisplayName["zh-CN"]);
            Assert.Equal(1, browse.Label.LabelId);
            Assert.Equal(Form, browse.ModuleCode);
            Assert.Equal("3", browse.FnGroup.Id);
            Assert.Equal("VALRELIO.Sample.Employee", browse.DataItem.VALRELIOEntityTypeName);
            Assert.Equal("VALRELIO.Sample.Employee", browse.DataItem.FullCode);
            Assert.True(browse.DataItem.IsBuildIn);
            Assert.Equal("#BoolAdapter", AuthCache.getFunctionInfo(Form + ".ManSelf").DataItem.FullCode);
            Assert.Null(AuthCache.getFunctionInfo(Form + ".Nope"));

            Assert.Equal("VALRELIO.Sample.EmployeeReport.Print", AuthCache.getFunctionInfoById("12").FullCode);
            Assert.Null(AuthCache.getFunctionInfoById("99"));
            // Only rows 10 and 11 carry the form's module code; an unknown module gives null, not
            // an empty array.
            Assert.Equal(2, AuthCache.getFunctioninfoByModuleCode(Form).Length);
            Assert.Null(AuthCache.getFunctioninfoByModuleCode("VALRELIO.Sample.Nope"));

            // Row 13 arrives after the cache has loaded and stays unseen until ClearCache forces a
            // reload; then all three lookups see it, with the form's module list growing to 3.
            Execute("valrelio_org", "INSERT INTO T_AUTH_FUNCTIONS VALUES (13, '编辑', '" + Form + ".Edit', NULL, 4, '" + Form + "', NULL, NULL, 1);");
            Assert.Null(AuthCache.getFunctionInfo(Form + ".Edit"));
            AuthCache.ClearCache(AuthCacheType.FunctionCache);
            Assert.Equal(13L, AuthCache.getFunctionInfo(Form + ".Edit").FunctionID);
            Assert.Equal(Form + ".Edit", AuthCache.getFunctionInfoById("13").FullCode);
            Assert.Equal(3, AuthCache.getFunctioninfoByModuleCode(Form).Length);

            AuthCache.ClearCache(AuthCacheType.FunctionCache);
            // The function cache follows dynamic component publishing. A row inserted after
            // Publish stays unseen, UnPublish makes it visible, and a row deleted before the next
            // Publish is gone again.
            DynamicBizComponentManager.Publish(null);
            Execute("valrelio_org", "INSERT INTO T_AUTH_FUNCTIONS VALUES (14, '审核', '" + Form + ".Audit', NULL, 16, '" + Form + "', NULL, NULL, 1);");
            Assert.Null(AuthCache.getFunctionInfo(Form + ".Audit"));
            DynamicBizComponentManager.UnPublish(null);
            Assert.Equal(Form + ".Audit", AuthCache.getFunctionInfoById("14").FullCode);
            Execute("valrelio_org", "DELETE FROM T_AUTH_FUNCTIONS WHERE F_FUNCTION_ID = 14;");
            DynamicBizComponentManager.Publish(null);
            Assert.Null(AuthCache.getFunctionInfo(Form + ".Audit"));

            // The copy database holds the same rows minus Browse. Switching to it is enough, with
            // no ClearCache, for lookups to follow it: only ManSelf (11) is left among the form's
            // functions.
            CreateDatabase("valrelio_org_copy", "auth-test-copy.db");
            Execute("valrelio_org_copy", "DELETE FROM T_AUTH_FUNCTIONS WHERE F_FUNCTION_ID = 10;");
            AuthCache.SetDataSource("valrelio_org_copy");
            try
            {
                Assert.Null(AuthCache.getFunctionInfo(Form + ".Browse"));
                Assert.NotNull(AuthCache.getFunctionInfo(Form + ".ManSelf"));
                Assert.Single(AuthCache.getFunctioninfoByModuleCode(Form));
            }
            finally
            {
                // Restoring the main source in finally keeps the later steps and the other test on
                // valrelio_org even if an assertion above fails.
                AuthCache.SetDataSource("valrelio_org");
            }

            // With the resource table gone the reload fails, and the caller gets an AuthException
            // carrying the query-error code, not null. The main database stays broken until
            // CreateDatabase rebuilds it.
            Execute("valrelio_org", "DROP TABLE T_AUTH_RESOURCE;");
            AuthCache.ClearCache(AuthCacheType.FunctionCache);
            AuthException broken = Assert.Throws<AuthException>(() => AuthCache.getFunctionInfo(Form + ".Browse"));
            Assert.Contains("000001$QUERY_DATA_ERROR", broken.Message);
        }

        [Fact]
        public void SignedInUserAndCacheEntries()
        {
            UserRelationInfo org = new UserRelationInfo();
            // getUserInfo hands back the session's OrgInfo object, and only for the signed-in
            // user's id; u2 gets null while u1 is signed in.
            SessionContext.Current = new SessionContext { UserID = "u1", UserOrgContext = new UserOrgContext { OrgInfo = org } };
            try
            {
                AuthCache.ClearCache(AuthCacheType.UserCache);
                Assert.Same(org, AuthCache.getUserInfo("u1"));
                Assert.Null(AuthCache.getUserInfo("u2"));
                UserRelationInfo other = new UserRelationInfo();
                SessionContext.Current = new SessionContext { UserID = "u2", UserOrgContext = new UserOrgContext { OrgInfo = other } };
                Assert.Same(other, AuthCache.getUserInfo("u2"));
                // After the session switches to u2, u1 still resolves to its first object, so the
                // earlier result was cached per user id.
                Assert.Same(org, AuthCache.getUserInfo("u1"));
                SessionContext.Current = null;
                AuthCache.ClearCache(AuthCacheType.UserCache);
                // With no session and a cleared user cache, nothing is left to answer from.
                Assert.Null(AuthCache.getUserInfo("u1"));
            }
            finally
            {
                SessionContext.Current = null;
            }

            // The key is never removed, so this check expects a process where it has not been set
            // yet; a key that was never set reads back null.
            Assert.False(AuthCache.Contains("auth-test-key"));
            AuthCache.Set("auth-test-key", org);
            Assert.True(AuthCache.Contains("auth-test-key"));
            Assert.Same(org, AuthCache.Get("auth-test-key"));
            Assert.Null(AuthCache.Get("auth-test-missing"));
        }
    }
}

/*
 * Builds authorization form info from the sample metadata and checks how its groups and items
 * become FunctionInfo records. Each record carries a label, a module code and a data item naming
 * the adapter or resource that scopes it. One shared metadata engine serves the component and
 * entity lookups and every GetFunctionInfos call. The second test checks that components with the
 * same master entity merge their module codes.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.Entity;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    /// <summary>Function infos of the sample module's business components, from the metadata engine.</summary>
    public class AuthBizFormTests
    {
        private const string Form = "VALRELIO.Sample.EmployeeForm";
        private const string Report = "VALRELIO.Sample.EmployeeReport";
        private static readonly IMetadataEngine engine = MetadataHelper.GetEngine();

        private static IBizComponentInfo Component(string name)
        {
            return engine.TryGetObject<IBizComponentInfo>(name);
        }

        private static IPersistentEntityInfo Entity(string name)
        {
            return engine.TryGetObject<IPersistentEntityInfo>(name);
        }

        [Fact]
        public void GroupsItemsAndFunctionInfosOfAComponent()
        {
            // Items reached through a group (Browse and Edit under Basic) and the component's own
            // AuthItems (ExportList, ManSelf) are listed separately.
            AuthBizFormInfo form = new AuthBizFormInfo(Component(Form), Entity("VALRELIO.Sample.Employee"));
            Assert.Equal("员工", form.MasterEntityName["zh-CN"]);
            Assert.Equal(new[] { "Basic", "Audit" }, form.AuthGroups.Select(g => g.Name).ToArray());
            Assert.Equal(new[] { Form + ".Browse", Form + ".Edit" }, form.AuthGroups[0].Items.Select(i => i.Code).ToArray());
            Assert.Equal(new[] { Form + ".ExportList", Form + ".ManSelf" }, form.AuthItems.Select(i => i.Code).ToArray());
            Assert.Equal("导出", form.AuthItems[0].Name["zh-CN"]);
            Assert.Equal("DateTime", form.AuthItems[0].AuthObjType);

            // ToDictionary throws on a repeated FullCode, so this also checks that codes are
            // unique; the five entries are Browse, Edit, ExportList, ManSelf and Audit.
            Dictionary<string, FunctionInfo> infos = form.GetFunctionInfos(engine).ToDictionary(f => f.FullCode);
            Assert.Equal(5, infos.Count);
            FunctionInfo browse = infos[Form + ".Browse"];
            Assert.Equal(1, browse.Label.LabelId);
            Assert.Equal(Form, browse.ModuleCode);
            // An entity-scoped function uses EntityAdapter, with the entity's full name as data
            // code and a JSON object naming that type as its serialized form.
            Assert.Equal(new[] { "EntityAdapter", "VALRELIO.Sample.Employee", "{\"TypeName\":\"VALRELIO.Sample.Employee\"}" },
                new[] { browse.DataItem.AdapterType, browse.DataItem.FullCode, browse.DataItem.SerializeStr });
            // Per function: its own instance and condition flags, then its data item's; in every
            // case below the data item's pair matches the function's.
            System.Func<FunctionInfo, int[]> selectAble = f => new[] { f.InstanceSelectAble, f.ConditonSelectAble, f.DataItem.InstanceSelectAble, f.DataItem.ConditonSelectAble };
            Assert.Equal(new[] { 1, -1, 1, -1 }, selectAble(browse));
            Assert.Equal(new[] { -1, 1, -1, 1 }, selectAble(infos[Form + ".Edit"]));
            Assert.Equal(new[] { -1, 1, -1, 1 }, selectAble(infos[Form + ".ExportList"]));
            Assert.Equal(new[] { 0, 0, 0, 0 }, selectAble(infos[Form + ".ManSelf"]));
            Assert.Equal(new[] { Form }, browse.DataItem.ModuleCodes);

            Assert.Equal(4, infos[Form + ".Edit"].Label.LabelId);
            // Items not tied to an entity point at built-in adapters through codes starting with
            // '#'; ExportList's date-time adapter matches its AuthObjType of "DateTime".
            Assert.Equal("#NumAdapter", infos[Form + ".Edit"].DataItem.FullCode);
            Assert.Equal(8, infos[Form + ".ExportList"].Label.LabelId);
            Assert.Equal("#DateTimeAdapter", infos[Form + ".ExportList"].DataItem.FullCode);

            FunctionInfo manSelf = infos[Form + ".ManSelf"];
            // ManSelf's label is the map entry for ManSelfData, and its data item has Id -1 and
            // the bool adapter.
            Assert.Equal(AuthInitConstInstances.LabelMapDict[(int)AuthItemLabel.ManSelfData], manSelf.Label.LabelId);
            Assert.Equal(-1L, manSelf.DataItem.Id);
            Assert.Equal("#BoolAdapter", manSelf.DataItem.FullCode);

            FunctionInfo audit = infos[Form + ".Audit"];
            // A resource-backed data item joins the form code and the resource code: Form + "." +
            // "AuditRes" gives VALRELIO.Sample.EmployeeForm.AuditRes.
            Assert.Equal("AuditRes", audit.DataItem.ResourceCode);
            Assert.Equal(Form + ".AuditRes", audit.DataItem.FullCode);
        }

        [Fact]
        public void ComponentsSharingAMasterEntityShareModuleCodes()
        {
            // The component objects are the keys, so a lookup returning null would make this
            // initializer throw.
            Dictionary<IBizComponentInfo, IPersistentEntityInfo> components = new Dictionary<IBizComponentInfo, IPersistentEntityInfo>
            {
                { Component(Form), Entity("VALRELIO.Sample.Employee") },
                { Component(Report), Entity("VALRELIO.Sample.Employee") },
                { Component("VALRELIO.Sample.PersonForm"), Entity("VALRELIO.Sample.Person") }
            };
            // Eight results are the form's five plus three from the report (Print, Share, Assign);
            // the person form contributes none.
            FunctionInfo[] infos = AuthBizFormInfo.GetFunctionInfos(components, engine);

            Assert.Equal(8, infos.Length);
            Assert.DoesNotContain(infos, f => f.ModuleCode == "VALRELIO.Sample.PersonForm");
            // Form and report share the Employee master entity, so every data item carries both
            // module codes, in form-then-report order.
            Assert.All(infos, f => Assert.Equal(new[] { Form, Report }, f.DataItem.ModuleCodes));
            Dictionary<string, string> codes = infos.ToDictionary(f => f.FullCode, f => f.DataItem.FullCode);
            Assert.Equal("#Org.OrgUnit", codes[Report + ".Print"]);
            Assert.Equal("#BoolAdapter", codes[Report + ".Share"]);
            Assert.Equal("#Org.DeptUser", codes[Report + ".Assign"]);
        }
    }
}

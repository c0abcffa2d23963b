/*
 * Checks how the auth metadata entities are built and how they become runtime entities.
 * FunctionInfo, AuthDataItem, AuthItemGroup and AuthLabel are created through their NewInstance
 * overloads. GetRuntimeEntity is handed an Assembly and fills the matching runtime classes found
 * there, which here are the classes this test project declares in its VALRELIO.Auth.Biz
 * namespaces. The tests fix which argument lands in which field, and what each overload fills in
 * by default.
 */
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class AuthEntityTests
    {
        [Fact]
        public void FunctionInfoGoesIntoTheCallersRuntimeEntities()
        {
            // Built from a Multilingual name and a type name, this is an entity-adapter item. Its
            // runtime resource therefore gets AdapterType "EntityAdapter" and a Descript of the
            // form {"TypeName":...}.
            AuthDataItem item = AuthDataItem.NewInstance(new Multilingual("zh-CN", "员工"), "VALRELIO.Sample.Employee", "code", "VALRELIO.Sample.EmployeeForm");
            // The asserts below read the arguments back: 2 becomes Label.LabelId, item becomes
            // Resource, and the null group argument leaves FnGroup null.
            FunctionInfo info = FunctionInfo.NewInstance(7, "浏览", "VALRELIO.Sample.EmployeeForm.Browse", 2, item, "VALRELIO.Sample.EmployeeForm", null, null, null);

            // Passing the test assembly is what makes GetRuntimeEntity fill the Functions class
            // declared in this project.
            Functions runtime = (Functions)info.GetRuntimeEntity(typeof(Functions).Assembly);

            Assert.Equal("VALRELIO.Sample.EmployeeForm.Browse", runtime.FullCode);
            Assert.Equal("浏览", runtime.DisplayName);
            Assert.True(runtime.IsBuildIn);
            Assert.Equal(1, runtime.ConditionSelectable);
            Assert.Equal(2, runtime.Label.LabelId);
            Assert.Equal("员工", runtime.Resource.Name);
            Assert.Equal("{\"TypeName\":\"VALRELIO.Sample.Employee\"}", runtime.Resource.Descript);
            Assert.Equal("EntityAdapter", runtime.Resource.AdapterType);
            Assert.Null(runtime.FnGroup);

            AuthItemGroup group = AuthItemGroup.NewInstance("12", new Multilingual("zh-CN", "基本"), 1, true, item, "m");
            FnGroup fnGroup = (FnGroup)group.GetRuntimeEntity(typeof(FnGroup).Assembly);
            // The group id goes in as the string "12" and comes out as the long 12 on FnGroup.Id.
            Assert.Equal(12L, fnGroup.Id);
            Assert.Equal("基本", fnGroup.Name);
            Assert.Equal("员工", fnGroup.Resource.Name);
            // Without a Multilingual name, the runtime group's Name stays null rather than
            // becoming an empty string.
            Assert.Null(((FnGroup)AuthItemGroup.NewInstance("13", null, 1, true, item, "m").GetRuntimeEntity(typeof(FnGroup).Assembly)).Name);
        }

        [Fact]
        public void FunctionInfoNewInstanceRules()
        {
            // This overload takes the data item as a bare id (9L) and the group as a string id.
            // The DataItem it builds carries only that Id and no FullCode.
            FunctionInfo withGroup = FunctionInfo.NewInstance(1, "n", "c", 4, 9L, "m", "g1", null, null);
            Assert.Equal("g1", withGroup.FnGroup.Id);
            Assert.Equal(9L, withGroup.DataItem.Id);
            Assert.Null(withGroup.DataItem.FullCode);
            // A plain string display name is stored under the "zh-CN" key of the Multilingual.
            Assert.Equal("n", withGroup.DisplayName["zh-CN"]);
            Assert.Equal(4, withGroup.Label.LabelId);
            Assert.Equal(1, withGroup.ConditonSelectAble);
            Assert.Null(FunctionInfo.NewInstance(1, "n", "c", 4, 9L, "m", null, null, null).FnGroup);
        }

        [Fact]
        public void AuthDataItemRules()
        {
            AuthDataItem entityItem = AuthDataItem.NewInstance(3, "员工", "EntityAdapter", "实体适配器", "x", true, "{\"TypeName\":\"VALRELIO.Sample.Employee\"}", "m");
            // For an EntityAdapter item, the type name is read from the TypeName field of the
            // JSON. FullCode becomes that type name instead of the code "x" that was passed.
            Assert.Equal("VALRELIO.Sample.Employee", entityItem.VALRELIOEntityTypeName);
            Assert.Equal("VALRELIO.Sample.Employee", entityItem.FullCode);
            Assert.Equal("员工", entityItem.Name["zh-CN"]);
            Assert.Null(entityItem.MapSerializeStr);

            // An item for another adapter gets no entity type name, and the passed code "num"
            // stays as FullCode.
            AuthDataItem other = AuthDataItem.NewInstance(4, "数值", "NumAdapter", "数值", "num", false, "{\"TypeName\":\"X\"}", "m");
            Assert.Null(other.VALRELIOEntityTypeName);
            Assert.Equal("num", other.FullCode);

            // A code starting with "#" is kept as FullCode even for an EntityAdapter item whose
            // JSON has a TypeName.
            AuthDataItem builtIn = AuthDataItem.NewInstance(5, "b", "EntityAdapter", "a", "#BoolAdapter", true, "{\"TypeName\":\"VALRELIO.Sample.Employee\"}", "m");
            Assert.Equal("#BoolAdapter", builtIn.FullCode);

            AuthDataItem byType = AuthDataItem.NewInstance(new Multilingual("zh-CN", "部门"), "VALRELIO.Sample.Dept", "code", "m");
            Assert.Equal("{\"TypeName\":\"VALRELIO.Sample.Dept\"}", byType.SerializeStr);
            Assert.Equal("EntityAdapter", byType.AdapterType);
            // The overload that takes a type name writes the TypeName JSON itself and leaves
            // InstanceSelectAble at 0.
            Assert.Equal(0, byType.InstanceSelectAble);

            // Copy returns a new item that still shares the same Name instance with its source.
            AuthDataItem copy = byType.Copy();
            Assert.NotSame(byType, copy);
            Assert.Equal(byType.FullCode, copy.FullCode);
            Assert.Same(byType.Name, copy.Name);
        }

        [Fact]
        public void GroupAndLabelNewInstanceRules()
        {
            // A group built from the module code alone is the ungrouped group: GroupType 0, not
            // selectable, and named by the shared UnGroupName instance.
            AuthItemGroup ungrouped = AuthItemGroup.NewInstance("m");
            Assert.Equal(0L, ungrouped.GroupType);
            Assert.False(ungrouped.IsSelectAble);
            Assert.Same(AuthInitConstInstances.UnGroupName, ungrouped.Name);

            // A named group gets GroupType 1, is selectable, and takes the module argument as its
            // Code.
            AuthItemGroup named = AuthItemGroup.NewInstance(new Multilingual("zh-CN", "基本"), "m");
            Assert.Equal(1L, named.GroupType);
            Assert.True(named.IsSelectAble);
            Assert.Equal("m", named.Code);

            // LabelId is looked up in LabelMapDict by the enum's integer value, so it follows the
            // dictionary rather than the raw enum number.
            AuthLabel export = AuthLabel.NewInstance(AuthItemLabel.Export);
            Assert.Equal(AuthInitConstInstances.LabelMapDict[(int)AuthItemLabel.Export], export.LabelId);
            Assert.Equal("Export", export.Name);
            Assert.True(export.IsInner);
            // The int overload turns 6 into 32, the last of the six values in LabelMapDict.
            Assert.Equal(32, AuthLabel.NewInstance(6).LabelId);
            // Serialize is not supported on a label and throws NotSupportedException.
            Assert.Throws<System.NotSupportedException>(() => export.Serialize());
        }
    }
}

/*
 * Drives EntityLookUpAction over the sample module's Employee, Dept, EmployeeKind and Person
 * metadata and rows. Each entity is addressed either by full name with an optional scenario, or by
 * adapter id plus a TypeName JSON string. The tests fix property lists and flags, their JSON form,
 * tree roots and children, category and filter queries, paging, ext data, script functions, and
 * the exceptions for an unknown adapter or entity. Expected ids and names come from the sample
 * rows. InCulture switches the static MultilingualField.CurrentCulture and sets it back to zh-CN
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALRELIO.Auth.Common;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Metadata.Model;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    /// <summary>EntityLookUpAction as WebHttpHandle calls it, on the sample module's rows.</summary>
    public class EntityLookUpTests
    {
        private const string Employee = "VALRELIO.Sample.Employee";
        private const string Dept = "VALRELIO.Sample.Dept";
        private const string Kind = "VALRELIO.Sample.EmployeeKind";
        private const string Person = "VALRELIO.Sample.Person";

        private readonly EntityLookUpAction action = new EntityLookUpAction();

        /// <summary>
        /// Scenarios selects a configured property set; null asks for the default set.
        /// </summary>
        private static lookUpActionEntityParam Entity(string fullName, string scenarios = null)
        {
            return new lookUpActionEntityParam { EntityFullName = fullName, Scenarios = scenarios };
        }

        /// <summary>
        /// Reaches the same entity through the adapter factory, using the adapter id and a JSON
        /// string whose TypeName names the entity.
        /// </summary>
        private static lookUpActionParam ByAdapter(string fullName)
        {
            return new lookUpActionParam { AdapterId = "EntityAdapter", JsonStr = "{\"TypeName\":\"" + fullName + "\"}" };
        }

        private static string[] Names(IEnumerable<IGTPPropertyInfo> infos)
        {
            return infos.Select(i => i.Name).ToArray();
        }

        /// <summary>
        /// In the grids these tests pass in, the first column of each row is the entity id.
        /// </summary>
        private static string[] Ids(IEnumerable<string[]> rows)
        {
            return rows.Select(r => r[0]).ToArray();
        }

        /// <summary>
        /// Always resets the culture to zh-CN rather than to the previous value, because the other
        /// tests' expected texts assume zh-CN.
        /// </summary>
        private static void InCulture(string culture, Action check)
        {
            MultilingualField.CurrentCulture = new CultureInfo(culture);
            try
            {
                check();
            }
            finally
            {
                MultilingualField.CurrentCulture = new CultureInfo("zh-CN");
            }
        }

        [Fact]
        public void PropertyInfosCarryTheConfiguredFlags()
        {
            VALRELIOEntityPropertyInfoCollection infos = (VALRELIOEntityPropertyInfoCollection)action.GetPropertyInfo(Entity(Employee));
            // With no scenario, Employee exposes five properties. Remark, which the "audit"
            // scenario adds, is absent, and the indexer returns null for it instead of throwing.
            Assert.Equal(new[] { "ID", "Name", "Code", "Kind", "Dept" }, Names(infos));
            Assert.Equal("员工", infos.DisplayName);
            Assert.Equal("ID", infos.KeyProperty.Name);
            VALRELIOEntityPropertyInfo name = (VALRELIOEntityPropertyInfo)infos["Name"];
            // Name is both a display key and a query key. Kind is the class-query key, is marked
            // IsCustomer, and is typed as an enum whose full name is the EmployeeKind type.
            Assert.True(name.IsDisplayKey && name.IsQueryKey && !name.IsQueryClassKey);
            VALRELIOEntityPropertyInfo kind = (VALRELIOEntityPropertyInfo)infos["Kind"];
            Assert.True(kind.IsQueryClassKey && kind.IsCustomer);
            Assert.Equal(VALRELIOEntityPropertyInfoType.VALRELIOEnum, kind.PropertyInfoType);
            Assert.Equal(Kind, kind.PropertyInfoFullName);
            // Dept is a link to a tree entity, so it is not a leaf property.
            Assert.False(((VALRELIOEntityPropertyInfo)infos["Dept"]).isLeafNode);
            // Employee can be queried and class-queried but is not a tree; the next check shows
            // that Dept is a tree.
            Assert.True(infos.QueryAble && infos.ClassQueryAble && !infos.TreeAble);
            Assert.Null(infos["Remark"]);

            Assert.True(action.GetPropertyInfo(Entity(Dept)).TreeAble);
            // The "@data" grid drops Dept. Every property in the returned collection points back
            // to that same collection through PropertyInfos.
            IGTPPropertyInfoCollection grid = action.GetGridMetaDataInfo(Entity(Employee, "@data"));
            Assert.Equal(new[] { "ID", "Name", "Code", "Kind" }, Names(grid));
            Assert.All(grid, p => Assert.Same(grid, p.PropertyInfos));
            // "audit" adds Remark, and Person's "brief" keeps only ID. With "other", the list
            // still has five entries, the size of the default set.
            Assert.Equal(new[] { "ID", "Name", "Code", "Kind", "Dept", "Remark" }, Names(action.GetPropertyInfo(Entity(Employee, "audit"))));
            Assert.Equal(new[] { "ID" }, Names(action.GetPropertyInfo(Entity(Person, "brief"))));
            Assert.Equal(5, action.GetEntityMetaQueryListByFullName(Entity(Employee, "other"), "").Length);
            // The child properties of the Dept link come back with Name first, then ID.
            Assert.Equal(new[] { "Name", "ID" }, Names(action.GetChildPropertyInfo(Entity(Employee), Dept)));

            VALRELIOEnumItemInfoCollection items = (VALRELIOEnumItemInfoCollection)action.GetEnumItemPropertyInfo(Entity(Kind));
            // Enum items carry their values as strings and can be found by item name through the
            // indexer.
            Assert.Equal(new[] { "1", "2", "3" }, items.Cast<VALRELIOEnumItemInfo>().Select(i => i.Value).ToArray());
            Assert.Equal("临时", items["Temporary"].DisplayName);

            AuthMetaData meta = action.GetAuthMetaInfo(Entity(Employee));
            // The auth metadata uses Kind as the ext data property. Person also names a Name
            // property.
            Assert.Equal(new[] { "ID", "Name", "Kind" }, new[] { meta.IdPropertyName, meta.NamePropertyName, meta.ExtDataPropertyName });
            Assert.Equal("Name", action.GetAuthMetaInfo(Entity(Person)).NamePropertyName);
        }

        [Fact]
        public void PropertyInfoCollectionsSerializeThroughTheirConverters()
        {
            // The collection converter nests KeyProperty as an object with DisplayName and Name.
            // It adds catClassName and catDisplayName for the class-query property, and writes
            // each property's fields in the fixed order shown.
            string entity = JsonSerializer.ToJSON(action.GetPropertyInfo(Entity(Employee)));
            Assert.Contains("\"KeyProperty\":{\"DisplayName\":\"编号\",\"Name\":\"ID\"}", entity);
            Assert.Contains("\"catClassName\":\"VALRELIO.Sample.EmployeeKind\",\"catDisplayName\":\"类别\"", entity);
            Assert.Contains("{\"Name\":\"Code\",\"DisplayName\":\"工号\",\"isLeafNode\":true,\"IsVisible\":true,\"IsExtData\":false,\"PropertyInfoFullName\":null,\"PropertyInfoType\":23,\"IsKey\":false,\"IsQueryClassKey\":false,\"IsQueryKey\":true,\"IsDisplayKey\":false}", entity);

            string enumJson = JsonSerializer.ToJSON(action.GetEnumItemPropertyInfo(Entity(Kind)));
            // Enum items are written with IsVisible false and with their Value.
            Assert.Contains("{\"Name\":\"Regular\",\"DisplayName\":\"正式\",\"isLeafNode\":true,\"IsVisible\":false,\"IsExtData\":false,\"Value\":\"1\"}", enumJson);

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            serializer.RegisterConverters(new[] { new VALRELIOEnumPropertyJavaScriptConverter() });
            // The enum converter is expected only to serialize; deserializing through it throws
            // ViewFormatterException.
            Assert.Throws<ViewFormatterException>(() => serializer.Deserialize<VALRELIOEnumItemInfoCollection>(enumJson));
        }

        [Fact]
        public void TreeRootsThenChildren()
        {
            AuthResEntity[] roots = action.GetEntityRootDataByFullName(Entity(Dept));
            // The roots are the top-level departments. D1 has children, so IsLeaf is false; D4 has
            // none.
            Assert.Equal(new[] { "D1", "D4" }, roots.Select(r => r.ID).ToArray());
            Assert.Equal(new[] { "总部", "分公司" }, roots.Select(r => r.Name).ToArray());
            Assert.False(roots[0].IsLeaf);
            Assert.True(roots[1].IsLeaf);

            // Passing a root's ParentID back as the parent key returns that root's direct children
            // when the depth is 1.
            AuthResEntity[] children = action.GetResEntityChildDataByFullName(Entity(Dept), Dept, roots[0].ParentID, 1);
            Assert.Equal(new[] { "D2", "D3" }, children.Select(r => r.ID).ToArray());
            // With depth 2, D5 is also returned, though it is not among the depth-1 children.
            Assert.Equal(new[] { "D2", "D3", "D5" }, action.GetResEntityChildDataByFullName(Entity(Dept), Dept, "01", 2).Select(r => r.ID).ToArray());
            // The scenario variant takes the parent key before the entity name. Key "02" has no
            // children.
            Assert.Empty(action.GetResEntityChildDataByScenarios(Entity(Dept), "02", Dept, 1));
            // Child names follow the current culture, so these are the en-US texts.
            InCulture("en-US", () => Assert.Equal(new[] { "Sales", "Research" },
                action.GetResEntityChildDataByScenarios(Entity(Dept), "01", Dept, 1).Select(r => r.Name).ToArray()));
            Assert.Equal(2, action.GetEntityRootDataByScenarios(Entity(Dept)).Length);

            TreeAdapter adapter = new TreeAdapter();
            // TreeNodes turns the Employee grid list into tree entries. With no parent-id
            // property, ParentID stays null. Naming "Code" copies the first row's Code, C03 (E1's
            // code in the grid test), into ParentID.
            Assert.Null(adapter.TreeNodes(null)[0].ParentID);
            Assert.Equal("C03", adapter.TreeNodes("Code")[0].ParentID);
        }

        private class TreeAdapter : EntityAdapter
        {
            /// <summary>
            /// The base constructor takes the deserialized adapter settings, here only the Employee
            /// type name. The subclass exists to call GetGridFormatter and GetTreeAuthResList from
            /// inside an adapter.
            /// </summary>
            public TreeAdapter() : base(new DeserializeInfo { TypeName = Employee }, null)
            {
            }

            public List<AuthResEntity> TreeNodes(string parentIdPropertyName)
            {
                return GetTreeAuthResList(GetGridFormatter().GetList(), parentIdPropertyName, null);
            }
        }

        [Fact]
        public void ClassQueryListsForEnumAndEntity()
        {
            // For an enum, the class list holds one value and display-name pair per item.
            List<string[]> kinds = action.GetClassQueryList(Entity(Kind));
            Assert.Equal(new[] { "1", "正式" }, kinds[0]);
            Assert.Equal(3, kinds.Count);

            // For a tree entity, the list holds every department, D1 to D5, with the name in the
            // second column.
            List<string[]> depts = action.GetClassQueryListByScenarios(Entity(Dept));
            Assert.Equal(new[] { "D1", "D2", "D3", "D4", "D5" }, Ids(depts));
            Assert.Equal("研发部", depts[2][1]);
        }

        [Fact]
        public void GridRowsByFilterCategoryAndIds()
        {
            // Grid rows are string arrays ordered ID, Name, Code, Kind display name and Dept name.
            // The filter "Zhang" keeps the two rows whose names contain it.
            List<string[]> rows = action.GetResEntityQueryListByFullName(Entity(Employee), "", "Zhang");
            Assert.Equal(new[] { new[] { "E1", "Zhang San", "C03", "正式", "销售部" }, new[] { "E5", "Zhang Wei", "C04", "正式", "销售部" } }, rows);
            // The scenario variant takes the category before the filter. Category "1" is the Kind
            // value of Regular, giving E1, E3 and E5.
            Assert.Equal(new[] { "E1", "E3", "E5" }, Ids(action.GetResEntityQueryListByScenarios(Entity(Employee), "1", "")));
            // A filter that starts with "$ids:" selects rows by a comma-separated id list.
            Assert.Equal(new[] { "E1", "E4" }, Ids(action.GetResEntityQueryListByFullName(Entity(Employee), "", "$ids:E1,E4")));
        }

        [Fact]
        public void CriteriaRules()
        {
            Func<string, string, string[]> query = (category, filter) => Ids(action.GetResEntityQueryListByFullName(Entity(Employee), category, filter));
            // An empty category and an empty filter return all six employees.
            Assert.Equal(6, query("", "").Length);
            // The filter matches the Code column, so "C02" gives E3. "D3", a department id,
            // returns E2 and E3.
            Assert.Equal(new[] { "E3" }, query("", "C02"));
            Assert.Equal(new[] { "E2", "E3" }, query("", "D3"));
            // Category and filter must both hold: "Zhang" within Kind 1 keeps E1 and E5, and
            // within Kind 2 keeps nothing.
            Assert.Equal(new[] { "E1", "E5" }, query("1", "Zhang"));
            Assert.Empty(query("2", "Zhang"));
            Assert.Equal(new[] { "E4" }, query("3", ""));
            // An "$ids:" filter is not narrowed by the category: E1 has Kind 1, yet it comes back
            // under category "2".
            Assert.Equal(new[] { "E1" }, query("2", "$ids:E1"));
            // The Dept grid puts Name before ID, so a partial name match returns a [name, id] row.
            Assert.Equal(new[] { new[] { "销售部", "D2" } }, action.GetResEntityQueryListByFullName(Entity(Dept), "", "销售"));
        }

        [Fact]
        public void AuthGridShowsExtDataByItsDisplayName()
        {
            IList<IAuthResEntity> all = action.GetAuthResEntityInfoList(Entity(Employee));
            // ExtData holds the Kind display name. E6 has no kind and gets the empty string.
            Assert.Equal(new[] { "正式", "临时", "正式", "实习", "正式", "" }, all.Select(e => e.ExtData).ToArray());
            Assert.Equal("Zhang San", all[0].Name);

            IAuthResEntity temp = action.GetAuthResEntityQueryInfoList(Entity(Employee), "2", "").Single();
            Assert.Equal(new[] { "E2", "Li Si", "临时" }, new[] { temp.ID, temp.Name, temp.ExtData });

            IList<IAuthResEntity> depts = action.GetAuthResEntityInfoList(Entity(Dept));
            Assert.Equal("总部", depts[0].Name);
            // Dept has no ext data property, so ExtData stays null rather than empty.
            Assert.Null(depts[0].ExtData);
        }

        [Fact]
        public void PagesThroughTheConfiguredServiceMethod()
        {
            // Paging goes through the service method configured for the scenario, and that method
            // decides the order. Page index and page count come back as strings, and all six rows
            // fit on page 1, so page 2 is empty.
            PageSeInfo page = action.GetResEntityPageQueryListByFullName(Entity(Employee), "", "", 1);
            Assert.Equal("1", page.pageIndex);
            Assert.Equal("1", page.pageCount);
            Assert.Equal(new[] { "E2", "E3", "E1", "E5", "E4", "E6" }, Ids(page.data.Cast<string[]>()));
            // The "audit" scenario's method returns the same rows in a different order.
            PageSeInfo byName = action.GetResEntityPageQueryListByScenarios(Entity(Employee, "audit"), "", "", 1);
            Assert.Equal(new[] { "E2", "E6", "E3", "E1", "E5", "E4" }, Ids(byName.data.Cast<string[]>()));
            Assert.Empty(action.GetResEntityPageQueryListByScenarios(Entity(Employee), "", "", 2).data);

            // Auth paging applies category "1" and keeps the order of the page method.
            AuthPageSeInfo authPage = action.GetAuthResEntityPageQueryList(Entity(Employee), "1", "", 1);
            Assert.Equal(new[] { "E3", "E1", "E5" }, authPage.data.Select(e => e.ID).ToArray());
            Assert.Equal("正式", authPage.data[0].ExtData);
        }

        [Fact]
        public void ScriptFunctionsOfTheEntity()
        {
            // Employee has a single script function. Its ID carries the "expr:" prefix, its Type
            // is "sfchild", and its Name follows the culture.
            AuthResEntity function = action.GetAdapterScriptFunctionsList(Entity(Employee)).Single();
            Assert.Equal(new[] { "expr:CurrentUser", "当前用户", "sfchild" }, new[] { function.ID, function.Name, function.Type });
            InCulture("en-US", () => Assert.Equal("CurrentUser", action.GetAdapterScriptFunctionsList(Entity(Employee)).Single().Name));
            Assert.Empty(action.GetAdapterScriptFunctionsList(Entity(Dept)));
            // SupportFunctionLoader is true for Employee, which has a script function, and false
            // for Dept, which has none.
            Assert.True(ResourceAdapterFactory.GetAdapter("EntityAdapter", "{\"TypeName\":\"" + Employee + "\"}", null).SupportFunctionLoader);
            Assert.False(ResourceAdapterFactory.GetAdapter("EntityAdapter", "{\"TypeName\":\"" + Dept + "\"}", null).SupportFunctionLoader);
            // A function's format string is its name followed by empty parentheses.
            Assert.Equal("CurrentUser()", ResourceAdapterFactory.GetAdapter("EntityAdapter", "{\"TypeName\":\"" + Employee + "\"}", null).GetScriptFunctionFormatString(null, "CurrentUser"));
        }

        [Fact]
        public void LookupsByAdapterId()
        {
            // These calls take the adapter id and TypeName JSON instead of a full name, and return
            // the same data as the full-name calls above.
            lookUpActionParam employees = ByAdapter(Employee);
            lookUpActionParam depts = ByAdapter(Dept);
            Assert.Equal(Employee, action.GetResourceMetaList(employees).Name);
            Assert.Equal(Dept, action.GetResourceMetaChildList(employees, Dept).Name);
            Assert.Equal("Kind", action.GetAuthMetaData(employees).ExtDataPropertyName);
            Assert.Equal(new[] { "D1", "D4" }, action.GetResourceRootList(depts).Select(r => r.ID).ToArray());
            Assert.Equal(new[] { "D2", "D3" }, action.GetResourceChildList(depts, "01", Dept, 1).Select(r => r.ID).ToArray());
            Assert.Equal(6, action.GetResourceList(employees).Count);
            Assert.Equal("临时", action.GetAuthResEntityList(employees)[1].ExtData);
            Assert.Equal(new[] { "E1", "E5" }, Ids(action.QueryResourceList(employees, "", "Zhang").Cast<string[]>()));
            Assert.Equal("E2", action.QueryAuthResList(employees, "2", "").Single().ID);
            Assert.Equal("E2", ((string[])action.GetResourcePageList(employees, "", "", 1).data[0])[0]);
            Assert.Equal("临时", action.GetAuthResPageList(employees, "", "", 1).data[0].ExtData);
            Assert.Equal("expr:CurrentUser", action.GetAdapterScriptFunctionsList(employees).Single().ID);
        }

        [Fact]
        public void UnknownAdapterOrEntityIsRefused()
        {
            // An unknown adapter id fails in the factory with an AuthAdapterException carrying the
            // ADAPTER_CAN_NOT_GET_ADAPTER code. An unknown entity fails in the metadata lookup
            // with a MetaConfigException.
            AuthAdapterException adapter = Assert.Throws<AuthAdapterException>(() => action.GetResourceMetaList(new lookUpActionParam { AdapterId = "Nope", JsonStr = "{}" }));
            Assert.Contains("000008$ADAPTER_CAN_NOT_GET_ADAPTER", adapter.Message);
            MetaConfigException entity = Assert.Throws<MetaConfigException>(() => action.GetPropertyInfo(Entity("VALRELIO.Sample.Nope")));
            Assert.Contains("METACONFIG_CAN_NOT_FIND_METAOBJECT", entity.Message);
        }

        [Fact]
        public void PropertyPathsOverALink()
        {
            // A path to the linked entity's ID collapses to the link itself, so "Dept.ID" becomes
            // "Dept". Any other linked property keeps its full path.
            Assert.Equal("Dept", MetaConfigContainer.GetPropertyPath(null, Employee, "Dept.ID", null));
            Assert.Equal("Dept.FullCode", MetaConfigContainer.GetPropertyPath(null, Employee, "Dept.FullCode", null));
            Assert.Equal("Code", MetaConfigContainer.GetPropertyPath(null, Employee, "Code", null));

            // Resolving through the link returns the linked entity's property, here FullCode of
            // type String. The bare link gives the Dept property whose PropertyInfoFullName is the
            // Dept type. A path prefixed with the entity's own full name resolves as if the prefix
            // were absent.
            VALRELIOEntityPropertyInfo fullCode = MetaConfigContainer.GetEntityPropertyInfo(null, Employee, "Dept.FullCode", null);
            Assert.Equal("FullCode", fullCode.Name);
            Assert.Equal(VALRELIOEntityPropertyInfoType.String, fullCode.PropertyInfoType);
            Assert.Equal(Dept, MetaConfigContainer.GetEntityPropertyInfo(null, Employee, "Dept", null).PropertyInfoFullName);
            Assert.Equal("Code", MetaConfigContainer.GetEntityPropertyInfo(null, Employee, Employee + ".Code", null).Name);
        }
    }
}

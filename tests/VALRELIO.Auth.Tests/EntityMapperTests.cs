/*
 * Checks EntityMapper, which copies values from a source to a new target according to an
 * expression of "source:target" pairs separated by semicolons. Sources can be sample runtime
 * entities fetched through ServiceFactory, plain objects, or DataRows read by column name.
 * Multilingual values resolve in the current culture. The assembly attribute below turns off
 * parallel test runs, because tests in this project switch the static culture and auth
 * environment.
 */
using System.Data;
using System.Globalization;
using System.Linq;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Sample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Auth.Tests
{
    public class EntityMapperTests
    {
        private static Dept Sales()
        {
            // Fetches department D2 by querying the service with no criteria and picking D2 from
            // the result.
            return ServiceFactory.GetService("VALRELIO.Sample.Dept").Query(null).Cast<Dept>().Single(d => d.ID == "D2");
        }

        [Fact]
        public void RuntimeEntityMapsIntoAuthResEntity()
        {
            // FullCode is written into ParentID, so the entry carries the path code "01.01".
            AuthResEntity res = EntityMapper.GetEntity<AuthResEntity>(Sales(), "ID:ID;Name:Name;FullCode:ParentID;IsLeaf:IsLeaf");
            Assert.Equal("D2", res.ID);
            Assert.Equal("销售部", res.Name);
            Assert.Equal("01.01", res.ParentID);
            Assert.True(res.IsLeaf);
            // A source property that is null maps to null.
            Assert.Null(EntityMapper.GetEntity<AuthResEntity>(new Dept { ID = "D9" }, "ID:ID;Name:Name").Name);
            Employee zhang = ServiceFactory.GetService("VALRELIO.Sample.Employee").Query(null).Cast<Employee>().First();
            // A target property typed BaseTree receives the same Dept instance, not a copy.
            Assert.Same(zhang.Dept, EntityMapper.GetEntity<DeptHolder>(zhang, "Dept:Dept").Dept);

            MultilingualField.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Multilingual names resolve in MultilingualField.CurrentCulture at the moment of
                // mapping.
                Assert.Equal("Sales", EntityMapper.GetEntity<AuthResEntity>(Sales(), "Name:Name").Name);
            }
            finally
            {
                MultilingualField.CurrentCulture = new CultureInfo("zh-CN");
            }
        }

        public class DeptHolder
        {
            public BaseTree Dept { get; set; }
        }

        [Fact]
        public void ObjectsAndRowsMapByExpression()
        {
            AuthResEntity source = new AuthResEntity { ID = "1", Name = "n" };
            // The two-type overload maps between typed objects; here ID goes to ParentID and Name
            // goes to ExtData.
            AuthResEntity typed = EntityMapper.GetEntity<AuthResEntity, AuthResEntity>(source, "ID:ParentID;Name:ExtData");
            Assert.Equal("1", typed.ParentID);
            Assert.Equal("n", typed.ExtData);

            AuthResEntity plain = EntityMapper.GetEntity<AuthResEntity>((object)source, "Name:Type");
            Assert.Equal("n", plain.Type);

            DataTable table = new DataTable();
            table.Columns.Add("F_ID", typeof(string));
            table.Columns.Add("F_NAME", typeof(string));
            table.Rows.Add("7", "seven");
            // DataRow sources are read by column name.
            AuthResEntity fromRow = EntityMapper.GetEntity<AuthResEntity>(table.Rows[0], "F_ID:ID;F_NAME:Name");
            Assert.Equal("7", fromRow.ID);
            Assert.Equal("seven", fromRow.Name);
            table.Rows.Add("8", null);
            // A DBNull cell maps to null.
            Assert.Null(EntityMapper.GetEntity<AuthResEntity>(table.Rows[1], "F_ID:ID;F_NAME:Name").Name);

            // GetMutilingual returns every language text of the field, not just the current one.
            Multilingual names = EntityMapper.GetMutilingual(Sales().Name);
            Assert.Equal("Sales", names["en-US"]);
            Assert.Equal("销售部", names["zh-CN"]);
        }

        [Fact]
        public void BadExpressionIsAMapError()
        {
            AuthResEntity source = new AuthResEntity { ID = "1" };
            // Any of these raises AuthAdapterException carrying the ADAPTER_ENTITY_MAP_ERROR code:
            // an item without a colon, an unknown source or target property, or an empty source
            // name on a DataRow.
            AuthAdapterException noColon = Assert.Throws<AuthAdapterException>(() => EntityMapper.GetEntity<AuthResEntity>((object)source, "ID"));
            Assert.Contains("000004$ADAPTER_ENTITY_MAP_ERROR", noColon.Message);
            Assert.Throws<AuthAdapterException>(() => EntityMapper.GetEntity<AuthResEntity>((object)source, "Missing:ID"));
            Assert.Throws<AuthAdapterException>(() => EntityMapper.GetEntity<AuthResEntity, AuthResEntity>(source, "ID:Missing"));
            Assert.Throws<AuthAdapterException>(() => EntityMapper.GetEntity<AuthResEntity>(new DataTable().NewRow(), ":ID"));
        }
    }
}

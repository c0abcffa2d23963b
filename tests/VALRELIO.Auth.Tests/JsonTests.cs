/*
 * Checks the JSON helpers. DataViewJsonConverter writes a DataView as an object whose data array
 * holds one object per row, and reads that form back. JsonSerializer.ToObject fills an existing
 * target from JSON.
 */
using System.Data;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Serialization;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class JsonTests
    {
        [Fact]
        public void DataViewRoundTripsThroughItsConverter()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add("a", 1);
            table.Rows.Add("b", 2);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.RegisterConverters(new[] { new DataViewJsonConverter() });

            // Values keep their JSON types: the string column is quoted and the int column is
            // written as a number.
            string json = serializer.Serialize(table.DefaultView);
            Assert.Equal("{\"data\":[{\"Code\":\"a\",\"Count\":1},{\"Code\":\"b\",\"Count\":2}]}", json);

            // Reading back rebuilds a view with one column per JSON key and one row per array
            // entry.
            DataView back = serializer.Deserialize<DataView>(json);
            Assert.Equal(2, back.Count);
            Assert.Equal("b", back[1]["Code"]);
            Assert.Equal(2, back[1]["Count"]);

            // Serialization follows the view's RowFilter and Sort, not the table's row order.
            table.DefaultView.RowFilter = "Count > 0";
            table.DefaultView.Sort = "Count DESC";
            Assert.Equal("{\"data\":[{\"Code\":\"b\",\"Count\":2},{\"Code\":\"a\",\"Count\":1}]}", serializer.Serialize(table.DefaultView));

            // JSON nulls become DBNull.Value in the rebuilt view.
            DataView withNull = serializer.Deserialize<DataView>("{\"data\":[{\"Code\":null,\"Count\":1},{\"Code\":\"b\",\"Count\":null}]}");
            Assert.Equal(System.DBNull.Value, withNull[0]["Code"]);
            Assert.Equal("b", withNull[1]["Code"]);
            Assert.Equal(System.DBNull.Value, withNull[1]["Count"]);
        }

        [Fact]
        public void ToObjectReadsTheJsonOrKeepsTheTarget()
        {
            DeserializeInfo info = JsonSerializer.ToObject(new DeserializeInfo(), "{\"TypeName\":\"VALRELIO.Sample.Dept\"}");
            Assert.Equal("VALRELIO.Sample.Dept", info.TypeName);

            DeserializeInfo target = new DeserializeInfo { TypeName = "kept" };
            // An empty or null string leaves the target untouched and returns that same instance.
            Assert.Same(target, JsonSerializer.ToObject(target, ""));
            Assert.Same(target, JsonSerializer.ToObject(target, null));
        }
    }
}

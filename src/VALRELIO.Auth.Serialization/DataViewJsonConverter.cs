/*
 * Lets JavaScriptSerializer write a DataView as a dictionary built from its table, and read one
 * back from a dictionary whose "data" entry holds a list of row dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Core;


namespace VALRELIO.Auth.Serialization
{
    public class DataViewJsonConverter : JavaScriptConverter
    {
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            var dv = obj as DataView;
            return JsonSerializer.ToDictionary(dv.ToTable());
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type,
            JavaScriptSerializer serializer)
        {
            if (dictionary == null)
                throw new AuthException(AuthException.JsonDESerialize_ERROR);
            var dt = new DataTable();
            // The row list is read from the "data" key.
            var dataList = (ArrayList)dictionary["data"];
            if (dictionary.Count > 0)
            {
                foreach (var data in dataList)
                {
                    var dicData = (IDictionary<string, object>)data;
                    // Columns come from the first row only. Each takes its value's runtime type,
                    // or object when the value is null. For example, {"A":1,"B":null} gives A as
                    // Int32 and B as object.
                    if (dt.Columns.Count == 0)
                    {
                        foreach (var key in dicData.Keys)
                        {
                            dt.Columns.Add(key, dicData[key] == null ? typeof(object) : dicData[key].GetType());
                        }
                    }                    
                    var dr = dt.NewRow();
                    foreach (var key in dicData.Keys)
                    {
                        // Null JSON values are stored as DBNull, the DataTable's null marker.
                        dr[key] = dicData[key] ?? DBNull.Value;
                    }
                    dt.Rows.Add(dr);
                }
            }
            // An empty row list yields a DataView over a table with no columns.
            return new DataView(dt);         
        }
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new[] { typeof(DataView)}; }
        }
    }
}

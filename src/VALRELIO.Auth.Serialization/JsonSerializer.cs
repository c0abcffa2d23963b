/*
 * Converts between objects and JSON with the .NET JavaScriptSerializer. ToJSON takes custom
 * converters from the object itself or, for a DirectResponse, from its Data, registers them, and
 * wraps any failure in a VALRELIODirectException. ToObject falls back to a given default for blank
 * input. ToDictionary reshapes a DataTable into a single "data" key holding one column-to-value
 * map per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using VALRELIO.Runtime.WebUI.Direct;

namespace VALRELIO.Auth.Serialization
{
    /// <summary>
    /// JSON序列化工具
    /// </summary>
    public static class JsonSerializer
    {
        /// <summary>
        /// 序列化对象，注册对象（或DirectResponse的Data）提供的序列化器
        /// </summary>
        public static string ToJSON(object obj)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                IJavaScriptConvertAble convertAble = obj as IJavaScriptConvertAble;
                // Reached only when the object does not implement the converter interface itself;
                // the whole response is still serialized, with Data's converters registered.
                if (convertAble == null && obj is DirectResponse)
                {
                    convertAble = ((DirectResponse)obj).Data as IJavaScriptConvertAble;
                }
                List<JavaScriptConverter> converters = convertAble == null ? null : convertAble.GetJavaScriptConverter();
                if (converters != null)
                {
                    serializer.RegisterConverters(converters);
                }
                return serializer.Serialize(obj);
            }
            catch (Exception e)
            {
                throw new VALRELIODirectException(e.Message, e);
            }
        }

        /// <summary>
        /// 反序列化对象，字符串为空时返回target
        /// </summary>
        public static T ToObject<T>(T target, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return target;
            }
            // Otherwise target is ignored: a fresh T is built from the JSON rather than filled
            // into target.
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        /// <summary>
        /// 表格转为 {"data": [ {列名: 值} ]}
        /// </summary>
        public static IDictionary<string, object> ToDictionary(DataTable table)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (DataRow row in table.Rows)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                foreach (DataColumn column in table.Columns)
                {
                    // Values come straight from the row, so empty cells appear as DBNull.Value
                    // rather than null.
                    item.Add(column.ColumnName, row[column]);
                }
                rows.Add(item);
            }
            return new Dictionary<string, object> { { "data", rows } };
        }
    }
}

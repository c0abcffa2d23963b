/*
 * Serializes a property description collection into a dictionary for JavaScriptSerializer. The
 * collection's flags and names go at the top level, and a PropertyInfos list holds one entry per
 * item. Derived classes name the types it handles and may add per-item fields, either to the
 * item's entry or to the top level. Reading JSON back is refused.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    /// <summary>
    /// 属性信息集合的序列化器
    /// </summary>
    public abstract class VALRELIOPropertyInfoCollectionJavaScriptConverter : JavaScriptConverter
    {
        protected abstract void AddConvertItem(IGTPPropertyInfo item, Dictionary<string, object> listDict, Dictionary<string, object> result);

        protected abstract void AddSupportTypes(List<Type> types);

        public override IEnumerable<Type> SupportedTypes
        {
            get
            {
                // Rebuilt on every read, so the list reflects whatever AddSupportTypes adds at
                // that moment.
                List<Type> types = new List<Type>();
                AddSupportTypes(types);
                return types;
            }
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // The cast throws InvalidCastException if the serializer passes in an object that does
            // not implement the collection interface.
            IGTPPropertyInfoCollection collection = (IGTPPropertyInfoCollection)obj;
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("Name", collection.Name);
            result.Add("DisplayName", collection.DisplayName);
            result.Add("Length", collection.Length);
            result.Add("ClassQueryAble", collection.ClassQueryAble);
            result.Add("TreeAble", collection.TreeAble);
            result.Add("QueryAble", collection.QueryAble);
            result.Add("ScriptFunctionSupport", collection.ScriptFunctionSupport);
            result.Add("ConditionAble", collection.ConditionAble);
            result.Add("NeedMapCondition", collection.NeedMapCondition);
            // Only the mapped property's name is emitted, or null when none is set.
            result.Add("MapConditionInfo", collection.MapConditionInfo == null ? null : collection.MapConditionInfo.Name);
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (IGTPPropertyInfo item in collection)
            {
                Dictionary<string, object> listDict = new Dictionary<string, object>();
                listDict.Add("Name", item.Name);
                listDict.Add("DisplayName", item.DisplayName);
                listDict.Add("isLeafNode", item.isLeafNode);
                listDict.Add("IsVisible", item.IsVisible);
                listDict.Add("IsExtData", item.IsExtData);
                // Receives both maps so a subclass can add to the item entry or to the top-level
                // result; adding a key already present throws.
                AddConvertItem(item, listDict, result);
                list.Add(listDict);
            }
            result.Add("PropertyInfos", list);
            return result;
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "Deserialize" });
        }
    }
}

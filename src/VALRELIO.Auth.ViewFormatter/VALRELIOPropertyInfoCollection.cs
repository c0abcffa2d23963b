/*
 * Keeps an ordered list of property descriptions that code in this assembly fills through Add and
 * that callers read by name, by count or by enumeration. Its flags and names can be set only from
 * within the assembly. Derived classes choose the JSON converters used to serialize it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    /// <summary>
    /// 属性信息集合
    /// </summary>
    [Serializable]
    public abstract class VALRELIOPropertyInfoCollection : IGTPPropertyInfoCollection
    {
        private List<IGTPPropertyInfo> items = new List<IGTPPropertyInfo>();

        public string Name { get; internal set; }

        public string DisplayName { get; internal set; }

        public bool QueryAble { get; internal set; }

        public bool ClassQueryAble { get; internal set; }

        public bool TreeAble { get; internal set; }

        public bool ScriptFunctionSupport { get; internal set; }

        public bool ConditionAble { get; internal set; }

        public IGTPPropertyInfo MapConditionInfo { get; internal set; }

        public bool NeedMapCondition
        {
            // A collection needs a mapped condition exactly when a condition property has been
            // assigned.
            get { return MapConditionInfo != null; }
        }

        public IGTPPropertyInfo this[string propertyName]
        {
            // Linear, case-sensitive search that returns the first match, so a duplicate name is
            // shadowed and a missing name yields null.
            get { return items.FirstOrDefault(item => item.Name == propertyName); }
        }

        public bool Contains(string propertyName)
        {
            return this[propertyName] != null;
        }

        public int Length
        {
            get { return items.Count; }
        }

        internal void Add(IGTPPropertyInfo item)
        {
            items.Add(item);
        }

        public abstract List<JavaScriptConverter> GetJavaScriptConverter();

        public IEnumerator<IGTPPropertyInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

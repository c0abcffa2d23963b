/*
 * Named set of property infos that can be looked up by property name. It has a count and
 * capability flags for query, tree, condition and script use. It can hold an optional map
 * condition property and supplies its own JSON converters.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    public interface IGTPPropertyInfoCollection : IEnumerable<IGTPPropertyInfo>, IJavaScriptConvertAble
    {
        string Name { get; }

        string DisplayName { get; }

        IGTPPropertyInfo this[string propertyName] { get; }

        bool Contains(string propertyName);

        int Length { get; }

        bool ClassQueryAble { get; }

        bool TreeAble { get; }

        bool QueryAble { get; }

        bool ScriptFunctionSupport { get; }

        bool ConditionAble { get; }

        bool NeedMapCondition { get; }

        IGTPPropertyInfo MapConditionInfo { get; }
    }
}

/*
 * Formatter contracts that share the primary, display and extra-data key names. They cover grid
 * listing and querying, tree child listing on top of the grid, paged listing, and
 * authorization-entity list and page variants.
 */
using System.Collections;
using System.Collections.Generic;

namespace VALRELIO.Auth.ViewFormatter
{
    public interface IGTPViewFormatter
    {
        string PrimaryKey { get; }

        string DisplayKey { get; }

        string ExtDataKey { get; }
    }

    public interface IGTPGridViewFormatter : IGTPViewFormatter
    {
        IList GetList();

        IList QueryList(string queryTypeKeyValue, string filterExpression);
    }

    public interface IGTPTreeViewFormatter : IGTPGridViewFormatter, IGTPViewFormatter
    {
        IList GetTreeChildList(string typeName, string ParentID, int level);
    }

    public interface IGTPGridPageViewFormatter : IGTPViewFormatter
    {
        /// <summary>
        /// Takes pageSize before pageIndex, while the page delegates take them the other way round,
        /// so implementations must map the two by name.
        /// </summary>
        PageInfo GetListByPageIndex(string queryTypeKeyValue, string expression, int pageSize, int pageIndex);
    }

    public interface IGTPAuthGridFormatter : IGTPViewFormatter
    {
        IList<IAuthResEntity> GetAuthResEntityList();

        IList<IAuthResEntity> QueryAuthResEntityList(string queryTypeKeyValue, string filterExpression);
    }

    public interface IGTPAuthGridPageViewFormatter : IGTPViewFormatter
    {
        AuthResEntityPageInfo GetAuthEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex);
    }
}

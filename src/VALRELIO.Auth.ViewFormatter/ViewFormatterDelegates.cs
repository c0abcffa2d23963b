/*
 * Delegate types that the view formatter stores and forwards to. Both page delegates take
 * pageIndex before pageSize, the reverse of the formatter interfaces' page methods. The list,
 * query and child delegates return an untyped IList, while the authorization ones return
 * IAuthResEntity lists.
 */
using System.Collections;
using System.Collections.Generic;

namespace VALRELIO.Auth.ViewFormatter
{
    public delegate IList<IAuthResEntity> GetAuthResEntityListHandle();

    public delegate AuthResEntityPageInfo GetAuthResEntityPageInfoHandle(string queryTypeKeyValue, string expression, int pageIndex, int pageSize);

    public delegate IList<IAuthResEntity> QueryAuthResEntityListHandle(string queryTypeKeyValue, string filterExpression);

    public delegate IList LazyGetChildList(string typeName, string parentID, int level);

    public delegate IList LazyGetList();

    public delegate PageInfo LazyGetPageViewByIndex(string queryTypeKeyValue, string expression, int pageIndex, int pageSize);

    public delegate IList LazyGetRootList();

    public delegate IList LazyQueryList(string queryTypeKeyValue, string filterExpression);
}

/*
 * Wraps caller-supplied delegates as one object that implements the tree, grid, paged grid and
 * authorization-entity formatter interfaces. Each constructor fills one group of delegates plus
 * the key names. A constructor throws ViewFormatterException with NotImplemented_ERROR if a
 * required delegate is null. Each interface method forwards to its delegate when one is present,
 * and otherwise throws the same error naming itself. Only the operations that match the chosen
 * constructor work, and every call runs the delegate again with nothing cached.
 */
using System.Collections;
using System.Collections.Generic;
namespace VALRELIO.Auth.ViewFormatter
{
     ///<summary>
    /// GridView的数据提供器
    ///</summary>
    public class VALRELIOViewFormatter : IGTPTreeViewFormatter
                                    ,IGTPGridViewFormatter
                                    ,IGTPGridPageViewFormatter
                                    ,IGTPAuthGridFormatter
                                    ,IGTPAuthGridPageViewFormatter
                                    
    {
        #region 私有变量

        /// <summary>
        /// These private events act as plain delegate fields: each holds the one callback a
        /// constructor assigned, and null means that operation was not supplied.
        /// </summary>
        private event LazyGetList getAllList;

        private event LazyGetList getRootList;

        private event LazyQueryList queryList;

        private event LazyGetChildList getChildList;

        private event LazyGetPageViewByIndex getPageList;

        private event GetAuthResEntityListHandle getAuthResEntityListEventHandle;

        private event QueryAuthResEntityListHandle queryAuthResEntityListEventHandle;

        private event GetAuthResEntityPageInfoHandle getAuthResEntityPageInfoEventHandle;
     
        /// <summary>
        /// Key names reported to callers. Only the two authorization-entity constructors set
        /// ExtDataKey; otherwise it stays null.
        /// </summary>
        private string _primaryKey;
        private string _displayKey;
        private string _extDataKey;
        public string PrimaryKey
        {
            get { return _primaryKey; }
        }

        public string DisplayKey
        {
            get { return _displayKey; }
        }

        public string ExtDataKey 
        {
            get { return _extDataKey; }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// Grid constructor. Only queryMethod is required, so listMethod may be null, in which case
        /// GetList throws but QueryList still works. If the check throws, the object is discarded
        /// despite the fields assigned above.
        /// </summary>
        public VALRELIOViewFormatter(LazyGetList listMethod,
            LazyQueryList queryMethod,
            string primaryKey,
            string displayName)
        {
            _primaryKey = primaryKey;
            _displayKey = displayName;
            queryList = queryMethod;
            getAllList = listMethod;
            if (queryMethod == null)
            {
                throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "QueryList" });
            }
        }

        /// <summary>
        /// Paged grid constructor: only GetListByPageIndex works afterwards, and every other method
        /// throws.
        /// </summary>
        public VALRELIOViewFormatter(LazyGetPageViewByIndex pageMethod,
           string primaryKey,
           string displayName)
        {
            _primaryKey = primaryKey;
            _displayKey = displayName;
            getPageList = pageMethod;
            if (pageMethod == null)
            {
                throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "pageMethod" });
            }
        }

        /// <summary>
        /// Tree constructor: both the root list and child list delegates are required, and
        /// GetTreeChildList uses the child delegate.
        /// </summary>
        public VALRELIOViewFormatter(LazyGetList listMethod ,LazyGetChildList childListMethod,
                                string primaryKey, string displayName)
        {
            _primaryKey = primaryKey;
            _displayKey = displayName;
            getRootList = listMethod;
            getChildList = childListMethod;
            if (listMethod == null || childListMethod == null)
            {
                throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "listMethod,childListMethod" });
            }

        }

        /// <summary>
        /// Authorization-entity list constructor: both delegates are required, and extName becomes
        /// ExtDataKey.
        /// </summary>
        public VALRELIOViewFormatter(GetAuthResEntityListHandle resEntityListMethod,
                               QueryAuthResEntityListHandle queryResEntityListMethod, string primaryKey, string displayName, string extName)
        {
            _primaryKey = primaryKey;
            _extDataKey = extName;
            _displayKey = displayName;
            
            getAuthResEntityListEventHandle = resEntityListMethod;
            queryAuthResEntityListEventHandle = queryResEntityListMethod;
            if (resEntityListMethod == null || queryResEntityListMethod == null)
            {
                throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "resEntityListMethod,queryResEntityListMethod" });
            }
        }

        /// <summary>
        /// Authorization-entity page constructor: the page delegate is required, and extName
        /// becomes ExtDataKey.
        /// </summary>
        public VALRELIOViewFormatter(GetAuthResEntityPageInfoHandle resEntityPageMethod, 
                              string primaryKey, string displayName, string extName)
        {
            _primaryKey = primaryKey;
            _extDataKey = extName;
            _displayKey = displayName;
            getAuthResEntityPageInfoEventHandle = resEntityPageMethod;
            if (resEntityPageMethod == null)
            {
                throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "resEntityPageMethod" });
            }
        }

        #endregion


        #region IGTPViewFormatter Members




        /// <summary>
        /// Calls the list delegate given to the grid constructor. For example, a formatter built
        /// with the paged constructor throws NotImplemented_ERROR here with the parameter GetList.
        /// </summary>
        public IList GetList()
        {
            if (getAllList != null)
            {
                return getAllList();
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "GetList" });
        }

        

        /// <summary>
        /// Passes both strings unchanged to the query delegate; any filtering is done by that
        /// delegate.
        /// </summary>
        public IList QueryList(string queryTypeKeyValue, string filterExpression)
        {
            if (queryList != null)
            {
                return queryList(queryTypeKeyValue,filterExpression);
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "QueryList" });
        }

        /// <summary>
        /// Forwards the type name, parent ID and level to the child list delegate, which decides
        /// what a level means.
        /// </summary>
        public IList GetTreeChildList(string typeName, string parentID, int level)
        {
            if (getChildList != null)
            {
                return getChildList(typeName, parentID, level);
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "GetTreeChildList" });
        }

        /// <summary>
        /// The interface takes pageSize then pageIndex, but LazyGetPageViewByIndex takes pageIndex
        /// then pageSize, so the arguments are passed in swapped order. For example,
        /// GetListByPageIndex(k, e, 20, 3) calls getPageList(k, e, 3, 20), meaning page index 3
        /// with page size 20.
        /// </summary>
        public PageInfo GetListByPageIndex(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            if(getPageList!=null)
            {
                return getPageList(queryTypeKeyValue, expression, pageIndex, pageSize);
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "GetListByPageIndex" });
        }

        /// <summary>
        /// Returns the delegate's list directly.
        /// </summary>
        public IList<IAuthResEntity> GetAuthResEntityList()
        {
            if (getAuthResEntityListEventHandle != null)
            {
                return getAuthResEntityListEventHandle();
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "GetAuthResEntityList" });
        }

        /// <summary>
        /// Same forwarding as QueryList but for authorization resource entities; it throws unless
        /// the formatter was built with the authorization-entity list constructor.
        /// </summary>
        public IList<IAuthResEntity> QueryAuthResEntityList(string queryTypeKeyValue, string filterExpression)
        {
            if (queryAuthResEntityListEventHandle != null)
            {
                return queryAuthResEntityListEventHandle(queryTypeKeyValue,filterExpression);
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "QueryAuthResEntityList" });
        }

        /// <summary>
        /// Forwards to the delegate from the authorization-entity page constructor, and throws if
        /// there is none.
        /// </summary>
        public AuthResEntityPageInfo GetAuthEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            if (getAuthResEntityPageInfoEventHandle != null)
            {
                return getAuthResEntityPageInfoEventHandle(queryTypeKeyValue, expression, pageSize, pageIndex);
            }
            throw new ViewFormatterException(ViewFormatterException.NotImplemented_ERROR, new[] { "GetAuthEntityPageInfo" });
        }

        #endregion


    }
}

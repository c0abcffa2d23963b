/*
 * Wraps one IResAdapter and passes resource and metadata queries to it. Metadata, script function
 * and paging calls go straight to the adapter. Tree and list calls first check that the adapter
 * also implements the matching optional interface (tree resources, grid formatting or auth grid
 * formatting) and throw AuthAdapterException when it does not.
 */
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 资源控制器：按适配器实现的接口取资源
    /// </summary>
    public class ResourceController
    {
        /// <summary>
        /// Set once by the constructor; every query below is answered through this instance.
        /// </summary>
        private IResAdapter adapter;

        public ResourceController(IResAdapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// The as-cast gives null for a missing interface, which becomes AuthAdapterException with
        /// ADAPTER_NotImplemented rather than a NullReferenceException later at the call site.
        /// </summary>
        private T getAdapter<T>() where T : class
        {
            T result = adapter as T;
            if (result == null)
            {
                throw new AuthAdapterException(AuthAdapterException.ADAPTER_NotImplemented);
            }
            return result;
        }

        public IGTPPropertyInfoCollection GetMetaInfoList()
        {
            return adapter.GetMetaInfoList();
        }

        public IGTPPropertyInfoCollection GetChildMetaInfoList(string parentId)
        {
            return adapter.GetMetaChildInfoList(parentId);
        }

        public AuthMetaData GetAuthMetaData()
        {
            return adapter.GetAuthMetaData();
        }

        public List<AuthResEntity> GetScriptFunctions()
        {
            return adapter.GetScriptFunctions();
        }

        public List<AuthResEntity> GetRootResource()
        {
            return getAdapter<ITreeResourceAdapter>().GetRootResource();
        }

        public List<AuthResEntity> GetChildResources(string parentId, string typeName, int level)
        {
            // The adapter takes typeName before parentId, the reverse of this method's parameter
            // order.
            return getAdapter<ITreeResourceAdapter>().GetChildResources(typeName, parentId, level);
        }

        public IList GetList()
        {
            return getAdapter<IGridViewFormatAble>().GetGridFormatter().GetList();
        }

        public IList QueryList(string queryTypeKeyValue, string filterExpression)
        {
            return getAdapter<IGridViewFormatAble>().GetGridFormatter().QueryList(queryTypeKeyValue, filterExpression);
        }

        public IList<IAuthResEntity> GetAuthResEntityList()
        {
            return getAdapter<IAuthGridViewFormatAble>().GetAuthGridFormatter().GetAuthResEntityList();
        }

        public IList<IAuthResEntity> QueryAuthResEntityList(string queryTypeKeyValue, string filterExpression)
        {
            return getAdapter<IAuthGridViewFormatAble>().GetAuthGridFormatter().QueryAuthResEntityList(queryTypeKeyValue, filterExpression);
        }

        public PageInfo GetPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            // Unlike the tree and list methods, paging calls the formatter on the adapter
            // directly, with no interface check.
            return adapter.GetPageGridFormatter().GetListByPageIndex(queryTypeKeyValue, expression, pageSize, pageIndex);
        }

        public AuthResEntityPageInfo GetAuthResEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            return adapter.GetAuthPageGridFormatter().GetAuthEntityPageInfo(queryTypeKeyValue, expression, pageSize, pageIndex);
        }
    }
}

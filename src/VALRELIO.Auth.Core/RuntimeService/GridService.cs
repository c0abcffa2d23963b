/*
 * Lists entities for a grid view: the whole set, a set filtered by a query key and filter
 * expression, or one page at a time. Each query uses the method set in GridMethodConfigInfo when
 * there is one. Otherwise it falls back to the runtime service's own Query or QueryPage through
 * the ServiceBase helpers. GetList, QueryList and GetPageList map the raw entities into
 * IAuthResEntity items. Any failure becomes a RuntimeServiceException with the can-not-get-data
 * code, and the inner exception is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.DataObject.Entity;


namespace VALRELIO.Auth.Core.RuntimeService
{
	internal class GridService : ServiceBase
	{
		internal GridService(MeataConfigPropertyInfos metaConfig) : base(metaConfig) { }

		internal IList GetEntityList()
		{
			try
			{
				IList resultlist = null;
				if (_metaConfig.MetaCfgInfo.GridMethodConfigInfo != null&& _metaConfig.MetaCfgInfo.GridMethodConfigInfo.GetListMethodConfig != null)
				{
					// An empty Criteria is passed, so no query key or filter reaches the
					// configured method or the default query.
					resultlist = Excute(_metaConfig.MetaCfgInfo.GridMethodConfigInfo.GetListMethodConfig, new Criteria());
				}
				else
				{
					resultlist = Excute(null, new Criteria());
				}
				return resultlist;
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal IList QueryEntityList(string queryKeyValue, string fileterExpression)
		{
			try
			{
				IList resultlist = null;
				// The meta configuration builds the criteria from the key value and the filter
				// text. The configured method and the default query both receive the same object.
				Criteria criteria = _metaConfig.GetCriteria(queryKeyValue, fileterExpression);
				if (_metaConfig.MetaCfgInfo.GridMethodConfigInfo != null && _metaConfig.MetaCfgInfo.GridMethodConfigInfo.QueryListMethodConfig != null)
				{
					resultlist = Excute(_metaConfig.MetaCfgInfo.GridMethodConfigInfo.QueryListMethodConfig, criteria);
				}
				else
				{
					resultlist = Excute(null, criteria);
				}
				return resultlist;
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}

		/// <summary>
		/// This method takes pageIndex before pageSize, while ExcutePage and GetPageList take
		/// pageSize first, so callers must not swap them.
		/// </summary>
		internal PageInfo GetPageEntityList(string queryKeyValue, string fileterExpression, int pageIndex, int pageSize)
		{
			try
			{
				Criteria criteria = _metaConfig.GetCriteria(queryKeyValue, fileterExpression);
				if (_metaConfig.MetaCfgInfo.GridMethodConfigInfo != null && _metaConfig.MetaCfgInfo.GridMethodConfigInfo.PageListMethodConfig != null)
					return ExcutePage<PageInfo>(_metaConfig.MetaCfgInfo.GridMethodConfigInfo.PageListMethodConfig, criteria, pageSize, pageIndex);
				else
					return ExcutePage<PageInfo>(null, criteria, pageSize, pageIndex);
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal IList<IAuthResEntity> GetList()
		{
			try
			{
				return GetAuthInfoList(GetEntityList());
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal IList<IAuthResEntity> QueryList(string queryKeyValue, string fileterExpression)
		{
			try
			{
				return GetAuthInfoList(QueryEntityList(queryKeyValue, fileterExpression));
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		/// <summary>
		/// This follows the same choice as GetPageEntityList, but AuthResEntityPageInfo makes
		/// getPageInfo map the page's entities into EntityList.
		/// </summary>
		internal AuthResEntityPageInfo GetPageList(string queryKeyValue, string fileterExpression, int pageSize, int pageIndex)
		{
			try
			{
				Criteria criteria = _metaConfig.GetCriteria(queryKeyValue, fileterExpression);
				if (_metaConfig.MetaCfgInfo.GridMethodConfigInfo != null && _metaConfig.MetaCfgInfo.GridMethodConfigInfo.PageListMethodConfig != null)
					return ExcutePage<AuthResEntityPageInfo>(_metaConfig.MetaCfgInfo.GridMethodConfigInfo.PageListMethodConfig, criteria, pageSize, pageIndex);
				else
					return ExcutePage<AuthResEntityPageInfo>(null, criteria, pageSize, pageIndex);
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
	}




}

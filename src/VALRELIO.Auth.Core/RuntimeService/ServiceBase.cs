/*
 * Shared base for the grid and tree services. It resolves a runtime IService by the configured
 * entity's full name, then runs queries either through the service's default Query/QueryPage or
 * through a configured method found by reflection on the service's concrete type. Results are
 * turned into IAuthResEntity/AuthResEntity items, either by reading key, name and extra properties
 * or through an EntityMapper expression. Query and reflection failures are rethrown as
 * RuntimeServiceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.DataObject.Extensions;

namespace VALRELIO.Auth.Core.RuntimeService
{
	internal abstract partial class ServiceBase
	{
		protected const string IDKey = "ID";
		protected const string NameKey = "Name";
		private IService _runtimeService;
		private Type _serviceType;
		protected MeataConfigPropertyInfos _metaConfig;

		/// <summary>
		/// Resolved lazily and cached. A null result or any factory error becomes
		/// CAN_NOT_GET_SERVICE.
		/// </summary>
		protected IService runtimeService
		{
			get
			{
				if (_runtimeService == null)
				{
					try
					{
						_runtimeService = ServiceFactory.GetService(_metaConfig.VALRELIOEntityFullName);
						if (_runtimeService == null)
							throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_SERVICE);
					}
					catch
					{
						throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_SERVICE);
					}
				}
				return _runtimeService;
			}
		}

		protected ServiceBase(MeataConfigPropertyInfos metaConfig)
		{
			_metaConfig = metaConfig;
			// Reading runtimeService here resolves the service eagerly, so constructing any
			// derived service throws when the entity has no runtime service.
			_serviceType = runtimeService.GetType();
		}
		internal List<IAuthResEntity> GetAuthInfoList(IList entitylist)
		{
			var resultlist = new List<IAuthResEntity>();
			IAuthResEntity resultEntity;
			// Each item must be a VALRELIOEntity, otherwise the cast in the loop throws.
			foreach (VALRELIOEntity entity in entitylist)
			{
				resultEntity = new AuthResEntity();
				resultEntity.ID = entity.GetEntityKey().Value.ToString();
				// Name is filled only when a name property is configured, and multilingual values
				// take their current-culture text.
				if (!String.IsNullOrEmpty(_metaConfig.MetaCfgInfo.NamePropertyName))
				{
					var namevalue = entity.Get(_metaConfig.MetaCfgInfo.NamePropertyName);
					if (namevalue is MultilingualString)
						resultEntity.Name = ((MultilingualString)namevalue).Get();
					else
						resultEntity.Name = namevalue.ToString();
				}
				if (_metaConfig.MetaCfgInfo.ExtPropertyName != null)
				{
					var ext = entity.Get(_metaConfig.MetaCfgInfo.ExtPropertyName);
					if (ext != null)
					{
						// The extra data becomes text: multilingual text, an enum's Value, a
						// referenced entity's key, or ToString for anything else.
						if (ext is MultilingualString)
							resultEntity.ExtData = ((MultilingualString)ext).Get();
						else if (ext is VALRELIOEnum)
							resultEntity.ExtData = ((VALRELIOEnum)ext).Value;
						else if (ext is VALRELIOEntity)
							resultEntity.ExtData = ((VALRELIOEntity)ext).GetEntityKey().Value.ToString();

						else
							resultEntity.ExtData = ext.ToString();
					}
				}
				resultlist.Add(resultEntity);
			}
			return resultlist;
		}
		internal IList Excute(IMethodInfo methodInfo, Criteria criteria)
		{
			if (methodInfo == null)
			{
				return getList(runtimeService.Query(criteria));
			}
			// A configured method is called with its stored arguments followed by the criteria.
			return ExcuteList(methodInfo.MethodName, getArguments(methodInfo, criteria));
		}
		internal T ExcutePage<T>(IMethodInfo methodInfo, Criteria criteria, int pageSize, int pageIndex) where T : PageInfo, new()
		{
			if (methodInfo == null)
			{
				return getPageInfo<T>(runtimeService.QueryPage(criteria, pageSize, pageIndex));
			}
			return ExcutePage<T>(methodInfo.MethodName, getArguments(methodInfo, criteria, pageSize, pageIndex));
		}
		/// <summary>
		/// The configured arguments come first. For example, stored ["a"] with criteria, size 20
		/// and index 1 gives ["a", criteria, 20, 1].
		/// </summary>
		private static object[] getArguments(IMethodInfo methodInfo, params object[] arguments)
		{
			var result = new List<object>(methodInfo.Arguments);
			result.AddRange(arguments);
			return result.ToArray();
		}
		/// <summary>
		/// The new T serves only to test its type. A return value that is not an IPagedList yields
		/// default(T), which is null for these page classes.
		/// </summary>
		internal T ExcutePage<T>(string methodName, object[] arguments) where T : new()
		{
			T result;
			try
			{

				result = new T();
				// The lookup is by name only, so the method name must be unique on the concrete
				// service type.
				MethodInfo methodinfo = _serviceType.GetMethod(methodName);
				object invokeresult = methodinfo.Invoke(runtimeService, arguments);
				if (invokeresult is IPagedList)
				{
					if (result is AuthResEntityPageInfo)
						invokeresult = getPageInfo<AuthResEntityPageInfo>((IPagedList)invokeresult);
					else
						invokeresult = getPageInfo<PageInfo>((IPagedList)invokeresult);
				}
				else
				{
					return default(T);
				}
				return (T)invokeresult;
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal IList ExcuteList(string methodName, object[] arguments)
		{
			try
			{
				MethodInfo methodinfo = _serviceType.GetMethod(methodName);
				return getList(methodinfo.Invoke(runtimeService, arguments));
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		private T getPageInfo<T>(IPagedList pageList) where T : PageInfo, new()
		{
			// Page count and index are copied from the paged list. Only AuthResEntityPageInfo gets
			// mapped entities, and other page types keep the raw entities in data.
			T result = new T();
			//包括两个网格返回值
			result.pageCount = pageList.PageCount;
			if (result is AuthResEntityPageInfo)
			{
				var resultinfo = result as AuthResEntityPageInfo;
				resultinfo.EntityList = GetAuthInfoList(pageList.Entities);
			}
			else
				result.data = pageList.Entities;
			result.pageIndex = pageList.PageIndex;

			return result;
		}
		/// <summary>
		/// A result that is not an IList raises AuthAdapterException rather than
		/// RuntimeServiceException.
		/// </summary>
		private static IList getList(object objs)
		{
			if (objs is IList)
				return (IList)objs;
			else
				throw new AuthAdapterException(AuthAdapterException.ADAPTER_QUERY_DATA_ERROR);
		}
		/// <summary>
		/// Each item is mapped separately by mapExpr, which pairs source properties with
		/// AuthResEntity members.
		/// </summary>
		internal List<AuthResEntity> GetAuthResList(IList entitylist, string mapExpr)
		{
			List<AuthResEntity> resultList = new List<AuthResEntity>();
			AuthResEntity result;
			foreach (var entity in entitylist)
			{
				result = EntityMapper.GetEntity<AuthResEntity>(entity, mapExpr);
				resultList.Add(result);
			}
			return resultList;
		}
	}

}

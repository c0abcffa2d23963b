/*
 * Caches authorization function records loaded from the configured data source and answers lookups
 * by full code, by function id and by module code. Records come from one joined query over the
 * function and resource tables. They are stored in the shared cache under two keys scoped by data
 * source name, and are reloaded lazily whenever the code-keyed entry is missing. A per-module
 * grouping is kept in a static field and rebuilt on demand after it is cleared. The class also
 * keeps a per-user dictionary built from the current session, plus thin Contains, Set and Get
 * wrappers over the same cache instance.
 */
using System.Collections.Generic;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Services.Identification;
using System;
using VALRELIO.Auth.Core;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Auth.Entity;
using System.Linq;
using VALRELIO.Org.DataService.Entities;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.DataService;
namespace VALRELIO.Auth.Core.Cache
{
	public static class AuthCache
	{
		/// <summary>
		/// 日志管理器
		/// </summary>
		private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(AuthCache));
        /// <summary>
        /// 数据源名称
        /// </summary>
        private static string _dataSourceName = "valrelio_org";
		/// <summary>
		/// 缓存对象
		/// </summary>
		private static ICache authcache = CacheFactory.GetInstance();
		/// <summary>
		/// 锁对象
		/// </summary>
		private static object functionLock = new object();

        /// <summary>
        /// Runs once, on first use of the class. SetAuthEnvironment must therefore be called before
        /// that point for Test to skip event wiring and the eager load; the default Debug value
        /// takes this branch.
        /// </summary>
        static AuthCache()
        {
            //如果系统运行在开发环节或者调试环境中
            if (VALRELIO.Auth.Entity.AuthInitConstInstances.GetAuthEnvironment() != VALRELIO.Auth.Entity.SystemEnvironment.Test)
            {
                // Both publish and unpublish of a dynamic business component drop and reload the
                // function entries, so later lookups see component changes.
                DynamicBizComponentManager.PublishEvent += new PublishDelegate(DynamicBizComponentManager_PublishEvent);
                DynamicBizComponentManager.UnPublishEvent += new PublishDelegate(DynamicBizComponentManager_UnPublishEvent);

                logger.WriteTraceLog(LogLevel.Debug, "初始化权限操作信息");
                initFunctionInfo();

                logger.WriteTraceLog(LogLevel.Debug, "初始化权限模块操作信息");
                // Groups the records that the previous call has just put into the cache.
                getModuleFunctionDict();
            }            
        }
        //取消发布动态组件数据
        static void DynamicBizComponentManager_UnPublishEvent(VALRELIO.Runtime.Metadata.Model.BizComponent.IBizComponentInfo comInfo)
        {
            // ClearCache removes both the code-keyed and id-keyed entries and nulls the module
            // grouping. Only the function entries are reloaded here; the grouping is rebuilt later
            // by getFunctioninfoByModuleCode when it finds it null.
            ClearCache(AuthCacheType.FunctionCache);
            initFunctionInfo();
        }
        //发布动态组件数据
        static void DynamicBizComponentManager_PublishEvent(IBizComponentInfo comInfo)
        {
            ClearCache(AuthCacheType.FunctionCache);
            initFunctionInfo();
        }
		/// <summary>
		/// 根据编码获取功能权限访问信息
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static FunctionInfo getFunctionInfo(string code)
		{
			// Reading FunctionDict reloads from the database if the entry for the current data
			// source is missing; an unknown code returns null.
			if (FunctionDict != null && FunctionDict.ContainsKey(code))
			{
				return FunctionDict[code];
			}
			return null;
		}
		/// <summary>
		/// 根据功能id获取权限信息
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static FunctionInfo getFunctionInfoById(string id)
		{
			// Ids are keyed by the decimal text of FunctionID, so "42" finds the function whose id
			// is 42; a null or empty id returns null before any lookup.
			if (!string.IsNullOrEmpty(id) && FunctionIdDict != null && FunctionIdDict.ContainsKey(id))
			{
				return FunctionIdDict[id];
			}
			return null;
		}

		public static FunctionInfo[] getFunctioninfoByModuleCode(string moduleCode)
		{
			// The grouping is null after SetDataSource or a function cache clear, and is rebuilt
			// here from the current data source. The returned array is a new one, so changing it
			// leaves the cached list alone; an unknown module yields null.
			if (moduleFunctionDict == null)
			{
				getModuleFunctionDict();
			}
			if (moduleFunctionDict.ContainsKey(moduleCode))
			{
				return moduleFunctionDict[moduleCode].ToArray();
			}
			return null;
		}
		/// <summary>
		/// 模块功能菜单缓存数据集合
		/// </summary>
		private static Dictionary<string, List<FunctionInfo>> moduleFunctionDict;

		/// <summary>
		/// 缓存模块的功能项信息
		/// </summary>
		private static void getModuleFunctionDict()
		{
			// Replaces any previous grouping and collects every cached function under its
			// ModuleCode, in the order FunctionDict enumerates them.
			moduleFunctionDict = new Dictionary<string, List<FunctionInfo>>();
			foreach (FunctionInfo info in FunctionDict.Values)
			{
				if (moduleFunctionDict.ContainsKey(info.ModuleCode))
				{
					List<FunctionInfo> infoList = moduleFunctionDict[info.ModuleCode];
					infoList.Add(info);
				}
				else
				{
					List<FunctionInfo> infoList = new List<FunctionInfo>();
					infoList.Add(info);
					moduleFunctionDict.Add(info.ModuleCode, infoList);
				}
			}
		}
		public static bool Contains(string key)
		{
			return authcache.Contains(key);
		}
		public static void Set(string key, object obj)
		{
			authcache.Set(key, obj);
		}
		public static object Get(string key)
		{
			// A missing key yields null, the same result as a key stored with a null value.
			if (authcache.Contains(key))
			{
				return authcache.Get(key);
			}
			return null;
		}
        public static string DataSourceName
        {
            get
            {
                return _dataSourceName;
            }
        }
		private static string cachekey
		{
			get
			{
				// Same text as the key FunctionDict builds, because the enum value is appended by
				// its name: data source valrelio_org gives "valrelio_org|FunctionCache".
				return _dataSourceName + '|' + AuthCacheType.FunctionCache;
			}
		}
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="datasourceName"></param>
        public static void SetDataSource(string datasourceName)
        {
            // Only a change is logged, but the assignment and the reset of the module grouping
            // happen on every call. Entries of earlier data sources stay under their own keys, so
            // switching back reuses them.
            if (!datasourceName.Equals(_dataSourceName))
                logger.WriteTraceLog(LogLevel.Debug, string.Format("设置缓存数据源:{0}", datasourceName));
            _dataSourceName = datasourceName;
            moduleFunctionDict = null;
        }
		/// <summary>
		/// 初始化功能点信息
		/// </summary>
		private static void initFunctionInfo()
		{
			Dictionary<string, Dictionary<string, FunctionInfo>> dict = new Dictionary<string, Dictionary<string, FunctionInfo>>();
			Dictionary<string, Dictionary<string, FunctionInfo>> idict = new Dictionary<string, Dictionary<string, FunctionInfo>>();
            Dictionary<string, FunctionInfo> infos = null;
			// The id-keyed entry uses the same key with a leading '#', e.g.
			// "#valrelio_org|FunctionCache". Each cached value is a one-entry dictionary keyed
			// again by the data source name.
			string functionIdCacheKey = '#' + _dataSourceName + '|' + AuthCacheType.FunctionCache;
			// Calls through this method are serialized by the shared lock. The database is queried
			// only when the code-keyed entry is absent.
			lock (functionLock)
			{
                if (infos == null)
                {
                    //从数据库中检索信息，
                    if (!authcache.Contains(cachekey))
                    {
                        Dictionary<string, FunctionInfo> infoIdDict;
                        Dictionary<string, FunctionInfo> infosdict = getFunctionInfos(out infoIdDict);

                        // getFunctionInfos either returns both dictionaries or throws, so after a
                        // successful query each entry is stored unless it already exists.
                        if (!authcache.Contains(cachekey) && infosdict != null)
                        {
                            dict.Add(_dataSourceName, infosdict);
                            authcache.Set(cachekey, dict);
                        }
                        if (!authcache.Contains(functionIdCacheKey) && infoIdDict != null)
                        {
                            idict.Add(_dataSourceName, infoIdDict);
                            authcache.Set(functionIdCacheKey, idict);
                        }
                    }

                }
			}
		}
		/// <summary>
		/// 删除主体权限中相应主体操作的访问关系
		/// </summary>
		/// <param name="functionCode"></param>
		private static void DeleteFunctionInfo(string functionCode)
		{
			// Deletes the access rules tied to a function before the function row, both matched by
			// full code in one batch. The rules go first because their subquery still needs the
			// function row.
			GSqlDataAccess dataAccess = GSqlDataAccessFactory.GetDataAccess(_dataSourceName);
			try
			{
				string deletesql = @"
                                           DELETE T_AUTH_OPT_RULE WHERE F_OPT_ID IN (SELECT F_FUNCTION_ID FROM  T_AUTH_FUNCTIONS WHERE F_FULL_CODE='{0}');
                                           DELETE  T_AUTH_FUNCTIONS WHERE  F_FULL_CODE='{0}';
            ";
				// Single quotes are doubled before the code is formatted into the statement, so
				// a'b becomes a''b.
				string safeCode = functionCode == null ? functionCode : functionCode.Replace("'", "''");
				deletesql = string.Format(deletesql, safeCode);
				if (dataAccess.ConnState == GSqlConnectionState.Closed)
				{
					dataAccess.OpenDatabase();
				}
				int res = dataAccess.ExecuteNonQuery(deletesql);
				// Zero affected rows counts as failure. This throw and any database error both
				// land in the catch and surface as the same AuthException, while the finally still
				// closes the connection.
				if (res < 1)
				{
					throw new AuthException(AuthException.DELETE_FUNCTION_DATA_ERROR);
				}
			}
			catch
			{
				throw new AuthException(AuthException.DELETE_FUNCTION_DATA_ERROR);
			}
			finally
			{
				dataAccess.CloseDatabase();
			}
		}
		/// <summary>
		/// 获取数据库主体权限访问信息
		/// </summary>
		/// <returns></returns>
		private static Dictionary<string, FunctionInfo> getFunctionInfos(out Dictionary<string, FunctionInfo> functionIdDict)
		{
			GSqlDataAccess dataAccess = GSqlDataAccessFactory.GetDataAccess(AuthCache.DataSourceName);
			try
			{
				Dictionary<string, FunctionInfo> infos = null;
				Dictionary<string, FunctionInfo> infosById = null;
				// Inner join, so functions without a matching resource row are not loaded; aliases
				// keep the function and resource full codes apart.
				string mysql = @"select func.F_FUNCTION_ID,func.F_DISPLAY_NAME,func.F_FULL_CODE as FunctionFullCode,F_FNGROUP_ID,
                                    func.F_LABEL,func.F_MODULE_CODE as FunctionModuleCode,func.F_IMAGE_PROPERTY,func.F_IMAGE_TYPE_NAME,
                                    res.F_RESOURCE_ID,res.F_NAME,res.F_ADAPTER_TYPE,res.F_ADAPTER_NAME,res.F_FULLCODE as ResourceFullCode,
                                    res.F_DESCRIPT,res.F_IS_BUILDIN
                                     from T_AUTH_FUNCTIONS func inner join T_AUTH_RESOURCE res
                                    on func.F_RESOURCE_ID=res.F_RESOURCE_ID";
				if (dataAccess.ConnState == GSqlConnectionState.Closed)
				{
					dataAccess.OpenDatabase();
				}
				var reader = dataAccess.SelectReader(mysql);
				FunctionInfo info = null;
				if (infos == null)
				{
					infos = new Dictionary<string, FunctionInfo>();
				}
				if (infosById == null)
				{
					infosById = new Dictionary<string, FunctionInfo>();
				}
				while (reader.Read())
				{
                    // A null column gives a null group id. The other columns go through ToString
                    // or Parse, so one value that fails to convert aborts the whole load.
                    string fngroupid = reader["F_FNGROUP_ID"]==null ? null:reader["F_FNGROUP_ID"].ToString();//分组编码
					long functionId = long.Parse(reader["F_FUNCTION_ID"].ToString());
					string functionDisname = reader["F_DISPLAY_NAME"].ToString();
					string functionCode = reader["FunctionFullCode"].ToString();
					int funlabel = int.Parse(reader["F_LABEL"].ToString());
					string functionModuleCode = reader["FunctionModuleCode"].ToString();
					string imageProperty = reader["F_IMAGE_PROPERTY"].ToString();
					string imageTypeName = reader["F_IMAGE_TYPE_NAME"].ToString();
					long resourceId = long.Parse(reader["F_RESOURCE_ID"].ToString());
					string resourceDisName = reader["F_NAME"].ToString();
					string resourceAdapterType = reader["F_ADAPTER_TYPE"].ToString();
					string resourceAdapterName = reader["F_ADAPTER_NAME"].ToString();
					string resourceCode = reader["ResourceFullCode"].ToString();
					string resourceDescription = reader["F_DESCRIPT"].ToString();
					string isbuildin = reader["F_IS_BUILDIN"].ToString();
					// The built-in flag accepts "1" or "true" in any letter case; anything else is
					// false.
					bool built = isbuildin == "1" || isbuildin.ToLower() == "true";
					// F_DESCRIPT is passed as the resource's serialized string, which NewInstance
					// parses as JSON to take the type name for entity adapters.
					AuthDataItem resource =
						AuthDataItem.NewInstance(resourceId, resourceDisName, resourceAdapterType, resourceAdapterName, resourceCode, built, resourceDescription,functionModuleCode);
						info =
						FunctionInfo.NewInstance(functionId, functionDisname, functionCode,funlabel, resource, functionModuleCode, fngroupid, imageProperty, imageTypeName);
					
                    // On a repeated full code the first row wins, and later rows are reachable
                    // only by id.
                    if (!infos.ContainsKey(info.FullCode))
                    {
                        infos.Add(info.FullCode, info);
                    }
					// A repeated FunctionID makes Add throw, which the catch turns into a query
					// failure for the whole load.
					infosById.Add(info.FunctionID.ToString(), info);
				}
				reader.Close();
				functionIdDict = infosById;
				return infos;
			}
			catch
			{
				// Every failure, including open, parse and duplicate-id errors, becomes the same
				// AuthException with the argument "操作"; the original exception is not kept.
				throw new AuthException(AuthException.QUERY_DATA_ERROR, new string[] { "操作" });
			}
			finally
			{
				dataAccess.CloseDatabase();
			}
		}
		/// <summary>
		/// 操作权限访问信息集合
		/// </summary>
		private static Dictionary<string, FunctionInfo> FunctionDict
		{
			get
			{
				// Loads on a miss, then unwraps the per-data-source dictionary, so each read
				// returns the cached instance itself.
				string functionCacheKey = _dataSourceName + '|' + AuthCacheType.FunctionCache;
				if (!authcache.Contains(functionCacheKey))
				{
					initFunctionInfo();
				}
				return	((Dictionary<string, Dictionary<string, FunctionInfo>>)authcache.Get(functionCacheKey))[_dataSourceName];				
			}
		}
		/// <summary>
		/// 操作权限访问信息集合
		/// </summary>
		private static Dictionary<string, FunctionInfo> FunctionIdDict
		{
			get
			{
				string functionCacheKey = '#'+_dataSourceName + '|' + AuthCacheType.FunctionCache;
				// Reading FunctionDict first ensures the load has run before the id-keyed entry is
				// read.
				if (FunctionDict != null)
				{
					return	((Dictionary<string, Dictionary<string, FunctionInfo>>)authcache.Get(functionCacheKey))[_dataSourceName];
				}
				return null;
					
			}
		}
		/// <summary>
		/// 用户基础信息集合
		/// </summary>
		public static UserRelationInfo getUserInfo(string userId)
		{
			Dictionary<string,UserRelationInfo> dict = userRelInofos;
			if (dict != null	&& dict.ContainsKey(userId))
			{
				return dict[userId];
			}
			return null;
		}
		private static Dictionary<string, UserRelationInfo> userRelInofos
		{
			get
			{
				// Rebuilds when the user entry is absent from the cache, or when a session with
				// organization context has a user id that is not yet in it. Otherwise the cached
				// dictionary is returned as is.
				if (!authcache.Contains(AuthCacheType.UserCache.ToString()) || (SessionContext.Current != null && SessionContext.Current.UserOrgContext != null
					&& !((Dictionary<string, UserRelationInfo>)authcache.Get(AuthCacheType.UserCache.ToString())).ContainsKey(SessionContext.Current.UserID)))
				{
					var infos = getUserRelInfos();
					if (infos != null)
					{
						authcache.Set(AuthCacheType.UserCache.ToString(), infos);
					}
					else
					{
						return null;
					}
				}
				return (Dictionary<string,UserRelationInfo>)authcache.Get(AuthCacheType.UserCache.ToString());
			}
		}
		private static Dictionary<string, UserRelationInfo> getUserRelInfos()
		{
			logger.WriteTraceLog(LogLevel.Debug,"获取登陆人员相关信息");
			// Works on a copy of the cached dictionary, so the cached instance stays unchanged
			// until the getter stores the new one.
			Dictionary<string, UserRelationInfo> dict = authcache.Contains(AuthCacheType.UserCache.ToString())
				? new Dictionary<string, UserRelationInfo>((Dictionary<string, UserRelationInfo>)authcache.Get(AuthCacheType.UserCache.ToString()))
				: new Dictionary<string, UserRelationInfo>();
			if (SessionContext.Current != null && SessionContext.Current.UserOrgContext != null)
			{
				dict.Add(SessionContext.Current.UserID,SessionContext.Current.UserOrgContext.OrgInfo);
			}
			else
			{
				// Without a session or organization context nothing can be added, so null is
				// returned and the getter leaves the cache untouched.
				dict = null;
			}
			return dict;
		}
		/// <summary>
		/// 清除
		/// </summary>
		/// <param name="cachetype"></param>
		public static void ClearCache(AuthCacheType cachetype)
		{
			// Function entries are keyed per data source, and other types by the enum name alone,
			// so UserCache removes "UserCache". For the function type, the '#' id entry and the
			// module grouping are dropped too.
			string key = cachetype == AuthCacheType.FunctionCache
				? _dataSourceName + '|' + cachetype : cachetype.ToString();
			if (authcache.Contains(key))
			{
				authcache.Remove(key);
			}
			if (cachetype == AuthCacheType.FunctionCache)
			{
				authcache.Remove('#' + key);
				moduleFunctionDict = null;
			}
		}
	}
}

/*
 * Defines the resource entity and deserialization carrier used by adapters, an abstract adapter
 * base that records a scenario and runs a deserialization hook, and an entity-backed adapter that
 * reads an entity type name, loads the meta configuration for that scenario and type, and serves
 * tree, grid and paged views from it. The constructors chain so that the base constructor's
 * virtual DeserializeByStr call fills entityTypeName before init fetches the meta config. Tree and
 * grid services are built lazily from that config, and every formatter wraps protected virtual
 * list methods in delegates, so subclasses change data retrieval by overriding those methods.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Common;
using VALRELIO.Auth.Entity;
using System.Collections;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Auth.Core.RuntimeService;
namespace VALRELIO.Auth.Core.Adapter
{
    [Serializable]
    public class AuthResEntity : IAuthResEntity
    {
        #region IEntity 成员
        /// <summary>
        /// Entities default to leaf nodes until IsLeaf is cleared.
        /// </summary>
        public AuthResEntity()
        {
            IsLeaf = true;
        }
        public string ID
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string ParentID
        {
            get;
            set;
        }

        public bool IsLeaf
        {
            get;
            set;
        }


        public string ExtData
        {
            get;
            set;
        }
        #endregion
    }

    [Serializable]
    public class DeserializeInfo : IAdapterInfo
    {
        public string TypeName
        {
            set;
            get;
        }
    }

    /// <summary>
    /// The deserialize hooks do nothing here; subclasses override them to read their own settings
    /// from the string or info object.
    /// </summary>
    public abstract class ResAdapter : IResAdapter, IMetaInfoAble, IAuthGridPageViewFormatAble, IGridPageViewFormatAble
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<ResAdapter>();
        protected string scenarios;
        protected bool supportFunctionLoader;
        protected IGTPPropertyInfoCollection propertyInfoList;
        /// <summary>
        /// Calls the virtual DeserializeByStr from the constructor, so an override runs before the
        /// derived constructor body; it can assign fields, but anything that body sets up is not
        /// yet available.
        /// </summary>
        protected ResAdapter(string str,string scenarios)
        {
            logger.WriteTraceLog(LogLevel.Trace,string.Format( "获取适配器场景：{0}",scenarios));
            this.scenarios = scenarios;
            logger.WriteTraceLog(LogLevel.Trace , "反序列化适配器信息");
            DeserializeByStr(str);
        }
        protected ResAdapter(IAdapterInfo info,string scenarios)
        {
            logger.WriteTraceLog(LogLevel.Trace, string.Format("获取适配器场景：{0}", scenarios));
            this.scenarios = scenarios;
            logger.WriteTraceLog(LogLevel.Trace , "反序列化适配器信息");
            DeserializeByStr(info);
        }

        /// <summary>
        /// Skips deserialization entirely; a derived class using this constructor must supply its
        /// settings itself.
        /// </summary>
        protected ResAdapter(string scenarios)
        {
            logger.WriteTraceLog(LogLevel.Trace, string.Format("获取适配器场景：{0}", scenarios));
            this.scenarios = scenarios;
        }
        #region IAdapter 成员

        protected virtual void DeserializeByStr(string deserializeStr)
        {
           
        }
        protected virtual void DeserializeByStr(IAdapterInfo info)
        {

        }
        public string Scenarios
        {
            get { return scenarios; }
        }

        public virtual bool SupportFunctionLoader {
            get
            {
                return supportFunctionLoader;
            }
        }
        /// <summary>
        /// Default script call text is the value followed by empty parentheses, e.g. "getOrg"
        /// becomes "getOrg()"; optInfo is ignored here.
        /// </summary>
        public virtual string GetScriptFunctionFormatString(IOptInfo optInfo, string value)
        {
            return value+"()";
        }
        public abstract IGTPPropertyInfoCollection GetMetaInfoList();
        public abstract IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId);
        public abstract AuthMetaData GetAuthMetaData();
        public abstract IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter();
        public abstract string AuthDataItemCode { get; }
        public abstract IGTPGridPageViewFormatter GetPageGridFormatter();
        public abstract List<AuthResEntity> GetScriptFunctions();
        #endregion
    }



    public abstract class EntityAdapterBase : ResAdapter, IEntityAdapter, ITreeResourceAdapter
         , ITreeViewFormatAble, IAuthGridViewFormatAble, IGridViewFormatAble
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<EntityAdapterBase>();
        protected string entityTypeName;
        protected string authDataItemCode;
        /// <summary>
        /// The auth data item code is the entity type name.
        /// </summary>
        public override string AuthDataItemCode {
            get
            {
                return EntityTypeName;
            }
        }
        public string EntityTypeName
        {
            get { return entityTypeName; }
        }
        protected IGTPTreeViewFormatter _treeFormatter;
        protected IGTPTreeViewFormatter _gridFormatter;
        private TreeService _treeService;
        private GridService _gridService;
        private MeataConfigPropertyInfos _metaConfig;
        protected IMeataConfigPropertyInfos metaConfig { get { return _metaConfig; } }
        /// <summary>
        /// Created on first access after _metaConfig is set and reused afterwards; returns null
        /// while no meta config exists, so tree helpers fail with a null reference until init has
        /// run.
        /// </summary>
        private TreeService treeService
        {
            get
            {
                if (_metaConfig != null && _treeService == null)
                {
                    _treeService = new TreeService(_metaConfig);
                }
                return _treeService;
            }
        }
        private GridService gridService
        {
            get
            {
                if (_metaConfig != null && _gridService == null)
                    _gridService = new GridService(_metaConfig);
                return _gridService;
            }
        }
        private List<AuthResEntity> _scriptFunctions;
        /// <summary>
        /// Loads script functions only once an entity type name is known; with no type name it
        /// stays null, which SupportFunctionLoader reports as false.
        /// </summary>
        private List<AuthResEntity> scriptFunctions
        {
            get
            {
                if (!string.IsNullOrEmpty(EntityTypeName) && _scriptFunctions == null)
                {
                    _scriptFunctions = GetScriptFunctions();
                }
                return _scriptFunctions;
            }
        }
        /// <summary>
        /// The base constructor has already set entityTypeName through the DeserializeByStr
        /// override, so init can look up the meta config for it.
        /// </summary>
        protected EntityAdapterBase(string deserializeStr, string scenarios)
            : base(deserializeStr, scenarios)
        {
            init();
        }
        protected EntityAdapterBase(DeserializeInfo info, string scenarios)
            : base(info, scenarios)
        {
            init();
        }
        /// <summary>
        /// Does not call init; the subclass must call Init with an entity type name before any
        /// tree, grid or formatter member is used, since they all read _metaConfig.
        /// </summary>
        protected EntityAdapterBase(string scenarios)
            : base(scenarios)
        {
        }
        private void init()
        {

            logger.WriteTraceLog(LogLevel.Trace,"获取元数据配置信息");
            // Looks up the configuration for this scenario and entity type; every service and
            // formatter below depends on the result.
            _metaConfig = MetaConfigContainer.GetMeataConfigPropertyInfos(scenarios, entityTypeName, null);

            logger.WriteTraceLog(LogLevel.Trace,"获取gridService");

        }

        /// <summary>
        /// Sets the type name before init so the meta config lookup uses it; calling again replaces
        /// _metaConfig, but services and formatters already built from the old config are kept.
        /// </summary>
        protected void Init(string entityTypeName)
        {
            this.entityTypeName = entityTypeName;
            init();

        }
        protected override void DeserializeByStr(string deserializeStr)
        {
            // Parses the JSON string into a DeserializeInfo and keeps only its TypeName.
            DeserializeInfo deserializeInfo = JsonSerializer.ToObject<DeserializeInfo>(new DeserializeInfo(), deserializeStr);
            entityTypeName = deserializeInfo.TypeName;
        }
        protected override void DeserializeByStr(IAdapterInfo info)
        {
            // The cast throws InvalidCastException if info is not a DeserializeInfo.
            DeserializeInfo deserializeInfo = (DeserializeInfo)info;
            entityTypeName = deserializeInfo.TypeName;
        }
        #region EntityAdapterBase
        /// <summary>
        /// Paging and list helpers for subclasses; they pass a method name and arguments through to
        /// the grid service.
        /// </summary>
        protected PageInfo ExcutePage(string methodName, object[] arguments)
        {
            return gridService.ExcutePage<PageInfo>(methodName, arguments);
        }

        protected AuthResEntityPageInfo ExcuteAuthPage(string methodName, object[] arguments)
        {
            return gridService.ExcutePage< AuthResEntityPageInfo>(methodName, arguments);
        }

        protected IList ExcuteList(string methodName, object[] arguments)
        {
            return gridService.ExcuteList(methodName, arguments);
        }

        protected List<AuthResEntity> GetTreeAuthResList(IList list, string panrentIdPropertyName, string isLeafPropertyName)
        {
            return treeService.GetAuthResList(list, panrentIdPropertyName, isLeafPropertyName);
        }

        protected List<AuthResEntity> GetAuthResList(IList list)
        {
            return treeService.GetAuthResList(list);
        }

        protected virtual List<AuthResEntity> GetRootResource(string panrentIdPropertyName, string isLeafPropertyName)
        {
            return GetTreeAuthResList(getRootList(),panrentIdPropertyName,isLeafPropertyName);
        }
        /// <summary>
        /// Converts root entities with the default tree settings; the protected overload takes the
        /// parent-id and leaf property names instead.
        /// </summary>
        public virtual List<AuthResEntity> GetRootResource()
        {
            return GetAuthResList(getRootList());
        }

        /// <summary>
        /// typeName is ignored; children are fetched by level and parent id only.
        /// </summary>
        public virtual List<AuthResEntity> GetChildResources(string typeName, string parentID, int level)
        {
            return GetAuthResList(getChildList(level, parentID));
        }
        protected virtual List<AuthResEntity> GetChildResources(string panrentIdPropertyName,
            string isLeafPropertyName, string typeName, string parentID, int level)
        {
            // Non-empty property names are written into this adapter's meta config, so they stay
            // in effect for later tree calls that read it.
            if (!string.IsNullOrEmpty(panrentIdPropertyName))
                _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.ParentIdPropertyName = panrentIdPropertyName;
            if (!string.IsNullOrEmpty(isLeafPropertyName))
                _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.IsLeafPropertyName = isLeafPropertyName;
            return GetTreeAuthResList(getChildList(level, parentID),panrentIdPropertyName, isLeafPropertyName);
        }
        /// <summary>
        /// Built once and cached; the delegates call getRootList and getChildList at view time, so
        /// subclass overrides are honoured.
        /// </summary>
        public IGTPTreeViewFormatter GetTreeFormatter()
        {
            if (_treeFormatter == null)
                _treeFormatter = new VALRELIOViewFormatter(() =>
                {
                    return getRootList();
                }, (string typename, string parentid, int level) =>
                {
                    return getChildList(level, parentid);
                }, _metaConfig.MetaCfgInfo.KeyPropertyName
                , _metaConfig.MetaCfgInfo.NamePropertyName);
            return _treeFormatter;
        }
        protected virtual IList getRootList()
        {
            return treeService.GetRootEntityList();
        }
        protected virtual IList getChildList(int level, string parentid)
        {
            return treeService.GetChildEntityList(level, parentid);
        }

        /// <summary>
        /// Cached like the tree formatter, in a field of the tree formatter type; the delegates
        /// defer to getEntityList and queryEntitlyList.
        /// </summary>
        public IGTPGridViewFormatter GetGridFormatter()
        {
            if (_gridFormatter == null)
                _gridFormatter = new VALRELIOViewFormatter(() =>
                {
                    return getEntityList();
                }, (string queryTypeValue, string filgerExprssion) =>
                {
                    return queryEntitlyList(queryTypeValue, filgerExprssion);
                }, _metaConfig.MetaCfgInfo.KeyPropertyName
                , _metaConfig.MetaCfgInfo.NamePropertyName);
            return _gridFormatter;
        }
        protected virtual IList getEntityList()
        {
            return gridService.GetEntityList();
        }

        protected virtual IList queryEntitlyList(string queryTypeValue, string filgerExprssion)
        {
            return gridService.QueryEntityList(queryTypeValue, filgerExprssion);
        }
        /// <summary>
        /// Unlike the tree and grid formatters, this one is created anew on each call; it also
        /// passes the ext property name.
        /// </summary>
        public IGTPAuthGridFormatter GetAuthGridFormatter()
        {
            return new VALRELIOViewFormatter(() =>
            {
                return getList();
            }, (string queryTypeValue, string filgerExprssion) =>
            {
                return queryList(queryTypeValue, filgerExprssion);
            },_metaConfig.MetaCfgInfo.KeyPropertyName
            , _metaConfig.MetaCfgInfo.NamePropertyName,_metaConfig.MetaCfgInfo.ExtPropertyName);
        }
        protected virtual IList<IAuthResEntity> getList()
        {
            return gridService.GetList();
        }
        protected virtual IList<IAuthResEntity> queryList(string queryTypeValue,string filgerExprssion)
        {
            return gridService.QueryList(queryTypeValue, filgerExprssion);
        }
        /// <summary>
        /// Page requests are resolved lazily through getPageList with the query key, filter
        /// expression, page size and page index; a new formatter is built per call.
        /// </summary>
        public override IGTPGridPageViewFormatter GetPageGridFormatter()
        {
            return new VALRELIOViewFormatter(new LazyGetPageViewByIndex(
            delegate(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
            {
              return  getPageList(queryTypeKeyValue,expression,pageSize,pageIndex);
            }), _metaConfig.MetaCfgInfo.KeyPropertyName
            , _metaConfig.MetaCfgInfo.NamePropertyName);
        }
        public override IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter()
        {
            return new VALRELIOViewFormatter(
            delegate(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
            {
                return getAuthPageList(queryTypeKeyValue, expression, pageSize, pageIndex);
            }, _metaConfig.MetaCfgInfo.KeyPropertyName
            , _metaConfig.MetaCfgInfo.NamePropertyName,_metaConfig.MetaCfgInfo.ExtPropertyName);
        }
        protected virtual PageInfo getPageList(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            return gridService.GetPageEntityList(queryTypeKeyValue,expression,pageSize,pageIndex);
        }
        protected virtual AuthResEntityPageInfo getAuthPageList(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            return gridService.GetPageList(queryTypeKeyValue, expression, pageSize, pageIndex);
        }


        public override IGTPPropertyInfoCollection GetMetaInfoList()
        {
            return getMetaInfoList();
        }
        public override IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId)
        {
            return getMetaChildInfoList(parentId);
        }
        public override AuthMetaData GetAuthMetaData()
        {
            return getAuthMetaData();
        }
        protected virtual AuthMetaData getAuthMetaData()
        {
            AuthMetaData authMetaData = null;
            // When the meta info list is a VALRELIOEntityPropertyInfoCollection, its own
            // AuthMetaData is the starting point; otherwise an empty one is used, and either way
            // the id, name and ext property names are then taken from the meta config.
            if (getMetaInfoList() is VALRELIOEntityPropertyInfoCollection)
            {
                authMetaData = ((VALRELIOEntityPropertyInfoCollection)getMetaInfoList()).GetAuthMetaData();
            }
            else
            {
                authMetaData = new AuthMetaData();
            }
            authMetaData.IdPropertyName = _metaConfig.MetaCfgInfo.KeyPropertyName;
            authMetaData.NamePropertyName = _metaConfig.MetaCfgInfo.NamePropertyName;
            authMetaData.ExtDataPropertyName = _metaConfig.MetaCfgInfo.ExtPropertyName;
            return authMetaData;
        }
        protected virtual IGTPPropertyInfoCollection getMetaChildInfoList(string parentId)
        {
            // parentId is used as the entity type name for the meta config lookup in the same
            // scenario.
            return MetaConfigContainer.GetMeataConfigPropertyInfos(scenarios, parentId, null).EntityPropertyInfos;
        }
        protected virtual IGTPPropertyInfoCollection getMetaInfoList()
        {
            // A scenario containing "@data" in any case, such as "org@Data", selects the grid
            // property infos; any other scenario, or none, gets the entity property infos.
            if(!string.IsNullOrEmpty(scenarios) && scenarios.ToLower().IndexOf("@data")>=0)
            {
                return metaConfig.GridPropertyInofs;
            }
            return metaConfig.EntityPropertyInfos;
        }
        public override List<AuthResEntity> GetScriptFunctions()
        {
            // Cached in the same field the scriptFunctions property fills, so the service is
            // queried at most once per adapter unless it returns null.
            if (_scriptFunctions == null)
            {
                _scriptFunctions = ScriptFunctionService.GetAuthScriptFunctionInfos(EntityTypeName, "sfchild", "");
            }
            return _scriptFunctions;
        }
        public override bool SupportFunctionLoader
        {
            get
            {
                // True only when a type name is set and at least one script function was found.
                if (scriptFunctions == null)
                    return false;
                return scriptFunctions.Count > 0;
            }
        }
        #endregion
    }
}

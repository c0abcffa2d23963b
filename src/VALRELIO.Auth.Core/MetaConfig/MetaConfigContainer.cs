/*
 * Builds and caches per-scenario configuration for metadata entities and enums, and resolves
 * dotted property paths against entity metadata. GetMeataConfigPropertyInfos looks up a
 * cache-backed dictionary keyed by scenario and then by type full name. On a miss it calls
 * getMetaConfigPropertyInfos, which reads operation and property extension data, makes one
 * MetaConfigInfo per scenario and writes the whole dictionary back to the cache under a static
 * lock. The scenario key "true" holds the default configuration, and other scenarios start as
 * copies of it. GetPropertyPath and GetEntityPropertyInfo walk path segments through property
 * collections built fresh on each call.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALRELIO.Runtime.Common.Logging;
    using VALRELIO.Runtime.Common.Cache;
    using VALRELIO.Runtime.Metadata.Model.Entity;
    using VALRELIO.Runtime.Metadata.Engine;
    using VALRELIO.Runtime.Metadata.Model.Service;
    using VALRELIO.Runtime.Metadata.Model;
    using VALRELIO.Runtime.DataObject;
    using VALRELIO.Auth.ViewFormatter;

    #endregion

    /// <summary>
    /// 实体配置容器
    /// </summary>
    public static class MetaConfigContainer
    {
        #region fields

        #region 系统初始化配置信息
        /// <summary>
        /// getSysinitConfigInfo gives default name, leaf and parent-code roles to properties whose
        /// pinfo.Entity.FullName equals this name.
        /// </summary>
        private const string SysInitEntityName = "VALRELIO.Runtime.Metadata.BaseTree";
        /// <summary>
        /// This is the key of the default scenario. In an extension-data value list it is also the
        /// marker meaning every scenario. GetMeataConfigPropertyInfos maps a null or empty scenario
        /// argument to it.
        /// </summary>
        private const string InitExtDataValueStr = "true";
        #endregion
        #region Property

        /// <summary>
        /// 实体配置集合
        /// </summary>
        static Dictionary<string, Dictionary<string, MeataConfigPropertyInfos>> _entityConfigs
        {
            // Each read goes to the shared cache. On a miss a new empty dictionary is returned
            // without being stored, so changes to it last only if the setter is called afterwards,
            // as getMetaConfigPropertyInfos does at the end of its locked block.
            get
            {
                if (authcache.Contains("authEntityConfig"))
                {
                    return (Dictionary<string, Dictionary<string, MeataConfigPropertyInfos>>)authcache.Get("authEntityConfig");
                }

                return new Dictionary<string, Dictionary<string, MeataConfigPropertyInfos>>();
            }
            set
            {
                authcache.Set("authEntityConfig", value);
            }
        }


        #endregion

        #region log info

        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(MetaConfigContainer));
        #endregion

        /// <summary>
        /// 实例化容器锁对象
        /// </summary>
        private static Object metalock = new Object();

        /// <summary>
        /// The cache instance is obtained once, at type initialisation. The scenario dictionary
        /// lives in it under the key "authEntityConfig".
        /// </summary>
        private static ICache authcache = VALRELIO.Runtime.Common.Cache.CacheFactory.GetInstance();
        #endregion

        #region methods
        /// <summary>
        /// 获取元数据配置类
        /// </summary>
        /// <param name="scenarios">业务场景</param>
        /// <param name="valrelioTypeFullName">对象类型</param>
        /// <param name="path">属性路径</param>
        /// <param name="metaEngine">元数据引擎</param>
        /// <returns>属性路径</returns>
        public static String GetPropertyPath(string scenarios, String valrelioTypeFullName, String path, IMetadataEngine metaEngine)
        {
            // Builds the path to use, dropping segments that resolve to key properties. A path
            // with no dot is returned as is, with no metadata lookup.
            string[] paraths = path.Split('.');
            string result = "";
            if (paraths.Length == 1)
            {
                return path;
            }
            else
            {
                // The first segment is resolved against the root type and is kept in the result
                // even when it is a key property. Its nested collection is null unless it is
                // entity-typed.
                VALRELIOEntityPropertyInfoCollection entinfos = GetEntityPropertyInfos(metaEngine, valrelioTypeFullName);
                string tempstr = paraths[0];
                VALRELIOEntityPropertyInfo atempnfo = (VALRELIOEntityPropertyInfo)entinfos[tempstr];
                VALRELIOEntityPropertyInfoCollection tempinfos = GetVALRELIOPropertyInfos(atempnfo, metaEngine);
                result = paraths[0];
                foreach (string prostr in paraths)
                {
                    // Skips the first segment, which was already resolved above, by reference
                    // comparison with paraths[0].
                    if (!ReferenceEquals(prostr, tempstr))
                    {
                        // Each segment is looked up in the collection of the previous one. If the
                        // previous property was not entity-typed, tempinfos is null and this
                        // lookup throws.
                        atempnfo = (VALRELIOEntityPropertyInfo)tempinfos[prostr];
                        tempinfos = GetVALRELIOPropertyInfos(atempnfo, metaEngine);
                        // Key properties are walked through but left out of the result. Example:
                        // for "Dept.Org.Id" with Id a key, result goes "Dept", then "Dept.Org",
                        // and stays there.
                        if (!(atempnfo is VALRELIOEntityKeyPropertyInfo))
                        {
                            result = result + "." + prostr;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取元数据属性类
        /// </summary>
        /// <param name="scenarios">业务场景</param>
        /// <param name="valrelioTypeFullName">对象类型</param>
        /// <param name="path">属性路径</param>
        /// <param name="metaEngine">元数据引擎</param>
        /// <returns>元数据属性类</returns>
        public static VALRELIOEntityPropertyInfo GetEntityPropertyInfo(string scenarios, String valrelioTypeFullName, String path, IMetadataEngine metaEngine)
        {
            // Every occurrence of the type name followed by a dot is removed, so "A.B.Dept.Name"
            // for type "A.B" becomes "Dept.Name". A path without that prefix is used unchanged.
            string[] paraths = path.Replace(valrelioTypeFullName + ".", "").Split('.');
            string result = "";
            // Loads the scenario configuration for the type into the cache before any path lookup.
            // A type the engine cannot find throws MetaConfigException here.
            GetMeataConfigPropertyInfos(scenarios, valrelioTypeFullName, metaEngine);
            if (paraths.Length == 1)
            {
                // A single segment is looked up directly in the root type's properties.
                return (VALRELIOEntityPropertyInfo)GetEntityPropertyInfos(metaEngine, valrelioTypeFullName)[paraths[0]];
            }
            VALRELIOEntityPropertyInfoCollection entinfos = GetEntityPropertyInfos(metaEngine, valrelioTypeFullName);
            string tempstr = paraths[0];
            VALRELIOEntityPropertyInfo atempnfo = (VALRELIOEntityPropertyInfo)entinfos[tempstr];
            VALRELIOEntityPropertyInfoCollection tempinfos = GetVALRELIOPropertyInfos(atempnfo, metaEngine);
            result = paraths[0];
            // This is the same walk as in GetPropertyPath. The info returned is that of the last
            // segment, key or not, so for "Dept.Name" it is Name as found in Dept's property
            // collection.
            foreach (string prostr in paraths)
            {
                if (!ReferenceEquals(prostr, tempstr))
                {
                    atempnfo = (VALRELIOEntityPropertyInfo)tempinfos[prostr];
                    tempinfos = GetVALRELIOPropertyInfos(atempnfo, metaEngine);
                    if (!(atempnfo is VALRELIOEntityKeyPropertyInfo))
                    {
                        result = result + "." + prostr;
                    }
                }
            }
            return atempnfo;
        }

        /// <summary>
        /// 获取对象属性集合,不会重新取数据
        /// </summary>
        /// <param name="metaEngine">元数据引擎</param>
        /// <param name="valrelioTypeFullName">对象名称</param>
        /// <returns>对象属性集合</returns>
        private static VALRELIOEntityPropertyInfoCollection GetEntityPropertyInfos(IMetadataEngine metaEngine, String valrelioTypeFullName)
        {
            // A null engine is replaced by the default one from MetadataHelper, as in the other
            // lookups of this class.
            if (metaEngine == null)
            {
                metaEngine = MetadataHelper.GetEngine();
            }

            // A null result from TryGetObject<IPersistentEntityInfo> throws MetaConfigException
            // with the not-found code.
            IPersistentEntityInfo ginfo = metaEngine.TryGetObject<IPersistentEntityInfo>(valrelioTypeFullName);
            if (ginfo == null)
            {
                throw new MetaConfigException(MetaConfigException.METACONFIG_CAN_NOT_FIND_METAOBJECT);
            }

            // A new collection is built on every call. The display name falls back to the type
            // full name when the alias text is empty.
            VALRELIOEntityPropertyInfoCollection tempin = new VALRELIOEntityPropertyInfoCollection();
            string dispalyname = ginfo.Alias.ToString();
            tempin.DisplayName = string.IsNullOrEmpty(dispalyname) ? valrelioTypeFullName : dispalyname;
            tempin.Name = valrelioTypeFullName;
            // Properties are added only when the object is an entity; otherwise the named
            // collection is returned empty.
            if (ginfo.ObjectType == RootObjectType.Entity)
            {
                foreach (IPropertyInfo info in ginfo.GetAllProperties())
                {
                    tempin.Add(getEntityPropertyInfo(info, tempin));
                }
            } 
            return tempin;
        }

        /// <summary>
        /// Maps one metadata property into a property info owned by the given collection. Key
        /// properties become VALRELIOEntityKeyPropertyInfo, which the path walkers test for when
        /// dropping key segments.
        /// </summary>
        private static VALRELIOEntityPropertyInfo getEntityPropertyInfo(IPropertyInfo info, VALRELIOEntityPropertyInfoCollection infos)
        {
            VALRELIOEntityPropertyInfo tempinfo = new VALRELIOEntityPropertyInfo(infos);
            if (info.IsKey)
            {
                tempinfo = new VALRELIOEntityKeyPropertyInfo(infos);
            }

            tempinfo.Name = info.Name;
            // The basic type is cast by numeric value, so the two enumerations have to keep
            // matching values.
            tempinfo.PropertyInfoType = (VALRELIOEntityPropertyInfoType)info.DataType.BasicType;
            tempinfo.PropertyInfoFullName = info.DataType.FullTypeName;
            // An alias that is blank after trimming falls back to the property name; otherwise the
            // untrimmed alias is used.
            tempinfo.DisplayName = string.IsNullOrEmpty(info.Alias.ToString().Trim()) ? info.Name : info.Alias.ToString();
            return tempinfo;
        }

        /// <summary>
        /// 获取GTP属性集合,会调用元数据引擎的缓存
        /// </summary>
        /// <param name="info">对象属性类</param>
        /// <param name="metaEngine">元数据引擎</param>
        /// <returns>GTP集合属性类</returns>
        internal static VALRELIOEntityPropertyInfoCollection GetVALRELIOPropertyInfos(this VALRELIOEntityPropertyInfo info, IMetadataEngine metaEngine)
        {
            // Only entity-typed properties get a nested collection, built from the property's full
            // type name. Any other type returns null, so a path can continue only past
            // entity-typed segments.
            if (info.PropertyInfoType == VALRELIOEntityPropertyInfoType.Entity)
            {
                return GetEntityPropertyInfos(metaEngine, info.PropertyInfoFullName);
            }
            else
            {
                return null;
            }
        }

        #region MeataConfigPropertyInfos

        /// <summary>
        /// Returns the cached configuration for a type in a scenario. It tries the requested
        /// scenario, then the default "true" scenario, then loads the type and repeats both
        /// lookups. Example: scenario "audit" with no entry for the type but a default entry
        /// present returns the default one without loading.
        /// </summary>
        internal static MeataConfigPropertyInfos GetMeataConfigPropertyInfos(string scenarios, string valrelioTypeFullName, IMetadataEngine metaEngine)
        {
            #region Info
            // The trace message is written on every call, cache hits included.
            logger.WriteTraceLog(LogLevel.Info, string.Format("加载场景为:{0}实体:{1}的配置信息", scenarios, valrelioTypeFullName));
            #endregion

            scenarios = string.IsNullOrEmpty(scenarios) ? InitExtDataValueStr : scenarios;
            // Each _entityConfigs access reads the cache again, and these reads are made outside
            // metalock.
            if (_entityConfigs.ContainsKey(scenarios) && _entityConfigs[scenarios] != null && _entityConfigs[scenarios].ContainsKey(valrelioTypeFullName))
            {
                return _entityConfigs[scenarios][valrelioTypeFullName];
            }
            else if (_entityConfigs.ContainsKey(InitExtDataValueStr) && _entityConfigs[InitExtDataValueStr].ContainsKey(valrelioTypeFullName))
            {
                return _entityConfigs[InitExtDataValueStr][valrelioTypeFullName];
            }
            else
            {
                getMetaConfigPropertyInfos(valrelioTypeFullName, metaEngine);
                if (_entityConfigs.ContainsKey(scenarios) && _entityConfigs[scenarios].ContainsKey(valrelioTypeFullName))
                {
                    return _entityConfigs[scenarios][valrelioTypeFullName];
                }
                else
                {
                    // If the load stored nothing under the default scenario for this type, this
                    // indexer throws KeyNotFoundException. The load stores entries only for
                    // entities and enums.
                    return _entityConfigs[InitExtDataValueStr][valrelioTypeFullName];
                }
            }

        }
        /// <summary>
        /// Builds the configuration of one type for every scenario its metadata names and merges it
        /// into the cached dictionary. An unknown type throws MetaConfigException before the lock
        /// is taken.
        /// </summary>
        private static void getMetaConfigPropertyInfos(string valrelioTypeFullName, IMetadataEngine metaEngine)
        {

            // Read before the lock. All changes go into this instance, which is written back to
            // the cache at the end of the locked block.
            Dictionary<string, Dictionary<string, MeataConfigPropertyInfos>> tempdict = _entityConfigs;
            

            if (metaEngine == null)
            {
                metaEngine = MetadataHelper.GetEngine();
            }

            IRootMetadataObject metaObj = metaEngine.TryGetObject(valrelioTypeFullName);
            if (metaObj == null)
            {
                throw new MetaConfigException(MetaConfigException.METACONFIG_CAN_NOT_FIND_METAOBJECT);
            }

            lock (metalock)
            {
                if (metaObj != null && metaObj.ObjectType == RootObjectType.Entity)
                {
                    IPropertyInfo[] property = ((IEntityInfo)metaObj).GetAllProperties();
                    // This base configuration becomes the default scenario entry.
                    // GetOperationsMetaExtdatas adds a copy for each scenario named in operation
                    // extension data.
                    MetaConfigInfo meatinfo = new MetaConfigInfo();
                    meatinfo.VALRELIOClassFullName = metaObj.FullName;
                    meatinfo.IsPersist = metaObj is IPersistentEntityInfo;//sql在实体持久化时 false
                    Dictionary<string, MetaConfigInfo> dict = GetOperationsMetaExtdatas(valrelioTypeFullName,meatinfo, metaEngine);
                    // For each property, the built-in roles are applied to every scenario known so
                    // far, and then property extension data may set more roles or add scenarios.
                    foreach (IPropertyInfo pinfo in property)
                    {
                        foreach (MetaConfigInfo cfginfo in dict.Values)
                        {
                            getSysinitConfigInfo(pinfo, cfginfo);
                        }
                        GetMetaPropertyExtDatas(pinfo, dict);
                        foreach (string strkey in dict.Keys)
                        {
                            // An existing scenario dictionary gets the type added or replaced. The
                            // trace log is written only on the first add.
                            if (tempdict.ContainsKey(strkey))
                            {
                                Dictionary<string, MeataConfigPropertyInfos> curloadtempdict = tempdict[strkey];

                                if (!curloadtempdict.ContainsKey(dict[strkey].VALRELIOClassFullName))
                                {
                                    #region Debug Meata Props
                                    logger.WriteTraceLog(LogLevel.Info, string.Format("{0}场景{1}的元数据配置信息:", strkey, valrelioTypeFullName));
                                    string str = @"KeyPropertyName:{0}
                                                         NamePropertyName:{1}
                                                         ExtPropertyName:{2}
                                                         VisablePropertys:{3}      
                                    ";
                                    str = string.Format(str, dict[strkey].KeyPropertyName,
                                      dict[strkey].NamePropertyName, dict[strkey].ExtPropertyName,
                                      dict[strkey].VisablePropertys.ToString());
                                    logger.WriteTraceLog(LogLevel.Info, str);
                                    #endregion
                                    curloadtempdict.Add(dict[strkey].VALRELIOClassFullName, new MeataConfigPropertyInfos(dict[strkey], metaEngine));
                                }
                                else
                                {
                                    // Entries are rebuilt after each property pass, so the entry
                                    // stored last reflects the roles of all properties.
                                    curloadtempdict[dict[strkey].VALRELIOClassFullName] = new MeataConfigPropertyInfos(dict[strkey], metaEngine);
                                }
                            }
                            else
                            {
                                // A scenario seen for the first time gets its own dictionary,
                                // holding just this type.
                                Dictionary<string, MeataConfigPropertyInfos> curloadtempdict = new Dictionary<string, MeataConfigPropertyInfos>();
                                #region Debug Meata Props
                                logger.WriteTraceLog(LogLevel.Info, string.Format("{0}场景{1}的元数据配置信息:", strkey, valrelioTypeFullName));
                                string str = @"KeyPropertyName:{0}
                                                         NamePropertyName:{1}
                                                         ExtPropertyName:{2}
                                                         VisablePropertys:{3}      
                                    ";
                                str = string.Format(str, dict[strkey].KeyPropertyName,
                                  dict[strkey].NamePropertyName, dict[strkey].ExtPropertyName,
                                  dict[strkey].VisablePropertys.ToString());
                                logger.WriteTraceLog(LogLevel.Info, str);
                                #endregion
                                curloadtempdict.Add(dict[strkey].VALRELIOClassFullName, new MeataConfigPropertyInfos(dict[strkey], metaEngine));
                                tempdict.Add(strkey, curloadtempdict);
                            }

                        }

                    }
                }
                // An enum gets only a default-scenario entry marked VALRELIOEnum. An entry already
                // present for the enum is kept rather than replaced.
                if (metaObj.ObjectType == RootObjectType.Enum)
                {
                    MetaConfigInfo meatinfo = new MetaConfigInfo();
                    meatinfo.VALRELIOClassFullName = metaObj.FullName;
                    meatinfo.EntityPropertyType = VALRELIOEntityPropertyInfoType.VALRELIOEnum;
                    if (tempdict.ContainsKey(InitExtDataValueStr))
                    {
                        Dictionary<string, MeataConfigPropertyInfos> valuetemp = tempdict[InitExtDataValueStr];
                        if (!valuetemp.ContainsKey(meatinfo.VALRELIOClassFullName))
                        {
                            valuetemp.Add(meatinfo.VALRELIOClassFullName, new MeataConfigPropertyInfos(meatinfo, metaEngine));
                        }
                    }
                    else
                    {
                        Dictionary<string, MeataConfigPropertyInfos> valuetempdic = new Dictionary<string, MeataConfigPropertyInfos>();
                        valuetempdic.Add(meatinfo.VALRELIOClassFullName, new MeataConfigPropertyInfos(meatinfo, metaEngine));
                        tempdict.Add(InitExtDataValueStr, valuetempdic);
                    }
                }
                // Writes the merged dictionary back to the cache, even when neither branch added
                // anything.
                _entityConfigs = tempdict;
            }
        }
        #endregion
        #region SysinitConfigInfo

        /// <summary>
        /// Applies roles that come from metadata alone and mutates the given configuration in
        /// place. A key property becomes the key and is made visible. On the SysInitEntityName
        /// entity, Name becomes the name property, IsLeaf the leaf flag and FullCode the tree
        /// parent property. The same instance is returned.
        /// </summary>
        private static MetaConfigInfo getSysinitConfigInfo(IPropertyInfo pinfo, MetaConfigInfo meatacfginfo)
        {
            if (pinfo.IsKey)
            {
                meatacfginfo.KeyPropertyName = pinfo.Name;
                meatacfginfo.GridMethodConfigInfo.AddVisiableProperty(pinfo.Name);
                meatacfginfo.VisablePropertys.Add(pinfo.Name);//因为GTP.Runtime.Metadata.BaseTree主键是Key
            }

            if (SysInitEntityName.Equals(pinfo.Entity.FullName))
            {

                if (pinfo.Name.Equals("Name"))
                {
                    meatacfginfo.NamePropertyName = pinfo.Name;
                    meatacfginfo.VisablePropertys.Add(pinfo.Name);
                    meatacfginfo.GridMethodConfigInfo.AddQueryProperty(pinfo.Name);
                    meatacfginfo.GridMethodConfigInfo.AddVisiableProperty(pinfo.Name);
                }
                if (pinfo.Name.Equals("IsLeaf"))
                {
                    meatacfginfo.TreeMethodConfigInfo.IsLeafPropertyName = pinfo.Name;
                }

                if (pinfo.Name.Equals("FullCode"))
                {
                    meatacfginfo.TreeMethodConfigInfo.ParentIdPropertyName = pinfo.Name;
                }
            }
            return meatacfginfo;
        }
        #endregion

        #region OperationMetaInfo
        /// <summary>
        /// Returns a dictionary keyed by lowercased scenario, seeded with the base configuration
        /// under "true". It fills method names and parameters from the extension data of the type's
        /// operations. A type that is not returned as a persistent entity gets only the seed entry.
        /// </summary>
        private static Dictionary<string, MetaConfigInfo> GetOperationsMetaExtdatas(string valrelioTypeFullName, MetaConfigInfo meatacfginfo, IMetadataEngine metaEngine)
        {
            Dictionary<string, MetaConfigInfo> extdatadir = new Dictionary<string, MetaConfigInfo>();
            extdatadir.Add(InitExtDataValueStr, meatacfginfo);

            if (metaEngine == null)
            {
                metaEngine = MetadataHelper.GetEngine();
            }
            IPersistentEntityInfo ginfo = metaEngine.TryGetObject<IPersistentEntityInfo>(valrelioTypeFullName);
            if (ginfo == null)
                return extdatadir;


            foreach (IOperationInfo item in ginfo.Operations)
            {
                foreach (ExtendDataItem data in item.ExtData)
                {
                    string tempkey = data.Key;
                    // A suffix after '@' is stripped only when '@' is not the first character, so
                    // "RootInitParams@scena,scenb" becomes "RootInitParams" before the lowercase
                    // match.
                    tempkey = tempkey.IndexOf("@") > 0 ? tempkey.Split('@')[0] : tempkey;
                    #region Evaluate
                    switch (tempkey.ToLower())//此处要求统一
                    {
                        // Keys starting with "is" set the operation name as the method and take
                        // their scenarios from the value, via getPropertyExtData. The initparams
                        // keys store the value as the parameters and take their scenarios from the
                        // key's '@' suffix, via getOperationExtData. Each method config is created
                        // on first use.
                        case "isgetrootmethod":
                            SetMetaInfo setRootMethodName = delegate(MetaConfigInfo meatainfo) { (meatainfo.TreeMethodConfigInfo.RootMethodConfig = meatainfo.TreeMethodConfigInfo.RootMethodConfig ?? new MethodConfigInfo()).MethodName = item.Name; };
                            getPropertyExtData(data, setRootMethodName, extdatadir);
                            break;
                        // Example: key "RootInitParams@ScenA" with value "id=1" sets
                        // RootMethodConfig.MethodParams to "id=1" only in the "scena" entry, which
                        // is created as a copy of the default if missing.
                        case "rootinitparams":
                            SetMetaInfo setRootMethodParams = delegate(MetaConfigInfo meatainfo) { (meatainfo.TreeMethodConfigInfo.RootMethodConfig = meatainfo.TreeMethodConfigInfo.RootMethodConfig ?? new MethodConfigInfo()).MethodParams = data.Value; };
                            getOperationExtData(data, setRootMethodParams, extdatadir);
                            break;
                        case "ischildmethod":
                            SetMetaInfo setChildMethodName = delegate(MetaConfigInfo meatainfo) { (meatainfo.TreeMethodConfigInfo.ChildMethodConfig = meatainfo.TreeMethodConfigInfo.ChildMethodConfig ?? new MethodConfigInfo()).MethodName = item.Name; };
                            getPropertyExtData(data, setChildMethodName, extdatadir);
                            break;
                        case "childmethodinitparams":
                            SetMetaInfo setChildMethodParams = delegate(MetaConfigInfo meatainfo) { (meatainfo.TreeMethodConfigInfo.ChildMethodConfig = meatainfo.TreeMethodConfigInfo.ChildMethodConfig ?? new MethodConfigInfo()).MethodParams = data.Value; };
                            getOperationExtData(data, setChildMethodParams, extdatadir);
                            break;
                        case "isgridmethod":
                            SetMetaInfo setGridMethodName = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.GetListMethodConfig = meatainfo.GridMethodConfigInfo.GetListMethodConfig ?? new MethodConfigInfo()).MethodName = item.Name; };
                            getPropertyExtData(data, setGridMethodName, extdatadir);
                            break;
                        case "girdinitparams":
                            SetMetaInfo setGridMethodParams = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.GetListMethodConfig = meatainfo.GridMethodConfigInfo.GetListMethodConfig ?? new MethodConfigInfo()).MethodParams = data.Value; };
                            getOperationExtData(data, setGridMethodParams, extdatadir);
                            break;
                        case "isquerymethod":
                            SetMetaInfo setQueryMethodName = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.QueryListMethodConfig = meatainfo.GridMethodConfigInfo.QueryListMethodConfig ?? new MethodConfigInfo()).MethodName = item.Name; };
                            getPropertyExtData(data, setQueryMethodName, extdatadir);
                            break;
                        case "querymethodinitparams":
                            SetMetaInfo setQueryMethodParams = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.QueryListMethodConfig = meatainfo.GridMethodConfigInfo.QueryListMethodConfig ?? new MethodConfigInfo()).MethodParams = data.Value; };
                            getOperationExtData(data, setQueryMethodParams, extdatadir);
                            break;
                        case "isgetpagemethod":
                            SetMetaInfo setPageMethodName = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.PageListMethodConfig = meatainfo.GridMethodConfigInfo.PageListMethodConfig ?? new MethodConfigInfo()).MethodName = item.Name; };
                            getPropertyExtData(data, setPageMethodName, extdatadir);
                            break;
                        case "pagemethodinitparams":
                            SetMetaInfo setPageMethodParams = delegate(MetaConfigInfo meatainfo) { (meatainfo.GridMethodConfigInfo.PageListMethodConfig = meatainfo.GridMethodConfigInfo.PageListMethodConfig ?? new MethodConfigInfo()).MethodParams = data.Value; };
                            getOperationExtData(data, setPageMethodParams, extdatadir);
                            break;
                    }
                    #endregion
                }
            }
            return extdatadir;
        }
        #endregion
        #region MetaInfo
        /// <summary>
        /// Reads one property's extension data and applies each recognised key, matched in
        /// lowercase, to the scenarios it names. Each delegate captures pinfo and is run at once by
        /// getPropertyExtData.
        /// </summary>
        private static void GetMetaPropertyExtDatas(IPropertyInfo pinfo, Dictionary<string, MetaConfigInfo> metacfgdict)
        {

            SetMetaInfo metastring = null,
                        metavisibleproperty = null,
                        metagridqueryproperty = null,
                        metagridvisibleproperty = null,
                        metatreecategoryproperty = null,
                        metainheritseasyentity = null,
                        metaadjuctdata = null;


            foreach (ExtendDataItem ext in pinfo.ExtData)
            {
                string extkeey = ext.Key;
                #region Evaluater
                switch (extkeey.ToLower())
                {
                    case "bizdimension":
                        // A name dimension marks the property as the name in the default scenario
                        // only, whatever scenarios exist.
                        if (ext.Value.Equals("VALRELIO.Runtime.Metadata.NameDim"))
                        {
                            MetaConfigInfo initcfgInfo = metacfgdict[InitExtDataValueStr];
                            initcfgInfo.NamePropertyName = pinfo.Name;
                            initcfgInfo.GridMethodConfigInfo.AddQueryProperty(pinfo.Name);
                            initcfgInfo.GridMethodConfigInfo.AddVisiableProperty(pinfo.Name);
                        }
                        break;
                    case "isnamekeyword":
                        // Unlike bizdimension, this key follows its value list, so it can make the
                        // property the name in chosen scenarios only.
                        metastring = delegate(MetaConfigInfo meatainfo)
                        {
                            meatainfo.NamePropertyName = pinfo.Name;
                            meatainfo.GridMethodConfigInfo.AddQueryProperty(pinfo.Name);
                            meatainfo.GridMethodConfigInfo.AddVisiableProperty(pinfo.Name);
                        };
                        getPropertyExtData(ext, metastring, metacfgdict);
                        break;
                    case "isleafkeyword":
                        metastring = delegate(MetaConfigInfo meatainfo) { meatainfo.TreeMethodConfigInfo.IsLeafPropertyName = pinfo.Name; };
                        getPropertyExtData(ext, metastring, metacfgdict);
                        break;
                    case "s_authcontrol":
                        metavisibleproperty = delegate(MetaConfigInfo meatainfo) { meatainfo.VisablePropertys.Add(pinfo.Name); };
                        getPropertyExtData(ext, metavisibleproperty, metacfgdict);
                        break;
                    case "columnshow":
                        metagridvisibleproperty = delegate(MetaConfigInfo meatainfo) { meatainfo.GridMethodConfigInfo.AddVisiableProperty(pinfo.Name); };
                        getPropertyExtData(ext, metagridvisibleproperty, metacfgdict);
                        break;
                    case "isquerykey":
                        metagridqueryproperty = delegate(MetaConfigInfo meatainfo) { meatainfo.GridMethodConfigInfo.AddQueryProperty(pinfo.Name); };
                        getPropertyExtData(ext, metagridqueryproperty, metacfgdict);
                        break;
                    case "isqueryclasskey":
                        metatreecategoryproperty = delegate(MetaConfigInfo meatainfo) { meatainfo.GridMethodConfigInfo.CategoryPropertyName = pinfo.Name; };
                        getPropertyExtData(ext, metatreecategoryproperty, metacfgdict);
                        break;
                    case "iseasyentity":
                        metainheritseasyentity = delegate(MetaConfigInfo meatainfo) { meatainfo.EasyEntityPropertys.Add(pinfo.Name); };
                        getPropertyExtData(ext, metainheritseasyentity, metacfgdict);
                        break;
                    case "extdata":
                        metaadjuctdata = delegate(MetaConfigInfo meatainfo) { meatainfo.ExtPropertyName = pinfo.Name; };
                        getPropertyExtData(ext, metaadjuctdata, metacfgdict);
                        break;
                    default:
                        break;
                }
                #endregion
            }

        }


        /// <summary>
        /// Applies a setter to the scenarios named after the key's '@', comma-separated and
        /// lowercased. With no '@' it applies to every scenario present. A missing scenario is
        /// created from Copy() of the default entry, and the setter then runs on the copy.
        /// </summary>
        private static void getOperationExtData(ExtendDataItem extDataItem, SetMetaInfo metaevent, Dictionary<string, MetaConfigInfo> metacfgdict)
        {

            string metakey = extDataItem.Key;
            string value = extDataItem.Value;
            if (metakey.IndexOf("@") < 0)
            {
                foreach (MetaConfigInfo meataconfig in metacfgdict.Values)
                {
                    metaevent(meataconfig);
                }
            }
            else
            {
                // Index 1 is the text between the first and second '@', so for "X@a,b@c" only
                // "a,b" is used.
                string curexport = metakey.ToLower().Split('@')[1];
                string[] exports = curexport.Split(',');
                foreach (string strexport in exports)
                {
                    if (!metacfgdict.ContainsKey(strexport.ToLower()))
                    {
                        MetaConfigInfo tempi = metacfgdict[InitExtDataValueStr].Copy();
                        metaevent(tempi);
                        metacfgdict.Add(strexport.ToLower(), tempi);
                    }
                    else
                    {
                        MetaConfigInfo oldMeataConfigInfo = metacfgdict[strexport.ToLower()];
                        metaevent(oldMeataConfigInfo);
                        metacfgdict[strexport.ToLower()] = oldMeataConfigInfo;
                    }
                }
            }
        }


        /// <summary>
        /// Applies a setter to the scenarios listed in the value, comma-separated. Entries are
        /// lowercased but not trimmed, so "a, b" names "a" and " b". Unlike getOperationExtData, a
        /// scenario created here is also flagged IsCollection, IsCompose and IsSource after the
        /// setter runs.
        /// </summary>
        private static void getPropertyExtData(ExtendDataItem extDataItem, SetMetaInfo metaevent, Dictionary<string, MetaConfigInfo> metacfgdict)
        {
            string[] exports = extDataItem.Value.Split(',');
            // The match is case-sensitive. "True" falls to the loop, lowercases to the existing
            // "true" key and updates only the default entry.
            if (exports.Contains(InitExtDataValueStr))
            {
                foreach (MetaConfigInfo meataconfig in metacfgdict.Values)
                {
                    metaevent(meataconfig);
                }
            }
            else
            {
                foreach (string strexport in exports)
                {
                    if (!metacfgdict.ContainsKey(strexport.ToLower()))
                    {
                        MetaConfigInfo tempi = metacfgdict[InitExtDataValueStr].Copy();
                        metaevent(tempi);
                        tempi.IsCollection = true;
                        tempi.IsCompose = true;
                        tempi.IsSource = true;
                        metacfgdict.Add(strexport.ToLower(), tempi);
                    }
                    else
                    {
                        MetaConfigInfo oldMeataConfigInfo = metacfgdict[strexport.ToLower()];
                        metaevent(oldMeataConfigInfo);
                        metacfgdict[strexport.ToLower()] = oldMeataConfigInfo;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}

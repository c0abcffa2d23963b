/*
 * Builds and holds the display descriptions of the properties of one configured metadata type, and
 * turns search input into query criteria for that type. The constructor reads the type's full name
 * from the MetaConfigInfo and asks the metadata engine what kind of object it is. For an entity it
 * builds two collections: one filtered by the config's own visible properties and one filtered by
 * the grid config's visible properties. For an enum it builds a single item collection and uses it
 * for both. GetCriteria later builds a Filter from a search text and a category value, and
 * resolves each property through EntityPropertyInfos (the META collection).
 */
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// Meta配置的扩展,主要是针对GridView资源文件的资料的缓存
    /// </summary>
    internal class MeataConfigPropertyInfos : IMeataConfigPropertyInfos
    {
        /// <summary>
        /// 当前对象对于的基础配置信息对象
        /// </summary>
        private MetaConfigInfo _metaCfgInfos;

        /// <summary>
        /// _metaCfgInfos must be assigned before getMetaPropertyInfos runs, because loading reads
        /// the class name and every visibility and query setting from it. A null metaEngine is
        /// allowed; the loaders then use MetadataHelper.GetEngine().
        /// </summary>
        internal MeataConfigPropertyInfos(MetaConfigInfo metaCfgInfos, IMetadataEngine metaEngine)
        {
            _metaCfgInfos = metaCfgInfos;
            this.entityType = _metaCfgInfos.EntityPropertyType;
            getMetaPropertyInfos(metaEngine);
        }

        /// <summary>
        /// 内建属性定义的信息对象(用于前台展现)
        /// </summary>
        private IGTPPropertyInfoCollection entityPropertyInfos;

        /// <summary>
        /// GridView定义的资源文件的属性信息对象(用于前台展现)
        /// </summary>
        private IGTPPropertyInfoCollection gridPropertyInfos;

        /// <summary>
        /// Copied from the config's EntityPropertyType at construction. It is not derived from the
        /// metadata lookup below.
        /// </summary>
        private VALRELIOEntityPropertyInfoType entityType;

        /// <summary>
        /// 加载Meta元数据及内建属性定义的方法
        /// </summary>
        /// <param name="metaEngine"></param>
        private void getMetaPropertyInfos(IMetadataEngine metaEngine)
        {
            if (metaEngine == null)
                metaEngine = MetadataHelper.GetEngine();
            // If the type name is not found, or it is neither an Entity nor an Enum, no branch
            // assigns the collections. Both properties then return null.
            entityPropertyInfos = null;
            var objectInfo = metaEngine.TryGetObject(_metaCfgInfos.VALRELIOClassFullName);
            if (objectInfo != null)
            {
                switch (objectInfo.ObjectType)
                {
                    case RootObjectType.Entity:
                        {
                            var info = getVALRELIOEntityPropertyInfos(_metaCfgInfos.VALRELIOClassFullName, metaEngine);
                            // These keys must match the ones used in the dictionary returned by
                            // getVALRELIOEntityPropertyInfos.
                            this.entityPropertyInfos = info["META"];
                            this.gridPropertyInfos = info["GRID"];
                            break;
                        }
                    case RootObjectType.Enum:
                        {
                            var info = getVALRELIOEnumPropertyInfos(_metaCfgInfos.VALRELIOClassFullName);
                            // An enum has no separate grid layout, so both properties expose the
                            // same collection instance.
                            this.entityPropertyInfos = info;
                            this.gridPropertyInfos = info;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// 加载枚举描述的属性信息
        /// </summary>
        /// <param name="valrelioTypeFullName"></param>
        /// <returns></returns>
        private VALRELIOEnumItemInfoCollection getVALRELIOEnumPropertyInfos(string valrelioTypeFullName)
        {
            VALRELIOEnumItemInfoCollection result = new VALRELIOEnumItemInfoCollection();
            var stritems = MetadataHelper.Instance.GetEnumInfo(valrelioTypeFullName).Items;
            foreach (var item in stritems)
            {
                VALRELIOEnumItemInfo enumItem = new VALRELIOEnumItemInfo(result);
                enumItem.Name = item.Name;
                enumItem.Value = item.Value;
                // The item's Name is used when the alias is empty or whitespace only, so an alias
                // of "  " displays as the Name.
                enumItem.DisplayName = string.IsNullOrEmpty(item.Alias.ToString().Trim()) ? item.Name : item.Alias.ToString();
                result.Add(enumItem);

            }
            var alia = MetadataHelper.Instance.GetEnumInfo(valrelioTypeFullName).Alias.ToString();
            // The type-level alias is checked without trimming, so a whitespace-only alias is kept
            // here, unlike the item aliases above.
            result.DisplayName = string.IsNullOrEmpty(alia) ? valrelioTypeFullName : alia;
            result.Name = valrelioTypeFullName;
            return result;
        }

        /// <summary>
        /// Returns two collections under the keys "META" and "GRID". Both share the name, display
        /// name and capability flags set before the copy, and each is then filled with the
        /// properties visible in its own list.
        /// </summary>
        private Dictionary<string, VALRELIOEntityPropertyInfoCollection> getVALRELIOEntityPropertyInfos(string valrelioTypeFullName, IMetadataEngine metaEngine)
        {
            VALRELIOEntityPropertyInfoCollection infos = new VALRELIOEntityPropertyInfoCollection();
            VALRELIOEntityPropertyInfoCollection gridinfos = new VALRELIOEntityPropertyInfoCollection();
            if (metaEngine == null)
                metaEngine = MetadataHelper.GetEngine();

            var baseTree = metaEngine.TryGetObject<IEntityInfo>("VALRELIO.Runtime.Metadata.BaseTree");

            var objectInfo = metaEngine.TryGetObject(valrelioTypeFullName);

            var persistentInfo = metaEngine.TryGetObject<IPersistentEntityInfo>(valrelioTypeFullName);
            string alia = persistentInfo == null ? null : persistentInfo.Alias.ToString();

            infos.DisplayName = string.IsNullOrEmpty(alia) ? valrelioTypeFullName : alia;
            infos.Name = valrelioTypeFullName;

            // The type counts as queryable when a name property is configured, or when the grid
            // config lists at least one query property.
            if (!string.IsNullOrEmpty(this._metaCfgInfos.NamePropertyName))
            {
                infos.QueryAble = true;
            }
            else if (this._metaCfgInfos.GridMethodConfigInfo != null && this._metaCfgInfos.GridMethodConfigInfo.QueryPropertys != null && this._metaCfgInfos.GridMethodConfigInfo.QueryPropertys.Count > 0)
            {
                infos.QueryAble = true;
            }
            if (this._metaCfgInfos.GridMethodConfigInfo != null && !string.IsNullOrEmpty(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName))
            {
                infos.ClassQueryAble = true;
            }
            // The type is a tree when a root tree method is configured, or when the metadata type
            // derives from the BaseTree entity.
            if ((this._metaCfgInfos.TreeMethodConfigInfo != null && this._metaCfgInfos.TreeMethodConfigInfo.RootMethodConfig != null) || baseTree.IsAssignableFrom((IEntityInfo)objectInfo))
            {
                infos.TreeAble = true;
            }

            // The copy is taken after the flags are set and before any property is added, so the
            // grid collection starts with the same header data and no items.
            gridinfos = infos.Copy();

            // A property can go into both collections, one of them, or neither, depending on the
            // two visible-property lists. The property order follows getPropertyInfos.
            foreach (var item in getPropertyInfos(valrelioTypeFullName, metaEngine))
            {
                if (_metaCfgInfos.VisablePropertys.Contains(item.Name))
                {
                    // The visibility check inside getEntityPropertyInfo repeats this Contains
                    // test. As a result, every property added to either collection is marked
                    // IsVisible.
                    infos.Add(getEntityPropertyInfo(item, false,infos, metaEngine));
                }
                if (_metaCfgInfos.GridMethodConfigInfo.VisablePropertys.Contains(item.Name))
                {
                    gridinfos.Add(getEntityPropertyInfo(item, true,gridinfos, metaEngine));
                }
            }
            return new Dictionary<string, VALRELIOEntityPropertyInfoCollection> {
                { "META",infos },
                { "GRID",gridinfos }
            };
        }
        /// <summary>
        /// Builds one display entry owned by the given collection. isGridVisiable picks which
        /// visible list sets IsVisible. Key properties get the VALRELIOEntityKeyPropertyInfo
        /// subtype, and every other flag is applied to whichever instance was created.
        /// </summary>
        private VALRELIOEntityPropertyInfo getEntityPropertyInfo(IPropertyInfo info, bool isGridVisiable, VALRELIOEntityPropertyInfoCollection infos, IMetadataEngine metaEngine)
        {
            VALRELIOEntityPropertyInfo gtpinfo = new VALRELIOEntityPropertyInfo(infos);
            if(info.IsKey)
            {
                gtpinfo = new VALRELIOEntityKeyPropertyInfo(infos);
            }
            gtpinfo.Name = info.Name;
            // The numeric BasicType value is reused directly as the VALRELIOEntityPropertyInfoType
            // value. This relies on the two enums having matching numbers.
            gtpinfo.PropertyInfoType = (VALRELIOEntityPropertyInfoType)info.DataType.BasicType;
            gtpinfo.PropertyInfoFullName = info.DataType.FullTypeName;
            gtpinfo.DisplayName = string.IsNullOrEmpty(info.Alias.ToString().Trim()) ? info.Name : info.Alias.ToString();

            if (isGridVisiable)
            {
                if (_metaCfgInfos.GridMethodConfigInfo.VisablePropertys!=null&&_metaCfgInfos.GridMethodConfigInfo.VisablePropertys.Contains(info.Name))
                {
                    gtpinfo.IsVisible = true;
                }
            }
            else
            {
                if (_metaCfgInfos.VisablePropertys != null && _metaCfgInfos.VisablePropertys.Contains(info.Name))
                {
                    gtpinfo.IsVisible = true;
                }
            }

            // Marks the single property named by ExtPropertyName as the customer extension
            // property.
            if (!string.IsNullOrEmpty(_metaCfgInfos.ExtPropertyName) && info.Name.Equals(_metaCfgInfos.ExtPropertyName))
            {
                gtpinfo.IsCustomer = true;
            }

            if (_metaCfgInfos.GridMethodConfigInfo != null)
            {
                if (_metaCfgInfos.GridMethodConfigInfo.QueryPropertys != null && _metaCfgInfos.GridMethodConfigInfo.QueryPropertys.Contains(info.Name))
                {
                    gtpinfo.IsQueryKey = true;
                }
                // Only the one property equal to CategoryPropertyName becomes the class key.
                // GetCriteria later filters that key by exact value.
                if (_metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName != null && _metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName.Equals(info.Name))
                {
                    gtpinfo.IsQueryClassKey = true;
                }
            }


            // Equals returns false when NamePropertyName is null, so with no name property
            // configured, no entry becomes the display key.
            if (info.Name.Equals(_metaCfgInfos.NamePropertyName))
            {
                gtpinfo.IsDisplayKey = true;
            }
            // Entity references listed in EasyEntityPropertys are flattened to their key path. For
            // example, "Dept" pointing to a type whose key is "Id" becomes "Dept.Id" with type
            // EasyEntity. PropertyInfoFullName still holds the referenced type.
            if (gtpinfo.PropertyInfoType == VALRELIOEntityPropertyInfoType.Entity)
            {
                if (_metaCfgInfos.EasyEntityPropertys != null && _metaCfgInfos.EasyEntityPropertys.Contains(info.Name))
                {
                    gtpinfo.Name += "." + getEntityKeyPropertyName(gtpinfo.PropertyInfoFullName, metaEngine);
                    gtpinfo.PropertyInfoType = VALRELIOEntityPropertyInfoType.EasyEntity;
                }
            }
            return gtpinfo;
        }
        /// <summary>
        /// For persisted types, the lambda keeps stored properties and single-valued link
        /// properties, and drops collection links and anything else. Non-persisted types return
        /// every property the entity info reports.
        /// </summary>
        private IPropertyInfo[] getPropertyInfos(string valrelioTypeFullName, IMetadataEngine metaEngine)
        {
            if (metaEngine == null)
                metaEngine = MetadataHelper.GetEngine();
            IPropertyInfo[] result = null;
            List<IPropertyInfo> infos = new List<IPropertyInfo>();
            if (_metaCfgInfos.IsPersist)
            {
                metaEngine.TryGetObject<IPersistentEntityInfo>(valrelioTypeFullName).FetchProperties(infos, info =>
                    {
                        if (info is IPersistentPropertyInfo) return true;
                        else if (info is ILinkPropertyInfo)
                        {
                            if ((info as ILinkPropertyInfo).IsCollection)
                            {
                                return false;
                            }
                            return true;
                        }
                        return false;
                    }, true);
                result = infos.ToArray();
            }
            else
            {
                result = metaEngine.TryGetObject<IEntityInfo>(valrelioTypeFullName).GetAllProperties();
            }
            return result;
        }
        /// <summary>
        /// Returns the name of the referenced type's EntityKey. It is used to build paths such as
        /// "Dept.Id" both when listing properties and when filtering.
        /// </summary>
        private string getEntityKeyPropertyName(string valrelioTypeFullName, IMetadataEngine metaEngine)
        {
            if (metaEngine == null)
                metaEngine = MetadataHelper.GetEngine();
            return metaEngine.TryGetObject<IEntityInfo>(valrelioTypeFullName).EntityKey.Name;
        }
  
        internal MetaConfigInfo MetaCfgInfo
        {
            get
            {
                return this._metaCfgInfos;
            }
        }
        #region IMeataConfigPropertyInfos 成员

        public VALRELIOEntityPropertyInfoType EntityType
        {
            get { return this.entityType; }
        }
        public string VALRELIOEntityFullName
        {
            get { return this._metaCfgInfos.VALRELIOClassFullName; }
        }
        public IGTPPropertyInfoCollection EntityPropertyInfos
        {
            get { return this.entityPropertyInfos; }
        }
        /// <summary>
        /// Returns the collection filled from the grid's visible list. For enums this is the same
        /// instance as EntityPropertyInfos.
        /// </summary>
        public IGTPPropertyInfoCollection GridPropertyInofs
        {
            get { return this.gridPropertyInfos; }
        }

        #endregion
        #region 基础方法

        /// <summary>
        /// Returns an empty Criteria when both inputs are empty after trimming. Otherwise the first
        /// matching rule wins, in this order: an id list, then the configured query properties with
        /// an optional category, then the category alone, then a Like on the name property.
        /// </summary>
        public Criteria GetCriteria(string queryKeyValue, string fileterExpression)
        {
            Criteria criteria = new Criteria();
            if (!fileterExpression.Trim().Equals("") || !queryKeyValue.Trim().Equals(""))
            {
                Filter filter = null;
                // Handles an id-list request. For "$ids:3,7,9", the text between the first and
                // second colon is split on commas, giving In(KeyPropertyName, ["3","7","9"]). No
                // other rule is applied.
                if (fileterExpression.IndexOf("$ids:") >= 0)
                {
                    var p = this._metaCfgInfos.KeyPropertyName;
                    var arg = fileterExpression.Split(':')[1];
                    filter = Filter.In(p, arg.Split(','));
                    criteria.SetFilter(filter);
                    return criteria;
                }
                // Every query property gets a Like filter on the search text, and these are ORed
                // together. The category equality is then ANDed onto the result. With query
                // properties Code and Name, category Type, text "ab" and key "5", the result is
                // Equal(Type,"5") & (Like(Name,"ab") | Like(Code,"ab")).
                if (this._metaCfgInfos.GridMethodConfigInfo != null &&
                    this._metaCfgInfos.GridMethodConfigInfo.QueryPropertys != null &&
                    this._metaCfgInfos.GridMethodConfigInfo.QueryPropertys.Count > 0)
                {
                    //按照定义的属性模糊查询
                    if (!fileterExpression.Trim().Equals(""))
                        foreach (var item in this._metaCfgInfos.GridMethodConfigInfo.QueryPropertys)
                        {
                            // getFilter returns null for a property that is not a
                            // VALRELIOEntityPropertyInfo in the META collection, so the configured
                            // query properties need entries there.
                            if (filter != null)
                            {
                                filter = getFilter(item, fileterExpression, true) | filter;
                            }
                            else
                            {
                                filter = getFilter(item, fileterExpression, true);
                            }
                        }
                    if (!string.IsNullOrEmpty(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName) && !queryKeyValue.Trim().Equals(""))
                    {
                        if (filter != null)
                        {
                            filter = getFilter(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName, queryKeyValue, false) & filter;
                        }
                        else
                        {
                            filter = getFilter(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName, queryKeyValue, false);
                        }

                    }
                    if (filter != null)
                        criteria.SetFilter(filter);
                }
                else if (!string.IsNullOrEmpty(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName))
                {
                    if (!queryKeyValue.Trim().Equals(""))
                    {
                        if (filter != null)
                        {
                            filter = getFilter(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName, queryKeyValue, false) & filter;
                        }
                        else
                        {
                            filter = getFilter(this._metaCfgInfos.GridMethodConfigInfo.CategoryPropertyName, queryKeyValue, false);
                        }

                    }
                    if (filter != null)
                        criteria.SetFilter(filter);
                }
                else if (!fileterExpression.Trim().Equals("") && !string.IsNullOrEmpty(this._metaCfgInfos.NamePropertyName))
                {
                    criteria.SetFilter(Filter.Like(this._metaCfgInfos.NamePropertyName, fileterExpression));
                }
            }
            return criteria;
        }

        /// <summary>
        /// Looks the property up in the META collection and picks the filter by its type.
        /// isLikeMode chooses Like or Equal, except for enums, which are always compared by
        /// equality.
        /// </summary>
        private Filter getFilter(string propertyName, string value, bool isLikeMode)
        {
            var p = this.EntityPropertyInfos[propertyName];
            if (p is VALRELIOEntityPropertyInfo)
            {
                if (((VALRELIOEntityPropertyInfo)p).PropertyInfoType == VALRELIOEntityPropertyInfoType.VALRELIOEnum)
                {
                    // The search string is converted to the enum value through the enum's full
                    // type name, so the text must be something EnumFactory.ValueOf accepts for
                    // that enum.
                    return Filter.Equal(p.Name, EnumFactory.ValueOf(((VALRELIOEntityPropertyInfo)p).PropertyInfoFullName, value));
                }
                else if (((VALRELIOEntityPropertyInfo)p).PropertyInfoType == VALRELIOEntityPropertyInfoType.Entity)
                {
                    var entityP = ((VALRELIOEntityPropertyInfo)p);
                    // The null engine makes getEntityKeyPropertyName fall back to
                    // MetadataHelper.GetEngine(). Properties already flattened to EasyEntity are
                    // not handled here; they use their stored "Dept.Id" name in the branch below.
                    var pname = p.Name + "." + getEntityKeyPropertyName(entityP.PropertyInfoFullName, null);
                    if (isLikeMode)
                    {
                        return Filter.Like(pname, value);
                    }
                    else
                    {
                        return Filter.Equal(pname, value);
                    }
                }
                else
                {
                    if (isLikeMode)
                    {
                        return Filter.Like(p.Name, value);
                    }
                    else
                    {
                        return Filter.Equal(p.Name, value);
                    }
                }
            }
            else
            {
                // Lookups that do not yield a VALRELIOEntityPropertyInfo produce no filter. The
                // callers combine or set the result without a further type check.
                return null;
            }
        }
        #endregion
    }
}

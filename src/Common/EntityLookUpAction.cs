/*
 * Serves AJAX lookup requests for authorization resources: it resolves an adapter for the
 * requested resource type, then returns its metadata, tree nodes, flat lists or pages of rows.
 * Older actions build an entity adapter from a full type name plus scenarios. The actions in the
 * last region build a general resource adapter from an adapter id and JSON settings, and wrap it
 * in a ResourceController. Whenever the adapter is an entity adapter, results pass through two
 * shared static helpers. getAdapterGridData turns entities into string rows, mapping enum and
 * referenced-entity columns to display text. getAdapterAuthGridData rewrites each resource's
 * ExtData code into a display name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject.Extensions;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.Common {
    /// <summary>
    /// Every action resolves a fresh adapter on each call and keeps no state between requests, so
    /// the actions can be called in any order.
    /// </summary>
    public class EntityLookUpAction : PageUIController {

        /// <summary>
        /// Returns the property metadata of the requested entity type. GetGridMetaDataInfo and
        /// GetEnumItemPropertyInfo below return exactly the same collection.
        /// </summary>
        [AjaxMethod]
        public IGTPPropertyInfoCollection GetPropertyInfo (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetMetaInfoList ();
        }

        /// <summary>
        /// Returns the authorization metadata, which names the id, name and ExtData properties that
        /// getAdapterAuthGridData relies on.
        /// </summary>
        [AjaxMethod]
        public AuthMetaData GetAuthMetaInfo (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetAuthMetaData ();
        }

        /// <summary>
        /// childTypeName is passed straight through to the adapter, which decides which child
        /// type's metadata to return.
        /// </summary>
        [AjaxMethod]
        public IGTPPropertyInfoCollection GetChildPropertyInfo (lookUpActionEntityParam param, string childTypeName) {

            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetMetaChildInfoList (childTypeName);
        }

        [AjaxMethod]
        public IGTPPropertyInfoCollection GetGridMetaDataInfo (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetMetaInfoList ();
        }

        [AjaxMethod]
        public IGTPPropertyInfoCollection GetEnumItemPropertyInfo (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetMetaInfoList ();
        }

        /// <summary>
        /// Returns the top-level tree nodes; GetEntityRootDataByScenarios below runs the same code,
        /// because both pass the full name and the scenarios to the factory.
        /// </summary>
        [AjaxMethod]
        public AuthResEntity[] GetEntityRootDataByFullName (lookUpActionEntityParam param) {

            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetRootResource ().ToArray ();

        }

        [AjaxMethod]
        public AuthResEntity[] GetEntityRootDataByScenarios (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetRootResource ().ToArray ();
        }

        /// <summary>
        /// Expects typeName before parentID, while GetResEntityChildDataByScenarios expects
        /// parentID before typeName. Both forward the values to the adapter as (typeName, parentID,
        /// level), so clients that bind arguments by position must follow each signature's own
        /// order.
        /// </summary>
        [AjaxMethod]
        public AuthResEntity[] GetResEntityChildDataByFullName (lookUpActionEntityParam param, string typeName, string parentID, int level) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetChildResources (typeName, parentID, level).ToArray ();
        }

        [AjaxMethod]
        public AuthResEntity[] GetResEntityChildDataByScenarios (lookUpActionEntityParam param, string parentID, string typeName, int level) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetChildResources (typeName, parentID, level).ToArray ();
        }

        #region 查询方法

        /// <summary>
        /// Builds [value, text] pairs for a query picker. An enum item metadata collection yields
        /// [item value, display name]; anything else is treated as an entity collection and yields
        /// [key, display-key text].
        /// </summary>
        [AjaxMethod]
        public List<string[]> GetClassQueryList (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            IGTPPropertyInfoCollection meta = adapter.GetMetaInfoList ();
            if (meta is VALRELIOEnumItemInfoCollection)
                return GetEnumClassQueryList (adapter);
            else
                return GetEntityClassQueryList (adapter);
        }

        /// <summary>
        /// Loads every authorization resource from the auth grid formatter, then replaces each
        /// ExtData code with its display name.
        /// </summary>
        [AjaxMethod]
        public IList<IAuthResEntity> GetAuthResEntityInfoList (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return getAdapterAuthGridData (adapter, adapter.GetAuthGridFormatter ().GetAuthResEntityList ());
        }

        [AjaxMethod]
        public List<string[]> GetClassQueryListByScenarios (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            IGTPPropertyInfoCollection meta = adapter.GetMetaInfoList ();
            if (meta is VALRELIOEnumItemInfoCollection)
                return GetEnumClassQueryList (adapter);
            else
                return GetEntityClassQueryList (adapter);
        }

        /// <summary>
        /// Reads the metadata twice: once for the key property and once for the first display-key
        /// property. Each entity in the full grid list becomes [key value as text, display text].
        /// With no display-key property, the second cell is empty. For example, an entity with key
        /// 7 and display name "Admin" gives ["7", "Admin"].
        /// </summary>
        private List<string[]> GetEntityClassQueryList (IEntityAdapter adapter) {
            string keyName = ((VALRELIOEntityPropertyInfoCollection) adapter.GetMetaInfoList ()).KeyProperty.Name;
            string nameName = getNamePropertyInfo ((VALRELIOEntityPropertyInfoCollection) adapter.GetMetaInfoList ())?.Name;
            IList objlist = adapter.GetGridFormatter ().GetList ();
            List<string[]> item = new List<string[]> ();
            foreach (VALRELIOEntity entity in objlist) {
                string[] strlist = new string[] { entity.Get (keyName).ToString (), nameName == null ? "" : Convert.ToString (entity.Get (nameName)) };
                item.Add (strlist);
            }
            return item;
        }

        /// <summary>
        /// Needs no data query, because the enum items themselves are the rows: each item gives
        /// [Value, DisplayName].
        /// </summary>
        private List<string[]> GetEnumClassQueryList (IEntityAdapter adapter) {
            List<string[]> item = new List<string[]> ();
            VALRELIOEnumItemInfoCollection objlist = (VALRELIOEnumItemInfoCollection) adapter.GetMetaInfoList ();
            foreach (VALRELIOEnumItemInfo enumItem in objlist) {
                string[] strlist = new string[] { enumItem.Value, enumItem.DisplayName };
                item.Add (strlist);
            }
            return item;
        }

        /// <summary>
        /// The grid formatter applies queryTypeValue and filterExpression. The matches are then
        /// flattened into one string array per entity, with one cell for each metadata property.
        /// </summary>
        [AjaxMethod]
        public List<string[]> GetResEntityQueryListByFullName (lookUpActionEntityParam param, string queryTypeValue, string filterExpression) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            IList objlist = adapter.GetGridFormatter ().QueryList (queryTypeValue, filterExpression);
            return getAdapterGridData (adapter, objlist);
        }

        /// <summary>
        /// Same filtered query as above, but it returns authorization resource objects whose
        /// ExtData has been mapped to display names rather than string rows.
        /// </summary>
        [AjaxMethod]
        public IList<IAuthResEntity> GetAuthResEntityQueryInfoList (lookUpActionEntityParam param, string queryTypeValue, string filterExpression) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            IList<IAuthResEntity> objlist = adapter.GetAuthGridFormatter ().QueryAuthResEntityList (queryTypeValue, filterExpression);
            return getAdapterAuthGridData (adapter, objlist);
        }

        [AjaxMethod]
        public AuthResEntity[] GetAdapterScriptFunctionsList (lookUpActionEntityParam param) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetScriptFunctions ().ToArray ();
        }

        [AjaxMethod]
        public List<string[]> GetResEntityQueryListByScenarios (lookUpActionEntityParam param, string queryTypeValue, string filterExpression) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            IList objlist = adapter.GetGridFormatter ().QueryList (queryTypeValue, filterExpression);
            return getAdapterGridData (adapter, objlist);
        }

        /// <summary>
        /// The page size always comes from the shared PageSize constant, so only pageIndex is
        /// chosen by the client. PageSeInfo wraps the page together with the adapter so that its
        /// rows can be formatted.
        /// </summary>
        [AjaxMethod]
        public PageSeInfo GetResEntityPageQueryListByFullName (lookUpActionEntityParam param, string queryTypeValue, string filterExpression, int pageIndex) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            PageInfo page = adapter.GetPageGridFormatter ().GetListByPageIndex (queryTypeValue, filterExpression, AuthInitConstInstances.PageSize, pageIndex);
            return PageSeInfo.GetNewInstance (adapter, page);
        }

        /// <summary>
        /// Paged form of GetAuthResEntityQueryInfoList. AuthPageSeInfo.GetNewInstance with an
        /// adapter runs the ExtData mapping on the page's entities and returns null when no page is
        /// produced.
        /// </summary>
        [AjaxMethod]
        public AuthPageSeInfo GetAuthResEntityPageQueryList (lookUpActionEntityParam param, string queryTypeValue, string filterExpression, int pageIndex) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            AuthResEntityPageInfo page = adapter.GetAuthPageGridFormatter ().GetAuthEntityPageInfo (queryTypeValue, filterExpression, AuthInitConstInstances.PageSize, pageIndex);
            return AuthPageSeInfo.GetNewInstance (adapter, page);
        }

        [AjaxMethod]
        public PageSeInfo GetResEntityPageQueryListByScenarios (lookUpActionEntityParam param, string queryTypeValue, string filterExpression, int pageIndex) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            PageInfo page = adapter.GetPageGridFormatter ().GetListByPageIndex (queryTypeValue, filterExpression, AuthInitConstInstances.PageSize, pageIndex);
            return PageSeInfo.GetNewInstance (adapter, page);
        }

        #endregion

        #region  数据转化方法

        /// <summary>
        /// Changes the ExtData of each item in place and returns the same list. The ExtData
        /// property named in the auth metadata is looked up in the property metadata; if that
        /// yields null, the list comes back untouched. For an entity-typed property, every entity
        /// of the referenced type is loaded into an id-to-name map. For an enum-typed property,
        /// enum values are mapped to display names. Other property types leave ExtData as it is.
        /// </summary>
        internal static IList<IAuthResEntity> getAdapterAuthGridData (IEntityAdapter adapter, IList<IAuthResEntity> objlist) {
            VALRELIOEntityPropertyInfo extDataProp = (VALRELIOEntityPropertyInfo) adapter.GetMetaInfoList () [adapter.GetAuthMetaData ().ExtDataPropertyName];
            if (extDataProp == null) return objlist;
            Dictionary<string, string> nameItemDict = new Dictionary<string, string> ();
            bool isEntityExt = false;
            // Both the full and the lightweight entity reference kinds are resolved the same way.
            // The referenced type's own auth metadata supplies which properties hold the id and
            // the name.
            if (extDataProp.PropertyInfoType == VALRELIOEntityPropertyInfoType.Entity || extDataProp.PropertyInfoType == VALRELIOEntityPropertyInfoType.EasyEntity) {
                IEntityAdapter nameEntityAdapter = ResourceAdapterFactory.GetEntityAdapter (extDataProp.PropertyInfoFullName, adapter.Scenarios);
                VALRELIOEntityPropertyInfo nameProp = (VALRELIOEntityPropertyInfo) nameEntityAdapter.GetMetaInfoList () [nameEntityAdapter.GetAuthMetaData ().NamePropertyName];
                VALRELIOEntityPropertyInfo idProp = (VALRELIOEntityPropertyInfo) nameEntityAdapter.GetMetaInfoList () [nameEntityAdapter.GetAuthMetaData ().IdPropertyName];

                foreach (VALRELIOEntity nameEntity in nameEntityAdapter.GetGridFormatter ().GetList ()) {
                    object itemvalue = nameEntity.Get (nameProp.Name);

                    // Multilingual names are rendered through their own ToString. Other values go
                    // through Convert.ToString, which turns null into an empty string.
                    if (itemvalue is MultilingualString) {
                        // Dictionary.Add throws ArgumentException if two referenced entities share
                        // the same id text.
                        nameItemDict.Add (nameEntity.Get (idProp.Name).ToString (), (
                            (MultilingualString) itemvalue).ToString ());
                    } else {
                        nameItemDict.Add (nameEntity.Get (idProp.Name).ToString (), Convert.ToString (itemvalue));
                    }
                }

                isEntityExt = true;
            }
            if (extDataProp.PropertyInfoType == VALRELIOEntityPropertyInfoType.VALRELIOEnum) {
                nameItemDict = getEnumMaskDict (new lookUpActionEntityParam { EntityFullName = extDataProp.PropertyInfoFullName, Scenarios = adapter.Scenarios, AuthDataItemCode = adapter.AuthDataItemCode });
                isEntityExt = true;
            }
            // For example, with the map {"3": "Finance"}, an ExtData of "3" becomes "Finance". An
            // ExtData of "9" or null becomes "", so once a map has been built, codes never reach
            // the client unmapped.
            if (isEntityExt) {
                foreach (IAuthResEntity currentEntity in objlist) {
                    currentEntity.ExtData = currentEntity.ExtData != null && nameItemDict.ContainsKey (currentEntity.ExtData) ? nameItemDict[currentEntity.ExtData] : "";
                }
            }
            return objlist;
        }

        /// <summary>
        /// Produces one string array per entity, with cells in metadata order. First it builds a
        /// mask for each column that needs translating, keyed by property name. Enum columns get a
        /// value-to-display-name map. Entity-typed columns whose referenced type has a display-key
        /// property get a one-entry map naming that property. Columns without a mask are written as
        /// plain text.
        /// </summary>
        internal static List<string[]> getAdapterGridData (IEntityAdapter adapter, IList objlist) {
            List<string[]> item = new List<string[]> ();
            IGTPPropertyInfoCollection visiableList = adapter.GetMetaInfoList ();
            Dictionary<string, Dictionary<string, string>> mask = new Dictionary<string, Dictionary<string, string>> ();
            foreach (VALRELIOEntityPropertyInfo visiable in visiableList) {
                if (visiable.PropertyInfoType == VALRELIOEntityPropertyInfoType.Entity || visiable.PropertyInfoType == VALRELIOEntityPropertyInfoType.EasyEntity) {
                    // An adapter is created for the referenced type only to read its metadata; no
                    // referenced data is loaded here.
                    IGTPPropertyInfoCollection visiableColl = ResourceAdapterFactory.GetEntityAdapter (visiable.PropertyInfoFullName, adapter.Scenarios).GetMetaInfoList ();
                    VALRELIOEntityKeyPropertyInfo keyProperty = ((VALRELIOEntityPropertyInfoCollection) visiableColl).KeyProperty;
                    VALRELIOEntityPropertyInfo nameProperty = getNamePropertyInfo (visiableColl);
                    if (nameProperty != null) {
                        mask.Add (visiable.Name, getEntityMaskDict (keyProperty.Name, nameProperty.Name, visiable.PropertyInfoFullName));
                    }
                }
                if (visiable.PropertyInfoType == VALRELIOEntityPropertyInfoType.VALRELIOEnum) {
                    lookUpActionEntityParam parame = new lookUpActionEntityParam { EntityFullName = visiable.PropertyInfoFullName, Scenarios = adapter.Scenarios, AuthDataItemCode = adapter.AuthDataItemCode };
                    mask.Add (visiable.Name, getEnumMaskDict (parame));
                }
            }
            foreach (VALRELIOEntity entity in objlist) {
                item.Add (
                    getEntityRowInfo (entity, visiableList, mask));
            }
            return item;
        }

        /// <summary>
        /// Converts one entity into row cells and must receive the same metadata collection the
        /// masks were built from, because cells and columns are matched by position. A null value
        /// gives "". An unmasked value gives its text, and a multilingual value gives the current
        /// culture's text. Masked enum and entity values are translated, and any other masked value
        /// gives "".
        /// </summary>
        private static string[] getEntityRowInfo (VALRELIOEntity entity, IGTPPropertyInfoCollection visiableList, Dictionary<string, Dictionary<string, string>> formatDict) {
            List<string> item = new List<string> ();
            foreach (IGTPPropertyInfo info in visiableList) {

                if (entity.Get (info.Name) == null) {
                    item.Add ("");
                    continue;
                }
                if (!formatDict.ContainsKey (info.Name)) {

                    if (entity.Get (info.Name) is MultilingualString) {
                        item.Add (((MultilingualString) (entity.Get (info.Name))).Get (MultilingualField.CurrentCulture.Name));
                    } else {
                        item.Add (entity.Get (info.Name).ToString ());
                    }
                    continue;
                }
                String itemString=null;
                if (entity.Get (info.Name) is VALRELIOEnum) {
                    // The mask is indexed by the enum's Value, and a value missing from the mask
                    // throws KeyNotFoundException. For example, with the mask {"1": "Active"},
                    // value "1" becomes "Active".
                    itemString = formatDict[info.Name][((VALRELIOEnum) entity.Get (info.Name)).Value];
                }
                if (entity.Get (info.Name) is VALRELIOEntity) {
                    VALRELIOEntity value = (VALRELIOEntity) entity.Get (info.Name);
                    // The first value of an entity column's mask is the name of the referenced
                    // type's display-key property, which is then read from the referenced entity
                    // itself. If that property is null, the cell falls through to "".
                    object valueTemp= value.Get (formatDict[info.Name].Values.ToArray()[0]);

                    if (valueTemp!=null) {
                            itemString= valueTemp.ToString();

                    }
                }
                if(itemString!=null){
                     item.Add (itemString);
                }else{
                    item.Add ("");
                }
            }
            return item.ToArray ();
        }

        /// <summary>
        /// Returns the first property flagged as display key, in collection order, or null when
        /// none is flagged. Callers treat null as "no name column".
        /// </summary>
        private static VALRELIOEntityPropertyInfo getNamePropertyInfo (IGTPPropertyInfoCollection collection) {
            foreach (VALRELIOEntityPropertyInfo info in collection) {
                if (info.IsDisplayKey)
                    return info;
            }
            return null;
        }

        /// <summary>
        /// Builds a fresh adapter for the enum type and maps each item Value to its DisplayName.
        /// Two items with the same Value make Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string, string> getEnumMaskDict (lookUpActionEntityParam param) {
            Dictionary<string, string> enumMask = new Dictionary<string, string> ();
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            VALRELIOEnumItemInfoCollection meta = (VALRELIOEnumItemInfoCollection) adapter.GetMetaInfoList ();
            foreach (VALRELIOEnumItemInfo info in meta) {
                enumMask.Add (info.Value, info.DisplayName);
            }
            return enumMask;
        }

        /// <summary>
        /// Only nameKey shapes the result: a single entry whose key and value are both the
        /// display-key property name. getEntityRowInfo reads just that value.
        /// </summary>
        private static Dictionary<string, string> getEntityMaskDict (string idName, string nameKey, string typeName) {
            return new Dictionary<string, string> { { nameKey, nameKey } };
        }

        /// <summary>
        /// Returns the full metadata collection of the entity type, exactly as GetPropertyInfo
        /// does.
        /// </summary>
        [AjaxMethod]
        public IGTPPropertyInfoCollection GetEntityMetaQueryListByFullName (lookUpActionEntityParam param, string filterExpression) {
            IEntityAdapter adapter = ResourceAdapterFactory.GetEntityAdapter (param.EntityFullName, param.Scenarios);
            return adapter.GetMetaInfoList ();
        }
        #endregion

        #region newest

        /// <summary>
        /// Actions from here on resolve a general resource adapter from the adapter id, its JSON
        /// configuration and the scenarios. They then run through a ResourceController built around
        /// that adapter.
        /// </summary>
        private IResAdapter GetResourceAdapter (lookUpActionParam param) {
            return ResourceAdapterFactory.GetAdapter (param.AdapterId, param.JsonStr, param.Scenarios);
        }

        [AjaxMethod]
        public IGTPPropertyInfoCollection GetResourceMetaList (lookUpActionParam param) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController resServer = new ResourceController (adapter);
            return resServer.GetMetaInfoList ();
        }

        [AjaxMethod]
        public AuthResEntity[] GetAdapterScriptFunctionsList (lookUpActionParam param) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController resServer = new ResourceController (adapter);
            return resServer.GetScriptFunctions().ToArray();
        }

        /// <summary>
        /// parentId tells the controller which child node's metadata to return.
        /// </summary>
        [AjaxMethod]
        public IGTPPropertyInfoCollection GetResourceMetaChildList (lookUpActionParam param, string parentId) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController server = new ResourceController (adapter);
            return server.GetChildMetaInfoList (parentId);
        }

        [AjaxMethod]
        public AuthMetaData GetAuthMetaData (lookUpActionParam param) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController server = new ResourceController (adapter);
            return server.GetAuthMetaData ();
        }

        [AjaxMethod]
        public AuthResEntity[] GetResourceRootList (lookUpActionParam param) {
            ResourceController resServer = new ResourceController (GetResourceAdapter (param));
            return resServer.GetRootResource ().ToArray ();
        }

        /// <summary>
        /// Unlike the older child-data actions, the controller takes parentId before typeName.
        /// </summary>
        [AjaxMethod]
        public AuthResEntity[] GetResourceChildList (lookUpActionParam param, string parentId, string typeName, int level) {
            ResourceController resServer = new ResourceController (GetResourceAdapter (param));
            return resServer.GetChildResources (parentId, typeName, level).ToArray ();
        }

        [AjaxMethod]
        public IList GetResourceList (lookUpActionParam param) {
            ResourceController server = new ResourceController (GetResourceAdapter (param));
            return server.GetList ();
        }

        /// <summary>
        /// Resources from an entity adapter get the ExtData name mapping applied; resources from
        /// other adapter types are returned as the controller gives them.
        /// </summary>
        [AjaxMethod]
        public IList<IAuthResEntity> GetAuthResEntityList (lookUpActionParam param) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController server = new ResourceController (GetResourceAdapter (param));
            if ((adapter is IEntityAdapter)) {
                return getAdapterAuthGridData ((IEntityAdapter) adapter, server.GetAuthResEntityList ());
            }
            return server.GetAuthResEntityList ();
        }

        /// <summary>
        /// The return shape depends on the adapter. An entity adapter gives string arrays built by
        /// getAdapterGridData, while any other adapter gives the controller's query result items
        /// directly.
        /// </summary>
        [AjaxMethod]
        public IList QueryResourceList (lookUpActionParam param, string queryClassKey, string expression) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController server = new ResourceController (adapter);
            if (adapter is IEntityAdapter) {
                return getAdapterGridData ((IEntityAdapter) adapter, server.QueryList (queryClassKey, expression));
            }
            return server.QueryList (queryClassKey, expression);
        }

        [AjaxMethod]
        public IList<IAuthResEntity> QueryAuthResList (lookUpActionParam param, string queryClassKey, string expression) {
            IResAdapter adapter = GetResourceAdapter (param);
            ResourceController server = new ResourceController (adapter);
            if (adapter is IEntityAdapter) {
                return getAdapterAuthGridData ((IEntityAdapter) adapter, server.QueryAuthResEntityList (queryClassKey, expression));
            }
            return server.QueryAuthResEntityList (queryClassKey, expression);
        }

        /// <summary>
        /// An entity adapter is paged through its own page grid formatter and wrapped with the
        /// adapter, so rows can be formatted. Other adapters are paged by the controller and
        /// wrapped without an adapter. Both paths use the shared PageSize constant.
        /// </summary>
        [AjaxMethod]
        public PageSeInfo GetResourcePageList (lookUpActionParam param, string queryClassKey, string expression, int pageIndex) {
            IResAdapter adapter = GetResourceAdapter (param);
            PageInfo pageInfo;
            if (adapter is IEntityAdapter) {
                pageInfo = ((IEntityAdapter) adapter).GetPageGridFormatter ().GetListByPageIndex (queryClassKey, expression, AuthInitConstInstances.PageSize, pageIndex);
                return PageSeInfo.GetNewInstance ((IEntityAdapter) adapter, pageInfo);
            }
            ResourceController server = new ResourceController (GetResourceAdapter (param));
            PageInfo page = server.GetPageInfo (queryClassKey, expression, AuthInitConstInstances.PageSize, pageIndex);

            return PageSeInfo.GetNewInstance (page);
        }

        /// <summary>
        /// Mirrors GetResourcePageList for authorization resources. Only the entity-adapter path
        /// runs the ExtData mapping on the page.
        /// </summary>
        [AjaxMethod]
        public AuthPageSeInfo GetAuthResPageList (lookUpActionParam param, string queryClassKey, string expression, int pageIndex) {
            IResAdapter adapter = GetResourceAdapter (param);

            AuthResEntityPageInfo pageInfo;
            if (adapter is IEntityAdapter) {
                pageInfo = ((IEntityAdapter) adapter).GetAuthPageGridFormatter ().GetAuthEntityPageInfo (queryClassKey, expression, AuthInitConstInstances.PageSize, pageIndex);
                return AuthPageSeInfo.GetNewInstance ((IEntityAdapter) adapter, pageInfo);
            }

            ResourceController server = new ResourceController (GetResourceAdapter (param));
            AuthResEntityPageInfo page = server.GetAuthResEntityPageInfo (queryClassKey, expression, AuthInitConstInstances.PageSize, pageIndex);
            return AuthPageSeInfo.GetNewInstance (page);

        }
        #endregion
    }
    /// <summary>
    /// Serializable page envelope of authorization resources sent back to the client, holding the
    /// page index and page count as strings. The private constructor means instances come only from
    /// the two GetNewInstance factories.
    /// </summary>
    [System.Serializable]
    public class AuthPageSeInfo : IJavaScriptConvertAble {
        private AuthPageSeInfo () { }
        public string pageIndex { get; set; }

        public IList<IAuthResEntity> data { get; set; }
        public string pageCount { get; set; }

        /// <summary>
        /// Maps the page's ExtData codes to display names with the adapter before wrapping them. A
        /// null pageInfo gives null instead of an empty page.
        /// </summary>
        public static AuthPageSeInfo GetNewInstance (IEntityAdapter adapter, AuthResEntityPageInfo pageInfo) {
            if (pageInfo != null) {
                return new AuthPageSeInfo { pageCount = pageInfo.pageCount.ToString (), pageIndex = pageInfo.pageIndex.ToString (), data = EntityLookUpAction.getAdapterAuthGridData (adapter, pageInfo.EntityList) };

            }
            return null;
        }

        /// <summary>
        /// Wraps the page's entity list as given, without name mapping. A null pageInfo again gives
        /// null.
        /// </summary>
        public static AuthPageSeInfo GetNewInstance (AuthResEntityPageInfo pageInfo) {
            if (pageInfo != null) {
                return new AuthPageSeInfo { pageCount = pageInfo.pageCount.ToString (), pageIndex = pageInfo.pageIndex.ToString (), data = pageInfo.EntityList };

            }
            return null;
        }

        public List<JavaScriptConverter> GetJavaScriptConverter () {
            return null;
        }
    }
}

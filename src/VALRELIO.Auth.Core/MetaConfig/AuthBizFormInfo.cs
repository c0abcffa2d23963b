/*
 * Turns business component metadata into authorization function descriptors. An AuthBizFormInfo is
 * built from one component and its master entity, and each of the component's authorization items
 * becomes an AuthItemInfo, held in a named AuthItemGroupInfo or in an ungrouped list.
 * GetFunctionInfos collects a FunctionInfo from every group and ungrouped item, and each item
 * derives its tri-state selection flags, adapter data item and condition mapping from its
 * authorization type, label and the master entity's property metadata. The static overload does
 * this for many components and tags results with all module codes sharing a master entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Auth.Core.MetaConfig
{

    /// <summary>
    /// 构造业务组件功能视图
    /// </summary>
    public sealed class AuthBizFormInfo
    {
        /// <summary>
        /// 业务组件的编码
        /// </summary>
        string moduleCode;
        /// <summary>
        /// Groups keyed by group name; an item with a group lives only in its group, never in
        /// Items.
        /// </summary>
        Dictionary<string, AuthItemGroupInfo> groups = new Dictionary<string, AuthItemGroupInfo>();
        /// <summary>
        /// Items whose group name is null or empty.
        /// </summary>
        List<AuthItemInfo> Items = new List<AuthItemInfo>();
        Multilingual masterEntityName;
        string masterEntityTypeName;

        /// <summary>
        /// Takes the component's full name as the module code and the entity's full name as the
        /// master type, then sorts each authorization item into its group, creating the group on
        /// first use, or into the ungrouped list.
        /// </summary>
        public AuthBizFormInfo(IBizComponentInfo bizComponentInfo, IPersistentEntityInfo entityInfo)
        {
            this.moduleCode = bizComponentInfo.FullName;
            this.masterEntityTypeName = entityInfo.FullName;
            // Uses the entity alias when it renders as non-empty text, otherwise the plain entity
            // Name stored under zh-CN.
            masterEntityName = string.IsNullOrEmpty(entityInfo.Alias.ToString()) ? new Multilingual("zh-CN", entityInfo.Name)
                : new Multilingual(entityInfo.Alias);
            AuthItemGroupInfo group;
            AuthItemInfo item;

            foreach (IBizAuthItemInfo authItemInfo in bizComponentInfo.AuthItems)
            {
                group = null;
                if (!string.IsNullOrEmpty(authItemInfo.Group))
                {
                    if (groups.ContainsKey(authItemInfo.Group))
                    {
                        group = groups[authItemInfo.Group];
                    }
                    else
                    {
                        group = new AuthItemGroupInfo(this, authItemInfo.Group);
                        groups.Add(authItemInfo.Group, group);
                    }
                }
                // The item is created with its group reference before being added, so it can reach
                // both its group and this form.
                item = new AuthItemInfo(this, group, authItemInfo);
                if (group != null)
                {
                    group.AddAuthItem(item);
                }
                else
                {
                    Items.Add(item);
                }
            }
        }

        public string ModuleCode
        {
            get
            {
                return this.moduleCode;
            }
        }
        public Multilingual MasterEntityName
        {
            get
            {
                return masterEntityName;
            }
        }
        public string MasterEntityTypeName
        {
            get
            {
                return masterEntityTypeName;
            }
        }

        /// <summary>
        /// Returns a new array on each call, so changing the returned array does not affect the
        /// stored items.
        /// </summary>
        public AuthItemInfo[] AuthItems
        {
            get
            {
                return this.Items.ToArray();
            }
        }

        public AuthItemGroupInfo[] AuthGroups
        {
            get
            {
                return groups.Values.ToArray();
            }
        }

        /// <summary>
        /// Gathers the FunctionInfos of every group first, then one per ungrouped item in stored
        /// order.
        /// </summary>
        public FunctionInfo[] GetFunctionInfos(IMetadataEngine metaEngine)
        {
            List<FunctionInfo> results = new List<FunctionInfo>();
            foreach (string key in groups.Keys)
            {
                FunctionInfo[] outs = groups[key].getFunctionInfos(metaEngine);
                results = results.Concat(outs).ToList();
            }
            foreach (AuthItemInfo item in this.Items)
            {
                results.Add(item.getNewFunctionInfo(metaEngine));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Builds forms for every component whose master entity is not abstract and groups them by
        /// master entity type name. Each result's DataItem.ModuleCodes lists every module sharing
        /// that entity. Example: components A and B both on master entity Ns.Order give every
        /// function of either [A, B], while a component alone on its entity gets just its own code.
        /// </summary>
        public static FunctionInfo[] GetFunctionInfos(Dictionary<IBizComponentInfo, IPersistentEntityInfo> entityInfoDict, IMetadataEngine metaEngine)
        {
            Dictionary<string, List<AuthBizFormInfo>> GroupsByEntityName = new Dictionary<string, List<AuthBizFormInfo>>();
            List<FunctionInfo> Items = new List<FunctionInfo>();
            AuthBizFormInfo bizFormInfo;
            foreach (IBizComponentInfo info in entityInfoDict.Keys)
            {
                // Abstract entities are skipped entirely, so their components contribute no
                // functions.
                if (entityInfoDict[info].IsAbstracted)
                {
                    continue;
                }
                bizFormInfo = new AuthBizFormInfo(info, entityInfoDict[info]);
                if (GroupsByEntityName.ContainsKey(bizFormInfo.MasterEntityTypeName))
                {
                    List<AuthBizFormInfo> bizFormInfos = GroupsByEntityName[bizFormInfo.MasterEntityTypeName];
                    bizFormInfos.Add(bizFormInfo);
                }
                else
                {
                    List<AuthBizFormInfo> bizFormInfos = new List<AuthBizFormInfo>();
                    bizFormInfos.Add(bizFormInfo);
                    GroupsByEntityName.Add(bizFormInfo.MasterEntityTypeName, bizFormInfos);
                }
            }

            List<FunctionInfo> outs;
            foreach (String entityName in GroupsByEntityName.Keys)
            {
                foreach (AuthBizFormInfo bzInfo in GroupsByEntityName[entityName])
                {
                    outs = bzInfo.GetFunctionInfos(metaEngine).ToList();
                    foreach (FunctionInfo outsInfo in outs)
                    {
                        outsInfo.DataItem.ModuleCodes = GroupsByEntityName[entityName].Select(c => c.ModuleCode).ToArray();
                    }

                    Items = Items.Concat(outs).ToList();

                }
            }
            return Items.ToArray();
        }
    }

    /// <summary>
    /// 授权项信息
    /// </summary>
    public sealed class AuthItemInfo
    {
        /// <summary>
        /// 权限标签信息
        /// </summary>
        AuthLabel authLabel;
        /// <summary>
        /// 授权项编码
        /// </summary>
        string code;
        /// <summary>
        /// 授权项名称
        /// </summary>
        Multilingual name;
        /// <summary>
        /// 授权项所属业务组件（功能面板）
        /// </summary>
        AuthBizFormInfo bizFormInfo;
        /// <summary>
        /// 授权项所属分组
        /// </summary>
        AuthItemGroupInfo groupInfo;

        /// <summary>
        /// Selection flags derived from the authorization type and label; when the FunctionInfo is
        /// built, selectedAll takes precedence over the other two.
        /// </summary>
        bool instanceSelectedAble;
        bool conditionSelectedAble;
        bool selectedAll;
        /// <summary>
        /// Data object type of the item, which picks the adapter in getNewAuthDataItemInfo.
        /// </summary>
        string authDataObjType;
        /// <summary>
        /// Extension key/value data; stays null when the item has none.
        /// </summary>
        Dictionary<string, string> extData;



        /// <summary>
        /// Builds an item that belongs to no group.
        /// </summary>
        internal AuthItemInfo(AuthBizFormInfo bizFormInfo, IBizAuthItemInfo authItemInfo) : this(bizFormInfo, null, authItemInfo)
        {
        }
        /// <summary>
        /// The code is the module code plus the item name, e.g. module Ns.OrderForm and item Edit
        /// give Ns.OrderForm.Edit.
        /// </summary>
        internal AuthItemInfo(AuthBizFormInfo bizFormInfo, AuthItemGroupInfo groupInfo, IBizAuthItemInfo authItemInfo)
        {
            this.bizFormInfo = bizFormInfo;
            this.groupInfo = groupInfo;

            name = new Multilingual(authItemInfo.Alias);
            authLabel = AuthLabel.NewInstance(authItemInfo.Label);
            code = bizFormInfo.ModuleCode + "." + authItemInfo.Name;
            authDataObjType = authItemInfo.DataObjectType;
            string key;
            // FilterByProperty allows condition selection only, and FilterByInstance allows
            // instance selection only. SupportAll, any other value and a null type allow both and
            // set selectedAll.
            if ((key = authItemInfo.AuthorizationType) != null)
            {
                switch (key)
                {
                    case "FilterByProperty":
                        conditionSelectedAble = true;
                        break;
                    case "FilterByInstance":
                        instanceSelectedAble = true;
                        break;
                    case "SupportAll":
                        conditionSelectedAble = true;
                        instanceSelectedAble = true;
                        selectedAll = true;
                        break;
                    default:
                        conditionSelectedAble = true;
                        instanceSelectedAble = true;
                        selectedAll = true;
                        break;
                }
            }
            else
            {
                conditionSelectedAble = true;
                instanceSelectedAble = true;
                selectedAll = true;
            }
            // The Export label overrides the type: condition selection only, with no instance
            // selection and no select-all.
            if (authItemInfo.Label == AuthItemLabel.Export)
            {
                conditionSelectedAble = true;
                instanceSelectedAble = false;
                selectedAll = false;
            }

            // Duplicate extension keys make Dictionary.Add throw, which fails construction of the
            // item.
            foreach (IExtendDataItem extItem in authItemInfo.ExtData)
            {
                if (extData == null)
                {
                    extData = new Dictionary<string, string>();
                }
                extData.Add(extItem.Key, extItem.Value);
            }
        }


        public AuthLabel AuthLabelInfo
        {
            get
            {
                return authLabel;
            }
        }
        public Multilingual Name
        {
            get
            {
                return name;
            }
        }
        public string Code
        {
            get
            {
                return code;
            }
        }
        public AuthBizFormInfo BizFormInfo
        {
            get
            {
                return bizFormInfo;
            }
        }
        public AuthItemGroupInfo GroupInfo
        {
            get
            {
                return groupInfo;
            }
        }
        /// <summary>
        /// 授权项授权的数据类型
        /// </summary>
        public string AuthObjType
        {
            get
            {
                return this.authDataObjType;
            }
        }
        /// <summary>
        /// Creates a fresh data item named after the master entity and picks its adapter code from
        /// the data object type. Entity items also get the adapter names and a serialized type
        /// reference, e.g. master type Ns.Order gives SerializeStr {"TypeName":"Ns.Order"}. Types
        /// not listed leave FullCode unset.
        /// </summary>
        AuthDataItem getNewAuthDataItemInfo()
        {
            AuthDataItem dataItem = new AuthDataItem();
            dataItem.Name = this.bizFormInfo.MasterEntityName;
            switch (this.authDataObjType)
            {
                case "Entity":
                    dataItem.AdapterName = "实体适配器";
                    dataItem.AdapterType = "EntityAdapter";
                    dataItem.FullCode = BizFormInfo.MasterEntityTypeName;
                    dataItem.SerializeStr = "{\"TypeName\":\"" + BizFormInfo.MasterEntityTypeName + "\"}";
                    dataItem.valrelioEntityTypeName = BizFormInfo.MasterEntityTypeName;

                    break;
                case "Number":
                    dataItem.FullCode = "#NumAdapter";
                    break;
                case "DateTime":
                    dataItem.FullCode = "#DateTimeAdapter";
                    break;
                case "Dept":
                    dataItem.FullCode = "#Org.Dept";
                    break;
                case "DeptUser":
                    dataItem.FullCode = "#Org.DeptUser";
                    break;
                case "DeptRoleUser":
                    dataItem.FullCode = "#Org.OrgUnit";
                    break;
                case "DataIndependent":
                    dataItem.FullCode = "#BoolAdapter";
                    break;
            }

            dataItem.ModuleCode = this.BizFormInfo.ModuleCode;
            dataItem.ModuleCodes = new string[] { this.BizFormInfo.ModuleCode };
            dataItem.IsBuildIn = true;
            // Items labelled ManSelfData override the switch with Id -1 and the bool adapter,
            // whatever their data object type.
            if (this.AuthLabelInfo.LabelId == (int)AuthItemLabel.ManSelfData)
            {
                dataItem.Id = -1;
                dataItem.FullCode = "#BoolAdapter";
            }
            return dataItem;
        }

        /// <summary>
        /// Builds the FunctionInfo for this item, with a new data item on each call.
        /// </summary>
        internal FunctionInfo getNewFunctionInfo(IMetadataEngine metaEngine)
        {
            FunctionInfo info = new FunctionInfo();
            info.functionID = 0L;
            info.displayname = this.Name;
            info.fullcode = this.Code;
            info.label = this.AuthLabelInfo;
            info.dataItem = getNewAuthDataItemInfo();
            // Tri-state flags: 0 when selectedAll is set, otherwise 1 if the selection is allowed
            // and -1 if not. Example: FilterByProperty gives instance -1 and condition 1,
            // SupportAll gives 0 and 0, and Export gives instance -1 and condition 1. The same
            // values are copied onto the data item.
            info.InstanceSelectAble = selectedAll ? 0 : (instanceSelectedAble ? 1 : -1);
            info.ConditonSelectAble = selectedAll ? 0 : (conditionSelectedAble ? 1 : -1);
            info.dataItem.InstanceSelectAble = selectedAll ? 0 : (instanceSelectedAble ? 1 : -1);
            info.dataItem.ConditonSelectAble = selectedAll ? 0 : (conditionSelectedAble ? 1 : -1);
            info.modulecode = this.BizFormInfo.ModuleCode;
            info.isbuildin = true;
            // An optional MapResourceCode extension value becomes the data item's resource code.
            if (extData != null && extData.ContainsKey("MapResourceCode"))
            {
                info.dataItem.ResourceCode = extData["MapResourceCode"];
            }
            // Loads the master entity's property metadata through the metadata engine. When it
            // needs a mapped condition, the mapping property's name and full property name are
            // recorded on the data item.
            IGTPPropertyInfoCollection propertyInfos = MetaConfigContainer.GetMeataConfigPropertyInfos(null, BizFormInfo.MasterEntityTypeName, metaEngine).EntityPropertyInfos;
            if (propertyInfos.NeedMapCondition)
            {
                info.dataItem.mapPropertyName = propertyInfos.MapConditionInfo.Name;
                info.dataItem.mapTypeName = (propertyInfos.MapConditionInfo as VALRELIOEntityPropertyInfo).PropertyInfoFullName;
            }
            // Condition selection is turned off (-1) when the entity has at most one property or
            // needs a mapped condition, overriding even the 0 that selectedAll gives.
            if (propertyInfos.Length <= 1 || propertyInfos.NeedMapCondition)
            {
                info.ConditonSelectAble = -1;
                info.dataItem.ConditonSelectAble = -1;
            }

            return info;
        }
    }

    #region 方法配置信息
    /// <summary>
    /// 方法配置信息
    /// </summary>
    internal class MethodConfigInfos : IEnumerable
    {
        /// <summary>
        /// Method configurations keyed by configuration name.
        /// </summary>
        protected Dictionary<string, IMethodInfo> methodcfgDict;

        internal MethodConfigInfos()
        {
            this.methodcfgDict = new Dictionary<string, IMethodInfo>();
        }

        /// <summary>
        /// Reading a missing name returns null instead of throwing, and writing either adds the
        /// name or replaces its entry. A null name throws from the dictionary.
        /// </summary>
        internal IMethodInfo this[string cfgName]
        {
            get { return this.methodcfgDict.ContainsKey(cfgName) ? this.methodcfgDict[cfgName] : null; }
            set
            {
                if (this.methodcfgDict.ContainsKey(cfgName))
                {
                    this.methodcfgDict[cfgName] = value;
                }
                else
                {
                    this.methodcfgDict.Add(cfgName, value);
                }
            }
        }

        /// <summary>
        /// Enumerates the underlying dictionary, so the items are KeyValuePair&lt;string,
        /// IMethodInfo&gt; rather than bare IMethodInfo values.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this.methodcfgDict.GetEnumerator();
        }
    }
    #endregion
}

/*
 * Keeps a named group of authorization items for one business form and turns them into function
 * entities. Items are appended with AddAuthItem and read back through Items, which builds a new
 * array on each read, so changing that array does not change the group. getFunctionInfos walks the
 * items in the order they were added and returns one FunctionInfo per item, built with the given
 * metadata engine.
 */
using VALRELIO.Runtime.DataObject.Entity;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Metadata;
using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Engine;

namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// 组
    /// </summary>
    public sealed class AuthItemGroupInfo
    {
        string name;

        List<AuthItemInfo> items;

        AuthBizFormInfo bizFormInfo;

        public AuthItemGroupInfo(AuthBizFormInfo bizFormInfo,string groupName)
        {
            this.items = new List<AuthItemInfo>();
            this.bizFormInfo = bizFormInfo;
            this.name = groupName;
        }

        /// <summary>
        /// 组名称
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// 所属的窗体
        /// </summary>
        public AuthBizFormInfo BizFormInfo
        {
            get
            {
                return this.bizFormInfo;
            }
        }

        /// <summary>
        /// 权限项
        /// </summary>
        public AuthItemInfo[] Items
        {
            get
            {
                return this.items.ToArray();
            }
        }

        /// <summary>
        /// There is no null or duplicate check, so adding the same item twice yields two entries in
        /// Items and two FunctionInfo results.
        /// </summary>
        public void AddAuthItem(AuthItemInfo item)
        {
            this.items.Add(item);
        }

        internal FunctionInfo[] getFunctionInfos(IMetadataEngine metaEngine)
        {
            List<FunctionInfo> fns = new List<FunctionInfo>();
            foreach (AuthItemInfo ai in this.items)
            {
                // Each item builds its own FunctionInfo, so the result has the same length and
                // order as the item list.
                fns.Add(ai.getNewFunctionInfo(metaEngine));
            }
            return fns.ToArray();
        }
    }
}

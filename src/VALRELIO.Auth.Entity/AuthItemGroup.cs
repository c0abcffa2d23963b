/*
 * Holds one authorization function group: id, code, multilingual name, group type, whether it can
 * be selected, and its data item. MapExpr tells EntityMapper how each property maps onto the
 * runtime FnGroup entity in the Biz assembly, and Get and Set give the mapper access to properties
 * by name. The three NewInstance factories build, in turn, a fully specified group, a selectable
 * group with GroupType 1, and the default ungrouped group with GroupType 0. Serialize and
 * Deserialize are not supported.
 */
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Entity
{
    [System.Serializable]
    public sealed class AuthItemGroup : AuthEntity
    {
        public string Id { get; set; }
        public Multilingual Name { get; set; }
        public string Code { get; set; }
        public long GroupType { get; set; }
        public bool IsSelectAble { get; set; }
        public AuthDataItem DataItem { get; set; }

        #region IFnGroup 成员

        protected override string runtimeEntityAssemblyName
        {
            get { return "VALRELIO.Auth.Biz"; }
        }

        protected override string runtimeEntityTypeFullName
        {
            get { return "VALRELIO.Auth.Biz.Entities.FnGroup"; }
        }

        /// <summary>
        /// Pairs use the form source:target and are separated by ';'. DataItem maps onto the
        /// runtime property Resource. EntityMapper.getExprList rejects empty segments, so the
        /// string must not end with ';'.
        /// </summary>
        internal override string MapExpr
        {
            get
            {
                return
                    "Id:Id;" +
                    "Code:Code;" +
                    "Name:Name;" +
                    "GroupType:GroupType;" +
                    "IsSelectAble:IsSelectAble;" +
                    "DataItem:Resource";
            }
        }

        /// <summary>
        /// The name is lower-cased and trimmed, so "GroupType" and " grouptype" both match. An
        /// unknown name returns null rather than throwing.
        /// </summary>
        internal override object Get(string propertyName)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "id":
                    return this.Id;
                case "code":
                    return this.Code;
                case "name":
                    return this.Name;
                case "grouptype":
                    return this.GroupType;
                case "isselectable":
                    return this.IsSelectAble;
                case "dataitem":
                    return this.DataItem;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each value is cast directly. grouptype needs a boxed long and isselectable needs a boxed
        /// bool, otherwise the cast throws. Unknown names are ignored.
        /// </summary>
        internal override void Set(string propertyName, object obj)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "id":
                    this.Id = (string)obj;
                    break;
                case "code":
                    this.Code = (string)obj;
                    break;
                case "name":
                    this.Name = (Multilingual)obj;
                    break;
                case "grouptype":
                    this.GroupType = (long)obj;
                    break;
                case "isselectable":
                    this.IsSelectAble = (bool)obj;
                    break;
                case "dataitem":
                    this.DataItem = (AuthDataItem)obj;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The entity cannot be turned into a string; it leaves this layer only through the
        /// name-based mapping.
        /// </summary>
        public override string Serialize()
        {
            throw new System.NotSupportedException();
        }

        public override void Deserialize(string str)
        {
            throw new System.NotSupportedException();
        }

        #endregion


        /// <summary>
        /// The module code is stored as Code, so the group's code is the module code passed in.
        /// </summary>
        public static AuthItemGroup NewInstance(string id, Multilingual name, long gptype, bool isselectable, AuthDataItem authdataitem, string modulecode)
        {
            return new AuthItemGroup
            {
                Id = id,
                Name = name,
                GroupType = gptype,
                Code = modulecode,
                IsSelectAble = isselectable,
                DataItem = authdataitem,
            };
        }

        #region Common

        /// <summary>
        /// Builds a selectable group of type 1. Id and DataItem are left unset.
        /// </summary>
        public static AuthItemGroup NewInstance(Multilingual name, string modulecode)
        {
            return new AuthItemGroup
            {
                Code = modulecode,
                GroupType = 1L,
                IsSelectAble = true,
                Name = name,
            };
        }

        /// <summary>
        /// Builds the ungrouped placeholder for a module: type 0, not selectable, and named with
        /// the shared AuthInitConstInstances.UnGroupName value.
        /// </summary>
        public static AuthItemGroup NewInstance(string modulecode)
        {
            return new AuthItemGroup
            {
                Code = modulecode,
                GroupType = 0L,
                IsSelectAble = false,
                Name = AuthInitConstInstances.UnGroupName,
            };
        }

        #endregion
    }
}

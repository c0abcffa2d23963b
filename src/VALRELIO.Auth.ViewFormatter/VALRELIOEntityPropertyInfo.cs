/*
 * Property info for an entity field. It adds key, display key, query key, class query key and
 * customer flags, plus the field's type and full type name. All of these are set internally.
 */
using System;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class VALRELIOEntityPropertyInfo : VALRELIOPropertyInfo
    {
        #region 变量

        /// <summary>
        /// Only the VALRELIOEntityKeyPropertyInfo constructor sets this to true here; IsKey exposes
        /// it read-only.
        /// </summary>
        protected bool isKey;

        public VALRELIOEntityPropertyInfoType PropertyInfoType { get; internal set; }

        public string PropertyInfoFullName { get; internal set; }

        private bool isleafnode;

        internal VALRELIOEntityPropertyInfo(VALRELIOEntityPropertyInfoCollection infos)
            : base(infos)
        {

        }
        #endregion

        #region props....

        public bool IsKey
        {
            get { return isKey; }
        }
        public bool IsDisplayKey { get; internal set; }

        public bool IsQueryKey { get; internal set; }

        public bool IsQueryClassKey { get; internal set; }

        /// <summary>
        /// A node is a leaf when it has no full type name or its type is not Entity. For example, a
        /// String property is a leaf, while an Entity property with a full name is not and can be
        /// expanded in a tree.
        /// </summary>
        public override bool isLeafNode
        {   
            get {return (this.PropertyInfoFullName == null ||
                             this.PropertyInfoType != VALRELIOEntityPropertyInfoType.Entity);}
            internal set { isleafnode = value; }
        }

        public bool IsCustomer { get; internal set; }
        
        #endregion
    }
}

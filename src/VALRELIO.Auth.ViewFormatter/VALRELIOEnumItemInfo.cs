/*
 * Property info for one enum item that holds the item's string value. It always reports itself as
 * a leaf, so enum items are never expanded in a tree.
 */
using System;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class VALRELIOEnumItemInfo : VALRELIOPropertyInfo
    {
        #region 变量
       
        private bool isleafNode;

        internal VALRELIOEnumItemInfo(VALRELIOEnumItemInfoCollection infos)
            : base(infos)
        {

        }
        public override bool isLeafNode
        {
            get { return true; }
            internal set { isleafNode = value; }
        }

        public string Value { get; set; }
        
        #endregion
    }
}

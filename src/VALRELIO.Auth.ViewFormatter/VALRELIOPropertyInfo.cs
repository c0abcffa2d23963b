/*
 * Abstract base for property infos. It stores names and flags in protected fields behind virtual
 * properties with internal setters. It also keeps the collection passed in at construction and
 * returns it from PropertyInfos.
 */
namespace VALRELIO.Auth.ViewFormatter
{
    public abstract class VALRELIOPropertyInfo : IGTPPropertyInfo
    {
        /// <summary>
        /// Sets the name at construction; the internal overload leaves the name null so it can be
        /// assigned later.
        /// </summary>
        protected VALRELIOPropertyInfo(IGTPPropertyInfoCollection pinfos, string name)
        {
            propertyInfo = pinfos;
            Name = name;
        }

        internal VALRELIOPropertyInfo(IGTPPropertyInfoCollection pinfos)
        {
            propertyInfo = pinfos;
        }

        #region 私有变量

        protected string _name;

        protected string _displayName;

        protected bool _isLeafNode;

        protected bool _isVisible;

        protected bool _isExtData;

        /// <summary>
        /// Holds the collection given to the constructor; the subclasses here pass the collection
        /// they belong to.
        /// </summary>
        protected IGTPPropertyInfoCollection propertyInfo;

        #endregion

        #region IGTPAuthEntityPropertyInfo Members

        public virtual string Name
        {
            get { return _name; }
            internal set { _name = value; }
        }

        public virtual string DisplayName
        {
            get { return _displayName; }
            internal set { _displayName = value; }
        }

        /// <summary>
        /// Virtual so subclasses can compute leafness instead of storing it, as the entity and enum
        /// item infos do.
        /// </summary>
        public virtual bool isLeafNode
        {
            get { return _isLeafNode; }
            internal set { _isLeafNode = value; }
        }

        public virtual bool IsVisible
        {
            get { return _isVisible; }
            internal set { _isVisible = value; }
        }

        public virtual bool IsExtData
        {
            get { return _isExtData; }
            internal set { _isExtData = value; }
        }

        public IGTPPropertyInfoCollection PropertyInfos
        {
            get { return propertyInfo; }
        }

        #endregion

    }
}

/*
 * Holds a permission label made from an AuthItemLabel enum value and maps it onto the runtime
 * Label entity in the Biz assembly. NewInstance passes the enum's integer value through
 * AuthInitConstInstances.LabelMapDict, stores the result as LabelId, takes Name from the enum
 * member's name and marks the label as inner. Get and Set let EntityMapper read and write it by
 * property name.
 */
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Runtime.Metadata.Model.BizComponent;

namespace VALRELIO.Auth.Entity
{
    [System.Serializable]
    public class AuthLabel : AuthEntity
    {
        #region Ctor

        private int labelId;

        private string name;

        private bool isInner;

        public int LabelId
        {
            get { return this.labelId; }
            // The internal setter lets FunctionInfo store a raw label id directly, without the
            // dictionary mapping.
            internal set { this.labelId = value; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool IsInner
        {
            get { return isInner; }
        }

        /// <summary>
        /// The stored LabelId is the value from LabelMapDict, not the enum's own number, so the two
        /// can differ. For an integer that has no named enum member, ToString gives the digits, so
        /// Name is then the number as text.
        /// </summary>
        public static AuthLabel NewInstance(AuthItemLabel label)
        {
            AuthLabel info = new AuthLabel();
            int labelId = (int)label;
            info.labelId = AuthInitConstInstances.LabelMapDict[labelId];
            info.name = label.ToString();
            info.isInner = true;
            return info;
        }

        /// <summary>
        /// The int is taken as an enum value and then mapped. Passing an id that has already been
        /// mapped would send it through LabelMapDict a second time.
        /// </summary>
        public static AuthLabel NewInstance(int labelId)
        {
            AuthItemLabel label = (AuthItemLabel)labelId;
            return AuthLabel.NewInstance(label);
        }

        #endregion Ctor

        #region IAuthLabel 成员

        protected override string runtimeEntityAssemblyName
        {
            get { return "VALRELIO.Auth.Biz"; }
        }

        protected override string runtimeEntityTypeFullName
        {
            get { return "VALRELIO.Auth.Biz.Entities.Label"; }
        }

        /// <summary>
        /// On the runtime entity, Name becomes LabelName and IsInner becomes LabelIsinner.
        /// </summary>
        internal override string MapExpr
        {
            get
            {
                return
                    "LabelId:LabelId;" +
                    "Name:LabelName;" +
                    "IsInner:LabelIsinner";
            }
        }

        internal override object Get(string propertyName)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "labelid":
                    return this.LabelId;
                case "name":
                    return this.Name;
                case "isinner":
                    return this.IsInner;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Set writes the backing fields directly. Apart from NewInstance, this is the only way to
        /// change the read-only Name and IsInner.
        /// </summary>
        internal override void Set(string propertyName, object obj)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "labelid":
                    this.labelId = (int)obj;
                    break;
                case "name":
                    this.name = (string)obj;
                    break;
                case "isinner":
                    this.isInner = (bool)obj;
                    break;
                default:
                    break;
            }
        }

        public override string Serialize()
        {
            throw new System.NotSupportedException();
        }

        public override void Deserialize(string str)
        {
            throw new System.NotSupportedException();
        }

        #endregion IAuthLabel 成员
    }
}

/*
 * Describes one permission function item: its id, data item, label, full code, display name,
 * module and group, plus three selectable flags. It maps onto the runtime Functions entity in the
 * Biz assembly. The fields are internal and shown read-only, and they are filled either by the
 * NewInstance factories or by name through Set, which EntityMapper drives with MapExpr. Both
 * factories mark the item as built in and store the name as zh-CN display text. They wrap the
 * label id and the group id in bare AuthLabel and AuthItemGroup objects that carry only the id.
 * The two differ only in whether the data item is passed in or built from an id.
 */
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Entity
{
    /// <summary>
    /// 功能项
    /// </summary>
    [System.Serializable]
    public class FunctionInfo : AuthEntity
    {
        /// <summary>
        /// FunctionID is not in MapExpr, so the mapper does not copy it to the runtime entity.
        /// </summary>
        internal long functionID; //功能项ID;
        internal AuthDataItem dataItem; //关联的数据项;
        internal AuthLabel label; //权限项标签;
        internal string fullcode; //编码;
        internal Multilingual displayname; //标准名称;
        internal bool isbuildin; //是否系统内置权限项;
        internal string modulecode; //所属模块
        internal AuthItemGroup fnGroup; //所属组
        public long FunctionID
        {
            get { return this.functionID; }
        }

        public AuthDataItem DataItem
        {
            get { return this.dataItem; }
        }

        public AuthLabel Label
        {
            get { return this.label; }
        }

        public string FullCode
        {
            get { return this.fullcode; }
        }

        public Multilingual DisplayName
        {
            get { return this.displayname; }
        }

        public bool IsBuildIn
        {
            get { return this.isbuildin; }
        }

        public string ModuleCode
        {
            get { return this.modulecode; }
        }

        public AuthItemGroup FnGroup
        {
            get { return this.fnGroup; }
        }

        /// <summary>
        /// The selectable flags are ints. On the runtime side they map to the properties ending in
        /// Selectable.
        /// </summary>
        public int InstanceSelectAble { get; set; }
        public int ColumnSelectAble { get; set; }

        public int ConditonSelectAble { get; set; }

        /// <summary>
        /// ConditonSelectAble defaults to 1, while InstanceSelectAble and ColumnSelectAble stay 0.
        /// The constructor is internal, so code in other assemblies uses NewInstance.
        /// </summary>
        internal FunctionInfo()
        {
            this.ConditonSelectAble = 1;
        } 

        public static FunctionInfo NewInstance(long functionid, string name, string code, int lab, AuthDataItem dataitem, string modulecode,string groupid,string mappropertyname,string maptypename)
        {
            FunctionInfo fnInfo = new FunctionInfo();
            fnInfo.functionID = functionid;
            fnInfo.displayname = new Multilingual("zh-CN",name);
            fnInfo.fullcode = code;

            // The label is built directly, so LabelId is the raw lab value without the
            // LabelMapDict mapping done by AuthLabel.NewInstance. Name stays null and IsInner
            // stays false.
            AuthLabel al = new AuthLabel();
            al.LabelId = lab;
            fnInfo.label = al;
            fnInfo.dataItem = dataitem;
            fnInfo.modulecode = modulecode;
            fnInfo.isbuildin = true;
            // A null groupid leaves the group null. Otherwise the group is a stub that has only
            // its Id set, with GroupType 0 and no name.
            if (groupid != null)
            {
                AuthItemGroup gp = new AuthItemGroup();
                gp.Id = groupid;
                fnInfo.fnGroup = gp;
            }
            
            return fnInfo;
        }

        public static FunctionInfo NewInstance(long functionid, string name, string code, int lab, long dataitemid, string modulecode,string groupid,string mappropertyname,string maptypename)
        {
            FunctionInfo fnInfo = new FunctionInfo();
            fnInfo.functionID = functionid;
            fnInfo.displayname = new Multilingual("zh-CN", name);
            fnInfo.fullcode = code;

            AuthLabel al = new AuthLabel();
            al.LabelId = lab;
            fnInfo.label = al;
            // The data item is a stub that carries only its id.
            AuthDataItem adt = new AuthDataItem();
            adt.Id = dataitemid;
            fnInfo.dataItem = adt;

            fnInfo.modulecode = modulecode;
            fnInfo.isbuildin = true;
            if (groupid != null)
            {
                AuthItemGroup gp = new AuthItemGroup();
                gp.Id = groupid;
                fnInfo.fnGroup = gp;
            }

            return fnInfo;
        }

        /// <summary>
        /// The string has no trailing ';', because getExprList rejects empty segments. DataItem,
        /// Label and FnGroup hold AuthEntity values, so GetRuntimeEntity converts them recursively.
        /// ColumnSelectAble maps onto ColumnsSelectable, with an extra s.
        /// </summary>
        internal override string MapExpr
        {
            get
            {
                return
                    "DataItem:Resource;" +
                    "Label:Label;" +
                    "FullCode:FullCode;" +
                    "DisplayName:DisplayName;" +
                    "IsBuildIn:IsBuildIn;" +
                    "ModuleCode:ModuleCode;" +
                    "FnGroup:FnGroup;"+
                    "ConditonSelectAble:ConditionSelectable;"+
                    "InstanceSelectAble:InstanceSelectable;"+
                    "ColumnSelectAble:ColumnsSelectable";
            }
        }

        /// <summary>
        /// The mapper calls Get with MapExpr keys such as "ConditonSelectAble". Lower-casing turns
        /// these into the case labels below, so the labels must follow the property spelling.
        /// </summary>
        internal override object Get(string propertyName)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "functionid":
                    return this.FunctionID;
                case "dataitem":
                    return this.DataItem;
                case "label":
                    return this.Label;
                case "fullcode":
                    return this.FullCode;
                case "displayname":
                    return this.DisplayName;
                case "isbuildin":
                    return this.IsBuildIn;
                case "modulecode":
                    return this.ModuleCode;
                case "fngroup":
                    return this.FnGroup;
                case "instanceselectable":
                    return this.InstanceSelectAble;
                case "columnselectable":
                    return this.ColumnSelectAble;
                case "conditonselectable":
                    return this.ConditonSelectAble;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Casts are strict: functionid needs a boxed long and the selectable flags need boxed
        /// ints.
        /// </summary>
        internal override void Set(string propertyName, object obj)
        {
            switch (propertyName.ToLower().Trim())
            {
                case "functionid":
                    this.functionID = (long)obj;
                    break;
                case "dataitem":
                    this.dataItem = (AuthDataItem)obj;
                    break;
                case "label":
                    this.label = (AuthLabel)obj;
                    break;
                case "fullcode":
                    this.fullcode = (string)obj;
                    break;
                case "displayname":
                    this.displayname =(Multilingual)obj;
                    break;
                case "isbuildin":
                    this.isbuildin = (bool)obj;
                    break;
                case "modulecode":
                    this.modulecode = (string)obj;
                    break;
                case "fngroup":
                    this.fnGroup =  (AuthItemGroup)obj;
                    break;
                case "instanceselectable":
                    this.InstanceSelectAble = (int)obj;
                    break;
                case "columnselectable":
                    this.ColumnSelectAble = (int)obj;
                    break;
                case "conditonselectable":
                    this.ConditonSelectAble = (int)obj;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This entity leaves the layer only through name-based mapping; string serialization is
        /// not supported.
        /// </summary>
        public override string Serialize()
        {
            throw new System.NotSupportedException();
        }

        public override void Deserialize(string str)
        {
            throw new System.NotSupportedException();
        }

        protected override string runtimeEntityAssemblyName
        {
            get { return "VALRELIO.Auth.Biz"; }
        }

        /// <summary>
        /// This runtime type lives under the Fn.Entities namespace, unlike the Entities namespace
        /// used by the group and label entities.
        /// </summary>
        protected override string runtimeEntityTypeFullName
        {
            get { return "VALRELIO.Auth.Biz.Fn.Entities.Functions"; }
        }
    }
}

/*
 * Describes a resource that an authorization function is bound to, with its adapter, module code
 * and serialized settings. Instances come from two factories: one takes an entity type name and
 * one takes a stored row. The row factory parses the serialized string as JSON to get the type
 * name for entity adapters. FullCode and SerializeStr are computed from several fields, so a value
 * read back may differ from the one set. The base class uses MapExpr to map an item to a runtime
 * entity, and Get and Set give name-based access to a subset of properties.
 */
using System;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.Cache;

namespace VALRELIO.Auth.Entity
{
    [Serializable]
    public sealed class AuthDataItem : AuthEntity
    {
        #region 私有变量
        /// <summary>
        /// 资源模块编码
        /// </summary>
        private const string resModuleId = "1";

        /// <summary>
        /// 影射实体或者影射序列化字符串属性值
        /// </summary>
        internal string mapPropertyName;

        /// <summary>
        /// 影射实体或者影射类型名称
        /// </summary>
        internal string mapTypeName;

        /// <summary>
        /// GTP实体类型名称
        /// </summary>
        internal string valrelioEntityTypeName;

        /// <summary>
        /// 影射实体序列化字符串
        /// </summary>
        internal string mapSerializeStr;

        /// <summary>
        /// 当前UUID
        /// </summary>
        private string serializeStr;

        /// <summary>
        /// 是否是映射实体
        /// </summary>
        private bool isMapEntity;
        /// <summary>
        /// 操作全编码
        /// </summary>
        private string fullcode;

        #endregion
        /// <summary>
        /// The three selectable flags start at 0 in every instance, including those made by both
        /// factories.
        /// </summary>
        public AuthDataItem()
        {
            this.ConditonSelectAble = 0;
            this.ColumnSelectAble = 0;
            this.InstanceSelectAble = 0;
        }
        /// <summary>
        /// 真实唯一ID
        /// </summary>
        public long Id { get; internal set; }
        /// <summary>
        /// 资源名称
        /// </summary>
        public Multilingual Name { get; internal set; }
        /// <summary>
        /// 绑定类型,多数据源模型存储中该绑定类型：T_AUTH_DATA_ITEM，T_XML_DATA_ITEM，T_JSON_DATA_ITEM
        /// </summary>
        public string BindType { get; internal set; }
        /// <summary>
        /// 适配器类型
        /// </summary>
        public string AdapterType { get; internal set; }
        /// <summary>
        /// 适配器名称
        /// </summary>
        public string AdapterName { get; internal set; }
        /// <summary>
        /// 资源编码
        /// </summary>
        public string ResourceCode { get; internal set; }
        /// <summary>
        /// 表达式string
        /// </summary>
        public string SerializeStr
        {
            get
            {
                // After SetMapEntity the stored string is ignored and a JSON object naming the
                // entity type is built instead, so type X.Y gives {"TypeName":"X.Y"}.
                if (this.isMapEntity)
                {
                    return "{\"TypeName\":\""+this.valrelioEntityTypeName+"\"}";
                }
                return this.serializeStr;
            }
            set
            {
                this.serializeStr = value;
            }
        }
        /// <summary>
        /// 是否是内置的资源
        /// </summary>
        public bool IsBuildIn { get; internal set; }
        /// <summary>
        /// 资源的全编码都表示为：模块编码+资源编码
        /// </summary>
        public string FullCode 
        {
            get 
            {
                // Resolution order: a stored code containing '#' is returned unchanged. Otherwise
                // a non-empty ResourceCode gives ModuleCode + "." + ResourceCode, so M and R give
                // M.R. Next comes the stored code when no entity type name is set, and last the
                // entity type name.
                if (fullcode != null && fullcode.Trim().ToLower().IndexOf("#") >= 0)
                {
                    return this.fullcode;
                }
                if (!string.IsNullOrEmpty(this.ResourceCode))
                {
                    return this.ModuleCode+"."+this.ResourceCode;
                }
                // Neither factory sets ResourceCode, so their items reach this point; a row-built
                // entity-adapter item returns its parsed type name here, not its stored full code.
                if (string.IsNullOrEmpty(this.valrelioEntityTypeName))
                {
                    return this.fullcode;
                }
                return this.valrelioEntityTypeName;
            }
            set
            {
                this.fullcode = value;
            }
        }
        /// <summary>
        /// 模块编码
        /// </summary>
        public string ModuleCode  { get; internal set; }
        /// <summary>
        /// 模块编码集合
        /// </summary>
        public string[] ModuleCodes { get; set; }
        /// <summary>
        /// 实例是否可选
        /// </summary>
        public int InstanceSelectAble  { get; internal set; }
        /// <summary>
        /// 列是否可选
        /// </summary>
        public int ColumnSelectAble { get; internal set; }
        /// <summary>
        /// 条件是否可选
        /// </summary>
        public int ConditonSelectAble { get; internal set; }
        /// <summary>
        /// GTP实体类型名称
        /// </summary>
        public string VALRELIOEntityTypeName 
        {
            get { return this.valrelioEntityTypeName; }
        }
        /// <summary>
        /// 影射实体或者影射序列化字符串属性值
        /// </summary>
        public string MapPropertyName 
        {
            get { return this.mapPropertyName; }
        }
        /// <summary>
        /// 影射实体或者影射类型名称
        /// </summary>
        public string MapTypeName 
        {
            get { return this.mapTypeName; }
        }
        /// <summary>
        /// 影射实体序列化字符串
        /// </summary>
        public string MapSerializeStr
        {
            get
            {
                    // Null until a map type name is set through Set; after that, the same JSON
                    // shape that SerializeStr builds.
                    if (string.IsNullOrEmpty(this.mapTypeName))
                    {
                        return null;
                    }
                    return "{\"TypeName\":\"" + this.mapTypeName + "\"}";
            }
            
        }

        /// <summary>
        /// 拷贝当前对象
        /// </summary>
        /// <returns></returns>
        public  AuthDataItem Copy()
        {
            // MemberwiseClone copies fields shallowly, so the copy shares the Name object and the
            // ModuleCodes array with the original.
            return (AuthDataItem)this.MemberwiseClone();
        }
        /// <summary>
        /// 是否是影射实体
        /// </summary>
        /// <param name="value"></param>
        internal void SetMapEntity(string value)
        {
            // From here on, SerializeStr returns the generated type-name JSON instead of the
            // stored string.
            this.valrelioEntityTypeName = value;
            this.isMapEntity = true;
        }
        /// <summary>
        /// 资源所属的模块编码
        /// </summary>
        public string ResModuleId
        {
            // Every instance returns the same constant.
            get { return resModuleId; }
        }

        #region 创建单一实例

        /// <summary>
        /// 创建功能点关联资源实体
        /// </summary>
        /// <param name="name">资源名称</param>
        /// <param name="typefullname">资源全名</param>
        /// <param name="code">资源编码</param>
        /// <param name="modulecode">资源对应的目标模块编码</param>
        /// <returns></returns>
        public static AuthDataItem NewInstance(Multilingual name, string typefullname,
            string code,string modulecode)
        {
            // Builds a built-in entity-adapter item with Id 0. FullCode and the entity type name
            // both hold the type name, and the stored serialized string already contains the JSON
            // naming it.
            return new AuthDataItem
            {
                Id = 0,
                Name = name,
                AdapterType = "EntityAdapter",
                AdapterName = "实体适配器",
                FullCode = typefullname,
                ModuleCode = modulecode,
                IsBuildIn = true,
                serializeStr = "{\"TypeName\":\""+typefullname+"\"}",
                valrelioEntityTypeName=typefullname,
            };
        }

        /// <summary>
        /// 创建一个单一资源项
        /// </summary>
        /// <param name="id">真实资源实体的真实唯一ID</param>
        /// <param name="name">资源名称</param>
        /// <param name="adaptertype"></param>
        /// <param name="adaptername"></param>
        /// <param name="fullcode"></param>
        /// <param name="isbuidlin"></param>
        /// <param name="serializestr"></param>
        /// <param name="modulecode"></param>
        /// <returns></returns>
        public static AuthDataItem NewInstance(long id, string name, string adaptertype, string adaptername,
            string fullcode, bool isbuidlin, string serializestr,string modulecode)
        {
            // The plain name is wrapped as a zh-CN Multilingual value.
            AuthDataItem instance = new AuthDataItem();
            instance.Id = id;
            instance.Name = new Multilingual("zh-CN", name);
            instance.AdapterType = adaptertype;
            instance.AdapterName = adaptername;
            instance.FullCode = fullcode;
            instance.IsBuildIn = isbuidlin;
            instance.SerializeStr = serializestr;
            //如果是影射实体
            DeserializeInfo info=JsonSerializer.ToObject<DeserializeInfo>(new DeserializeInfo(),serializestr);
            if (adaptertype.Equals("EntityAdapter"))
            {
                instance.valrelioEntityTypeName = info.TypeName;
            }
            return instance;
        }
        #endregion
        /// <summary>
        /// 注入运行时的程序集名称
        /// </summary>
        protected override string runtimeEntityAssemblyName
        {
            get { return "VALRELIO.Auth.Biz"; }
        }
        /// <summary>
        /// 注入运行时类型的完整名称
        /// </summary>
        protected override string runtimeEntityTypeFullName
        {
            // GetRuntimeEntity in the base class passes this type name together with MapExpr to
            // EntityMapper.
            get { return "VALRELIO.Auth.Biz.Res.Entities.DataResource"; }
        }
        /// <summary>
        /// 实体的映射表达式
        /// </summary>
        internal override string MapExpr
        {
            // Semicolon-separated name pairs, each left side naming a property of this item.
            // SerializeStr pairs with Descript, matching the column getFunctionInfos reads as the
            // serialized string, and the three map properties pair with the Image names.
            get { return "Name:Name;AdapterType:AdapterType;AdapterName:AdapterName;FullCode:FullCode;SerializeStr:Descript;ConditonSelectAble:ConditionSelectable;InstanceSelectAble:InstanceSelectable;ColumnSelectAble:ColumnsSelectable;MapPropertyName:ImageProperty;MapTypeName:ImageType;MapSerializeStr:ImageTarget"; }
        }
        /// <summary>
        /// 序列化数据项的当前引用
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // Both serialization members throw NotSupportedException, so this item cannot be
            // turned into a string or restored through them.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 将序列化str发序列化为当前数据项
        /// </summary>
        /// <param name="str"></param>
        public override void Deserialize(string str)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 实体取值
        /// </summary>
        /// <param name="propertyName">实体的属性名称</param>
        /// <returns></returns>
        internal override object Get(string propertyName)
        {
            // Names are matched after lowercasing and trimming, so " FullCode" works. FullCode and
            // SerializeStr return their computed values, while Id, ModuleCode, IsBuildIn and other
            // unlisted names return null.
            switch (propertyName.ToLower().Trim())
            {
                case "name":
                    return this.Name;                    
                case "adaptertype":
                    return this.AdapterType;
                case "adaptername":
                    return this.AdapterName;                    
                case "fullcode":
                    return this.FullCode;
                case "serializestr":
                    return this.SerializeStr;                    
                case "instanceselectable":
                    return this.InstanceSelectAble;                    
                case "columnselectable":
                    return this.ColumnSelectAble;                    
                case "conditonselectable":
                    return this.ConditonSelectAble;
                case "maptypename":
                    return this.MapTypeName;
                case "mappropertyname":
                    return this.MapPropertyName;                
                default: return null;
            }
        }
        /// <summary>
        /// 实体赋值
        /// </summary>
        /// <param name="propertyName">实体的属性名称</param>
        /// <param name="obj">对应属性所需要赋值的实例</param>
        internal override void Set(string propertyName, object obj)
        {
            // Casts are strict: a selectable flag must arrive as a boxed int, because a boxed long
            // makes the unboxing throw. The map names have no setters, so their fields are written
            // directly, and unknown names are ignored.
            switch (propertyName.ToLower().Trim())
            {
                case "name":
                    this.Name = (Multilingual)obj; break;
                case "adaptertype":
                    this.AdapterType = (string)obj; break;
                case "adaptername":
                    this.AdapterName = (string)obj; break;
                case "fullcode":
                    // Stores the raw value; the FullCode getter may still return the
                    // ResourceCode-based code or the type name instead.
                    this.FullCode = (string)obj; break;
                case "serializestr":
                    this.SerializeStr = (string)obj; break;
                case "instanceselectable":
                    this.InstanceSelectAble = (int)obj; break;
                case "columnselectable":
                    this.ColumnSelectAble = (int)obj; break;
                case "conditonselectable":
                    this.ConditonSelectAble = (int)obj; break;
                case "maptypename":
                    this.mapTypeName = (string)obj; break;
                case "mappropertyname":
                    this.mapPropertyName = (string)obj; break;
                default: break;
            }
        }
    }
}

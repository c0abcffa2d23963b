// Stand-in for the VALRELIO platform (not the platform's own code): the metadata model and the engine that
// reads the metadata files (entities, enums, business components, script functions, rows) of the folder
// named by appSetting MetadataPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VALRELIO.Runtime.Biz.Scripts;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Service;

namespace VALRELIO.Runtime.Metadata.Model
{
    public enum RootObjectType
    {
        Entity,
        Enum
    }

    public interface IRootMetadataObject
    {
        RootObjectType ObjectType { get; }

        string FullName { get; }
    }

    public interface IMultilingualField : IEnumerable<KeyValuePair<CultureInfo, string>>
    {
    }

    public class MultilingualField : IMultilingualField
    {
        private static CultureInfo currentCulture = new CultureInfo("zh-CN");
        private readonly List<KeyValuePair<CultureInfo, string>> texts = new List<KeyValuePair<CultureInfo, string>>();

        public static CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set { currentCulture = value; }
        }

        internal MultilingualField(XElement element)
        {
            foreach (KeyValuePair<string, string> text in Texts(element, "Alias"))
            {
                texts.Add(new KeyValuePair<CultureInfo, string>(new CultureInfo(text.Key), text.Value));
            }
        }

        /// <summary>The texts per culture name of the attributes named "prefix.culture", such as Alias.zh-CN.</summary>
        internal static IEnumerable<KeyValuePair<string, string>> Texts(XElement element, string prefix)
        {
            return element.Attributes().Where(a => a.Name.LocalName.StartsWith(prefix + "."))
                .Select(a => new KeyValuePair<string, string>(a.Name.LocalName.Substring(prefix.Length + 1), a.Value));
        }

        internal string Get(string cultureName)
        {
            return texts.Where(t => t.Key.Name == cultureName).Select(t => t.Value).FirstOrDefault();
        }

        public override string ToString()
        {
            return Get(CurrentCulture.Name) ?? "";
        }

        public IEnumerator<KeyValuePair<CultureInfo, string>> GetEnumerator()
        {
            return texts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IExtendDataItem
    {
        string Key { get; }

        string Value { get; }
    }

    public class ExtendDataItem : IExtendDataItem
    {
        public string Key { get; internal set; }

        public string Value { get; internal set; }

        internal static List<ExtendDataItem> Read(XElement element)
        {
            return element.Elements("ExtData").Select(e => new ExtendDataItem { Key = (string)e.Attribute("Key"), Value = (string)e.Attribute("Value") }).ToList();
        }
    }

    /// <summary>Basic data types; the values are those of the authorization module's property types.</summary>
    public enum BasicDataType
    {
        Boolean = 1,
        DateTime = 3,
        Integer = 6,
        Long = 7,
        VALRELIOEnum = 22,
        String = 23,
        Entity = 41
    }

    public class DataTypeInfo
    {
        public BasicDataType BasicType { get; internal set; }

        public string FullTypeName { get; internal set; }
    }

    public class EnumItemInfo
    {
        public string Name { get; internal set; }

        public string Value { get; internal set; }

        public MultilingualField Alias { get; internal set; }
    }

    public class EnumInfo : IRootMetadataObject
    {
        public RootObjectType ObjectType { get { return RootObjectType.Enum; } }

        public string FullName { get; internal set; }

        public MultilingualField Alias { get; internal set; }

        public List<EnumItemInfo> Items { get; internal set; }
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Service
{
    public interface IOperationInfo
    {
        string Name { get; }

        IEnumerable<ExtendDataItem> ExtData { get; }
    }

    internal class OperationInfo : IOperationInfo
    {
        public string Name { get; internal set; }

        public IEnumerable<ExtendDataItem> ExtData { get; internal set; }
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Entity
{
    public interface IPropertyInfo
    {
        string Name { get; }

        bool IsKey { get; }

        DataTypeInfo DataType { get; }

        IMultilingualField Alias { get; }

        IEnumerable<ExtendDataItem> ExtData { get; }

        IEntityInfo Entity { get; }
    }

    public interface IPersistentPropertyInfo : IPropertyInfo
    {
    }

    public interface ILinkPropertyInfo : IPropertyInfo
    {
        bool IsCollection { get; }
    }

    public interface IEntityInfo : IRootMetadataObject
    {
        IPropertyInfo[] GetAllProperties();

        bool IsAssignableFrom(IEntityInfo entityInfo);

        IPropertyInfo EntityKey { get; }
    }

    public interface IPersistentEntityInfo : IEntityInfo
    {
        string Name { get; }

        IMultilingualField Alias { get; }

        bool IsAbstracted { get; }

        IEnumerable<IOperationInfo> Operations { get; }

        void FetchProperties(List<IPropertyInfo> properties, Func<IPropertyInfo, bool> filter, bool inherited);
    }

    internal class MetaPropertyInfo : IPropertyInfo
    {
        public string Name { get; internal set; }

        public bool IsKey { get; internal set; }

        public DataTypeInfo DataType { get; internal set; }

        public IMultilingualField Alias { get; internal set; }

        public IEnumerable<ExtendDataItem> ExtData { get; internal set; }

        public IEntityInfo Entity { get; internal set; }
    }

    internal class PersistentPropertyInfo : MetaPropertyInfo, IPersistentPropertyInfo
    {
    }

    internal class LinkPropertyInfo : MetaPropertyInfo, ILinkPropertyInfo
    {
        public bool IsCollection { get; internal set; }
    }

    internal class EntityInfo : IPersistentEntityInfo
    {
        internal string BaseName;
        internal MetadataEngine Engine;
        internal List<IPropertyInfo> OwnProperties = new List<IPropertyInfo>();

        public RootObjectType ObjectType { get { return RootObjectType.Entity; } }

        public string FullName { get; internal set; }

        public string Name { get; internal set; }

        public IMultilingualField Alias { get; internal set; }

        public bool IsAbstracted { get; internal set; }

        public IEnumerable<IOperationInfo> Operations { get; internal set; }

        internal EntityInfo BaseEntity
        {
            get { return BaseName == null ? null : Engine.TryGetObject<EntityInfo>(BaseName); }
        }

        public IPropertyInfo[] GetAllProperties()
        {
            List<IPropertyInfo> properties = new List<IPropertyInfo>();
            FetchProperties(properties, p => true, true);
            return properties.ToArray();
        }

        public void FetchProperties(List<IPropertyInfo> properties, Func<IPropertyInfo, bool> filter, bool inherited)
        {
            if (inherited && BaseEntity != null)
            {
                BaseEntity.FetchProperties(properties, filter, true);
            }
            properties.AddRange(OwnProperties.Where(filter));
        }

        public bool IsAssignableFrom(IEntityInfo entityInfo)
        {
            for (EntityInfo info = entityInfo as EntityInfo; info != null; info = info.BaseEntity)
            {
                if (info.FullName == FullName)
                {
                    return true;
                }
            }
            return false;
        }

        public IPropertyInfo EntityKey
        {
            get { return GetAllProperties().FirstOrDefault(p => p.IsKey); }
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Model.BizComponent
{
    public enum AuthItemLabel
    {
        ManSelfData = 2,
        Export = 4
    }

    public interface IBizAuthItemInfo
    {
        string Name { get; }

        string Group { get; }

        IMultilingualField Alias { get; }

        AuthItemLabel Label { get; }

        string DataObjectType { get; }

        string AuthorizationType { get; }

        IEnumerable<IExtendDataItem> ExtData { get; }
    }

    public interface IBizComponentInfo
    {
        string FullName { get; }

        IEnumerable<IBizAuthItemInfo> AuthItems { get; }
    }

    internal class BizAuthItemInfo : IBizAuthItemInfo
    {
        public string Name { get; internal set; }

        public string Group { get; internal set; }

        public IMultilingualField Alias { get; internal set; }

        public AuthItemLabel Label { get; internal set; }

        public string DataObjectType { get; internal set; }

        public string AuthorizationType { get; internal set; }

        public IEnumerable<IExtendDataItem> ExtData { get; internal set; }
    }

    internal class BizComponentInfo : IBizComponentInfo
    {
        public string FullName { get; internal set; }

        public IEnumerable<IBizAuthItemInfo> AuthItems { get; internal set; }
    }
}

namespace VALRELIO.Runtime.Metadata.Engine
{
    public interface IMetadataEngine
    {
        IRootMetadataObject TryGetObject(string fullName);

        T TryGetObject<T>(string fullName) where T : class;
    }

    /// <summary>Reads every *.xml file of a folder; the platform's BaseTree entity is always there.</summary>
    internal class MetadataEngine : IMetadataEngine
    {
        private const string BuiltIn = "<Metadata><Entity FullName='VALRELIO.Runtime.Metadata.BaseTree' Name='BaseTree' Abstract='true'>"
            + "<Property Name='Name' Type='String'/><Property Name='FullCode' Type='String'/><Property Name='IsLeaf' Type='Boolean'/></Entity></Metadata>";

        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();
        internal readonly List<ScriptFunctionInfo> ScriptFunctions = new List<ScriptFunctionInfo>();
        internal readonly List<XElement> Rows = new List<XElement>();

        internal MetadataEngine(string folder)
        {
            Load(XElement.Parse(BuiltIn));
            if (folder != null && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
                {
                    Load(XElement.Load(file));
                }
            }
        }

        private void Load(XElement root)
        {
            foreach (XElement e in root.Elements("Entity"))
            {
                EntityInfo entity = new EntityInfo
                {
                    Engine = this,
                    FullName = (string)e.Attribute("FullName"),
                    Name = (string)e.Attribute("Name"),
                    BaseName = (string)e.Attribute("Base"),
                    IsAbstracted = (bool?)e.Attribute("Abstract") ?? false,
                    Alias = new MultilingualField(e),
                    Operations = e.Elements("Operation").Select(o => new OperationInfo { Name = (string)o.Attribute("Name"), ExtData = ExtendDataItem.Read(o) }).ToList()
                };
                foreach (XElement p in e.Elements("Property"))
                {
                    MetaPropertyInfo property = (bool?)p.Attribute("Link") ?? false
                        ? new LinkPropertyInfo { IsCollection = (bool?)p.Attribute("Collection") ?? false }
                        : (MetaPropertyInfo)new PersistentPropertyInfo();
                    property.Name = (string)p.Attribute("Name");
                    property.IsKey = (bool?)p.Attribute("Key") ?? false;
                    property.DataType = new DataTypeInfo
                    {
                        BasicType = (BasicDataType)Enum.Parse(typeof(BasicDataType), (string)p.Attribute("Type")),
                        FullTypeName = (string)p.Attribute("TypeName")
                    };
                    property.Alias = new MultilingualField(p);
                    property.ExtData = ExtendDataItem.Read(p);
                    property.Entity = entity;
                    entity.OwnProperties.Add(property);
                }
                objects[entity.FullName] = entity;
            }
            foreach (XElement e in root.Elements("Enum"))
            {
                objects[(string)e.Attribute("FullName")] = new EnumInfo
                {
                    FullName = (string)e.Attribute("FullName"),
                    Alias = new MultilingualField(e),
                    Items = e.Elements("Item").Select(i => new EnumItemInfo { Name = (string)i.Attribute("Name"), Value = (string)i.Attribute("Value"), Alias = new MultilingualField(i) }).ToList()
                };
            }
            foreach (XElement e in root.Elements("BizComponent"))
            {
                objects[(string)e.Attribute("FullName")] = new BizComponentInfo
                {
                    FullName = (string)e.Attribute("FullName"),
                    AuthItems = e.Elements("AuthItem").Select(i => new BizAuthItemInfo
                    {
                        Name = (string)i.Attribute("Name"),
                        Group = (string)i.Attribute("Group"),
                        Alias = new MultilingualField(i),
                        Label = (AuthItemLabel)(int)i.Attribute("Label"),
                        DataObjectType = (string)i.Attribute("DataObjectType"),
                        AuthorizationType = (string)i.Attribute("AuthorizationType"),
                        ExtData = ExtendDataItem.Read(i)
                    }).ToList()
                };
            }
            foreach (XElement e in root.Elements("ScriptFunction"))
            {
                ScriptFunctions.Add(new ScriptFunctionInfo(e));
            }
            Rows.AddRange(root.Elements("Row"));
        }

        public IRootMetadataObject TryGetObject(string fullName)
        {
            return TryGetObject<IRootMetadataObject>(fullName);
        }

        public T TryGetObject<T>(string fullName) where T : class
        {
            object value;
            return fullName != null && objects.TryGetValue(fullName, out value) ? value as T : null;
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent
{
    public delegate void PublishDelegate(IBizComponentInfo comInfo);

    /// <summary>The host raises these events when it publishes or withdraws a business component.</summary>
    public static class DynamicBizComponentManager
    {
        public static event PublishDelegate PublishEvent;

        public static event PublishDelegate UnPublishEvent;

        public static void Publish(IBizComponentInfo comInfo)
        {
            if (PublishEvent != null)
            {
                PublishEvent(comInfo);
            }
        }

        public static void UnPublish(IBizComponentInfo comInfo)
        {
            if (UnPublishEvent != null)
            {
                UnPublishEvent(comInfo);
            }
        }
    }
}

namespace VALRELIO.Runtime.DataObject
{
    public class MetadataHelper
    {
        private static readonly Lazy<MetadataEngine> engine = new Lazy<MetadataEngine>(() =>
        {
            string path = ConfigurationManager.AppSettings["MetadataPath"];
            return new MetadataEngine(path == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        });

        public static readonly MetadataHelper Instance = new MetadataHelper();

        public static IMetadataEngine GetEngine()
        {
            return engine.Value;
        }

        internal static MetadataEngine Engine
        {
            get { return engine.Value; }
        }

        public EnumInfo GetEnumInfo(string enumFullName)
        {
            return engine.Value.TryGetObject<EnumInfo>(enumFullName);
        }
    }
}

namespace VALRELIO.Runtime.Biz.Scripts
{
    public class ScriptFunctionText
    {
        public string Value { get; internal set; }
    }

    public class ScriptFunctionAlias
    {
        private readonly MultilingualField texts;

        internal ScriptFunctionAlias(MultilingualField texts)
        {
            this.texts = texts;
        }

        public ScriptFunctionText this[string cultureName]
        {
            get { return new ScriptFunctionText { Value = texts.Get(cultureName) }; }
        }
    }

    public class ScriptFunctionInfo
    {
        internal ScriptFunctionInfo(XElement e)
        {
            Category = (string)e.Attribute("Category");
            EntityType = (string)e.Attribute("EntityType");
            FunctionName = (string)e.Attribute("Name");
            Alias = new ScriptFunctionAlias(new MultilingualField(e));
        }

        internal string Category { get; private set; }

        internal string EntityType { get; private set; }

        public string FunctionName { get; private set; }

        public ScriptFunctionAlias Alias { get; private set; }
    }

    public static class ScriptFunctionInfoUtils
    {
        /// <summary>The script functions of a category for an entity type; a non-empty name keeps only that function.</summary>
        public static IEnumerable<ScriptFunctionInfo> GetScriptFunctions(string category, string typeName, string functionName)
        {
            return VALRELIO.Runtime.DataObject.MetadataHelper.Engine.ScriptFunctions.Where(f => f.Category == category && f.EntityType == typeName
                && (string.IsNullOrEmpty(functionName) || f.FunctionName == functionName)).ToList();
        }
    }
}

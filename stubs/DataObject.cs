// Stand-in for the VALRELIO platform (not the platform's own code): business entities, enums, queries and the
// services that answer them over the rows of the metadata folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.DataObject.Extensions;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.DataObject.Entity
{
    /// <summary>Base of the business entity classes; each is marked with the full name of its metadata.</summary>
    public abstract class VALRELIOEntity
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Type[]> businessTypes = new System.Collections.Concurrent.ConcurrentDictionary<string, Type[]>();

        internal static IEnumerable<Type> BusinessTypes(string metadataName)
        {
            return businessTypes.GetOrAdd(metadataName, name => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => !t.IsAbstract && ((BusinessAttribute)Attribute.GetCustomAttribute(t, typeof(BusinessAttribute), false) ?? new BusinessAttribute(null)).MetadataName == name).ToArray());
        }
    }

    /// <summary>Base of the platform's tree entities (metadata VALRELIO.Runtime.Metadata.BaseTree).</summary>
    public abstract class BaseTree : VALRELIOEntity
    {
        public MultilingualString Name { get; set; }

        public string FullCode { get; set; }

        public bool IsLeaf { get; set; }
    }

    public class SimpleEntity
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BusinessAttribute : Attribute
    {
        public BusinessAttribute(string metadataName)
        {
            MetadataName = metadataName;
        }

        public string MetadataName { get; private set; }
    }

    public class MultilingualString : IEnumerable
    {
        private readonly Hashtable texts = new Hashtable();

        internal MultilingualString(IEnumerable<KeyValuePair<string, string>> texts)
        {
            foreach (KeyValuePair<string, string> text in texts)
            {
                this.texts[text.Key] = text.Value;
            }
        }

        public string Get()
        {
            return Get(MultilingualField.CurrentCulture.Name);
        }

        public string Get(string cultureName)
        {
            return (string)texts[cultureName];
        }

        public override string ToString()
        {
            return Get();
        }

        public IEnumerator GetEnumerator()
        {
            return texts.GetEnumerator();
        }
    }

    public class EntityKey
    {
        public object Value { get; internal set; }
    }
}

namespace VALRELIO.Runtime.DataObject.Extensions
{
    public static class VALRELIOEntityExtensions
    {
        /// <summary>The value at a property path such as "Dept.ID".</summary>
        public static object Get(this VALRELIOEntity entity, string path)
        {
            object value = entity;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                value = value.GetType().GetProperty(name).GetValue(value, null);
            }
            return value;
        }

        public static void Set(this VALRELIOEntity entity, string path, object value)
        {
            int last = path.LastIndexOf('.');
            object owner = last < 0 ? entity : entity.Get(path.Substring(0, last));
            owner.GetType().GetProperty(path.Substring(last + 1)).SetValue(owner, value, null);
        }

        public static EntityKey GetEntityKey(this VALRELIOEntity entity)
        {
            BusinessAttribute attr = (BusinessAttribute)Attribute.GetCustomAttribute(entity.GetType(), typeof(BusinessAttribute), false);
            IEntityInfo info = MetadataHelper.GetEngine().TryGetObject<IEntityInfo>(attr.MetadataName);
            return new EntityKey { Value = entity.Get(info.EntityKey.Name) };
        }
    }
}

namespace VALRELIO.Runtime.DataObject.Enums
{
    public class VALRELIOEnum
    {
        internal VALRELIOEnum(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }

    public static class EnumFactory
    {
        public static VALRELIOEnum ValueOf(string enumFullName, string value)
        {
            return new VALRELIOEnum(value);
        }
    }
}

namespace VALRELIO.Runtime.Biz.Query
{
    public class Criteria
    {
        internal Filter Filter { get; private set; }

        public void SetFilter(Filter filter)
        {
            Filter = filter;
        }

        internal bool Match(VALRELIOEntity entity)
        {
            return Filter == null || Filter.Match(entity);
        }
    }

    /// <summary>A condition over property paths; enums compare by value, multilingual text in the current culture.</summary>
    public class Filter
    {
        private readonly Func<VALRELIOEntity, bool> match;

        private Filter(Func<VALRELIOEntity, bool> match)
        {
            this.match = match;
        }

        internal bool Match(VALRELIOEntity entity)
        {
            return match(entity);
        }

        private static string Text(object value)
        {
            return value == null ? null : value.ToString();
        }

        public static Filter In(string path, string[] values)
        {
            return new Filter(e => values.Contains(Text(e.Get(path))));
        }

        public static Filter Like(string path, string text)
        {
            return new Filter(e => (Text(e.Get(path)) ?? "").Contains(text));
        }

        public static Filter Equal(string path, object value)
        {
            return new Filter(e => Text(e.Get(path)) == Text(value));
        }

        public static Filter operator |(Filter left, Filter right)
        {
            return left == null ? right : right == null ? left : new Filter(e => left.Match(e) || right.Match(e));
        }

        public static Filter operator &(Filter left, Filter right)
        {
            return left == null ? right : right == null ? left : new Filter(e => left.Match(e) && right.Match(e));
        }
    }
}

namespace VALRELIO.Runtime.Biz.Service
{
    public interface IService
    {
        IList Query(Criteria criteria);

        /// <summary>One page of the rows the criteria selects; pages are counted from 1.</summary>
        IPagedList QueryPage(Criteria criteria, int pageSize, int pageIndex);
    }

    public interface IPagedList
    {
        int PageCount { get; }

        int PageIndex { get; }

        IList Entities { get; }
    }

    public class PagedList : IPagedList
    {
        public PagedList(IList all, int pageSize, int pageIndex)
        {
            PageCount = (all.Count + pageSize - 1) / pageSize;
            PageIndex = pageIndex;
            Entities = all.Cast<object>().Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        public int PageCount { get; private set; }

        public int PageIndex { get; private set; }

        public IList Entities { get; private set; }
    }

    /// <summary>The generic service over an entity's rows; a business module derives its own, marked [Business].</summary>
    public class EntityService : IService
    {
        private readonly string entityFullName;

        public EntityService(string entityFullName)
        {
            this.entityFullName = entityFullName;
        }

        public IList Query(Criteria criteria)
        {
            return Rows(entityFullName).Where(e => criteria == null || criteria.Match(e)).ToList();
        }

        public IPagedList QueryPage(Criteria criteria, int pageSize, int pageIndex)
        {
            return new PagedList(Query(criteria), pageSize, pageIndex);
        }

        private static List<VALRELIOEntity> Rows(string entityFullName)
        {
            Type type = VALRELIOEntity.BusinessTypes(entityFullName).First(t => typeof(VALRELIOEntity).IsAssignableFrom(t));
            IPropertyInfo[] properties = MetadataHelper.GetEngine().TryGetObject<IEntityInfo>(entityFullName).GetAllProperties();
            Dictionary<string, List<VALRELIOEntity>> linked = new Dictionary<string, List<VALRELIOEntity>>();
            return MetadataHelper.Engine.Rows.Where(r => (string)r.Attribute("Entity") == entityFullName).Select(r => Create(type, properties, linked, r)).ToList();
        }

        /// <summary>One row as an entity; linked is filled with the rows of each linked entity the first time one is needed.</summary>
        private static VALRELIOEntity Create(Type type, IPropertyInfo[] properties, Dictionary<string, List<VALRELIOEntity>> linked, XElement row)
        {
            VALRELIOEntity entity = (VALRELIOEntity)Activator.CreateInstance(type);
            foreach (IPropertyInfo property in properties)
            {
                System.Reflection.PropertyInfo clrProperty = type.GetProperty(property.Name);
                string raw = (string)row.Attribute(property.Name);
                object value;
                if (clrProperty.PropertyType == typeof(MultilingualString))
                {
                    value = new MultilingualString(MultilingualField.Texts(row, property.Name));
                }
                else if (raw == null)
                {
                    continue;
                }
                else if (property.DataType.BasicType == BasicDataType.VALRELIOEnum)
                {
                    value = EnumFactory.ValueOf(property.DataType.FullTypeName, raw);
                }
                else if (property.DataType.BasicType == BasicDataType.Entity)
                {
                    List<VALRELIOEntity> targets;
                    if (!linked.TryGetValue(property.Name, out targets))
                    {
                        linked[property.Name] = targets = Rows(property.DataType.FullTypeName);
                    }
                    value = targets.FirstOrDefault(e => raw.Equals(e.GetEntityKey().Value.ToString()));
                }
                else
                {
                    value = Convert.ChangeType(raw, clrProperty.PropertyType, CultureInfo.InvariantCulture);
                }
                clrProperty.SetValue(entity, value, null);
            }
            return entity;
        }
    }

    public static class ServiceFactory
    {
        public static IService GetService(string entityFullName)
        {
            Type own = VALRELIOEntity.BusinessTypes(entityFullName).FirstOrDefault(t => typeof(IService).IsAssignableFrom(t));
            if (own != null)
            {
                return (IService)Activator.CreateInstance(own);
            }
            IEntityInfo info = MetadataHelper.GetEngine().TryGetObject<IEntityInfo>(entityFullName);
            if (info == null)
            {
                return null;
            }
            IEntityInfo baseTree = MetadataHelper.GetEngine().TryGetObject<IEntityInfo>("VALRELIO.Runtime.Metadata.BaseTree");
            return baseTree.IsAssignableFrom(info) ? new Tree.TreeEntityService(entityFullName) : new EntityService(entityFullName);
        }
    }
}

namespace VALRELIO.Runtime.Biz.Service.Tree
{
    public interface ITreeService : VALRELIO.Runtime.Biz.Service.IService
    {
        /// <summary>The nodes of levels 1..level; a node's level is the number of '.'-separated parts of its FullCode.</summary>
        IList QueryFromRoot(int level, Criteria criteria);

        /// <summary>The nodes under the node of that FullCode, down that many levels.</summary>
        IList QueryNodeByFilter(string fullCode, int level, Criteria criteria);
    }

    public class TreeEntityService : VALRELIO.Runtime.Biz.Service.EntityService, ITreeService
    {
        public TreeEntityService(string entityFullName)
            : base(entityFullName)
        {
        }

        private static int Level(string fullCode)
        {
            return fullCode.Split('.').Length;
        }

        public IList QueryFromRoot(int level, Criteria criteria)
        {
            return Query(criteria).Cast<VALRELIOEntity>().Where(e => Level((string)e.Get("FullCode")) <= level).ToList();
        }

        public IList QueryNodeByFilter(string fullCode, int level, Criteria criteria)
        {
            return Query(criteria).Cast<VALRELIOEntity>().Where(e =>
            {
                string code = (string)e.Get("FullCode");
                return code.StartsWith(fullCode + ".") && Level(code) - Level(fullCode) <= level;
            }).ToList();
        }
    }
}

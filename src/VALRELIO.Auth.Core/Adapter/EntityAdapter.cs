/*
 * Supplies the entity adapter and its factory; both adapter constructors only hand their arguments
 * to EntityAdapterBase, and the factory is marked with the id "EntityAdapter", the same id
 * ResourceAdapterFactory looks up.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 实体适配器
    /// </summary>
    public class EntityAdapter : EntityAdapterBase
    {
        public EntityAdapter(string deserializeStr, string scenarios)
            : base(deserializeStr, scenarios)
        {
        }

        public EntityAdapter(DeserializeInfo info, string scenarios)
            : base(info, scenarios)
        {
        }
    }

    /// <summary>
    /// 实体适配器工厂
    /// </summary>
    [AdapterFactory("EntityAdapter")]
    public class EntityAdapterFactory : IEntityAdapterFactory
    {
        public IResAdapter GetAdapter(string serializeStr, string scenarios)
        {
            return new EntityAdapter(serializeStr, scenarios);
        }

        public IEntityAdapter GetEntityAdapter(DeserializeInfo info, string scenarios)
        {
            return new EntityAdapter(info, scenarios);
        }

        public string[] EntityTypeNames
        {
            // A new empty array is built on each read, so this factory lists no entity type names.
            get { return new string[0]; }
        }
    }
}

/*
 * Finds adapter factories by id through AdapterLoader and asks them for adapters.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 资源适配器工厂
    /// </summary>
    public static class ResourceAdapterFactory
    {
        private const string EntityAdapterId = "EntityAdapter";

        public static IEntityAdapter GetEntityAdapter(string entityFullName, string scenarios)
        {
            // The cast throws InvalidCastException if the factory found under this id does not
            // implement IEntityAdapterFactory; only TypeName is set on the DeserializeInfo passed
            // on.
            IEntityAdapterFactory factory = (IEntityAdapterFactory)AdapterLoader.GetAdapterFactory(EntityAdapterId);
            return factory.GetEntityAdapter(new DeserializeInfo { TypeName = entityFullName }, scenarios);
        }

        public static IResAdapter GetAdapter(string adapterId, string jsonStr, string scenarios)
        {
            return AdapterLoader.GetAdapterFactory(adapterId).GetAdapter(jsonStr, scenarios);
        }
    }
}

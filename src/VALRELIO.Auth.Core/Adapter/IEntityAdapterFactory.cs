/*
 * Factory contract that adds entity adapter creation and reports the entity type names it
 * supports.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    public interface IEntityAdapterFactory : IResAdapterFactory
    {
        IEntityAdapter GetEntityAdapter(DeserializeInfo info, string scenarios);

        string[] EntityTypeNames { get; }
    }
}

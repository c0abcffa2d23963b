/*
 * Factory contract that builds a resource adapter from a serialized string and a scenario.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    public interface IResAdapterFactory
    {
        IResAdapter GetAdapter(string serializeStr, string scenarios);
    }
}

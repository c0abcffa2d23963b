/*
 * Empty marker interface; it declares no members for implementers to provide.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    public interface IAdapterInfo
    {
    }
}

/*
 * Minimal resource entity shape: ID, display name and extra data.
 */
namespace VALRELIO.Auth.ViewFormatter
{
    public interface IAuthResEntity
    {
        string ID { get; set; }

        string Name { get; set; }

        string ExtData { get; set; }
    }
}

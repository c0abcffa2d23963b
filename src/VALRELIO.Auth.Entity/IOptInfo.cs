/*
 * Describes an authorization object by its ID, kind and label.
 */
namespace VALRELIO.Auth.Entity
{
    public interface IOptInfo
    {
        string ObjectId { get; }

        AuthorizationObjectType ObjectType { get; }

        AuthLabel Label { get; }
    }
}

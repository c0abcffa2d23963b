/*
 * Contract for entities that convert to and from a string form.
 */
namespace VALRELIO.Auth.Entity
{
    public interface IAuthEntity
    {
        void Deserialize(string str);

        string Serialize();
    }
}

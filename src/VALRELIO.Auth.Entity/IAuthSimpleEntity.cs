/*
 * Internal contract for reading and writing properties by name.
 */
namespace VALRELIO.Auth.Entity
{
    internal interface IAuthSimpleEntity
    {
        object Get(string propertyName);

        void Set(string propertyName, object obj);
    }
}

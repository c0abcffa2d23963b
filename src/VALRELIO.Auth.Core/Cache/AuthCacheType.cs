/*
 * Lists the two cache kinds, with functions as 0 and users as 1.
 */
namespace VALRELIO.Auth.Core.Cache
{
    public enum AuthCacheType
    {
        FunctionCache = 0,
        UserCache = 1
    }
}

/*
 * Enumerations for constant types and for selection status, where -1 means not available and 0
 * means no limit. Also lists authorization object kinds and run environments.
 */
namespace VALRELIO.Auth.Entity
{
    public enum AuthConstantType
    {
        num = 1,
        datetime = 2
    }

    public enum AuthSelectStatus
    {
        NotAvailable = -1,
        NoLimited = 0,
        Available = 1
    }

    public enum AuthorizationObjectType
    {
        Dept = 0,
        User = 1,
        Role = 2,
        RoleGroup = 3
    }

    public enum SystemEnvironment
    {
        Debug = 0,
        Release = 1,
        Test = 2
    }
}

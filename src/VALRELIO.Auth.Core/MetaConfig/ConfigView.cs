/*
 * Configuration views, valued as the separate bits 1, 2 and 4.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    public enum ConfigView
    {
        Instance = 1,
        Conditions = 2,
        Property = 4
    }
}

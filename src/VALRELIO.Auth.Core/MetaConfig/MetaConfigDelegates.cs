/*
 * Internal callbacks: one maps a string to a parameter object, the other receives configuration
 * info.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    internal delegate object GetParamEventHandle(string value);

    internal delegate void SetMetaInfo(MetaConfigInfo meatainfo);
}

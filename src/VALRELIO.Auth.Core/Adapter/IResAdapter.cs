/*
 * Resource adapter contract: it reports its scenario and data item code, says whether it supports
 * script functions, lists them, and formats one for a given object.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    public interface IResAdapter : IMetaInfoAble, IAuthGridPageViewFormatAble, IGridPageViewFormatAble
    {
        string Scenarios { get; }

        string AuthDataItemCode { get; }

        bool SupportFunctionLoader { get; }

        List<AuthResEntity> GetScriptFunctions();

        string GetScriptFunctionFormatString(IOptInfo optInfo, string value);
    }
}

using System;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class VALRELIOEntityKeyPropertyInfo : VALRELIOEntityPropertyInfo
    {
        public VALRELIOEntityKeyPropertyInfo(VALRELIOEntityPropertyInfoCollection infos)
            : base(infos)
        {
            isKey = true;
        }
    }
}

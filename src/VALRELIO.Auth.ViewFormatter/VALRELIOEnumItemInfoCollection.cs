/*
 * Collection of enum item infos that serializes through VALRELIOEnumPropertyJavaScriptConverter.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class VALRELIOEnumItemInfoCollection : VALRELIOPropertyInfoCollection, IJavaScriptConvertAble
    {

        public override List<JavaScriptConverter> GetJavaScriptConverter()
        {
            // Returns a new one-element converter list on each call.
            return new List<JavaScriptConverter>(){new VALRELIOEnumPropertyJavaScriptConverter()};
        }
    }
}

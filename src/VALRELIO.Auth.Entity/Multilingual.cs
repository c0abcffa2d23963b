/*
 * Holds one text per culture name, such as zh-CN, and returns the one for the current culture.
 */
using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model;
using System.Globalization;

namespace VALRELIO.Auth.Entity
{
    public class Multilingual : Dictionary<string, string>
    {
        public Multilingual()
        {

        }
        public Multilingual(string key,string value)
        {
            if (!this.ContainsKey(key))
            {
                 this.Add(key,value);
            }
        }

        /// <summary>
        /// Copies every culture/text pair keyed by CultureInfo.Name; two entries with the same
        /// culture name make Add throw.
        /// </summary>
        public Multilingual(IMultilingualField mutilanguageString)
        {
            foreach (KeyValuePair<CultureInfo, string> item in mutilanguageString)
            {
                this.Add(item.Key.Name, item.Value);
            }
        }
        /// <summary>
        /// Declared with new, so it applies only through Multilingual-typed references. It uses
        /// MultilingualField.CurrentCulture, or zh-CN when that is null, and returns empty text
        /// when that culture has no entry; en-US with only zh-CN stored gives "".
        /// </summary>
        public new string ToString()
        {
            string currentCulture = "zh-CN";
            if (MultilingualField.CurrentCulture != null)
            {
                currentCulture = MultilingualField.CurrentCulture.Name;
            }

            if (this.ContainsKey(currentCulture))
            {
                return this[currentCulture];
            }
            return "";
        }

    }
}

/*
 * Serializable page of results: page index, row list and page count.
 */
using System;
using System.Collections;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class PageInfo
    {
        public int pageIndex { get; set; }

        public virtual IList data { get; set; }

        public int pageCount { get; set; }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Common
{
	[Serializable]
	public class PageSeInfo: IJavaScriptConvertAble{
		/// <summary>
		/// The private constructor means code outside this class gets instances only through the
		/// GetNewInstance factories.
		/// </summary>
		private PageSeInfo() { }
		/// <summary>
		/// Page index and count are kept as strings, produced by ToString on the PageInfo values.
		/// </summary>
		public string pageIndex { get; set; }

		public IList data { get; set; }
		public string pageCount { get; set; }

		/// <summary>
		/// Copies the page numbers and converts the rows with EntityLookUpAction.getAdapterGridData
		/// using the adapter; a null pageInfo yields null.
		/// </summary>
		public static PageSeInfo GetNewInstance(IEntityAdapter adapter,PageInfo pageInfo) {
			if (pageInfo != null) {
				return new PageSeInfo { pageCount = pageInfo.pageCount.ToString(), pageIndex = pageInfo.pageIndex.ToString(), data = EntityLookUpAction.getAdapterGridData(adapter,pageInfo.data) };

			}
			return null;
		}
		 
		/// <summary>
		/// Like the adapter overload, but keeps pageInfo.data unconverted.
		/// </summary>
		public static PageSeInfo GetNewInstance(PageInfo pageInfo) {
			if (pageInfo != null) {
				 return new PageSeInfo { pageCount = pageInfo.pageCount.ToString(), pageIndex = pageInfo.pageIndex.ToString(), data = pageInfo.data  };

			}
			return null;
		}

        public List<JavaScriptConverter> GetJavaScriptConverter() {
            return null;
        }
    }
}

/*
 * Serializable page of authorization resource entities. The data property is a view onto
 * EntityList, so setting either one changes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class AuthResEntityPageInfo : PageInfo
    {
        public List<IAuthResEntity> EntityList { get; set; }


        public override IList data
        {
            get
            {
                return EntityList;
            }
            set
            {
                // The cast needs a List<IAuthResEntity>; any other IList throws
                // InvalidCastException, and null passes through.
                EntityList = (List<IAuthResEntity>)value;
            }
        }


    }
}

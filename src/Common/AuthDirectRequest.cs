/*
 * Carries one direct call: the controller type name, the action method name and its JSON argument
 * array.
 */
using System;
using Newtonsoft.Json.Linq;


namespace VALRELIO.Auth.Common
{
    public class AuthDirectRequest
    {
        
        public string Controller { get; set; }
        public string Action { get; set; }
        public JArray Args { get; set; }
    }
}

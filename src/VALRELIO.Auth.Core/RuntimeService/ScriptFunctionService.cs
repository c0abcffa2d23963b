/*
 * Turns the script functions registered for the "auth" category and a runtime type into leaf
 * AuthResEntity items, so they can appear as selectable expression resources.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Runtime.Biz.Scripts;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Auth.Core.RuntimeService
{
	internal static class ScriptFunctionService
	{

		internal static List<AuthResEntity> GetAuthScriptFunctionInfos(string runtimeTypeName, string type, string idextname)
		{
			var infos = ScriptFunctionInfoUtils.GetScriptFunctions("auth", runtimeTypeName, "");
			List<AuthResEntity> resultlist = new List<AuthResEntity>();
			AuthResEntity result;
			if (infos != null)
			{
				foreach (var info in infos)
				{
					result = new AuthResEntity();
					// For example, FunctionName "F" with idextname "_x" gives the ID "expr:F_x".
					result.ID = "expr:" + info.FunctionName + idextname;
					// Falls back to "zh-CN" only when MultilingualField has no current culture.
					string cultureName = "zh-CN";
					if (MultilingualField.CurrentCulture != null)
						cultureName = MultilingualField.CurrentCulture.Name;
					result.Name = info.Alias[cultureName].Value;
					// An alias with no value for the culture leaves the raw function name as the
					// display name.
					if (result.Name == null)
						result.Name = info.FunctionName;
					result.IsLeaf = true;
					result.Type = type;
					resultlist.Add(result);
				}
				return resultlist;
			}
			// A null function set gives an empty list, never null.
			return new List<AuthResEntity>();
		}



	}
}

/*
 * Two-way lookup between question-type names and alias codes over the list loaded after login.
 * Each lookup scans the list in order and returns the first match. It gives "" both when nothing
 * matches and while aliasList, or its alias list, is still null.
 */
using System.Collections.Generic;

namespace QuaviZa.Common
{
    /// <summary>
    /// 题型别称查询：客户端登录后从questionTypeAlias读取别称列表交给aliasList
    /// </summary>
    public static class AliasHelper
    {
        public static AliasList aliasList;          //别称列表，未加载时为null

        //按题型名称取别称编码，找不到返回""
        public static string GetCodeByName(string name)
        {
            foreach (AliasModel am in Aliases())
            {
                if (am.aliasName == name)
                    return am.code;
            }
            return "";
        }

        //按别称编码取题型名称，找不到返回""
        public static string GetNameByCode(string code)
        {
            foreach (AliasModel am in Aliases())
            {
                if (am.code == code)
                    return am.aliasName;
            }
            return "";
        }

        private static List<AliasModel> Aliases()
        {
            if (aliasList == null || aliasList.alias == null)
                return new List<AliasModel>();
            return aliasList.alias;
        }
    }
}

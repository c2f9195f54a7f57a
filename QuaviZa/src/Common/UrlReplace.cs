/*
 * Turns an absolute file path into a relative, slash-separated link, picking the client or web
 * rule from Config.isClient.
 */
using System;
using System.IO;

namespace QuaviZa.Common
{
    public static class UrlReplace
    {
        #region UrlConvert
        public static string UrlConvert(string url)
        {
            if (Config.isClient)
            {
                return UrlConvertForClient(url);
            }
            else
            {
                return UrlConvertForWeb(url);
            }
        }

        //格式化为指定格式的图片页面链接
        public static string UrlConvertForClient(string url)
        {
            string workDir = System.IO.Directory.GetCurrentDirectory();
            // With working directory C:\app, "C:\app\WordTst\img\a.png" becomes "img/a.png"; a
            // yyyyMM folder is also removed, but only one matching the month at call time.
            string str = url.Replace(workDir + Path.DirectorySeparatorChar, "");
            str = str.Replace(@"\", @"/");
            str = str.Replace(@"WordTst/", "");
            str = str.Replace(System.DateTime.Now.ToString("yyyyMM", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "/", "");
            return str;
        }

        //格式化为指定格式的图片页面链接
        public static string UrlConvertForWeb(string url)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string str = url.Replace(path, "");
            str = str.Replace(@"\", @"/");
            return str;
        }
        #endregion
    }
}

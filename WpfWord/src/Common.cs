/*
 * Helpers for the client. UrlPost sends one form POST and decodes the reply as UTF-8. File_Copy
 * mirrors a result folder tree into the configured uploadFolder. The two Convert methods turn a
 * JSON array into a typed list, giving an empty list for anything else. The classes below are the
 * shapes LitJson fills from server replies.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using LitJson;

namespace WpfWord
{
    /// <summary>
    /// 上传用的公共方法：表单POST、结果文件夹复制、服务器目录JSON转换
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 以application/x-www-form-urlencoded提交data，返回UTF-8文本；失败时抛出异常
        /// </summary>
        public static string UrlPost(string data, string url)
        {
            // Each call uses and disposes its own WebClient. UploadData throws WebException on a
            // failed request, and callers catch it.
            using (WebClient wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return Encoding.UTF8.GetString(wc.UploadData(url, "POST", Encoding.UTF8.GetBytes(data)));
            }
        }

        /// <summary>
        /// 把切题结果文件夹（整棵树，保留文件夹名）复制到服务器读取questionXmlUrl的共享文件夹（appSettings的uploadFolder）；
        /// 成功时result不变，失败时为错误信息
        /// </summary>
        public static void File_Copy(string folder, ref string result)
        {
            try
            {
                // Trimming trailing separators makes GetFileName return the folder's own name and
                // keeps the Substring offsets right. For example, "C:\r\abc\" becomes "C:\r\abc"
                // and dest is uploadFolder\abc. A file "C:\r\abc\x\q.xml" is then copied to
                // uploadFolder\abc\x\q.xml.
                folder = folder.TrimEnd('/', '\\');
                string dest = Path.Combine(ConfigurationManager.AppSettings["uploadFolder"], Path.GetFileName(folder));
                Directory.CreateDirectory(dest);
                // Folders are created before any file is copied so each copy finds its target
                // folder; existing files are overwritten.
                foreach (string dir in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(dest + dir.Substring(folder.Length));
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    File.Copy(file, dest + file.Substring(folder.Length), true);
            }
            catch (Exception ex)
            {
                // Only the message is reported; files copied before the failure stay in the upload
                // folder.
                result = ex.Message;
            }
        }

        //我参与的课程
        public static List<courseList_obj> ConvertJsonToYouKe(JsonData data)
        {
            // Turning the JsonData back into text lets LitJson map it onto the typed list; a null
            // or non-array value yields an empty list instead of an exception.
            return data != null && data.IsArray ? JsonMapper.ToObject<List<courseList_obj>>(data.ToJson()) : new List<courseList_obj>();
        }

        //素材库目录
        public static List<materialList_obj> ConvertJsonToSCK(JsonData data)
        {
            return data != null && data.IsArray ? JsonMapper.ToObject<List<materialList_obj>>(data.ToJson()) : new List<materialList_obj>();
        }
    }

    //课程（有课）
    public class courseList_obj
    {
        public string uuid;
        public string name { get; set; }
        public string num { get; set; }     //列表中的序号
    }

    //课程目录节点：nodeCode每级4位
    public class tagList_obj
    {
        public string nodeCode;
        public string tagId;
        public string name { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new node never has null Children.
        /// </summary>
        public List<tagList_obj> Children { get; set; } = new List<tagList_obj>();
    }

    //课程目录接口的返回
    public class courseCatalog
    {
        public List<tagList_obj> data;
    }

    //素材库目录节点
    public class materialList_obj
    {
        public string codeId;
        public string parentCode;
        public string folderId;
        public string name { get; set; }
        public List<materialList_obj> Children { get; set; } = new List<materialList_obj>();
    }
}

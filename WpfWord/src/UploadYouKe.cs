/*
 * Fetches a user's course list and a course's resource tree from a web service, and registers a
 * document and its question files against a chosen course folder. Each request is a form body
 * signed the same way: its parameter values are joined with a millisecond or second timestamp and
 * SecuritySecret, MD5-hashed, and sent as salt and key. Inityk supplies the course items and
 * GetTreeTagName turns a flat catalog into nested tagList_obj nodes. UploadFilesKCB takes one of
 * each, posts a registration first and then one request per question node. User data and endpoints
 * come from LoginInfo.
 */
namespace WpfWord
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Data;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Web;
    using System.Security.Cryptography;
    using LitJson;
    using System.Windows.Controls;

    public class UploadYouKe
    {
        /// <summary>
        /// Appended last to every hash input in this class, after the timestamp, so the server can
        /// recompute each key.
        /// </summary>
        private const string SecuritySecret = "<security-secret>";

        public UploadYouKe()
        {
        }

        /// <summary>
        /// 查询我参与的课程
        /// </summary>
        public List<courseList_obj> Inityk()
        {
            string userID = LoginInfo.userId;
            // Milliseconds since 1970-1-1 taken from local time; the same string goes into both
            // the hash and the salt field, so both must use this one value.
            string tt = ((long)(DateTime.Now - DateTime.Parse("1970-1-1")).TotalMilliseconds).ToString();
            // The int 2 is joined as text, matching the t=2 field; for user "u7" the hash input
            // begins "u72" followed by the timestamp.
            string addSecret = userID + 2 + tt + SecuritySecret;
            MD5 md = MD5.Create();
            byte[] bt = md.ComputeHash(Encoding.UTF8.GetBytes(addSecret));
            // BitConverter gives "AB-0C-..."; dropping the dashes and lowercasing yields the
            // 32-character hex key.
            string secret = BitConverter.ToString(bt).Replace("-", "").ToLower();
            string data = "i=" + userID + "&t=2" + "&salt=" + tt + "&key=" + secret;
            string dbResult = "";
            try
            {
                dbResult = Common.UrlPost(data, LoginInfo.URL_courseList);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("读取我参与的课程目录失败：" + ex.Message, "Read Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.OK);
                // A failed request shows the message and returns null, so callers must handle null
                // as well as an empty list.
                return null;
            }
            JsonData jd = JsonMapper.ToObject(dbResult);
            // Any reply code other than "200" is shown with the server's msg text and also returns
            // null.
            if (jd["code"].ToString() != "200")
            {
                System.Windows.MessageBox.Show("读取我参与的课程目录失败：" + jd["msg"].ToString(), "Read Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.OK);
                return null;
            }
            return Common.ConvertJsonToYouKe(jd["data"]);
        }

        /// <summary>
        /// 加载资源树
        /// </summary>
        public List<tagList_obj> GetTreeTagName(string dirId)
        {
            string tt = ((long)(DateTime.Now - DateTime.Parse("1970-1-1")).TotalMilliseconds).ToString();
            // The hash order is dirId, timestamp, secret, mirroring the i and salt order of the
            // body.
            string addSecret = dirId + tt + SecuritySecret;
            MD5 md = MD5.Create();
            byte[] bt = md.ComputeHash(Encoding.UTF8.GetBytes(addSecret));
            string secret = BitConverter.ToString(bt).Replace("-", "").ToLower();
            string data = "i=" + dirId + "&salt=" + tt + "&key=" + secret;

            // A failure of this post is not caught here and reaches the caller.
            string result = Common.UrlPost(data, LoginInfo.URL_courseCatalog);
            tagList_obj root = new tagList_obj();
            // GetTree fills root.Children. If the reply is empty or cannot be read, this returns
            // root's default Children.
            GetTree(result, root);
            return root.Children;
        }

        /// <summary>
        /// 课程资源树
        /// </summary>
        /// <param name="result">返回的课程资源列表</param>
        /// <param name="node"></param>
        private void GetTree(string result, tagList_obj node)
        {
            // An empty reply leaves node.Children untouched.
            if (string.IsNullOrEmpty(result))
                return;
            try
            {
                courseCatalog catalog = LitJson.JsonMapper.ToObject<courseCatalog>(result);
                List<tagList_obj> lst = catalog.data;

                List<tagList_obj> rootNode = new List<tagList_obj>();

                for (int i = 0; i < lst.Count; i++)
                {
                    // A four-character nodeCode marks a top-level node, and each deeper level adds
                    // four characters, e.g. "0001" then "00010003".
                    if (lst[i].nodeCode.Length == 4)
                    {
                        rootNode.Add(lst[i]);
                    }
                }

                // Roots are removed after the scan rather than during it, so the index loop above
                // skips no entries; GetTreeList then searches only the non-root nodes.
                for (int j = 0; j < rootNode.Count; j++)
                {
                    lst.Remove(rootNode[j]);
                }

                for (int k = 0; k < rootNode.Count; k++)
                {
                    GetTreeList(lst, rootNode[k]);
                }

                // Replaces any existing children of node with the built roots, in catalog order.
                node.Children = rootNode;
            }
            catch (Exception ex)
            {
                // Any parse or tree error is shown here and swallowed, so GetTreeTagName then
                // returns the default children.
                System.Windows.MessageBox.Show("读取课程目录失败：" + ex.Message, "Read Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Attaches to parent every remaining node whose code is parent's code plus four
        /// characters, removes those nodes from listAll, then recurses into each, so listAll
        /// shrinks and each node is placed at most once. For parent "0001", "00010002" matches
        /// because dropping its last four characters leaves "0001", while "000100020005" does not.
        /// </summary>
        private void GetTreeList(List<tagList_obj> listAll, tagList_obj parent)
        {
            if (listAll.Count > 0)
            {
                for (int i = 0; i < listAll.Count; i++)
                {
                    if (parent.nodeCode == listAll[i].nodeCode.Substring(0, listAll[i].nodeCode.Length - 4))
                    {
                        parent.Children.Add(listAll[i]);
                    }
                }

                if (parent.Children != null)
                {
                    for (int j = 0; j < parent.Children.Count; j++)
                    {
                        listAll.Remove(parent.Children[j]);
                    }

                    for (int k = 0; k < parent.Children.Count; k++)
                    {
                        GetTreeList(listAll, parent.Children[k]);
                    }
                }
            }
        }

        /// <summary>
        /// 上传有课资源
        /// </summary>
        /// <param name="xnList"></param>
        /// <param name="folder"></param>
        /// <param name="item"></param>
        /// <param name="fileToUpload"></param>
        /// <returns>返回成功标记及异常信息</returns>
        public string UploadFilesKCB(XmlNodeList xnList, tagList_obj folder, courseList_obj item, string fileToUpload)
        {
            // Stays "success" unless File_Copy sets another value through ref; that value is then
            // returned without any upload.
            string up_result = "success";

            //将原始文件按照指定名称复制到指定目录
            Common.File_Copy(fileToUpload, ref up_result);

            if (up_result == "success")
            {
                //上传解析

                TimeSpan ts;
                long longts;

                try
                {
                    ts = DateTime.Now - DateTime.Parse("1970-1-1"); //当前时间距 1970.1.1 ,js new Date().getTime();
                    longts = (long)ts.TotalSeconds;//js new Date().getTime()/1000;
                    string shortTS = longts.ToString();
                    //使用md5生成key
                    string t_addSecret = item.uuid + folder.nodeCode + LoginInfo.GUID + folder.tagId + LoginInfo.wordFileName + "1" + LoginInfo.userId + LoginInfo.unitId + shortTS + SecuritySecret;
                    MD5 md = MD5.Create();
                    byte[] bt = md.ComputeHash(Encoding.UTF8.GetBytes(t_addSecret));
                    string t_secret = BitConverter.ToString(bt).Replace("-", "").ToLower();
                    // The title is URL-escaped in the body but hashed unescaped; gradeCode and
                    // subjectCode are sent empty and left out of the hash.
                    string t_data = @"dirId=" + item.uuid + "&gradeCode="
                                    + "&nodeCode=" + folder.nodeCode
                                    + "&paperId=" + LoginInfo.GUID
                                    + "&subjectCode="
                                    + "&tagId=" + folder.tagId
                                    + "&title=" + Uri.EscapeDataString(LoginInfo.wordFileName)
                                    + "&type=1" //习题
                                    + "&userId=" + LoginInfo.userId
                                    + "&unitId=" + LoginInfo.unitId
                                    + "&salt=" + shortTS + "&key=" + t_secret;

                    // This registration must return code 200 before any question is posted;
                    // otherwise "faild" is returned and nothing else is sent.
                    string t_dbResult = Common.UrlPost(t_data, LoginInfo.URL_xmlAccessForExerciseAndMaterialForYK);
                    JsonData t_jd = JsonMapper.ToObject(t_dbResult);
                    if (t_jd["code"].ToString() != "200")
                    {
                        return "faild";
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }

                // Sends one signed request per XML node, using its inner text as a path under
                // fennevex_question_cutting/. The loop stops at the first failure, so questions
                // already posted stay posted.
                foreach (XmlNode childnode in xnList)
                {
                    //将内容附带路径拿到

                    string questionXmlUrl = "fennevex_question_cutting/" + childnode.InnerText;

                    //生成key
                    longts = (long)(DateTime.Now - DateTime.Parse("1970-1-1")).TotalMilliseconds;//js new Date().getTime();

                    // Each question gets a fresh millisecond salt, unlike the seconds value used
                    // for the registration.
                    string tts = longts.ToString();

                    string addSecret = item.uuid + folder.nodeCode + LoginInfo.GUID + questionXmlUrl + folder.tagId + LoginInfo.userId + tts + SecuritySecret;

                    MD5 temd = new MD5CryptoServiceProvider();

                    byte[] tebt = temd.ComputeHash(Encoding.UTF8.GetBytes(addSecret));

                    string secret = BitConverter.ToString(tebt).Replace("-", "").ToLower();

                    // The path is sent unescaped and must match the hashed text exactly.
                    string data = "dirId=" + item.uuid + "&nodeCode=" + folder.nodeCode + "&paperId=" + LoginInfo.GUID + "&questionXmlUrl=" + questionXmlUrl + "&tagId=" + folder.tagId + "&userId=" + LoginInfo.userId + "&salt=" + tts + "&key=" + secret;
                    try
                    {
                        string result = Common.UrlPost(data, LoginInfo.URL_xmlAccess);
                        if (JsonMapper.ToObject(result)["code"].ToString() != "200")
                        {
                            return "faild";
                        }
                    }
                    catch (Exception ex)
                    {
                        return ex.Message;
                    }
                }
            }

            // Returns "success" only when the copy and every post returned code 200; an empty
            // xnList still succeeds once the registration passes.
            return up_result;
        }
    }
}

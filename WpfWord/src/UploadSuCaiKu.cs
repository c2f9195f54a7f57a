/*
 * Loads a grade and subject's material catalogue from a web endpoint and arranges it into a tree,
 * and uploads a Word file plus its cut question XML files to the material store. Every request is
 * signed the same way: a millisecond salt and the parameter values are concatenated with a fixed
 * secret, MD5-hashed, and the lowercase hex is sent as key. Endpoints and user data come from
 * LoginInfo and requests go through Common.UrlPost. Failures surface as a message box and null for
 * the catalogue, or as a returned error string for uploads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows;
using System.Xml;
using LitJson;

namespace WpfWord
{
    public class UploadSuCaiKu
    {
        /// <summary>
        /// Set only by the constructor and read only by Initsck; UploadFilesSCK uses its own
        /// gradeId and subjectID parameters, which hide these fields.
        /// </summary>
        public string gradeId="";
        public string subjectId = "";

        public UploadSuCaiKu(string gid,string sjid)
        {
            gradeId = gid;
            subjectId = sjid;
        }

        public List<materialList_obj> Initsck()
        {
            string userId = LoginInfo.userId;
            // Salt is local time in milliseconds since 1970-1-1, so it changes per call and the
            // server can tell requests apart; the same value goes into both the hash and the
            // query.
            TimeSpan ts1 = System.DateTime.Now - System.DateTime.Parse("1970-1-1");
            long salt = (long)ts1.TotalMilliseconds;
            string str_salt = salt.ToString();

            // The hash input is the query values in the same order as urlStr, without names,
            // followed by the secret; changing either order breaks the server's check.
            string addSecret = gradeId + subjectId + userId + str_salt + @"<API_SIGN_SECRET>";

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(addSecret));
            string secret = BitConverter.ToString(buffer).Replace("-", "").ToLower();
            string urlStr = "gradeCode=" + gradeId + "&subjectCode=" + subjectId + "&userId=" + userId + "&salt=" + str_salt + "&key=" + secret;

            string responseStrFrJava = "";
            try
            {
                responseStrFrJava = Common.UrlPost(urlStr, LoginInfo.URL_materialCatalog);
            }
            catch (Exception ex)
            {
                // A network or post exception is reported to the user and ends the load with null,
                // so callers must handle a null catalogue.
                MessageBox.Show("读取素材库目录失败：" + ex.Message, "Read Failed", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return null;
            }

            JsonData responseState = JsonMapper.ToObject(responseStrFrJava);
            // Only code "10000" counts as success; any other code shows the server's message and
            // returns null.
            if (responseState["code"].ToString() != "10000")
            {
                MessageBox.Show("读取素材库目录失败：" + responseState["message"].ToString(), "Read Failed", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return null;
            }

            // Entries whose codeId is 4 characters long become roots. Longer codes get a parent
            // code made by cutting the last 5 characters: a 9-character code gets its first 4, a
            // 14-character code its first 9.
            List<materialList_obj> list = Common.ConvertJsonToSCK(responseState["data"]["seccess"]);

            List<materialList_obj> plist = new List<materialList_obj>();

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].codeId.Length == 4)
                {
                    plist.Add(list[i]);
                }
                if (list[i].codeId.Length > 4)
                {
                    list[i].parentCode = list[i].codeId.Substring(0, list[i].codeId.Length-5);
                }
            }
            // Roots are taken out of the flat list so that GetTreeList only searches entries that
            // still need a parent.
            for (int i = 0; i < plist.Count; i++)
            {
                list.Remove(plist[i]);
            }

            // Entries whose parent code matches no node stay in list and are left out of the
            // returned roots.
            for (int i = 0; i < plist.Count; i++)
            {
                GetTreeList(list, plist[i]);
            }

            return plist;
        }
        /// <summary>
        /// Attaches to parent every remaining entry whose parentCode equals parent.codeId, then
        /// recurses into each new child, so the whole tree is built depth first. Children must
        /// already be a list, because Add runs before the null check.
        /// </summary>
        private void GetTreeList(List<materialList_obj> listAll, materialList_obj parent)
        {
            if (listAll.Count > 0)
            {
                for (int i = 0; i < listAll.Count; i++)
                {
                    if (parent.codeId == listAll[i].parentCode)
                    {
                        parent.Children.Add(listAll[i]);
                    }
                }
                if (parent.Children != null)
                {
                    for (int i = 0; i < parent.Children.Count; i++)
                    {
                        // Attached entries are removed so later searches skip them and no entry is
                        // placed under two parents.
                        listAll.Remove(parent.Children[i]);
                    }
                    for (int j = 0; j < parent.Children.Count; j++)
                    {
                        GetTreeList(listAll, parent.Children[j]);
                    }
                }
            }
        }


        /// <summary>
        /// Copies the file, calls a prepare endpoint for the paper, then posts each XML node's path
        /// to the store endpoint. It returns "success" only if every step passes. The first failure
        /// returns a labelled message at once, and nodes stored before it stay stored.
        /// </summary>
        public string UploadFilesSCK(XmlNodeList xnList, string gradeId, string subjectID, string fileToUpload, string nodeCode, string userId, string GUID,string folderId)
        {
            string result = "success";

            // File_Copy reports through the ref result; any value other than "success" is returned
            // unchanged before any request is sent.
            Common.File_Copy(fileToUpload, ref result);
            if (result != "success")
            {
                return result;

            }
            else
            {
                //准备接口
                try
                {
                    TimeSpan ts1 = DateTime.Now - DateTime.Parse("1970-1-1");
                    long salt = (long)ts1.TotalMilliseconds;
                    string str_salt = salt.ToString();

                    // The signature matches the query order of urlStr; dirId and tagId are sent
                    // empty and add nothing to the hash. The title is hashed raw but sent escaped
                    // with Uri.EscapeDataString.
                    string addSecret = folderId + gradeId + nodeCode + GUID + subjectID + LoginInfo.wordFileName + "2"
                                        + LoginInfo.unitId + userId + str_salt + @"<API_SIGN_SECRET>";

                    MD5 md5 = MD5.Create();
                    byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(addSecret));
                    string secret = BitConverter.ToString(buffer).Replace("-", "").ToLower();
                    string urlStr = "dirId=" + "" + "&folderId=" + folderId + "&gradeCode=" + gradeId + "&nodeCode=" + nodeCode + "&paperId=" + GUID + "&subjectCode=" + subjectID +
                                    "&tagId="+ "" + "&title=" + Uri.EscapeDataString(LoginInfo.wordFileName) + "&type=2" + "&unitId=" + LoginInfo.unitId + "&userId=" + userId + "&salt=" + str_salt + "&key=" + secret;

                    string prepareResult = Common.UrlPost(urlStr, LoginInfo.URL_xmlAccessForExerciseAndMaterial);
                    JsonData resultTran = JsonMapper.ToObject(prepareResult);
                    // Only code "20000" is treated as failure here; any other code, including an
                    // unexpected one, lets the upload continue.
                    if (resultTran["code"].ToString() == "20000")
                    {
                        return "准备接口：faild";
                    }
                }
                catch (Exception e)
                {
                    return "准备接口：" + e.Message;
                }


                //入库
                foreach (XmlNode X in xnList)
                {
                    //单次上传：
                    string questionXmlUrl = "msyk_question_cutting/" + X.InnerText;//filePath


                    TimeSpan ts1 = DateTime.Now - DateTime.Parse("1970-1-1");
                    long salt = (long)ts1.TotalMilliseconds;
                    string str_salt = salt.ToString();

                    string addSecret = gradeId + nodeCode + GUID + questionXmlUrl + subjectID + userId + str_salt + @"<API_SIGN_SECRET>";

                    MD5 md5 = MD5.Create();
                    byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(addSecret));
                    string secret = BitConverter.ToString(buffer).Replace("-", "").ToLower();
                    string urlStr = "gradeCode=" + gradeId + "&nodeCode=" + nodeCode + "&paperId=" + GUID + "&questionXmlUrl=" + questionXmlUrl + "&subjectCode=" + subjectID +
                                    "&userId=" + userId + "&salt=" + str_salt + "&key=" + secret;

                    try
                    {

                        string storeResult = Common.UrlPost(urlStr, LoginInfo.URL_xmlAccessForMaterial);
                        // As in the prepare step, only code "20000" stops the loop; a parse or
                        // network exception also stops it with its message.
                        if (JsonMapper.ToObject(storeResult)["code"].ToString() == "20000")
                        {
                            return "入库接口：faild";
                        }

                    }
                    catch (Exception e)
                    {
                        return "入库接口：" + e.Message;
                    }
                }

            }

            // Reached only when the copy, the prepare call and every store call passed, so result
            // is still "success".
            return result;
        }
    }

}

/*
 * Splits a Word paper into a word.xml result, using a hidden Word or WPS instance kept in
 * Config.wApp. The constructor must run first, because both split methods use that instance and
 * then quit it. SplitMain builds a fresh worddoc document with a params block and takes the
 * reference-answer path when FindReferAnswer fills reAl. It records any exception as a message
 * element before saving. SplitMainSingle re-splits one question, copies its content into the
 * matching subject of an existing word.xml, and replaces that folder's questionUrl entries. The
 * methods share state through Config fields such as xmldoc, paper_id and splitSum.
 */
using Microsoft.Office.Interop.Word;
using QuaviZa.Common;
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace QuaviZa
{
    public class RulesMain : RulesTopic
    {
        /// <summary>
        /// 调用规则前的初始化
        /// </summary>
        public RulesMain()
        {
            // Microsoft Word is created through its interop class. Otherwise WPS is created from
            // its ProgID; if that ProgID is not registered, GetTypeFromProgID returns null and
            // CreateInstance throws.
            if (Config.IsOffice)
            {
                Config.wApp = new Application();
            }
            else
            {
                Type wpsType = Type.GetTypeFromProgID("KWPS.Application");
                Config.wApp = Activator.CreateInstance(wpsType);
            }
            // Hidden and with alerts off, so no dialog waits for a user while documents are opened
            // and closed.
            Config.wApp.Visible = false;
            Config.wApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;
        }

        /// <summary>
        /// 切分word文件主程式
        /// </summary>
        /// <param name="filePath">源文件路径</param>
        /// <param name="savePath">切分后xml等文件的保存路径</param>
        /// <param name="paperId">返回xml中的paperId</param>
        /// <param name="paperName">返回xml中的paperName</param>
        public void SplitMain(string filePath, string savePath, string paperId, string paperName,
            string tagId, string subjectCode, string gradeCode, string bookId)
        {
            //新建空XML文件
            Config.xmldoc = new XmlDocument();
            Config.xmldoc.Normalize();//必须进行此操作，否则保存文件时，命名空间不会显示出来
            // Appended before the root element, so the saved file starts with the utf-8
            // declaration.
            XmlDeclaration dec = Config.xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
            Config.xmldoc.AppendChild(dec);

            //添加根节点
            XmlElement xmlelem = Config.xmldoc.CreateElement("worddoc");
            Config.xmldoc.AppendChild(xmlelem);

            //添加参数节点
            XmlElement subxmlelem = Config.xmldoc.CreateElement("params");
            // params holds the call's arguments, except paperName, which is only kept in
            // Config.paper_name.
            xmlelem.AppendChild(subxmlelem);

            //添加权限节点
            XmlElement auth = Config.xmldoc.CreateElement("auth");
            auth.InnerText = paperId;
            subxmlelem.AppendChild(auth);

            //tagId, subjectCode, bookId
            XmlElement o_tagId = Config.xmldoc.CreateElement("tagId");
            o_tagId.InnerText = tagId;
            subxmlelem.AppendChild(o_tagId);

            XmlElement o_subjectCode = Config.xmldoc.CreateElement("subjectCode");
            o_subjectCode.InnerText = subjectCode;
            subxmlelem.AppendChild(o_subjectCode);

            XmlElement o_gradeCode = Config.xmldoc.CreateElement("gradeCode");
            o_gradeCode.InnerText = gradeCode;
            subxmlelem.AppendChild(o_gradeCode);

            XmlElement o_bookId = Config.xmldoc.CreateElement("bookId");
            o_bookId.InnerText = bookId;
            subxmlelem.AppendChild(o_bookId);

            //设置卷子参数
            Config.paper_id = paperId;
            // These Config values are read later by other code, including the CreateQuestionXML
            // call in SplitMainSingle.
            Config.paper_name = paperName;

            //初始化试题数量
            Config.splitSum = 0;

            try
            {
                ArrayList al = new ArrayList();

                //是否有参考答案
                ArrayList reAl = new ArrayList();
                // The returned bodyElementCount is passed on to SeparateReferAnswer; reAl being non-empty is
                // what selects the reference-answer path.
                int bodyElementCount = ReferAnswer.FindReferAnswer(reAl, filePath);
                if (reAl.Count > 0)
                {
                    ArrayList correctAl = new ArrayList();
                    ArrayList correctAl2 = new ArrayList();
                    // After this step, FindTopic reads savePath/topicInfo.docx instead of the
                    // source file. FindSubject still gets filePath, together with the two answer
                    // lists.
                    ReferAnswer.SeparateReferAnswer(reAl, filePath, savePath, bodyElementCount, correctAl, correctAl2);

                    ArrayList alr = new ArrayList();
                    if (FindTopic(savePath + "/topicInfo.docx", savePath, alr, xmlelem))
                    {
                        FindSubject(filePath, savePath, alr, xmlelem, al, correctAl, correctAl2);
                    }
                }
                else
                {
                    ArrayList alr = new ArrayList();
                    if (FindTopic(filePath, savePath, alr, xmlelem))
                    {
                        FindSubject(filePath, savePath, alr, xmlelem, al, null, null);
                    }
                }
                // Runs on both paths, even when FindTopic returned false and al is still empty.
                ResultExtension.CreateWordXML(al, xmlelem);
            }
            catch (Exception e)
            {
                // Any failure in the split becomes a message element with statu -2, so word.xml is
                // still written and the instance still quits.
                XmlElement message = Config.xmldoc.CreateElement("message");
                message.SetAttribute("statu", "-2");
                message.InnerText = "切题异常：" + e.Message;
                xmlelem.AppendChild(message);
            }

            //保存为XML文件(word.xml)
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            Config.xmldoc.Save(savePath + "/word.xml");

            // wdDoNotSaveChanges closes any documents still open without writing them.
            Config.wApp.Quit(WdSaveOptions.wdDoNotSaveChanges);
        }

        /// <summary>
        /// 十三科单题切分
        /// </summary>
        /// <param name="filePath">试题路径</param>
        /// <param name="spName">学科分类字段</param>
        /// <param name="docType">文件类型</param>
        /// <param name="savePath">切分后xml等文件的保存路径</param>
        /// <param name="aliasCode"></param>
        public void SplitMainSingle(string filePath, string spName, string docType, string savePath, string aliasCode)
        {
            //新建空XML文件
            Config.xmldoc = new XmlDocument();
            Config.xmldoc.Normalize();//必须进行此操作，否则保存文件时，命名空间不会显示出来

            //添加根节点
            XmlElement xmlelem = Config.xmldoc.CreateElement("subject");

            //添加题型别名节点
            XmlElement aliasCodeElem = Config.xmldoc.CreateElement("alias_code");
            aliasCodeElem.InnerText = aliasCode;
            xmlelem.AppendChild(aliasCodeElem);

            //存储试题
            ArrayList al = new ArrayList();

            try
            {
                // Fills al, and the loop below casts its items to QuestionInfo.
                FindSubjectSingle(filePath, docType, savePath, al, xmlelem);
            }
            finally
            {
                // Quits before word.xml is edited, as the rest of the method needs no document,
                // and also when the split throws.
                Config.wApp.Quit(WdSaveOptions.wdDoNotSaveChanges);
            }

            // Strips the file name to get the question's folder, e.g. "a/q1/doc.docx" gives
            // "a/q1".
            string curDir = filePath.Replace("/" + Path.GetFileName(filePath), "");
            // Converted the same way as the questionUrl values written below, so stale entries
            // compare equal.
            string curLoadUrl = UrlReplace.UrlConvertForClient(curDir);

            //更新word.xml中对应试题的内容
            XmlDocument xdoc = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities. word.xml must
            // already exist in savePath, or Load throws.
            xdoc.XmlResolver = null;
            xdoc.Normalize();
            xdoc.Load(savePath + "/word.xml");
            XmlNodeList rootChildren = xdoc.DocumentElement.ChildNodes;
            XmlElement m_xmlRoot = xdoc.DocumentElement;
            ArrayList removeList = new ArrayList();

            // foreach casts every root child to XmlElement, so a comment or text node directly
            // under the root throws InvalidCastException.
            foreach (XmlElement xNode in rootChildren)
            {
                // The name match ignores case. The "/" in the prefix test keeps "a/q1" from
                // matching "a/q10" while still matching "a/q1/s1".
                if (xNode.Name.ToLower() == "questionurl")
                {
                    //如果路径是该题文件夹或其下的小题文件夹，则添加到待删除列表中
                    if (xNode.InnerText == curLoadUrl || xNode.InnerText.StartsWith(curLoadUrl + "/"))
                    {
                        // Collected rather than removed here, because removing from the live
                        // ChildNodes list would break the foreach.
                        removeList.Add(xNode);
                    }
                }
                else
                {
                    XmlNodeList children = xNode.ChildNodes;
                    if (children.Count > 0)
                    {
                        foreach (XmlElement node in children)
                        {
                            if (node.Name.ToLower() == "subject")
                            {
                                // Compares the doc attribute with filePath as an exact string. A
                                // subject without doc gives a null attribute and throws.
                                if (node.Attributes["doc"].Value == filePath)
                                {
                                    // Replaces only the children, so the subject keeps its doc
                                    // attribute and can be found again on a later call.
                                    node.InnerXml = xmlelem.InnerXml;
                                }
                            }
                        }
                    }
                }
            }
            if (removeList.Count > 0)
            {
                for (int i = 0; i < removeList.Count; i++)
                {
                    m_xmlRoot.RemoveChild((XmlElement)removeList[i]);
                }
            }

            //把包含word文档链接的xml节构建好，并插入到根节点下
            string origin_paper_id = Config.splitSum.ToString();
            string d_doc_id = HtmlFormatHelper.GetNumberInt(spName).ToString();
            foreach (QuestionInfo m_qi in al)
            {
                // The paper fields are read from Config, which this method never sets.
                ResultExtension.CreateQuestionXML(Config.version, Config.paper_id, Config.point_dir_id,
                        Config.paper_name, Config.paper_type, Config.paper_credit,
                        Config.paper_pass_line, Config.paper_total_score, origin_paper_id,
                        m_qi, "2", d_doc_id, aliasCode);

                //添加paper对应文件夹的路径
                XmlElement qUrlElem = xdoc.CreateElement("questionUrl");
                // Removes the last character of savePath, so "a/q1/" gives "a/q1", the same form
                // tested against curLoadUrl above. An empty savePath makes Remove throw.
                qUrlElem.InnerText = UrlReplace.UrlConvertForClient(m_qi.savePath.Remove(m_qi.savePath.Length - 1, 1));
                m_xmlRoot.AppendChild(qUrlElem);
            }
            // The writer overwrites word.xml with indented output in Encoding.Default, and Close
            // flushes and releases the file.
            XmlTextWriter tw = new XmlTextWriter(savePath + "/word.xml", System.Text.Encoding.Default);
            tw.Formatting = Formatting.Indented;
            xdoc.Save(tw);
            tw.Close();
        }
    }
}

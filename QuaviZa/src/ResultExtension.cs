/*
 * Turns the split question list into files. CreateWordXML numbers the top-level questions and
 * counts those that have a savePath. For each counted question it calls CreateQuestionXML, which
 * writes question.xml into that folder, and then appends a questionUrl to word.xml's root.
 * Paper-level values come from Config. Config.splitSum is set before any question file is written,
 * because its value goes into every file as originPaperId.
 */
using QuaviZa.Common;
using System.Collections;
using System.IO;
using System.Xml;

namespace QuaviZa
{
    /// <summary>
    /// 切题结果输出：每道试题在其保存目录下写一个question.xml，并在word.xml中登记questionUrl
    /// </summary>
    public static class ResultExtension
    {
        public const string QUESTION_FILE = "question.xml";

        /// <summary>
        /// 为切分出的每道试题生成试题XML，并在根节点下添加questionUrl；题干切分失败(savePath为null)的试题跳过
        /// </summary>
        public static void CreateWordXML(ArrayList questions, XmlElement root)
        {
            if (questions == null)
                return;

            //大题按文档顺序编号，小题沿用父题的编号(与客户端的sp序号一致)
            Hashtable docIds = new Hashtable();
            int count = 0;
            foreach (QuestionInfo q in questions)
            {
                if (string.IsNullOrEmpty(q.parentID))
                    docIds[q.id ?? ""] = (docIds.Count + 1).ToString();
                if (q.savePath != null)
                    count++;
            }
            Config.splitSum = count;

            foreach (QuestionInfo q in questions)
            {
                if (q.savePath == null)
                    continue;
                // A child looks up its parent's id, a top-level question its own; a child of B
                // gets "2". The Hashtable indexer gives null for a missing key, which becomes "".
                string dDocId = (string)docIds[(string.IsNullOrEmpty(q.parentID) ? q.id : q.parentID) ?? ""] ?? "";
                // The question's alias_code is looked up as a type name, so realCourseCode is ""
                // when the alias list has no such name or is not loaded.
                CreateQuestionXML(Config.version, Config.paper_id, Config.point_dir_id,
                        Config.paper_name, Config.paper_type, Config.paper_credit,
                        Config.paper_pass_line, Config.paper_total_score, Config.splitSum.ToString(),
                        q, "1", dDocId, AliasHelper.GetCodeByName(q.alias_code));

                //添加paper对应文件夹的路径
                XmlElement qUrlElem = root.OwnerDocument.CreateElement("questionUrl");
                // Drops the last character of savePath, so ".../q1/" is passed on as ".../q1". An
                // empty savePath makes Remove throw ArgumentOutOfRangeException.
                qUrlElem.InnerText = UrlReplace.UrlConvertForClient(q.savePath.Remove(q.savePath.Length - 1, 1));
                root.AppendChild(qUrlElem);
            }
        }

        /// <summary>
        /// 在试题的保存目录(question.savePath)下写入试题XML：试卷参数加上试题、选项、答案、小题
        /// </summary>
        public static void CreateQuestionXML(string version, string paperId, string pointDirId, string paperName,
            string paperType, string paperCredit, string paperPassLine, string paperTotalScore, string originPaperId,
            QuestionInfo question, string flag, string dDocId, string realCourseCode)
        {
            if (question == null || question.savePath == null)
                return;

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("question");
            doc.AppendChild(root);

            // Paper fields come first, then question fields. A null value still gives an empty
            // element, so every question.xml has the same set of tags.
            Add(root, "version", version);
            Add(root, "paperId", paperId);
            Add(root, "pointDirId", pointDirId);
            Add(root, "paperName", paperName);
            Add(root, "paperType", paperType);
            Add(root, "paperCredit", paperCredit);
            Add(root, "paperPassLine", paperPassLine);
            Add(root, "paperTotalScore", paperTotalScore);
            Add(root, "originPaperId", originPaperId);
            Add(root, "flag", flag);
            Add(root, "dDocId", dDocId);
            Add(root, "realCourseCode", realCourseCode);

            Add(root, "id", question.id);
            Add(root, "qt_seq", question.qt_seq);
            Add(root, "parentID", question.parentID);
            Add(root, "cate", question.cate);
            Add(root, "score", question.score);
            Add(root, "difficulty", question.difficulty);
            Add(root, "analysis", question.analysis);
            Add(root, "characteristic", question.characteristic);
            Add(root, "alias_code", question.alias_code);
            Add(root, "txtUrl", question.txtUrl);

            // The options, answers and children elements are written even when their list is null;
            // they are then just empty.
            XmlElement options = Add(root, "options", null);
            if (question.alistOption != null)
            {
                foreach (QuestionOption qo in question.alistOption)
                {
                    XmlElement option = Add(options, "option", null);
                    // Null order or url values are written as empty attributes, so readers can
                    // expect both attributes on every option.
                    option.SetAttribute("con_prior", qo.con_prior ?? "");
                    option.SetAttribute("txtUrl", qo.txtUrl ?? "");
                }
            }

            XmlElement answers = Add(root, "answers", null);
            if (question.alistAnswer != null)
            {
                foreach (QuestionAnswer qa in question.alistAnswer)
                {
                    XmlElement answer = Add(answers, "answer", qa.txtContent);
                    answer.SetAttribute("con_prior", qa.con_prior ?? "");
                    answer.SetAttribute("txtUrl", qa.txtUrl ?? "");
                }
            }

            XmlElement children = Add(root, "children", null);
            if (question.alistChildren != null)
            {
                foreach (QuestionChildren qc in question.alistChildren)
                {
                    Add(children, "childrenID", qc.childrenID);
                }
            }

            // CreateDirectory builds any missing parent folders, and Save overwrites an existing
            // question.xml.
            if (!Directory.Exists(question.savePath))
            {
                Directory.CreateDirectory(question.savePath);
            }
            doc.Save(Path.Combine(question.savePath, QUESTION_FILE));
        }

        /// <summary>
        /// The element is created from the parent's owner document so it can be appended there. A
        /// null value leaves it empty rather than omitted. It is returned so callers can add
        /// attributes or children to it.
        /// </summary>
        private static XmlElement Add(XmlElement parent, string name, string value)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            if (value != null)
                e.InnerText = value;
            parent.AppendChild(e);
            return e;
        }
    }
}

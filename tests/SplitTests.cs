/*
 * Splits small generated papers through the whole engine and checks the word.xml and files it
 * writes. SplitPaper sets a two-entry alias list, writes the paragraphs as paper.docx into the
 * result folder's parent, splits it and loads word.xml. Each test starts from its own
 * ResultFolder. The cases cover sections with options, answers and analysis; answers taken from a
 * trailing 参考答案 block; judgment answers; a paper without a section heading; options on one tabbed
 * line; and FindSubjectCount.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using QuaviZa;
using QuaviZa.Common;
using Xunit;

namespace Tests
{
    public class SplitTests
    {
        /// <summary>
        /// Two sections with one question each: a single-choice question with four options, an
        /// answer and an analysis, then a fill-in question. The numbering runs on across the
        /// sections, 1 then 2.
        /// </summary>
        static readonly string[] TwoSections =
        {
            "一、单选题",
            "1．下列哪个是水果？",
            "A．苹果",
            "B．白菜",
            "C．土豆",
            "D．萝卜",
            "答案：A",
            "解析：苹果是水果。",
            "二、填空题",
            "2．中国的首都是____。",
            "答案：北京",
            "解析：常识。",
        };

        static XmlDocument SplitPaper(string folder, params string[] paragraphs)
        {
            // AliasHelper.aliasList is process-wide, so it is set before every split; the
            // alias_code and realCourseCode checks expect the codes 101 and 104.
            AliasHelper.aliasList = new AliasList
            {
                alias = new List<AliasModel>
                {
                    new AliasModel { aliasName = "单选题", code = "101" },
                    new AliasModel { aliasName = "填空题", code = "104" },
                }
            };
            Paper.Split(Paper.Write(Path.Combine(Path.GetDirectoryName(folder), "paper.docx"), paragraphs), folder);
            XmlDocument x = new XmlDocument();
            x.Load(Path.Combine(folder, "word.xml"));
            return x;
        }

        static string Cdata(XmlNode n)
        {
            // Strips the div and p wrappers and &nbsp; so only the text is left, e.g. "<p>苹果</p>"
            // gives "苹果".
            return n.InnerText.Replace("<div>", "").Replace("</div>", "").Replace("<p>", "").Replace("</p>", "").Replace("&nbsp;", "").Trim();
        }

        [Fact]
        public void SplitMainWritesSectionsQuestionsAndQuestionFiles()
        {
            string folder = Paper.ResultFolder();
            XmlDocument x = SplitPaper(folder, TwoSections);

            XmlNode choice = x.SelectSingleNode("/worddoc/singleChoiceQuestion/subject");
            Assert.Equal("101", choice["alias_code"].InnerText);
            Assert.Equal("下列哪个是水果？", Cdata(choice["title"]));
            Assert.Equal(new[] { "苹果", "白菜", "土豆", "萝卜" }, choice["options"].ChildNodes.Cast<XmlNode>().Select(Cdata));
            // Option elements are named by their letters, while their text no longer carries the
            // letter marks.
            Assert.Equal(new[] { "A", "B", "C", "D" }, choice["options"].ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            Assert.Contains("A", Cdata(choice["answer"]));
            Assert.Equal("苹果是水果。", Cdata(choice["analysis"]));

            XmlNode fill = x.SelectSingleNode("/worddoc/completion/subject");
            Assert.Equal("104", fill["alias_code"].InnerText);
            Assert.Equal("中国的首都是____。", Cdata(fill["title"]));
            Assert.Equal("北京", Cdata(fill["answer"]));

            //文本文件不带题号、选项标记
            string q1 = Path.Combine(folder, "singleChoiceQuestion0", "subject1");
            Assert.Contains("下列哪个是水果？", File.ReadAllText(Path.Combine(q1, "title.txt")));
            Assert.DoesNotContain("1．", File.ReadAllText(Path.Combine(q1, "title.txt")));
            Assert.DoesNotContain("B．", File.ReadAllText(Path.Combine(q1, "options", "B.txt")));

            //每题一个相对的questionUrl和一个试题XML
            string guid = Path.GetFileName(folder);
            // URLs begin with the result folder's GUID name, so they are relative to the
            // WordTst/yyyyMM folder.
            Assert.Equal(guid + "/singleChoiceQuestion0/subject1/title.docx", ((XmlElement)choice["title"]).GetAttribute("url"));
            Assert.Equal(guid + "/singleChoiceQuestion0/subject1/options/B.docx", ((XmlElement)choice["options"]["B"]).GetAttribute("url"));
            Assert.Equal(new[] { guid + "/singleChoiceQuestion0/subject1", guid + "/completion1/subject1" },
                x.SelectNodes("//questionUrl").Cast<XmlNode>().Select(n => n.InnerText));
            XmlDocument q = new XmlDocument();
            q.Load(Path.Combine(q1, ResultExtension.QUESTION_FILE));
            Assert.Equal("101", q.SelectSingleNode("/question/realCourseCode").InnerText);
            Assert.Equal("1", q.SelectSingleNode("/question/dDocId").InnerText);
            Assert.Equal("1", q.SelectSingleNode("/question/cate").InnerText);
            Assert.Equal(4, q.SelectNodes("/question/options/option").Count);
            Assert.Equal("paper1", q.SelectSingleNode("/question/paperId").InnerText);
            Assert.True(File.Exists(Path.Combine(folder, "completion1", "subject1", ResultExtension.QUESTION_FILE)));
            // splitSum equals the two questions that were split.
            Assert.Equal(2, Config.splitSum);
        }

        [Fact]
        public void SplitMainTakesAnswersFromReferAnswerPart()
        {
            string folder = Paper.ResultFolder();
            XmlDocument x = SplitPaper(folder,
                "一、填空题",
                "1．一加一等于____。",
                "2．中国的首都是____。",
                "参考答案",
                "1．二",
                "2．北京");
            // Questions without answer lines take their answers from the 参考答案 block in order: 1
            // gives 二 and 2 gives 北京.
            XmlNodeList subjects = x.SelectNodes("/worddoc/completion/subject");
            Assert.Equal(2, subjects.Count);
            Assert.Equal("二", Cdata(subjects[0]["answer"]));
            Assert.Equal("北京", Cdata(subjects[1]["answer"]));
        }

        [Fact]
        public void JudgmentAnswersReadNegationsAndWholeLetters()
        {
            //答案行与参考答案两条路径：否定的“正确”为×，incorrect里的t不算√，单独的T为√
            string[][] papers =
            {
                new[] { "一、判断题", "1．地球是方的。", "答案：不正确", "难度系数：0.6", "2．水是干的。", "答案：incorrect", "3．天是蓝的。", "答案：T" },
                new[] { "一、判断题", "1．地球是方的。", "2．水是干的。", "3．天是蓝的。", "参考答案", "1．不正确", "2．incorrect", "3．T" },
            };
            // Both papers must give the same three answers. The difficulty line appears only in
            // the first paper, so only that paper is checked for 0.6.
            foreach (string[] paper in papers)
            {
                string folder = Paper.ResultFolder();
                XmlNodeList subjects = SplitPaper(folder, paper).SelectNodes("/worddoc/judgmentQuestion/subject");
                Assert.Equal(3, subjects.Count);
                Assert.Contains("×", Cdata(subjects[0]["answer"]));
                Assert.DoesNotContain("√", Cdata(subjects[1]["answer"]));
                Assert.Contains("√", Cdata(subjects[2]["answer"]));
                if (paper == papers[0])
                {
                    XmlDocument q = new XmlDocument();
                    q.Load(Path.Combine(folder, "judgmentQuestion0", "subject1", ResultExtension.QUESTION_FILE));
                    Assert.Equal("0.6", q.SelectSingleNode("/question/difficulty").InnerText);
                }
            }
        }

        [Fact]
        public void SplitMainWithoutHeadingReportsStatusMinus3()
        {
            string folder = Paper.ResultFolder();
            // With no section heading, no question is split and word.xml carries only a message
            // with statu -3.
            XmlDocument x = SplitPaper(folder, "1．没有题型的题目", "答案：无");
            XmlElement message = (XmlElement)x.SelectSingleNode("/worddoc/message");
            Assert.Equal("-3", message.GetAttribute("statu"));
            Assert.Empty(x.SelectNodes("//questionUrl"));
        }

        [Fact]
        public void OptionsOnOneLineAreStillSplit()
        {
            string folder = Paper.ResultFolder();
            XmlDocument x = SplitPaper(folder,
                "一、单选题",
                "1．下列哪个是水果？",
                "A．苹果\tB．白菜\tC．土豆\tD．萝卜",
                "答案：A");
            XmlNode options = x.SelectSingleNode("/worddoc/singleChoiceQuestion/subject/options");
            Assert.Equal(new[] { "苹果", "白菜", "土豆", "萝卜" }, options.ChildNodes.Cast<XmlNode>().Select(Cdata));
        }

        [Fact]
        public void FindSubjectCountCountsNumberedQuestions()
        {
            string folder = Paper.ResultFolder();
            // TwoSections holds two numbered questions.
            Assert.Equal(2, RulesTopic.FindSubjectCount(Paper.Write(Path.Combine(folder, "p.docx"), TwoSections)));

            string msg = Path.Combine(folder, "msg.docx");
            // A message document from CreateWordDoc has no numbered question, so the count is 0,
            // and the check below shows the file's text is left as it was.
            OpenXmlHelper.CreateWordDoc(msg, "切题异常");
            Assert.Equal(0, RulesTopic.FindSubjectCount(msg));
            using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(msg, false))
                Assert.Equal("切题异常", doc.MainDocumentPart.Document.Body.InnerText);
        }
    }
}

/*
 * Checks that re-splitting one edited question updates only that question in a paper that has
 * already been split. A full split of an 11-question fill-in paper gives the baseline word.xml and
 * its questionUrl list. The test then overwrites the first question's source document and calls
 * SplitMainSingle twice, the second time with Config's paper id and name cleared.
 */
using System.IO;
using System.Linq;
using System.Xml;
using QuaviZa;
using Xunit;

namespace Tests
{
    public class SplitSingleTests
    {
        [Fact]
        public void SplitMainSingleReplacesOnlyTheEditedQuestion()
        {
            string folder = Paper.ResultFolder();
            // One heading, then two paragraphs per question, e.g. i = 3 gives "3．第3题____。" and
            // "答案：3", 23 paragraphs in all.
            string[] paper = new[] { "一、填空题" }
                .Concat(Enumerable.Range(1, 11).SelectMany(i => new[] { i + "．第" + i + "题____。", "答案：" + i }))
                .ToArray();
            Paper.Split(Paper.Write(Path.Combine(Path.GetDirectoryName(folder), "paper.docx"), paper), folder);
            string wordXml = Path.Combine(folder, "word.xml");
            XmlDocument before = new XmlDocument();
            before.Load(wordXml);
            string[] urls = before.SelectNodes("//questionUrl").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
            Assert.Equal(11, urls.Length);

            //编辑第1题后单题重切：同一进程里一次，模拟新进程(试卷参数为空)再一次
            string doc = before.SelectSingleNode("//subject").Attributes["doc"].Value;
            for (int pass = 0; pass < 2; pass++)
            {
                // The pass number goes into the stem so that each pass's title differs from the
                // one before.
                Paper.Write(doc, "1．改过的题干" + pass + "____。", "答案：新");
                if (pass == 1)
                {
                    Config.paper_id = null;
                    Config.paper_name = null;
                }
                new RulesMain().SplitMainSingle(doc, "sp1", "completion", folder, "104");

                XmlDocument after = new XmlDocument();
                after.Load(wordXml);
                XmlNode first = after.SelectNodes("//subject")[0];
                Assert.Contains("改过的题干" + pass, first["title"].InnerText);
                Assert.Equal("104", first["alias_code"].InnerText);
                // The edited question's URL moves from first to last and the others keep their
                // order, e.g. u1,u2,…,u11 becomes u2,…,u11,u1.
                Assert.Equal(urls.Skip(1).Concat(urls.Take(1)), after.SelectNodes("//questionUrl").Cast<XmlNode>().Select(n => n.InnerText));
                XmlDocument q = new XmlDocument();
                // The part after the first '/' (the GUID) is the question's path relative to the
                // result folder.
                q.Load(Path.Combine(folder, urls[0].Substring(urls[0].IndexOf('/') + 1), ResultExtension.QUESTION_FILE));
                Assert.Equal("2", q.SelectSingleNode("/question/flag").InnerText);
                Assert.Equal("1", q.SelectSingleNode("/question/dDocId").InnerText);
            }
        }
    }
}

/*
 * Helpers that build a paper and run the split on it. Write makes a minimal .docx with one
 * paragraph per string, ResultFolder makes a fresh temporary working directory with the result
 * folder under it, and Split runs RulesMain.SplitMain. Each test calls ResultFolder first, because
 * it switches the process's current directory.
 */
using System;
using System.IO;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using QuaviZa;

//切题会改动进程级的Config与Word实例，测试依次运行
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// 测试用试卷：每个字符串一个段落，结果放在 工作目录/WordTst/yyyyMM/GUID 下，与客户端一致
    /// </summary>
    static class Paper
    {
        public static string Write(string path, params string[] paragraphs)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                Body body = new Body();
                foreach (string p in paragraphs)
                {
                    //制表符分开的文字各占一个run，如Word录入的同一行选项
                    Paragraph para = body.AppendChild(new Paragraph());
                    // A paragraph with n tab-separated parts gets n text runs with n-1 TabChar
                    // runs between them, e.g. "A．x\tB．y" gives a text run, a tab run and a text
                    // run.
                    string[] parts = p.Split('\t');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i > 0)
                            para.AppendChild(new Run(new TabChar()));
                        para.AppendChild(new Run(new Text(parts[i]) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
                    }
                }
                body.AppendChild(new SectionProperties());
                doc.AddMainDocumentPart().Document = new Document(body);
            }
            return path;
        }

        //新的工作目录与结果文件夹
        public static string ResultFolder()
        {
            string work = Path.Combine(Path.GetTempPath(), "qz" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // The current directory belongs to the whole process; each call moves it into the new
            // temporary folder.
            Environment.CurrentDirectory = work;
            string folder = Path.Combine(work, "WordTst", DateTime.Now.ToString("yyyyMM", System.Globalization.DateTimeFormatInfo.InvariantInfo), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void Split(string docx, string folder)
        {
            // Each split gets a fresh, uncancelled token source, since Config is shared by every
            // test.
            Config.TokenSource = new CancellationTokenSource();
            // SplitTests expects "paper1" back as the paperId in each question file.
            new RulesMain().SplitMain(docx, folder, "paper1", "试卷", "", "", "", "");
        }
    }
}

/*
 * Command-line run of the splitting engine. It checks for two arguments and makes both paths
 * absolute. It then gives Config a fresh cancellation source and a console progress printer, and
 * runs one SplitMain. That call gets a random hyphen-free id and the paper's file name. Finally it
 * prints where word.xml goes in the output folder.
 */
using System;
using System.IO;
using System.Threading;
using QuaviZa;

namespace QuaviZa.Example
{
    /// <summary>
    /// 引擎示例：像客户端切题前那样设置好，再切分一份试卷并打印word.xml的位置
    /// 用法：mono Example.exe 试卷.docx 输出文件夹
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example.exe <paper.docx> <output folder>");
                return 2;
            }
            string paper = Path.GetFullPath(args[0]);
            string outDir = Path.GetFullPath(args[1]);

            Config.TokenSource = new CancellationTokenSource();
            Config.PartEvent += (s, e) => Console.WriteLine(e.txtMessage + " " + e.currCount + "%");
            new RulesMain().SplitMain(paper, outDir, Guid.NewGuid().ToString("N"),
                Path.GetFileNameWithoutExtension(paper), "", "", "", "");

            // The path is printed once SplitMain returns without throwing; nothing here checks
            // that the file exists.
            Console.WriteLine(Path.Combine(outDir, "word.xml"));
            return 0;
        }
    }
}

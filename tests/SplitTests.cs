using System.IO;
using System.Linq;
using System.Xml;
using QuaviZa;
using Xunit;

namespace Tests
{
    public class SplitTests
    {
        [Fact]
        public void Probe()
        {
            string folder = Paper.ResultFolder();
            string docx = Paper.Write(Path.Combine(Path.GetDirectoryName(folder), "paper.docx"),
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
                "解析：常识。");
            Paper.Split(docx, folder);
            System.Console.WriteLine(File.ReadAllText(Path.Combine(folder, "word.xml")));
            foreach (var f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) System.Console.WriteLine(f);
        }
    }
}

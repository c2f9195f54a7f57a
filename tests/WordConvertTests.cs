/*
 * Runs the Word conversion helpers on small .docx files built with the Open XML SDK in fresh temp
 * folders. Write creates a document from the given paragraphs and attaches an image part when a
 * picture references one, and Texts reads the paragraph texts back for assertions. The facts that
 * drive Word assert Config.IsOffice, and those that apply question rules construct RulesMain
 * first. They then inspect both the rewritten source document and the produced HTML, PDF or docx.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using QuaviZa;
using QuaviZa.Common;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Tests
{
    // Word（替身，见stubs/WordRegister）须先登记：mono stubs/WordRegister/bin/Release/net48/WordRegister.exe
    public class WordConvertTests
    {
        static string Dir()
        {
            // Each call gets its own GUID-named folder, so files with the same name never collide.
            string dir = Path.Combine(Path.GetTempPath(), "wc" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Write(string path, params Paragraph[] paragraphs)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                main.Document = new Document(new Body(paragraphs));
                // The image part is added only when a Blip exists. Its id rIdImg matches the Embed
                // in the picture paragraph, so the reference resolves.
                if (main.Document.Descendants<A.Blip>().Any())
                {
                    ImagePart img = main.AddImagePart(ImagePartType.Png, "rIdImg");
                    img.FeedData(new MemoryStream(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }));
                }
            }
            return path;
        }

        static Paragraph P(params string[] runs)
        {
            // Each string becomes a separate run with spaces preserved. This lets a marker such as
            // "1" + "．题干文字" span runs.
            return new Paragraph(runs.Select(t => new Run(new Text(t) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })));
        }

        static string[] Texts(string docx)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docx, false))
                return doc.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText).ToArray();
        }

        [Fact]
        public void SaveHtmlRemovesQuestionNumberAndExportsPicture()
        {
            Paragraph picture = new Paragraph(new Run(new Drawing(new DW.Inline(new DW.Extent { Cx = 952500, Cy = 952500 },
                new A.Graphic(new A.GraphicData(new PIC.Picture(new PIC.BlipFill(new A.Blip { Embed = "rIdImg" })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })))));
            string docx = Write(Path.Combine(Dir(), "title.docx"), P("1", "．题干文字"), picture);
            Assert.True(Config.IsOffice);
            new RulesMain();

            string htm = WordConvertHelper.SaveHtml(docx, Config.wApp, "<[0-9]{1,3}[.|．|、|。]");

            // SaveHtml also rewrites the source: the question number is stripped from the first
            // paragraph, and the picture paragraph has empty text.
            Assert.Equal(new[] { "题干文字", "" }, Texts(docx));
            string html = File.ReadAllText(htm);
            Assert.Contains("题干文字", html);
            // The image src must be relative, point inside the title.files folder, and exist next
            // to the .htm file.
            string src = Regex.Match(html, "<img[^>]*src=\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith("title.files/", src);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(htm), src)));

            //扩展名不是小写.docx时，RTF与HTML另存不覆盖源文件
            string upper = Write(Path.Combine(Dir(), "B.DOCX"), P("2．第二题"));
            Assert.EndsWith("B.htm", WordConvertHelper.SaveHtml(upper, Config.wApp, "<[0-9]{1,3}[.|．|、|。]"));
            Assert.Equal(new[] { "第二题" }, Texts(upper));
        }

        [Fact]
        public void HtmlCleanupKeepsOtherTagsAndEmptyImageSources()
        {
            Assert.Equal("<pre>x</pre><p>y</p>", HtmlFormatHelper.ArtilceClear("<pre>x</pre><p class=MsoNormal>y</p>"));
            Assert.Equal("<img src=\"\">", HtmlFormatHelper.ReplaceHtmlImageUrl("<img src=\"\">", "u/"));
        }

        [Fact]
        public void SaveHtmlOptionMarkerRemovesOnlyFirstWordStartMarker()
        {
            string docx = Write(Path.Combine(Dir(), "A.docx"), P("The cat. ", "A", "．first ", "B．second"));
            Assert.True(Config.IsOffice);
            new RulesMain();

            WordConvertHelper.SaveHtml(docx, Config.wApp, "<[a-zA-Z][.|．|、|。]");

            // Only "A．", split across two runs, is removed. "The cat. " and the later "B．" stay.
            Assert.Equal(new[] { "The cat. first B．second" }, Texts(docx));
        }

        [Fact]
        public void PreTreatmentTurnsLineBreaksIntoParagraphs()
        {
            string docx = Write(Path.Combine(Dir(), "opt.docx"),
                new Paragraph(new ParagraphProperties(new Justification { Val = JustificationValues.Center }),
                    new Run(new Text("A．one"), new Break(), new Text("B．two"))));
            Assert.True(Config.IsOffice);
            new RulesMain();

            new WsPreTreatment().CovertFormatUseOffice(docx);

            // The line break splits the paragraph in two, and each half keeps the centered
            // justification.
            Assert.Equal(new[] { "A．one", "B．two" }, Texts(docx));
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docx, false))
                Assert.All(doc.MainDocumentPart.Document.Body.Elements<Paragraph>(), p => Assert.NotNull(p.ParagraphProperties.Justification));
        }

        [Fact]
        public void SavePdfWritesPdfAndDocxCopy()
        {
            string dir = Dir();
            string docx = Write(Path.Combine(dir, "in.docx"), P("Hello ", "PDF (world)"), P("Second line"));
            Assert.True(Config.IsOffice);

            new WordConvertHelper().SavePDF(docx, Path.Combine(dir, "out.pdf"), Path.Combine(dir, "out.docx"));

            string pdf = File.ReadAllText(Path.Combine(dir, "out.pdf"));
            Assert.StartsWith("%PDF", pdf);
            // The runs are joined into one PDF string literal, with the parentheses
            // backslash-escaped as PDF syntax requires.
            Assert.Contains(@"(Hello PDF \(world\))", pdf);
            Assert.Equal(Texts(docx), Texts(Path.Combine(dir, "out.docx")));
            // A missing input file makes SavePDF throw instead of writing output.
            Assert.ThrowsAny<Exception>(() => new WordConvertHelper().SavePDF(Path.Combine(dir, "none.docx"), Path.Combine(dir, "x.pdf"), Path.Combine(dir, "x.docx")));
        }
    }
}

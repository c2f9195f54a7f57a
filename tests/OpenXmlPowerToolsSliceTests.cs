using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenXmlPowerTools;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

public class OpenXmlPowerToolsSliceTests
{
    // body: 0 "A", 1 "B", 2 table "T", 3 picture, 4 "C", 5 sectPr
    static string MakeDocx(string dir)
    {
        string path = Path.Combine(dir, "src.docx");
        using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            var main = doc.AddMainDocumentPart();
            var img = main.AddImagePart(ImagePartType.Png);
            img.FeedData(new MemoryStream(new byte[] { 137, 80, 78, 71 }));
            var blip = new A.Blip { Embed = main.GetIdOfPart(img) };
            var pic = new Drawing(new DW.Inline(new A.Graphic(new A.GraphicData(new PIC.Picture(new PIC.BlipFill(blip)))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })));
            main.Document = new Document(new Body(P("A"), P("B"),
                new Table(new TableRow(new TableCell(P("T")))), new Paragraph(new Run(pic)), P("C"), new SectionProperties()));
        }
        return path;
    }

    static Paragraph P(string t) { return new Paragraph(new Run(new Text(t))); }

    static string Slice(string src, int start, int count, out int images, out bool blipResolves)
    {
        string dst = Path.Combine(Path.GetDirectoryName(src), "out.docx");
        DocumentBuilder.BuildDocument(new List<Source> { new Source(new WmlDocument(src), start, count, true) }, dst);
        using (var doc = WordprocessingDocument.Open(dst, false))
        {
            var main = doc.MainDocumentPart;
            images = main.ImageParts.Count();
            blipResolves = main.Document.Descendants<A.Blip>().All(b => main.GetPartById(b.Embed) is ImagePart);
            return string.Join("|", main.Document.Body.ChildElements.Select(e => e.LocalName + ":" + e.InnerText));
        }
    }

    [Fact]
    public void SliceKeepsRangeFinalSectPrAndOnlyReferencedImages()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string src = MakeDocx(dir);
        int images; bool ok;

        Assert.Equal("p:B|tbl:T|sectPr:", Slice(src, 1, 2, out images, out ok));
        Assert.Equal(0, images);

        Assert.Equal("p:|p:C|sectPr:", Slice(src, 3, 10, out images, out ok));
        Assert.Equal(1, images);
        Assert.True(ok);

        Assert.Equal("sectPr:", Slice(src, 0, 0, out images, out ok));
        Assert.Equal("p:A|p:B|tbl:T|p:|p:C|sectPr:", Slice(src, 0, 6, out images, out ok));
        Directory.Delete(dir, true);
    }
}

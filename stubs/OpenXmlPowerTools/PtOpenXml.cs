// Small replacement for OpenXmlPowerTools (no package registry serves it), written from the
// engine's calls only: W.body/p/drawing, OpenXmlPart.GetXDocument(), WmlDocument, Source and
// DocumentBuilder.BuildDocument (copies a range of body elements into a new .docx).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXmlPowerTools
{
    public static class W
    {
        static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public static readonly XName body = w + "body";
        public static readonly XName p = w + "p";
        public static readonly XName drawing = w + "drawing";
        internal static readonly XName sectPr = w + "sectPr";
    }

    public static class PtOpenXmlExtensions
    {
        // 解析后的 XDocument 挂在部件上缓存；它在内存中，包关闭后仍可枚举
        public static XDocument GetXDocument(this OpenXmlPart part)
        {
            XDocument xd = part.Annotation<XDocument>();
            if (xd == null)
            {
                using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
                    xd = XDocument.Load(s);
                part.AddAnnotation(xd);
            }
            return xd;
        }
    }

    public class WmlDocument
    {
        internal byte[] bytes;
        public WmlDocument(string fileName) { bytes = File.ReadAllBytes(fileName); }
    }

    public class Source
    {
        internal WmlDocument doc;
        internal int start, count;
        // keepSections: the engine always passes true; sectPr inside the range is kept as is
        public Source(WmlDocument source, int start, int count, bool keepSections)
        {
            doc = source; this.start = start; this.count = count;
        }
    }

    public static class DocumentBuilder
    {
        static readonly XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        // The new file is the first source's package with its body replaced by the chosen
        // elements; relationship ids resolve against that package (the engine passes one source
        // per call). Body-referenced parts (images, charts, objects, links, headers) the new
        // body no longer points to are removed; styles, numbering, settings etc. stay.
        public static void BuildDocument(List<Source> sources, string fileName)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(sources[0].doc.bytes, 0, sources[0].doc.bytes.Length);
            using (WordprocessingDocument pkg = WordprocessingDocument.Open(ms, true))
            {
                MainDocumentPart main = pkg.MainDocumentPart;
                XDocument xd = main.GetXDocument();
                XElement body = xd.Root.Element(W.body);
                XElement sectPr = body.Elements(W.sectPr).LastOrDefault();
                List<XElement> kept = new List<XElement>();
                foreach (Source src in sources)
                {
                    XElement b = body;
                    if (src.doc != sources[0].doc)
                        using (WordprocessingDocument d = WordprocessingDocument.Open(new MemoryStream(src.doc.bytes), false))
                            b = d.MainDocumentPart.GetXDocument().Root.Element(W.body);
                    kept.AddRange(b.Elements().Skip(src.start).Take(src.count).Where(e => e.Name != W.sectPr).ToList());
                }
                if (sectPr != null) kept.Add(sectPr);
                body.ReplaceNodes(kept);
                using (Stream s = main.GetStream(FileMode.Create, FileAccess.Write))
                    xd.Save(s, SaveOptions.DisableFormatting);

                HashSet<string> ids = new HashSet<string>(body.DescendantsAndSelf().Attributes()
                    .Where(a => a.Name.Namespace == r).Select(a => a.Value));
                foreach (IdPartPair pp in main.Parts.ToList())
                    if (!ids.Contains(pp.RelationshipId) && (pp.OpenXmlPart is ImagePart || pp.OpenXmlPart is ChartPart
                        || pp.OpenXmlPart is EmbeddedObjectPart || pp.OpenXmlPart is EmbeddedPackagePart
                        || pp.OpenXmlPart is HeaderPart || pp.OpenXmlPart is FooterPart || pp.OpenXmlPart is VmlDrawingPart
                        || pp.OpenXmlPart.GetType().Name.StartsWith("Diagram")))
                        main.DeletePart(pp.RelationshipId);
                foreach (ReferenceRelationship rel in main.HyperlinkRelationships.Cast<ReferenceRelationship>()
                    .Concat(main.ExternalRelationships).ToList())
                    if (!ids.Contains(rel.Id))
                        main.DeleteReferenceRelationship(rel);
            }
            File.WriteAllBytes(fileName, ms.ToArray());
        }
    }
}

// Plain stand-in for Word's interop (Microsoft.Office.Interop.Word), shaped by the engine's calls:
// filtered HTML (SaveAs2 wdFormatFilteredHTML, pictures into <name>.files/) and
// ExportAsFixedFormat to a plain text PDF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public partial class Document
    {
        /// <summary>每个正文段落一个&lt;p&gt;，图片写进&lt;name&gt;.files/并在所在段落引用</summary>
        void SaveHtml(string file)
        {
            // Word's filtered HTML keeps styles, fonts, tables and lists. This stub flattens table
            // cells into plain p paragraphs and keeps only bold, italic, underline, superscript
            // and subscript, centring and first-line indent.
            string name = Path.GetFileNameWithoutExtension(file);
            string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), name + ".files");
            Dictionary<string, string> images = new Dictionary<string, string>();
            StringBuilder html = new StringBuilder("<html>\r\n<head>\r\n<meta http-equiv=Content-Type content=\"text/html; charset=utf-8\">\r\n</head>\r\n<body lang=ZH-CN>\r\n<div class=WordSection1>\r\n");
            using (MemoryStream ms = new MemoryStream(bytes, false))
            using (WordprocessingDocument pkg = WordprocessingDocument.Open(ms, false))
            {
                foreach (W.Paragraph p in Paragraphs())
                {
                    html.Append("<p class=MsoNormal");
                    W.ParagraphProperties pp = p.ParagraphProperties;
                    int indent = 0;
                    bool center = pp != null && pp.Justification != null && pp.Justification.Val != null && pp.Justification.Val.Value == W.JustificationValues.Center;
                    if (pp != null && pp.Indentation != null && pp.Indentation.FirstLine != null) int.TryParse(pp.Indentation.FirstLine.Value, out indent);
                    if (center) html.Append(" align=center");
                    if (center || indent > 0)
                        html.Append(" style='" + (center ? "text-align:center;" : "") + (indent > 0 ? "text-indent:" + (indent / 20.0).ToString(CultureInfo.InvariantCulture) + "pt" : "") + "'");
                    html.Append('>');
                    int start = html.Length;
                    foreach (W.Run r in Runs(p))
                    {
                        List<string> tags = Tags(r.RunProperties);
                        foreach (string t in tags) html.Append('<').Append(t).Append('>');
                        foreach (OpenXmlElement e in r.ChildElements)
                        {
                            string s = CharOf(e);
                            if (s != null)
                                html.Append(s == "\t" ? "&nbsp;&nbsp;&nbsp; " : s == "\v" || s == "\f" ? "<br>" : s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
                            else if (!(e is W.RunProperties))
                                Pictures(e, pkg.MainDocumentPart, folder, name, images, html);
                        }
                        for (int i = tags.Count - 1; i >= 0; i--) html.Append("</").Append(tags[i]).Append('>');
                    }
                    if (html.Length == start) html.Append("&nbsp;");
                    html.Append("</p>\r\n");
                }
            }
            html.Append("</div>\r\n</body>\r\n</html>\r\n");
            File.WriteAllText(file, html.ToString(), new UTF8Encoding(true));
        }

        static List<string> Tags(W.RunProperties rp)
        {
            List<string> tags = new List<string>();
            if (rp == null) return tags;
            if (rp.Bold != null && (rp.Bold.Val == null || rp.Bold.Val.Value)) tags.Add("b");
            if (rp.Italic != null && (rp.Italic.Val == null || rp.Italic.Val.Value)) tags.Add("i");
            if (rp.Underline != null && rp.Underline.Val != null && rp.Underline.Val.Value != W.UnderlineValues.None) tags.Add("u");
            if (rp.VerticalTextAlignment != null && rp.VerticalTextAlignment.Val != null)
            {
                if (rp.VerticalTextAlignment.Val.Value == W.VerticalPositionValues.Superscript) tags.Add("sup");
                if (rp.VerticalTextAlignment.Val.Value == W.VerticalPositionValues.Subscript) tags.Add("sub");
            }
            return tags;
        }

        /// <summary>run中的图片（DrawingML的blip、VML的imagedata）写出文件并加&lt;img&gt;</summary>
        static void Pictures(OpenXmlElement e, MainDocumentPart part, string folder, string name, Dictionary<string, string> images, StringBuilder html)
        {
            A.Wordprocessing.Extent ext = e.Descendants<A.Wordprocessing.Extent>().FirstOrDefault();
            string size = ext == null ? "" : " width=" + ext.Cx.Value / 9525 + " height=" + ext.Cy.Value / 9525;
            IEnumerable<string> ids = e.Descendants<A.Blip>().Select(b => b.Embed == null ? null : b.Embed.Value)
                .Concat(e.Descendants<DocumentFormat.OpenXml.Vml.ImageData>().Select(d => d.RelationshipId == null ? null : d.RelationshipId.Value));
            foreach (string id in ids.Where(x => x != null).Distinct())
            {
                if (!images.ContainsKey(id))
                {
                    IdPartPair pair = part.Parts.FirstOrDefault(x => x.RelationshipId == id);
                    if (pair == null || !(pair.OpenXmlPart is ImagePart)) continue;
                    string img = "image" + (images.Count + 1).ToString("000") + Path.GetExtension(pair.OpenXmlPart.Uri.OriginalString);
                    Directory.CreateDirectory(folder);
                    using (Stream src = pair.OpenXmlPart.GetStream(FileMode.Open, FileAccess.Read))
                    using (FileStream dst = File.Create(Path.Combine(folder, img)))
                        src.CopyTo(dst);
                    images[id] = img;
                }
                html.Append("<img" + size + " src=\"" + name + ".files/" + images[id] + "\">");
            }
        }

        /// <summary>
        /// Only OutputFileName and ExportFormat are used; Word honours Range with From and To,
        /// OpenAfterExport, CreateBookmarks and the rest, which this stub ignores.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM,
            WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1,
            ref object FixedFormatExtClassPtr)
        {
            // Word also exports XPS; this stub throws for any format but PDF.
            if (ExportFormat != WdExportFormat.wdExportFormatPDF) throw new NotSupportedException("Only PDF is exported.");
            SavePdf(OutputFileName);
        }

        /// <summary>正文文字的PDF：Helvetica，每段一行（过长折行），满页换页；Latin-1以外的字符印作'?'</summary>
        void SavePdf(string file)
        {
            // Word's PDF keeps the laid-out pages with fonts, pictures, headers and formatting.
            // This one holds only body text in fixed lines, so its page count and page breaks
            // differ from Word's.
            const int width = 90, perPage = 52;
            List<string> lines = new List<string>();
            foreach (W.Paragraph p in Paragraphs())
                foreach (string l in Text(p, null).Split('\v', '\f'))
                    for (int k = 0; k == 0 || k < l.Length; k += width)
                        lines.Add(l.Length == 0 ? "" : l.Substring(k, Math.Min(width, l.Length - k)));
            List<string> objs = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            List<string> kids = new List<string>();
            for (int s = 0; s == 0 || s < lines.Count; s += perPage)
            {
                StringBuilder c = new StringBuilder("BT /F1 11 Tf 14 TL 50 792 Td\n");
                foreach (string l in lines.Skip(s).Take(perPage)) c.Append('(').Append(PdfText(l)).Append(") Tj T*\n");
                c.Append("ET");
                objs.Add("<< /Length " + c.Length + " >>\nstream\n" + c + "\nendstream");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objs.Count + " 0 R >>");
                kids.Add(objs.Count + " 0 R");
            }
            objs[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + kids.Count + " >>";
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // 每个字符都在0-255之间，一字一字节
            File.WriteAllBytes(file, pdf.ToString().Select(ch => (byte)ch).ToArray());
        }

        static string PdfText(string l)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in l)
            {
                if (c < 32) sb.Append(' ');
                else if ((c >= 127 && c < 160) || c > 255) sb.Append('?');
                else sb.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : c.ToString());
            }
            return sb.ToString();
        }
    }
}

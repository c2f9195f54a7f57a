// Plain stand-in for Word's interop (Microsoft.Office.Interop.Word), shaped by the engine's calls:
// a document held in memory (a copy of the .docx bytes plus its main part, edited through
// DocumentFormat.OpenXml), Content.Find.Execute with Word's wildcards, SaveAs2, Close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public partial class Document
    {
        Documents owner;
        byte[] bytes;     // 载入时文件的副本（图片等部件从这里取）
        W.Document main;  // 正在编辑的主文档部件

        internal Document(Documents owner, string path)
        {
            this.owner = owner;
            bytes = File.ReadAllBytes(path);
            using (MemoryStream ms = new MemoryStream(bytes, false))
            using (WordprocessingDocument doc = WordprocessingDocument.Open(ms, false))
            {
                main = (W.Document)doc.MainDocumentPart.Document.CloneNode(true);
            }
        }

        public bool SpellingChecked { get; set; }
        public bool ShowSpellingErrors { get; set; }

        public Range Content
        {
            get { return new Range(this); }
        }

        /// <summary>
        /// Only FileName and FileFormat are read; Word also applies Password, WritePassword,
        /// LockComments, Encoding and the other arguments, which this stub ignores.
        /// </summary>
        public void SaveAs2(ref object FileName, object FileFormat, object LockComments, object Password, object AddToRecentFiles,
            object WritePassword, object ReadOnlyRecommended, object EmbedTrueTypeFonts, object SaveNativePictureFormat, object SaveFormsData,
            object SaveAsAOCELetter, object Encoding, object InsertLineBreaks, object AllowSubstitutions, object LineEnding,
            object AddBiDiMarks, object CompatibilityMode)
        {
            string file = FileName.ToString();
            WdSaveFormat format = FileFormat is WdSaveFormat || FileFormat is int ? (WdSaveFormat)Convert.ToInt32(FileFormat) : WdSaveFormat.wdFormatDocumentDefault;
            switch (format)
            {
                // For wdFormatDocument Word writes the binary Word 97-2003 format, but this stub
                // writes the same .docx package as for the XML formats.
                case WdSaveFormat.wdFormatDocument:
                case WdSaveFormat.wdFormatXMLDocument:
                case WdSaveFormat.wdFormatDocumentDefault:
                    File.WriteAllBytes(file, Package());
                    break;
                case WdSaveFormat.wdFormatFilteredHTML:
                    SaveHtml(file);
                    break;
                // Word's SaveAs2 also writes other formats, such as wdFormatRTF; this stub throws
                // NotSupportedException for every value except these three and filtered HTML.
                default:
                    throw new NotSupportedException("This stand-in does not write " + format + ".");
            }
        }

        /// <summary>
        /// SaveChanges is ignored and edits are always dropped, whereas Word saves first when
        /// SaveChanges is wdSaveChanges.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Release();
        }

        internal void Release()
        {
            owner.list.Remove(this);
            main = null;
            bytes = null;
        }

        /// <summary>原文件副本，主文档部件换成编辑后的内容</summary>
        byte[] Package()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(bytes, 0, bytes.Length);
                using (WordprocessingDocument doc = WordprocessingDocument.Open(ms, true))
                {
                    doc.MainDocumentPart.Document = (W.Document)main.CloneNode(true);
                    doc.MainDocumentPart.Document.Save();
                }
                return ms.ToArray();
            }
        }

        /// <summary>正文段落（含表格中的），不含文本框里的</summary>
        IEnumerable<W.Paragraph> Paragraphs()
        {
            return main.Body.Descendants<W.Paragraph>().Where(p => !p.Ancestors<W.TextBoxContent>().Any());
        }

        static IEnumerable<W.Run> Runs(W.Paragraph p)
        {
            return p.Descendants<W.Run>().Where(r => r.Ancestors<W.Paragraph>().First() == p);
        }

        class Seg
        {
            public OpenXmlElement E;
            public int Start, Len;
        }

        /// <summary>段落文字：各run连起来，制表符\t，手动换行\v（^l），分页\f</summary>
        static string Text(W.Paragraph p, List<Seg> segs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (W.Run r in Runs(p))
            {
                foreach (OpenXmlElement e in r.ChildElements)
                {
                    string s = CharOf(e);
                    if (s == null) continue;
                    if (segs != null) segs.Add(new Seg { E = e, Start = sb.Length, Len = s.Length });
                    sb.Append(s);
                }
            }
            return sb.ToString();
        }

        static string CharOf(OpenXmlElement e)
        {
            if (e is W.Text) return ((W.Text)e).Text;
            if (e is W.TabChar) return "\t";
            if (e is W.CarriageReturn) return "\v";
            W.Break br = e as W.Break;
            if (br == null) return null;
            return br.Type == null || br.Type.Value == W.BreakValues.TextWrapping ? "\v" : "\f";
        }

        /// <summary>
        /// Each paragraph is searched on its own, so unlike in Word a match never spans a paragraph
        /// mark. ^p in the find text maps to \r and finds nothing, because paragraph text holds no
        /// \r.
        /// </summary>
        internal bool Find(string findText, bool matchCase, bool wildcards, string replaceWith, WdReplace replace)
        {
            Regex rx = new Regex(ToRegex(findText, wildcards), wildcards || matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            bool found = false;
            foreach (W.Paragraph p in Paragraphs().ToList())
            {
                List<Match> ms = rx.Matches(Text(p, null)).Cast<Match>().Where(m => m.Length > 0).ToList();
                if (ms.Count == 0) continue;
                found = true;
                if (replace == WdReplace.wdReplaceNone) break;
                if (replace == WdReplace.wdReplaceOne) ms.RemoveRange(1, ms.Count - 1);
                // 从后往前替换，前面匹配的位置不变
                for (int i = ms.Count - 1; i >= 0; i--)
                    ReplaceAt(p, ms[i].Index, ms[i].Length, Expand(replaceWith ?? "", ms[i], wildcards));
                if (replace == WdReplace.wdReplaceOne) break;
            }
            return found;
        }

        const string Cjk = @"\u2E80-\u9FFF\uAC00-\uD7AF\uF900-\uFAFF";
        // 词内字符（汉字各自成词）
        const string WordChar = @"[\w-[" + Cjk + "]]";

        /// <summary>Word的查找文字转为.NET正则</summary>
        static string ToRegex(string f, bool wild)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < f.Length; i++)
            {
                char c = f[i];
                if (c == '^' && i + 1 < f.Length)
                {
                    char n = f[++i];
                    // Other Word codes, such as ^# for any digit or ^$ for any letter, are taken
                    // here as the literal character after the caret, where Word treats them as
                    // patterns.
                    sb.Append(n == 'l' ? @"\v" : n == 't' ? @"\t" : n == 'm' ? @"\f" : n == 'p' ? @"\r" : Regex.Escape(n.ToString()));
                }
                else if (!wild) sb.Append(Regex.Escape(c.ToString()));
                else if (c == '\\' && i + 1 < f.Length) sb.Append(Regex.Escape(f[++i].ToString()));
                else if (c == '[')
                {
                    sb.Append('[');
                    int j = i + 1;
                    if (j < f.Length && f[j] == '!') { sb.Append('^'); j++; }
                    for (; j < f.Length && f[j] != ']'; j++)
                    {
                        if (f[j] == '\\' && j + 1 < f.Length) j++;
                        sb.Append(SetChar(f[j]));
                        if (j + 2 < f.Length && f[j + 1] == '-' && f[j + 2] != ']')
                        {
                            sb.Append('-').Append(SetChar(f[j + 2]));
                            j += 2;
                        }
                    }
                    sb.Append(']');
                    i = j;
                }
                else if (c == '{')
                {
                    int j = f.IndexOf('}', i);
                    sb.Append(f, i, j - i + 1);
                    i = j;
                }
                else if (c == '*') sb.Append(".*?");
                else if (c == '?') sb.Append('.');
                else if (c == '@') sb.Append('+');
                else if (c == '(' || c == ')') sb.Append(c);
                else if (c == '<') sb.Append("(?<!" + WordChar + @")(?=\w)");
                else if (c == '>') sb.Append(@"(?<=\w)(?!" + WordChar + ")");
                else sb.Append(Regex.Escape(c.ToString()));
            }
            return sb.ToString();
        }

        static string SetChar(char c)
        {
            return @"\^-[]".IndexOf(c) >= 0 ? "\\" + c : c.ToString();
        }

        /// <summary>替换文字：^p段落标记(\r)、^l换行(\v)、^t、^&amp;、通配符时\n为第n组</summary>
        static string Expand(string w, Match m, bool wild)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < w.Length; i++)
            {
                char c = w[i];
                if (c == '^' && i + 1 < w.Length)
                {
                    char n = w[++i];
                    if (n == '&') sb.Append(m.Value);
                    else sb.Append(n == 'p' ? '\r' : n == 'l' ? '\v' : n == 't' ? '\t' : n == 'm' ? '\f' : n);
                }
                else if (wild && c == '\\' && i + 1 < w.Length && char.IsDigit(w[i + 1])) sb.Append(m.Groups[w[++i] - '0'].Value);
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>删去段落中[s, s+len)的文字，在原处插入with；其他run及其格式、图片不动</summary>
        static void ReplaceAt(W.Paragraph p, int s, int len, string with)
        {
            SplitText(p, s);
            SplitText(p, s + len);
            List<Seg> segs = new List<Seg>();
            Text(p, segs);
            List<OpenXmlElement> cut = segs.Where(g => g.Len > 0 && g.Start >= s && g.Start + g.Len <= s + len).Select(g => g.E).ToList();
            OpenXmlElement at = cut[0];
            StringBuilder text = new StringBuilder();
            foreach (char c in with + "\0")
            {
                if ("\t\v\f\r\0".IndexOf(c) < 0)
                {
                    text.Append(c);
                    continue;
                }
                if (text.Length > 0) at.InsertBeforeSelf(new W.Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve });
                text.Clear();
                if (c == '\t') at.InsertBeforeSelf(new W.TabChar());
                else if (c == '\v') at.InsertBeforeSelf(new W.Break());
                else if (c == '\f') at.InsertBeforeSelf(new W.Break { Type = W.BreakValues.Page });
                else if (c == '\r') SplitBefore(at);
            }
            foreach (OpenXmlElement e in cut) e.Remove();
        }

        static void SplitText(W.Paragraph p, int pos)
        {
            List<Seg> segs = new List<Seg>();
            Text(p, segs);
            Seg g = segs.FirstOrDefault(x => x.E is W.Text && x.Start < pos && pos < x.Start + x.Len);
            if (g == null) return;
            W.Text t = (W.Text)g.E;
            t.InsertAfterSelf(new W.Text(t.Text.Substring(pos - g.Start)) { Space = SpaceProcessingModeValues.Preserve });
            t.Text = t.Text.Substring(0, pos - g.Start);
            t.Space = SpaceProcessingModeValues.Preserve;
        }

        /// <summary>段落标记：在at之前把段落一分为二，at及其后的内容进新段落（段落属性照抄，分节符随后一段）</summary>
        static void SplitBefore(OpenXmlElement at)
        {
            OpenXmlElement run = at.Parent;
            OpenXmlElement right = new W.Run();
            W.RunProperties rp = ((W.Run)run).RunProperties;
            if (rp != null) right.Append(rp.CloneNode(true));
            OpenXmlElement cur = at;
            while (true)
            {
                OpenXmlElement parent = cur.Parent;
                foreach (OpenXmlElement e in new[] { cur }.Concat(cur.ElementsAfter()).ToList())
                {
                    e.Remove();
                    right.Append(e);
                }
                parent.InsertAfterSelf(right);
                if (parent is W.Paragraph) break;
                cur = right;
                parent = cur.Parent;
                if (parent is W.Paragraph)
                {
                    W.Paragraph p = (W.Paragraph)parent;
                    right = new W.Paragraph();
                    if (p.ParagraphProperties != null)
                    {
                        right.Append(p.ParagraphProperties.CloneNode(true));
                        if (p.ParagraphProperties.SectionProperties != null) p.ParagraphProperties.SectionProperties.Remove();
                    }
                }
                else right = parent.CloneNode(false);
            }
        }
    }
}

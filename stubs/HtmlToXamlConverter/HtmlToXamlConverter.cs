// Replacement for the HTMLConverter.HtmlToXamlConverter library the client used (not served).
// Only what MakeControl.SetRichTextBox calls: ConvertHtmlToXaml(html, asFlowDocument).
// It turns the HTML the engine writes into its .txt files (Word's filtered HTML after
// HtmlFormatHelper.ArtilceClear: <p>, <br>, <b>, <span>, <img src=...>, text and entities)
// into FlowDocument XAML: one Paragraph per <p> (centred ones centred), Run for text, LineBreak,
// Bold/Italic/Underline/Span (sup/sub raised/lowered),
// and InlineUIContainer/Image for pictures whose source can be found (absolute URI or existing file).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace HTMLConverter
{
    public static class HtmlToXamlConverter
    {
        static readonly Regex Token = new Regex(@"<!--.*?-->|<![^>]*>|<(/?)([A-Za-z][\w:]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
        static readonly Regex Src = new Regex(@"\bsrc\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
        static readonly Dictionary<string, string> Inlines = new Dictionary<string, string>
        {
            { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" }, { "span", "Span" }, { "font", "Span" },
            { "sup", "Span BaselineAlignment=\"Superscript\"" }, { "sub", "Span BaselineAlignment=\"Subscript\"" }
        };

        /// <summary>
        /// HTML片段 → FlowDocument（asFlowDocument为true）或Section的XAML字符串
        /// </summary>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            string root = asFlowDocument ? "FlowDocument" : "Section";
            StringBuilder sb = new StringBuilder("<" + root + " xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");
            Stack<string> open = new Stack<string>();   // 段落内未关闭的行内元素
            bool inPara = false, skip = false;
            string align = "";                          // 居中的段落
            foreach (Match m in Token.Matches(htmlString ?? ""))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Value == "/";
                if (m.Value.StartsWith("<!") || (m.Groups[2].Success && tag.Contains(":")))
                    continue;
                if (tag == "style" || tag == "script" || tag == "title")
                {
                    skip = !close;
                    continue;
                }
                if (skip)
                    continue;
                // This stub only ends the current Paragraph at table rows and list items and drops
                // td cells. The HtmlToXamlConverter library builds Table and List elements from
                // them instead.
                if (tag == "p" || tag == "div" || tag == "li" || tag == "tr" || tag == "h1" || tag == "h2" || tag == "h3")
                {
                    EndPara(sb, open, ref inPara);
                    align = !close && m.Groups[3].Value.ToLowerInvariant().Contains("center") ? " TextAlignment=\"Center\"" : "";
                    continue;
                }
                if (!m.Groups[2].Success)
                {
                    string text = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                    if (!inPara && m.Value.Trim().Length == 0)
                        continue;
                    StartPara(sb, ref inPara, align);
                    sb.Append("<Run Text=\"").Append(text.StartsWith("{") ? "{}" : "").Append(SecurityElement.Escape(text)).Append("\"/>");
                }
                else if (tag == "br" && !close)
                {
                    StartPara(sb, ref inPara, align);
                    sb.Append("<LineBreak/>");
                }
                else if (tag == "img" && !close)
                {
                    Match s = Src.Match(m.Groups[3].Value);
                    string src = WebUtility.HtmlDecode(s.Groups[1].Value + s.Groups[2].Value + s.Groups[3].Value);
                    if (File.Exists(src))
                        src = new System.Uri(Path.GetFullPath(src)).AbsoluteUri;
                    else if (!System.Uri.IsWellFormedUriString(src, System.UriKind.Absolute))
                        continue;   // 找不到的图片不写入（XamlReader无法加载）
                    StartPara(sb, ref inPara, align);
                    sb.Append("<InlineUIContainer><Image Stretch=\"None\" Source=\"").Append(SecurityElement.Escape(src)).Append("\"/></InlineUIContainer>");
                }
                else if (Inlines.ContainsKey(tag))
                {
                    // Attributes of inline tags, style, color and face included, are dropped here.
                    // The library maps inline CSS and font attributes to XAML properties such as
                    // FontWeight and Foreground.
                    string x = Inlines[tag];
                    if (!close)
                    {
                        StartPara(sb, ref inPara, align);
                        sb.Append("<" + x + ">");
                        open.Push(x);
                    }
                    else if (open.Contains(x))
                    {
                        // 关闭到对应的元素为止（容忍交错的标签）
                        string y;
                        do { y = open.Pop(); sb.Append("</" + y.Split(' ')[0] + ">"); } while (y != x);
                    }
                }
            }
            EndPara(sb, open, ref inPara);
            return sb.Append("</" + root + ">").ToString();
        }

        static void StartPara(StringBuilder sb, ref bool inPara, string align)
        {
            if (!inPara)
                sb.Append("<Paragraph" + align + ">");
            inPara = true;
        }

        static void EndPara(StringBuilder sb, Stack<string> open, ref bool inPara)
        {
            while (open.Count > 0)
                sb.Append("</" + open.Pop().Split(' ')[0] + ">");
            if (inPara)
                sb.Append("</Paragraph>");
            inPara = false;
        }
    }
}

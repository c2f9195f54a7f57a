/*
 * Cleans HTML pasted from Word and rewrites HTML pages converted from Word files. ArtilceClear
 * chains the other helpers: ClearWordStyle removes namespaced Office tags, ClearElement strips
 * attributes from p, div and span but keeps centring and indent as classes, RegexReplace drops
 * empty paragraphs, and a final pass flattens control characters. ReplaceHtmlImageUrl and
 * ReplaceFontEmphasizeDot work on whole pages, and the latter also writes its result to a file.
 * GetNumberInt pulls an integer out of text. The class has no fields, so calls share no state.
 */
using System;
using System.Text.RegularExpressions;

namespace QuaviZa.Common
{
    public static class HtmlFormatHelper
    {
        #region 富文本格式
        
        /// <summary>
        /// 去除Word粘贴样式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ArtilceClear(string str)
        {
            // Null or empty input returns an empty string, never null.
            if (str != ""&& str !=null&&!string.IsNullOrEmpty(str))
            {
                // Namespaced tags such as <o:p> must be gone before attributes are stripped, and
                // the empty-paragraph removal further down only matches once ClearElement has
                // reduced tags to bare form, so this order matters.
                str = HtmlFormatHelper.ClearWordStyle(str);
                string[] elements = { "p", "div", "span" };
                foreach (string element in elements)
                {
                    // An exception from ClearElement is swallowed, so the string keeps its state
                    // from the previous element and the loop goes on.
                    try
                    {
                        str = HtmlFormatHelper.ClearElement(str, element);
                    }
                    catch
                    {
                    }
                }
                // Matches only after ClearElement has turned, for example, "<p style='x'><span
                // lang=y>&nbsp;</span></p>" into bare tags; a centred or indented paragraph keeps
                // its class and is not removed.
                str = HtmlFormatHelper.RegexReplace(str, "<p><span>&nbsp;</span></p>", "");
                // Puts a space before each CRLF; that space passes through the loop below
                // unchanged because a space maps to itself.
                str = HtmlFormatHelper.RegexReplace(str, "\r\n", " \r\n");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (char c in str)
                {
                    int i = c;
                    // Control characters 0-8, 11-12 and 14-31, and the space itself, become a
                    // single space. Tab, LF and CR are kept.
                    if ((i >= 0 && i <= 8) || (i >= 11 && i <= 12) || (i >= 14 && i <= 32)) sb.Append(' ');
                    else sb.Append(c);
                }
                str = sb.ToString();
                return str;
            }
            else { return ""; }
        }

        /// <summary>
        /// 去除样式。样式Patten
        /// </summary>
        /// <param name="str"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string ClearElement(string str, string element)
        {
            // Indented paragraph tags are swapped for temporary <q class=...> placeholders so the
            // "<p" attribute-stripping regex below cannot erase them; the replacements at the end
            // turn them back into <p class=...>.
            if (str.Contains("text-indent:")&&element=="p") {
                Regex pHtml = new Regex(@"<p\b[^<>]*?\btext-indent:[\s\t\r\n]*[^<>]*>", RegexOptions.IgnoreCase);
                MatchCollection msHtml = pHtml.Matches(str);
                foreach (Match mHtml in msHtml)
                {
                    string str1= mHtml.Value;
                    bool flag = true;
                    // Only an unquoted align=center inside the same tag counts, so <p align=center
                    // style="text-indent:2em"> becomes <q class='textcenter textindent'>.
                    Regex pHtml1 = new Regex(@"<p\b[^<>]*?\balign=center[\s\t\r\n]*[^<>]*>", RegexOptions.IgnoreCase);
                    MatchCollection msHtml1 = pHtml1.Matches(str1);
                    foreach (Match mHtml1 in msHtml1)
                    {
                        // string.Replace swaps every identical copy of the tag at once, so a later
                        // match with the same text finds nothing left to replace.
                        str = str.Replace(str1, "<q class='textcenter textindent'>");
                        flag = false;
                    }
                    if (flag) {
                        str = str.Replace(str1, "<q class='textindent'>");
                    }                 
                }
            }
            // Tags with both attributes were already handled in the first pass, so here the
            // text-indent check normally fails and the tag becomes textcenter only.
            if (str.Contains("align=center")&& element == "p")
            {
                Regex pHtml = new Regex(@"<p\b[^<>]*?\balign=center[\s\t\r\n]*[^<>]*>", RegexOptions.IgnoreCase);
                MatchCollection msHtml = pHtml.Matches(str);
                foreach (Match mHtml in msHtml)
                {
                    string str1= mHtml.Value;
                    bool flag = true;
                    Regex pHtml1 = new Regex(@"<p\b[^<>]*?\btext-indent:[\s\t\r\n]*[^<>]*>", RegexOptions.IgnoreCase);
                    MatchCollection msHtml1 = pHtml1.Matches(str1);
                    foreach (Match mHtml1 in msHtml1)
                    {
                        str = str.Replace(str1, "<q class='textcenter textindent'>");
                        flag = false;
                    }
                    if (flag) {
                        str = str.Replace(str1, "<q class='textcenter'>");
                    }
                }
            }

            // [^>]+ needs at least one character, so a bare "<p>" stays untouched; \b keeps
            // longer tag names such as <pre> out.
            string strRegexHtml = "<" + element + "\\b[^>]+>";
            string strHtml = "<" + element + ">";
            // For example "<span style='color:red'>" becomes "<span>"; the placeholders survive
            // because they start with <q, not <p.
            str = Regex.Replace(str, strRegexHtml, strHtml, RegexOptions.IgnoreCase);
            // Only the p pass creates placeholders, so for div and span these calls normally
            // change nothing.
            str = str.Replace("<q class='textcenter'>", "<p class='textcenter'>");
            str = str.Replace("<q class='textindent'>", "<p class='textindent'>");
            str = str.Replace("<q class='textcenter textindent'>", "<p class='textcenter textindent'>");
            return str;
        }

        /// <summary>
        /// 正则替换清除html字符
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="strOld"></param>
        /// <param name="strNew"></param>
        /// <returns></returns>
        public static string RegexReplace(string strText, string strOld, string strNew)
        {
            // strOld is a regular expression, not literal text, so characters such as . or ( keep
            // their regex meaning; matching ignores case.
            strText = System.Text.RegularExpressions.Regex.Replace(strText, strOld, strNew, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return strText;
        }

        /// <summary>
        /// 清除Word样式
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string ClearWordStyle(string strText)
        {
            // Drops only the namespaced tags, such as <o:p> or </o:p>, and keeps their inner text.
            // For example, "<o:p>&nbsp;</o:p>" becomes "&nbsp;".
            string str1 = "<\\w+:[^>]*>";
            string str2 = "</\\w+:[^>]*>";
            strText = System.Text.RegularExpressions.Regex.Replace(strText, str1, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            strText = System.Text.RegularExpressions.Regex.Replace(strText, str2, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return strText;
        }

        /// <summary>
        /// 替换图片路径.只能替换第一个
        /// </summary>
        /// <param name="sHtmlText"></param>
        /// <param name="repURL"></param>
        /// <returns></returns>
        public static string ReplaceHtmlImageUrl(string sHtmlText,string repURL)
        {
            //设置匹配img和获取参数的正则表达式
            Regex r = new Regex(
              @"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>",
                  RegexOptions.IgnoreCase);
            //找出所有匹配的html的img项
            MatchCollection ms = r.Matches(sHtmlText);

            // Only the first img match is used: its src minus the file name gives the folder
            // prefix, e.g. "files/img/a.png" gives "files/img/".
            string sTempUrl = "";
            foreach (Match m in ms)
            {
                string sUrl = m.Groups["imgUrl"].Value;
                string sPicName = System.IO.Path.GetFileName(sUrl);
                sTempUrl = sUrl.Substring(0, sUrl.Length - sPicName.Length);
                break;
            }

            // An empty prefix, from a bare file name or no img at all, leaves the page unchanged;
            // otherwise every occurrence of the prefix anywhere in the page, not only in src,
            // becomes repURL.
            if (sTempUrl != "")
            {
                sHtmlText = sHtmlText.Replace(sTempUrl, repURL);
            }
            //清除alt属性

            foreach (Match m in ms)
            {
                // Lazily matches from "alt" to the first quote followed by a space, so an alt
                // value sitting right before > or / is not matched; each hit is replaced by alt=""
                // throughout the page.
                Regex r1 = new Regex(@"alt(.+?)\"" ");
                Match m1 = r1.Match(m.Value);
                if (m1.Success)
                {
                    sHtmlText = sHtmlText.Replace(m1.Value, "alt=\"\"");
                }
            }

            return sHtmlText;
        }

        /// <summary>
        /// 替换font间着重点
        /// </summary>
        /// <param name="sHtmlText"></param>
        /// <param name="htmlUrl"></param>
        /// <returns></returns>
        public static String ReplaceFontEmphasizeDot(string sHtmlText,string htmlUrl)
        {
            // Line breaks are removed only for this test, so a style split across lines is still
            // found; the rewriting below works on the original text.
            String htmlNoLineBreaks = sHtmlText.Replace("\r\n", "");
            if (htmlNoLineBreaks.Contains("font-emphasize:dot"))
            {
                //如果段落中没有style标签，则把样式写入头部
                String styleReplacement = " .fontemphasizedot { position: relative;text-indent:0;} .fontemphasizedot:before { content: \".\";position: absolute;bottom: -30%;left: 40%;}</style>";
                // The CSS rules are added inside an existing style block, and Regex.Replace hits
                // every </style>; without one a new block goes before </head>, and with neither
                // nothing is inserted.
                string pattern = "</style>";
                if (!sHtmlText.Contains("</style>"))
                {
                    pattern = "</head>";
                    styleReplacement = "<style> .fontemphasizedot { position: relative;text-indent:0;} .fontemphasizedot:before { content: \".\";position: absolute;bottom: -30%;left: 40%;}</style></head>";
                }
                sHtmlText = System.Text.RegularExpressions.Regex.Replace(sHtmlText, pattern, styleReplacement, System.Text.RegularExpressions.RegexOptions.IgnoreCase);


                //除去font标签
                sHtmlText = System.Text.RegularExpressions.Regex.Replace(sHtmlText, "<font[^>]+>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sHtmlText = sHtmlText.Replace("</font>", "");
                //转换文字特效，
                Regex r = new Regex(
                @"<span\b[^<>]*?\bstyle=[^<>]*font-emphasize:[\n\s*\r]*dot[^>]*>[^<>]*</span>",
                    RegexOptions.IgnoreCase);
                //找出所有匹配的着重点span项
                MatchCollection ms = r.Matches(sHtmlText);
                // Only spans with no nested tags match. Each character is wrapped on its own, so
                // "<span style='font-emphasize:dot'>重点</span>" becomes two <b
                // class='fontemphasizedot'> elements, one per character.
                foreach (Match m in ms)
                {
                    string value = m.Value;
                    // Identical spans are all replaced at the first occurrence, so later repeats
                    // fail this test and are skipped.
                    if (sHtmlText.Contains(value))
                    {
                        //转换关键字
                        String doubleByteString = System.Text.RegularExpressions.Regex.Replace(value, "<span[^>]+>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        doubleByteString = doubleByteString.Replace("</span>", "");
                        String newDoubleByteString = "";
                        foreach (char c in doubleByteString.ToCharArray())
                        {
                            newDoubleByteString += "<b class='fontemphasizedot'>" + c + "</b>";
                        }
                        sHtmlText = sHtmlText.Replace(value, newDoubleByteString);
                    }
                }
                //将替换后的html重新写入文件
                System.IO.FileStream fs = new System.IO.FileStream(htmlUrl, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.Default);
                sw.WriteLine(sHtmlText);
                sw.Close();
                fs.Close();
            }
            else
            {
                //如果段落中没有间着重的样式。则只替换font
                //除去font标签
                sHtmlText = System.Text.RegularExpressions.Regex.Replace(sHtmlText, "<font[^>]+>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sHtmlText = sHtmlText.Replace("</font>", "");
            }
            return sHtmlText;
        }

        public static int GetNumberInt(string str)
        {
            int result = 0;
            // Null or empty input returns 0.
            if (str != null && str != string.Empty)
            {
                // 过滤非数字
                str = Regex.Replace(str, @"[^\d.\d]", "");

                // 验证小数是否正确
                if (Regex.IsMatch(str, @"^[+-]?\d*[.]?\d*$"))
                {
                    // int.TryParse rejects a dot and values outside int range, leaving 0: "12.5"
                    // or "99999999999" gives 0, as does a failed pattern check.
                    int.TryParse(str, out result);
                }
            }
            return result;
        }

        #endregion
    }


}

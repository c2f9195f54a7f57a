/*
 * Turns a question's extra parts, such as answer, score, analysis, difficulty and characteristic,
 * into XML elements under a question node, and fills the matching QuestionInfo fields. Each part
 * is held in its own Word file. SplitOther is the entry point: it sends answers of choice-type
 * questions to SplitMultiChoiceAnswer and composite and some other questions to
 * SplitCompositeQuestionAnswer. Every other part is converted to HTML, wrapped in CDATA and saved
 * beside the docx as a .txt file. Choice answers are reduced to their letters, and
 * MultichoicequestionAnswer converts each letter and adds one QuestionAnswer for it. Most problems
 * are recorded as message children with statu -2, and all nodes are created from the shared
 * xmldoc.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using QuaviZa.Common;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;
using System.Linq;

namespace QuaviZa
{
	/// <summary>
	/// Holds only static methods; xmldoc, wApp, paper_id and the JUDGMENT_TRUE_CODE and
	/// JUDGMENT_FALSE_CODE patterns are reached through the Config base, so every call works on
	/// that shared state.
	/// </summary>
	public class RulesOther : Config
    {
        /// <summary>
        /// 选项、答案、提醒
        /// </summary>
		public static void SplitOther(string savePath, string strUrl, string findTxt, XmlElement child_sj, QuestionInfo queinfo, OtherInfo otheri, string txtUrl, string txtTX, string txtXT, string Itype, int optNum = 0)
        {
            // Choice answers take the letter-splitting route; tCode and Itype are lower-cased
            // first, so "Answer" and "MultiChoiceQuestion" both match.
            if (otheri.tCode.ToLower() == "answer" && (Itype.ToLower() == "multichoicequestion" || Itype.ToLower() == "uncertainchoicequestion" || Itype.ToLower() == "choicequestion"))
            {
                SplitMultiChoiceAnswer(savePath, strUrl, findTxt, otheri.tUrl, otheri.tCode, child_sj, queinfo, otheri, txtUrl, txtTX, txtXT,Itype);
            }
            else if (otheri.tCode.ToLower() == "answer" && Itype.ToLower() == "otherquestion" && queinfo.cate == "2")
            { 
                SplitMultiChoiceAnswer(savePath, strUrl, findTxt, otheri.tUrl, otheri.tCode, child_sj, queinfo, otheri, txtUrl, txtTX, txtXT, Itype);
            }
            else if (otheri.tCode.ToLower() == "answer" && Itype.ToLower() == "compositequestion" && queinfo.cate == "12")
            {
                SplitCompositeQuestionAnswer(savePath, strUrl, findTxt, otheri.tUrl, otheri.tCode, child_sj, queinfo, otheri, txtUrl, txtTX, txtXT, Itype, optNum);
            }
            else if (otheri.tCode.ToLower() == "answer" && Itype.ToLower() == "otherquestion" && queinfo.cate == "0")
            {
                SplitCompositeQuestionAnswer(savePath, strUrl, findTxt, otheri.tUrl, otheri.tCode, child_sj, queinfo, otheri, txtUrl, txtTX, txtXT, Itype, optNum);
            }
            else
            {
                // Created before the try so the catch can attach its message, and appended after
                // the catch, so a failed conversion still leaves an element that carries the
                // error.
                XmlElement child_other = xmldoc.CreateElement(otheri.tCode);
                try
                {
                    // The path returned by SaveHtml is read in full as HTML text using the system
                    // default encoding.
                    string docUrl = WordConvertHelper.SaveHtml(strUrl, wApp, findTxt);
                    StreamReader oRead = new StreamReader(docUrl, Encoding.Default);
                    string docStr = oRead.ReadToEnd();
                    oRead.Close();

                    docStr = HtmlFormatHelper.ReplaceFontEmphasizeDot(docStr, docUrl);
                    // The lazy match keeps what lies between the first opening body tag and the
                    // next closing one; if there is none, Body is empty and the later steps still
                    // run with it.
                    Regex rb = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                    string Body = rb.Match(docStr).Groups["body"].Value;
                    string saveDir = savePath + "/";
                    // Image links are pointed at a "<tCode>.files/" folder under the converted
                    // savePath, e.g. tCode score gives ".../score.files/".
                    string imageBaseUrl = UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".files/";
                    Body = HtmlFormatHelper.ReplaceHtmlImageUrl(Body, imageBaseUrl);
                    Body = HtmlFormatHelper.ArtilceClear(Body);
                    // Only answers get special handling; every other part keeps the cleaned HTML
                    // body as its CDATA.
                    if (otheri.tCode.ToLower() == "answer")
                    {
                        if (Itype.ToLower() == "judgmentquestion")
                        {
                            #region 判断题
                            string judgementTxt = "";
                            // XElement.Value joins all text of the body with no paragraph breaks,
                            // so "A" and "B" in two paragraphs read as "AB"; the verdict is taken
                            // from this plain text, not from the HTML.
                            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                            {
                                judgementTxt = doc2.MainDocumentPart.GetXDocument().
                                                        Root.Element(W.body).Value;
                            }
                            // The true markers are tested before the false ones, so text holding
                            // both, such as "正误", becomes "√"; a negated one, such as "不正确",
                            // is false. T and F count only as whole words. Text matching neither
                            // list is kept unchanged in this CDATA.
                            if ((Regex.IsMatch(judgementTxt, JUDGMENT_TRUE_CODE, RegexOptions.IgnoreCase) || judgementTxt.Contains("对") || judgementTxt.Contains("正确") || judgementTxt.Contains("√") || judgementTxt.Contains("正")) && !judgementTxt.Contains("不"))
                            {
                                judgementTxt = "√";
                            }
                            else if (Regex.IsMatch(judgementTxt, JUDGMENT_FALSE_CODE, RegexOptions.IgnoreCase) || judgementTxt.Contains("错") || judgementTxt.Contains("错误") || judgementTxt.Contains("×") || judgementTxt.Contains("负") || judgementTxt.Contains("不对") || judgementTxt.Contains("不正确"))
                            {
                                judgementTxt = "×";
                            }


                            // The verdict, or the unmatched text, is wrapped in a small div so it
                            // has the same shape as HTML answers; url and htm name the part's docx
                            // and htm files.
                            XmlCDataSection judgementAnswer = xmldoc.CreateCDataSection("<div> <p><span>" + judgementTxt + "</span></p> </div>");
                            child_other.AppendChild(judgementAnswer);
                            child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".docx");
                            child_other.SetAttribute("htm", saveDir + otheri.tCode + ".htm");

                            #endregion 判断题
                        }
                        else if (Itype.ToLower() == "singlechoicequestion" || Itype.ToLower() == "cloze" || Itype.ToLower() == "readingcomprehension")
                        {
                            #region 单选题,完形填空,阅读理解
                            string triChoiceTitleTxt = "";
                            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                            {
                                triChoiceTitleTxt = doc2.MainDocumentPart.GetXDocument().
                                                        Root.Element(W.body).Value;
                            }
                            // Every run of characters other than A to Z in either case is removed,
                            // so "答案：B" gives "B" and "a、c" gives "ac"; text without letters gives
                            // an empty span.
                            triChoiceTitleTxt = Regex.Replace(triChoiceTitleTxt.Trim(), @"[^A-Z]+", "", RegexOptions.IgnoreCase);

                            string triChoiceTitle = "<div> <p><span>" + triChoiceTitleTxt + "</span></p> </div>";

                            XmlCDataSection cdata = xmldoc.CreateCDataSection(triChoiceTitle);
                            child_other.AppendChild(cdata);
                            child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".docx");
                            child_other.SetAttribute("htm", saveDir + otheri.tCode + ".htm");

                            #endregion 单选题
                        }
                        else
                        {
                            // Answers of other types keep the full HTML body, as non-answer parts
                            // do.
                            XmlCDataSection cdata = xmldoc.CreateCDataSection(Body);
                            child_other.AppendChild(cdata);
                            child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".docx");
                            child_other.SetAttribute("htm", saveDir + otheri.tCode + ".htm");
                        }
                    }
                    else
                    {
                        XmlCDataSection cdata = xmldoc.CreateCDataSection(Body);
                        child_other.AppendChild(cdata);
                        child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".docx");
                        child_other.SetAttribute("htm", saveDir + otheri.tCode + ".htm");
                    }


                    // The cleaned body is written for every part, answers included, to
                    // "<tCode>.txt" in savePath, replacing any earlier file; the analysis and
                    // answer entries below store paths to these files.
                    FileStream Fs = new FileStream(saveDir + otheri.tCode + ".txt", FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(Fs);
                    //开始写入
                    sw.WriteLine(Body);
                    //清空缓冲区
                    sw.Close();
                    //关闭流
                    Fs.Close();

                    // The cases match tCode exactly and case-sensitively, unlike the lower-cased
                    // tests above; a part with any other name sets no QuestionInfo field.
                    switch (otheri.tCode)
                    {
                        case "score":
                            // The score is stored as the raw body text, with no trimming or number
                            // check.
                            string scoreTxt = "";
                            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                            {
                                scoreTxt = doc2.MainDocumentPart.GetXDocument().
                                    Root.Element(W.body).Value;
                            }
                            queinfo.score = scoreTxt;
                            break;
                        case "analysis":
                            // The analysis field stores a path, not text: paper_id, txtUrl, "/"
                            // and the file name written above.
                            queinfo.analysis = paper_id + txtUrl + "/" + otheri.tCode + ".txt";
                            break;
                        case "difficulty":
                            string difficultyTxt = "";
                            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                            {
                                difficultyTxt = doc2.MainDocumentPart.GetXDocument().
                                    Root.Element(W.body).Value;
                                // Everything but digits and the decimal point is removed, so
                                // "难度0.6" becomes "0.6" and "3-4" becomes "34". Text with no
                                // digits gives an empty difficulty.
                                difficultyTxt = Regex.Replace(difficultyTxt, @"[^0-9.]+", "").Trim('.');
                            }
                            queinfo.difficulty = difficultyTxt;
                            break;
                        case "answer":
                            // The answer list is replaced, not extended, and holds one
                            // QuestionAnswer whose txtUrl names the .txt file written above;
                            // con_prior is always "2".
                            ArrayList alistAnswer = new ArrayList();
                            QuestionAnswer qa = new QuestionAnswer();
                            qa.con_prior = "2";
                            qa.txtUrl = paper_id + txtUrl + "/" + otheri.tCode + ".txt";
                            // Only these five types get txtContent; for any other type the entry
                            // carries just the file path.
                            if (Itype.ToLower() == "singlechoicequestion" || Itype.ToLower() == "cloze" || Itype.ToLower() == "readingcomprehension" || Itype.ToLower() == "judgmentquestion" ||
                                Itype.ToLower() == "choicewordcompletion")
                            {
                                String cloze_singlechoiceTitleTxt = "";
                                using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                                {
                                    cloze_singlechoiceTitleTxt = doc2.MainDocumentPart.GetXDocument().
                                                            Root.Element(W.body).Value;
                                }
                                // Uses the same true and false lists as the CDATA branch, but here
                                // text matching neither list is flagged and then stored as "×".
                                if (Itype.ToLower() == "judgmentquestion")
                                {
                                    if ((Regex.IsMatch(cloze_singlechoiceTitleTxt, JUDGMENT_TRUE_CODE, RegexOptions.IgnoreCase) || cloze_singlechoiceTitleTxt.Contains("对") || cloze_singlechoiceTitleTxt.Contains("正确") || cloze_singlechoiceTitleTxt.Contains("√") || cloze_singlechoiceTitleTxt.Contains("正")) && !cloze_singlechoiceTitleTxt.Contains("不"))
                                    {
                                        cloze_singlechoiceTitleTxt = "√";
                                    }
                                    else if (Regex.IsMatch(cloze_singlechoiceTitleTxt, JUDGMENT_FALSE_CODE, RegexOptions.IgnoreCase) || cloze_singlechoiceTitleTxt.Contains("错") || cloze_singlechoiceTitleTxt.Contains("错误") || cloze_singlechoiceTitleTxt.Contains("×") || cloze_singlechoiceTitleTxt.Contains("负") || cloze_singlechoiceTitleTxt.Contains("不对") || cloze_singlechoiceTitleTxt.Contains("不正确"))
                                    {
                                        cloze_singlechoiceTitleTxt = "×";
                                    }
                                    else
                                    {
                                        // Blank text is reported as a missing answer and any other
                                        // unrecognised text as not matching the format; either way
                                        // txtContent becomes "×".
                                        if(cloze_singlechoiceTitleTxt.Trim() == "")
                                        {
                                            XmlElement childmsg = xmldoc.CreateElement("message");
                                            childmsg.SetAttribute("statu", "-2");
                                            childmsg.InnerText = "答案缺失";
                                            child_other.AppendChild(childmsg);
                                        }
                                        else
                                        {
                                            XmlElement childmsg = xmldoc.CreateElement("message");
                                            childmsg.SetAttribute("statu", "-2");
                                            childmsg.InnerText = "答案与规范不符";
                                            child_other.AppendChild(childmsg);
                                        }
                                       
                                        cloze_singlechoiceTitleTxt = "×";
                                    }
                                }
                                else
                                {
                                    // Every type gets the same missing-answer text here, and
                                    // txtContent keeps the untrimmed blank text.
                                    if(cloze_singlechoiceTitleTxt.Trim() == "")
                                    {
                                        XmlElement childmsg = xmldoc.CreateElement("message");
                                        childmsg.SetAttribute("statu", "-2");
                                        if (Itype.ToLower() == "cloze")
                                        {
                                            childmsg.InnerText = "答案缺失";
                                        }
                                        else if (Itype.ToLower() == "readingcomprehension")
                                        {
                                            childmsg.InnerText = "答案缺失";
                                        }
                                        else if (Itype.ToLower() == "choicewordcompletion")
                                        {
                                            childmsg.InnerText = "答案缺失";
                                        }
                                        else
                                        {
                                            childmsg.InnerText = "答案缺失";
                                        }
                                        child_other.AppendChild(childmsg);
                                      }
                                    else
                                    {
                                        // Keeps letters only, as in the CDATA branch; text with no
                                        // letters, such as "略", is flagged as not matching the
                                        // format and stored as an empty string.
                                        cloze_singlechoiceTitleTxt = Regex.Replace(cloze_singlechoiceTitleTxt.Trim(), @"[^A-Z]+", "", RegexOptions.IgnoreCase);
                                        if (cloze_singlechoiceTitleTxt == "")
                                        {
                                            XmlElement childmsg = xmldoc.CreateElement("message");
                                            childmsg.SetAttribute("statu", "-2");
                                            childmsg.InnerText = "答案与规范不符";
                                            child_other.AppendChild(childmsg);
                                        }
                                        else
                                        {
                                            // Only single choice is limited to one letter: "AB"
                                            // adds the message but is still stored as "AB", while
                                            // cloze and reading comprehension keep all their
                                            // letters, e.g. "ACBD".
                                            if (Itype.ToLower() == "singlechoicequestion")
                                            {
                                                char[] cloze_singlechoiceSp = cloze_singlechoiceTitleTxt.ToCharArray();
                                                if (cloze_singlechoiceSp.Count() != 1)
                                                {
                                                    XmlElement childmsg = xmldoc.CreateElement("message");
                                                    childmsg.SetAttribute("statu", "-2");
                                                    childmsg.InnerText = "单选题答案超过1个";
                                                    child_other.AppendChild(childmsg);
                                                }
                                            }
                                        }
                                    }
                                }
                                
                                qa.txtContent = cloze_singlechoiceTitleTxt;
                            }
                            alistAnswer.Add(qa);
                            queinfo.alistAnswer = alistAnswer;
                            break;
                        case "characteristic":
                            string characteristicTxt = "";
                            // The characteristic, like the score, is stored as the raw body text.
                            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(otheri.tUrl, false))
                            {
                                characteristicTxt = doc2.MainDocumentPart.GetXDocument().
                                    Root.Element(W.body).Value;
                            }
                            queinfo.characteristic = characteristicTxt;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failure in conversion, file writing or field filling is reported in the
                    // part's element with the part name and the exception message; anything
                    // already appended to the element stays.
                    XmlElement childmessage = xmldoc.CreateElement("message");
                    childmessage.SetAttribute("statu", "-2");
                    childmessage.InnerText = "【" + otheri.tCode + "】文件转换失败。参考原因：" + e.Message;
                    child_other.AppendChild(childmessage);
                }
                child_sj.AppendChild(child_other);
            }
        }

        /// <summary>
        /// Splits a choice answer into letters and appends one element per letter to child_sj.
        /// document is the answer docx read for text, while strUrl and findTxt are used only when
        /// there is a single letter. queinfo.alistAnswer is replaced, and for uncertain, choice and
        /// other questions cate is set from the letter count.
        /// </summary>
        public static void SplitMultiChoiceAnswer(string savePath, string strUrl, string findTxt, string document, string tCode, XmlElement child_sj, QuestionInfo queinfo, OtherInfo otheri, string txtUrl, string txtTX, string txtXT,string Itype)
        {
            string answerTxt = "";
            
            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(document, false))
            {
                answerTxt = doc2.MainDocumentPart.GetXDocument().
                                        Root.Element(W.body).Value;
            }
            // Removes each 答案 label followed by a half- or full-width point or colon, then every
            // run of non-letters, so "答案：A C D" becomes "ACD".
            string multichoiceTitleTxt = Regex.Replace(answerTxt, @"答案{1,4}[.|．|:|：]", "", RegexOptions.IgnoreCase);
            multichoiceTitleTxt = Regex.Replace(multichoiceTitleTxt.Trim(), @"[^A-Z]+", "", RegexOptions.IgnoreCase);
            // No letters left counts as a missing answer: the element holds only the message, and
            // queinfo is left unchanged.
            if (multichoiceTitleTxt == "")
            {
                XmlElement childother = xmldoc.CreateElement(tCode);
                XmlElement childmsg = xmldoc.CreateElement("message");
                childmsg.SetAttribute("statu", "-2");
                childmsg.InnerText = "答案缺失";
                childother.AppendChild(childmsg);
                child_sj.AppendChild(childother);
            }
            else
            {
                char[] multichoiceSp = multichoiceTitleTxt.ToCharArray();
                // A single letter keeps the original docx and findTxt with an empty suffix, so the
                // files are "<tCode>.htm" and "<tCode>.txt"; cate becomes "1" for the listed
                // types.
                if (multichoiceSp.Count() == 1)
                {
                    XmlElement childother = xmldoc.CreateElement(tCode);
                    ArrayList alistAnswer = new ArrayList();
                    MultichoicequestionAnswer(savePath, strUrl, findTxt, childother, otheri, "", multichoiceTitleTxt, ref alistAnswer, txtUrl, txtTX, txtXT);
                    queinfo.alistAnswer = alistAnswer;
                    if (Itype.ToLower() == "uncertainchoicequestion" || Itype.ToLower() == "choicequestion" || Itype.ToLower() == "otherquestion")
                    {
                        queinfo.cate = "1";
                    }
                    child_sj.AppendChild(childother);
                }
                else if (multichoiceSp.Count() > 20)
                {
                    XmlElement childother = xmldoc.CreateElement(tCode);
                    XmlElement childmsg = xmldoc.CreateElement("message");
                    childmsg.SetAttribute("statu", "-2");
                    childmsg.InnerText = "答案个数超过20，可能不是答案，请检查";
                    childother.AppendChild(childmsg);
                    child_sj.AppendChild(childother);
                }
                else
                {
                    // Each letter gets its own one-letter docx, numbered from 1 and converted
                    // separately: with tCode answer, "ACD" gives answer1.docx to answer3.docx and
                    // three answer elements in that order. Repeated letters are not merged, so
                    // "AA" gives two entries.
                    int counti = 1;
                    ArrayList alistAnswer = new ArrayList();
                    foreach (char item in multichoiceSp)
                    {
                       
                        XmlElement childother = xmldoc.CreateElement(tCode);
                        OpenXmlHelper.CreateWordDoc(savePath + "/" + tCode + counti.ToString() + ".docx", item.ToString());
                        MultichoicequestionAnswer(savePath, savePath + "/" + tCode + counti.ToString() + ".docx", "", childother, otheri, counti.ToString(), item.ToString(), ref alistAnswer, txtUrl, txtTX, txtXT);
                        child_sj.AppendChild(childother);
                        counti++;
                    }
                    // A letter whose conversion failed has an element with its message but no list
                    // entry, so the list can be shorter than the letter count.
                    alistAnswer.Sort(new AscQuestionAnswer());
                    queinfo.alistAnswer = alistAnswer;
                    if (Itype.ToLower() == "uncertainchoicequestion" || Itype.ToLower() == "choicequestion" || Itype.ToLower() == "otherquestion")
                    {
                        queinfo.cate = "2";
                    }
                    // The whole answer docx is also converted and saved as answer.txt, with images
                    // under answer.files/; this name is fixed rather than taken from tCode, and
                    // its path is not added to the answer list.
                    string docUrl = WordConvertHelper.SaveHtml(document, wApp, @"<[" + otheri.tMark + "]{1,4}[.|．|:|：]");
                    StreamReader oRead = new StreamReader(docUrl, Encoding.Default);
                    string docStr = oRead.ReadToEnd();
                    oRead.Close();
                    Regex rb = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                    string Body = rb.Match(docStr).Groups["body"].Value;
                    string saveDir = savePath + "/";
                    string imageBaseUrl = UrlReplace.UrlConvert(saveDir) + "answer.files/";
                    Body = HtmlFormatHelper.ReplaceHtmlImageUrl(Body, imageBaseUrl);
                    Body = HtmlFormatHelper.ArtilceClear(Body);

                    // Non-breaking space entities are removed before saving.
                    Body = HtmlFormatHelper.RegexReplace(Body, "&nbsp;", "");

                    FileStream Fs = new FileStream(saveDir + "answer.txt", FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(Fs);

                    sw.WriteLine(Body);

                    sw.Close();

                    Fs.Close();
                }
            }
        }

        /// <summary>
        /// Converts one answer file to cleaned HTML, stores it as CDATA in child_other and in
        /// "&lt;tCode&gt;&lt;counti&gt;.txt", and adds a QuestionAnswer whose txtContent is
        /// strAnswer. counti is only a name suffix: empty for a single answer, and "1", "2" and so
        /// on for each letter.
        /// </summary>
        public static void MultichoicequestionAnswer(string savePath, string strUrl, string findTxt, XmlElement child_other, OtherInfo otheri, string counti, string strAnswer, ref ArrayList alistAnswer,string txtUrl,string txtTX,string txtXT)
        {
            try
            {

                // strAnswer must contain letters only; any other character adds a format message
                // and returns before any file is written or any entry is added. Both callers here
                // pass letters only, and an empty string also passes.
                Match m = new Regex("[^A-Z]+", RegexOptions.IgnoreCase).Match(strAnswer);
                if (m.Success)
                {
                    XmlElement childmsg = xmldoc.CreateElement("message");
                    childmsg.SetAttribute("statu", "-2");
                    childmsg.InnerText = "答案与规范不符";
                    child_other.AppendChild(childmsg);
                    return;
                }
                string docUrl = WordConvertHelper.SaveHtml(strUrl, wApp, findTxt);
                StreamReader oRead = new StreamReader(docUrl, Encoding.Default);
                string docStr = oRead.ReadToEnd();
                oRead.Close();
                Regex rb = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                string Body = rb.Match(docStr).Groups["body"].Value;
                string saveDir = savePath + "/";
                // Folder and file names include counti, so letter 2 with tCode answer uses
                // "answer2.files/", "answer2.htm" and "answer2.txt".
                string imageBaseUrl = UrlReplace.UrlConvert(saveDir) + otheri.tCode + counti + ".files/";
                Body = HtmlFormatHelper.ReplaceHtmlImageUrl(Body, imageBaseUrl);
                Body = HtmlFormatHelper.ArtilceClear(Body);

                Body = HtmlFormatHelper.RegexReplace(Body, "&nbsp;", "");

                XmlCDataSection xchild_other = xmldoc.CreateCDataSection(Body);
                child_other.AppendChild(xchild_other);
                child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + counti + ".docx");
                child_other.SetAttribute("htm", saveDir + otheri.tCode + counti + ".htm");

                FileStream Fs = new FileStream(saveDir + otheri.tCode + counti + ".txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(Fs);
           
             
                sw.WriteLine(Body);

     
                sw.Close();
 
                Fs.Close();

                // The entry is added last, so only a fully converted letter reaches the list.
                QuestionAnswer qa=new QuestionAnswer();
                qa.con_prior = "2";
                qa.txtUrl = paper_id+txtUrl+"/"+otheri.tCode + counti+".txt";
                qa.txtContent = strAnswer;
                alistAnswer.Add(qa);
            }
            catch (Exception e)
            {
                // The error names the suffixed part, e.g. "【answer2】", and alistAnswer is left
                // unchanged.
                XmlElement childmessage = xmldoc.CreateElement("message");
                childmessage.SetAttribute("statu", "-2");
                childmessage.InnerText = "【" + otheri.tCode +counti+ "】文件转换失败。参考原因：" + e.Message;
                child_other.AppendChild(childmessage);
            }
        }


        /// <summary>
        /// Picks the question's type from its answer and records it in both queinfo.cate and the
        /// type attribute of child_sj. With optNum above zero the answer is handled as choice
        /// letters, as in SplitMultiChoiceAnswer, but cate and type are set on every branch.
        /// Otherwise a short true or false answer makes a judgment question, and anything else
        /// makes an answer question.
        /// </summary>
        public static void SplitCompositeQuestionAnswer(string savePath, string strUrl, string findTxt, string document, string tCode, XmlElement child_sj, QuestionInfo queinfo, OtherInfo otheri, string txtUrl, string txtTX, string txtXT, string Itype, int optNum)
        {
            string answerTxt = "";
            int drawingCount = 0;
            using (WordprocessingDocument doc2 = WordprocessingDocument.Open(document, false))
            {
                answerTxt = doc2.MainDocumentPart.GetXDocument().
                                        Root.Element(W.body).Value;
                // Drawing elements are counted so that an answer made only of a picture is not
                // reported as missing below.
                drawingCount = doc2.MainDocumentPart.GetXDocument().Descendants(W.drawing).ToList().Count;

            }
            if (optNum > 0)
            {
                string answerTxt2 = Regex.Replace(answerTxt, @"答案{1,4}[.|．|:|：]", "", RegexOptions.IgnoreCase);
                string multichoiceTitleTxt = Regex.Replace(answerTxt2.Trim(), @"[^A-Z]+", "", RegexOptions.IgnoreCase);

                // No letters: the answer is flagged but still typed singlechoicequestion with cate
                // "1".
                if (multichoiceTitleTxt == "")
                {
                    XmlElement childother = xmldoc.CreateElement(tCode);
                    XmlElement childmsg = xmldoc.CreateElement("message");
                    childmsg.SetAttribute("statu", "-2");
                    childmsg.InnerText = "识别题型可能为选择题型，但未识别到答案，请检查";
                    childother.AppendChild(childmsg);
                    child_sj.AppendChild(childother);
                    queinfo.cate = "1";
                    child_sj.SetAttribute("type", "singlechoicequestion");
                }
                else
                {
                    char[] multichoiceSp = multichoiceTitleTxt.ToCharArray();
                    if (multichoiceSp.Count() == 1)
                    {
                        XmlElement childother = xmldoc.CreateElement(tCode);
                        ArrayList alistAnswer = new ArrayList();
                        MultichoicequestionAnswer(savePath, strUrl, findTxt, childother, otheri, "", multichoiceTitleTxt, ref alistAnswer, txtUrl, txtTX, txtXT);
                        queinfo.alistAnswer = alistAnswer;
                        child_sj.AppendChild(childother);
                        queinfo.cate = "1";
                        child_sj.SetAttribute("type", "singlechoicequestion");
                    }
                    else if (multichoiceSp.Count() > 20)
                    {
                        XmlElement childother = xmldoc.CreateElement(tCode);
                        XmlElement childmsg = xmldoc.CreateElement("message");
                        childmsg.SetAttribute("statu", "-2");
                        childmsg.InnerText = "识别题型可能为选择题型，但答案个数超过20，请检查";
                        childother.AppendChild(childmsg);
                        child_sj.AppendChild(childother);
                        queinfo.cate = "1";
                        child_sj.SetAttribute("type", "multichoicequestion");
                    }
                    else
                    {
                        // From 2 to 20 letters there is one element and one file per letter, then
                        // cate "2" and type multichoicequestion, and the whole answer is saved as
                        // answer.txt.
                        int counti = 1;
                        ArrayList alistAnswer = new ArrayList();
                        foreach (char item in multichoiceSp)
                        {

                            XmlElement childother = xmldoc.CreateElement(tCode);
                            OpenXmlHelper.CreateWordDoc(savePath + "/" + tCode + counti.ToString() + ".docx", item.ToString());
                            MultichoicequestionAnswer(savePath, savePath + "/" + tCode + counti.ToString() + ".docx", "", childother, otheri, counti.ToString(), item.ToString(), ref alistAnswer, txtUrl, txtTX, txtXT);
                            child_sj.AppendChild(childother);
                            counti++;
                        }
                        alistAnswer.Sort(new AscQuestionAnswer());
                        queinfo.alistAnswer = alistAnswer;
                        queinfo.cate = "2";
                        child_sj.SetAttribute("type", "multichoicequestion");
                        string docUrl = WordConvertHelper.SaveHtml(document, wApp, @"<[" + otheri.tMark + "]{1,4}[.|．|:|：]");
                        StreamReader oRead = new StreamReader(docUrl, Encoding.Default);
                        string docStr = oRead.ReadToEnd();
                        oRead.Close();
                        Regex rb = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                        string Body = rb.Match(docStr).Groups["body"].Value;
                        string saveDir = savePath + "/";
                        string imageBaseUrl = UrlReplace.UrlConvert(saveDir) + "answer.files/";
                        Body = HtmlFormatHelper.ReplaceHtmlImageUrl(Body, imageBaseUrl);
                        Body = HtmlFormatHelper.ArtilceClear(Body);

                        Body = HtmlFormatHelper.RegexReplace(Body, "&nbsp;", "");

                        FileStream Fs = new FileStream(saveDir + "answer.txt", FileMode.Create, FileAccess.Write);
                        StreamWriter sw = new StreamWriter(Fs);

                        sw.WriteLine(Body);

                        sw.Close();

                        Fs.Close();
                    }
                }
            }
            else
            {
                // On this route the element name is always "answer", while the file names below
                // use otheri.tCode.
                XmlElement child_other = xmldoc.CreateElement("answer");
                // Only the label is removed here; letters and other text stay.
                string multichoiceTitleTxt = Regex.Replace(answerTxt, @"答案{1,4}[.|．|:|：]", "", RegexOptions.IgnoreCase);

                // A judgment answer is recognised only when the remaining text has at most two
                // characters, whitespace included. "对" and "正确" give "√"; "不对" fails the first
                // test because of "不" and gives "×"; "不正确" has three characters and becomes an
                // answer question.
                if (multichoiceTitleTxt.Length <= 2 && (Regex.IsMatch(multichoiceTitleTxt, JUDGMENT_TRUE_CODE, RegexOptions.IgnoreCase) || multichoiceTitleTxt.Contains("对") || multichoiceTitleTxt.Contains("正确") || multichoiceTitleTxt.Contains("√") || multichoiceTitleTxt.Contains("正")) && !multichoiceTitleTxt.Contains("不"))
                {
                    multichoiceTitleTxt = "√";
                    queinfo.cate = "5";
                    child_sj.SetAttribute("type", "judgmentquestion");
                }
                else if (multichoiceTitleTxt.Length <= 2 && (Regex.IsMatch(multichoiceTitleTxt, JUDGMENT_FALSE_CODE, RegexOptions.IgnoreCase) || multichoiceTitleTxt.Contains("错") || multichoiceTitleTxt.Contains("错误") || multichoiceTitleTxt.Contains("×") || multichoiceTitleTxt.Contains("负") || multichoiceTitleTxt.Contains("不对") || multichoiceTitleTxt.Contains("不正确")))
                {
                    multichoiceTitleTxt = "×";
                    queinfo.cate = "5";
                    child_sj.SetAttribute("type", "judgmentquestion");
                }
                else
                {
                    // Everything else is an answer question; a blank answer is flagged as missing
                    // only when the docx has no drawings.
                    queinfo.cate = "3";
                    child_sj.SetAttribute("type", "answerquestion");
                    if(multichoiceTitleTxt.Trim() == "")
                    {
                        if (drawingCount == 0)
                        {
                            XmlElement childmsg = xmldoc.CreateElement("message");
                            childmsg.SetAttribute("statu", "-2");
                            childmsg.InnerText = "答案缺失";
                            child_other.AppendChild(childmsg);
                        }
                    }
                }

                // The full HTML is saved to "<tCode>.txt", while the CDATA below holds only the
                // plain answer text in a div.
                string docUrl = WordConvertHelper.SaveHtml(strUrl, wApp, findTxt);
                StreamReader oRead = new StreamReader(docUrl, Encoding.Default);
                string docStr = oRead.ReadToEnd();
                oRead.Close();

                docStr = HtmlFormatHelper.ReplaceFontEmphasizeDot(docStr, docUrl);
                Regex rb = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                string Body = rb.Match(docStr).Groups["body"].Value;
                string saveDir = savePath + "/";
                string imageBaseUrl = UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".files/";
                Body = HtmlFormatHelper.ReplaceHtmlImageUrl(Body, imageBaseUrl);
                Body = HtmlFormatHelper.ArtilceClear(Body);
                FileStream Fs = new FileStream(saveDir + otheri.tCode + ".txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(Fs);
                sw.WriteLine(Body);
                sw.Close();
                Fs.Close();

                XmlCDataSection xchild_other = xmldoc.CreateCDataSection("<div> <p><span>" + multichoiceTitleTxt + "</span></p> </div>");
                child_other.AppendChild(xchild_other);
                child_other.SetAttribute("url", UrlReplace.UrlConvert(saveDir) + otheri.tCode + ".docx");
                child_other.SetAttribute("htm", saveDir + otheri.tCode + ".htm");

                ArrayList alistAnswer = new ArrayList();
                QuestionAnswer qa = new QuestionAnswer();
                qa.con_prior = "2";
                qa.txtUrl = paper_id + txtUrl + "/" + otheri.tCode + ".txt";
                // txtContent is set only for judgment answers ("√" or "×"); answer questions carry
                // just the file path.
                if (queinfo.cate == "5")
                {
                    qa.txtContent = multichoiceTitleTxt;
                }

                alistAnswer.Add(qa);
                queinfo.alistAnswer = alistAnswer;
                // Appended only after every step above has run, because this method catches no
                // exceptions.
                child_sj.AppendChild(child_other);
            }
        }
    }
}

/*
 * Splits a Word question document into a stem part and one part per answer option, converts each
 * option part to HTML, and records the results under the question's XML node. SplitOption finds
 * option markers among the top-level body elements with the OPTION_CODE pattern. It slices the
 * source between markers with DocumentBuilder, sends the stem to RulesTitle and sends each slice
 * to SplitOptionContent, which adds an element named after the option letter and a QuestionOption
 * to alistOption. When several options share one paragraph, Distinguish detects it,
 * DistinguishOption rewrites that file so each option starts its own paragraph, and
 * DistinguishSplitOption slices the rewritten file the same way. DistinguishA is a looser check
 * for at least one option letter in a first paragraph. Results go both to files under savePath and
 * to elements created from the shared xmldoc, so the order of calls fixes the order of nodes in
 * the XML.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;
using QuaviZa.Common;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;

namespace QuaviZa
{
    /// <summary>
    /// Inherits from Config and holds only static methods; OPTION_CODE and xmldoc are used
    /// unqualified throughout, and Config.wApp and Config.IsOffice are read explicitly.
    /// </summary>
    public class RulesOption : Config
    {
        /// <summary>
        /// 拆解选项标签
        /// </summary>
        /// <param name="document">文件地址</param>
        /// <param name="findTxt">查找文本</param>
        public static int SplitOption(string savePath, string document, string findTxt, SubjectInfo si, ref ArrayList alistOption, ref string qsavepath, ref string txtUrl, string alias_code)
        {
            // One OtherInfo per top-level body element whose text matches OPTION_CODE, kept in
            // document order; every option slice below runs from one entry's element up to the
            // next entry's element, so that order must hold.
            ArrayList array_sourcePoints = new ArrayList();
            // Number of top-level body children, paragraphs, tables and any trailing
            // section-properties element alike; it is the end bound for the last option slice and
            // for whole-document copies.
            int all_count = 0;
            IEnumerable<XElement> bodyElements;

            using (WordprocessingDocument doc = WordprocessingDocument.Open(document, false))
            {
                // GetXDocument keeps the parsed XML in memory, so bodyElements can still be
                // enumerated below, after the package is closed.
                var xDoc = doc.MainDocumentPart.GetXDocument();
                bodyElements =
                    xDoc
                    .Root.Element(W.body)
                    .Elements();
                all_count = bodyElements.Count();
            }
            //处理
            if (all_count > 0)
            {
                // tCount is 1-based: the element at DocumentBuilder index k gets tCount k + 1,
                // which is why every slice below starts at tCount - 1.
                int tCount = 1;//p
                foreach (var item in bodyElements)
                {
                    string docTxt = item.Value.Trim();
                    // The pattern is tested once against the element's whole trimmed text, so at
                    // most one marker per body element is recorded here; options that share a
                    // paragraph are only separated later through Distinguish and
                    // DistinguishOption.
                    Match m_OptionCode = new Regex(OPTION_CODE, RegexOptions.IgnoreCase).Match(docTxt);

                    if (m_OptionCode.Success)
                    {
                        OtherInfo otf = new OtherInfo();
                        otf.tCount = tCount;
                        // Keeps only the letters of the match, for example a match of "B．" gives
                        // "B"; with IgnoreCase a lowercase letter is kept as lowercase. This
                        // letter names the option's .docx, .txt and XML element.
                        otf.tCode = Regex.Replace(m_OptionCode.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                        otf.tMark = m_OptionCode.Value;
                        otf.tXTCode = si.tCode;

                        array_sourcePoints.Add(otf);
                    }
                    tCount++;
                }
            }
            //兼容判断
            if (si.tTopic.ToLower() == "otherquestion" && array_sourcePoints.Count < 2)   //缺少选项的情况
            {
                // Reached for otherquestion items with zero or one marker: the whole document
                // becomes title.docx and is split as a stem only. No options element is added, and
                // a single marker shows up only in the returned count.
                XmlElement child_subject = si.tXml;     //什么原题

                XmlElement child_title = xmldoc.CreateElement("title");
                child_subject.AppendChild(child_title);

                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                int start = 0;
                int count = all_count;
                List<Source> sources = new List<Source>
                {
                    new Source(new WmlDocument(document), start, count, true),
                };
                DocumentBuilder.BuildDocument(sources, savePath + "/title.docx");
                string fpath = savePath + "/title.docx";
                // The path passed to SplitTitleContent is "/tPath/tCode" without tEnCode, the same
                // form used for topics outside the reading, composite and word-completion group.
                RulesTitle.SplitTitleContent(savePath, fpath, findTxt, child_title, ref qsavepath, ref txtUrl, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark);
            }
            else
            {
                // At least one marker exists: the stem is the elements before the first marker,
                // and the options are handled marker by marker in the loop below.
                if (array_sourcePoints.Count > 0)
                {

                    XmlElement child_subject = si.tXml;     //什么原题
                    XmlElement child_title = xmldoc.CreateElement("title");
                    // Cloze questions get a title element that is never attached to the XML. Only
                    // title.docx is written, not converted; only the options appear in the output.
                    if (si.tTopic.ToLower() != "cloze")
                    {
                        child_subject.AppendChild(child_title);
                    }

                    // Appended after the title, so in the XML the options element follows the
                    // title for non-cloze topics.
                    XmlElement child_options = xmldoc.CreateElement("options");
                    child_subject.AppendChild(child_options);

                    #region 单个optionst题出处理
                    // Three cases per marker: the first also writes the stem and may handle the
                    // whole option block at once, the last runs to the end of the body, and any
                    // other runs up to the next marker.
                    for (int i = 0; i < array_sourcePoints.Count; i++)
                    {
                        OtherInfo optInfo = array_sourcePoints[i] as OtherInfo;

                        if (i == 0)
                        {
                            if (!Directory.Exists(savePath))
                            {
                                Directory.CreateDirectory(savePath);
                            }
                            int start = 0;
                            // Covers only the elements before the first marker: a first marker at
                            // tCount 5 gives start 0 and count 4, so DocumentBuilder indexes 0 to
                            // 3.
                            int count = optInfo.tCount - 1;
                            List<Source> sources = new List<Source>
                            {
                                new Source(new WmlDocument(document), start, count, true),
                            };
                            DocumentBuilder.BuildDocument(sources, savePath + "/title.docx");
                            string fpath = savePath + "/title.docx";

                            //新增判断，完形-4选项
                            if (si.tTopic.ToLower() == "cloze")
                            {
                                // For cloze the ref outputs are set here directly, qsavepath to
                                // the folder with a trailing slash and txtUrl to an empty string.
                                qsavepath = savePath + "/";
                                txtUrl = "";
                                // Only with two or three markers is the stem slice also probed for
                                // options; with one marker, or with four or more, this block is
                                // skipped and the stem is not searched.
                                if (array_sourcePoints.Count <= 3 && array_sourcePoints.Count > 1)
                                {
                                    if (!Directory.Exists(savePath + "/options"))
                                    {
                                        Directory.CreateDirectory(savePath + "/options");
                                    }
                                    // A.docx and Distinguish.docx are two copies of the same stem
                                    // slice; DistinguishOption may rewrite Distinguish.docx in
                                    // place, while A.docx keeps the original layout for the
                                    // fallback below.
                                    DocumentBuilder.BuildDocument(sources, savePath + "/options/A.docx");
                                    fpath = savePath + "/options/A.docx";
                                    DocumentBuilder.BuildDocument(sources, savePath + "/options/Distinguish.docx");
                                    string myPath = savePath + "/options/Distinguish.docx";
                                    // True when the first paragraph of the stem slice yields two
                                    // or more letter markers, meaning several options share that
                                    // paragraph.
                                    if (Distinguish(myPath))    //判断是否需要处理选项
                                    {
                                        DistinguishOption(myPath);
                                        //执行二次分割选项
                                        DistinguishSplitOption(savePath + "/options/", myPath, child_options, si.tCnCode, si.tMark, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", ref alistOption, alias_code, si.tPath);
                                    }
                                    else
                                    {
                                        //兼容处理，如果题干的第一个序号是A则判断为选项的处理，否则换做题干的处理。
                                        if (DistinguishA(fpath))
                                        {
                                            // Fallback when the stem's first paragraph holds at
                                            // least one letter marker but fewer than two: the
                                            // whole stem slice, already saved as A.docx, is
                                            // converted as option "A". The pattern handed to
                                            // SaveHtml expects a parenthesised number before the
                                            // letter, unlike the "<"-prefixed pattern used for the
                                            // other slices.
                                            SplitOptionContent(savePath + "/options/", fpath, "[\\(|（][0-9]{1,3}[\\)|）][.|．|、|。]*[a-zA-Z][.|．|、|。]", child_options, "A", "/" + si.tEnCode + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, "cloze", ref alistOption, alias_code, si.tPath);
                                        }
                                    }
                                }

                            }
                            else if (si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion" || si.tTopic.ToLower() == "choicewordcompletion")
                            {
                                // Stem path for these topics includes tEnCode,
                                // "/tPath/tEnCode/tCode", matching the option paths built for
                                // cloze, reading and composite items below.
                                RulesTitle.SplitTitleContent(savePath, fpath, findTxt, child_title, ref qsavepath, ref txtUrl, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode, si.tCnCode, si.tMark);
                            }
                            else
                            {
                                RulesTitle.SplitTitleContent(savePath, fpath, findTxt, child_title, ref qsavepath, ref txtUrl, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark);
                            }

                            // With four or more markers the first option is a plain slice from the
                            // first marker's element up to the second marker's element, with no
                            // shared-paragraph probe.
                            if (array_sourcePoints.Count >= 4)   //处理4选项的情况
                            {
                                // Index i + 1 exists because at least four markers were found.
                                OtherInfo nt_optInfo = array_sourcePoints[i + 1] as OtherInfo;

                                if (!Directory.Exists(savePath + "/options"))
                                {
                                    Directory.CreateDirectory(savePath + "/options");
                                }
                                int ctt_start = optInfo.tCount - 1;
                                // Markers at tCount 5 and 7 give start 4 and count 2, so the slice
                                // holds elements 4 and 5 and stops before the second marker.
                                int ctt_count = nt_optInfo.tCount - optInfo.tCount;
                                List<Source> ctt_sources = new List<Source>
                                {
                                    new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                                };
                                DocumentBuilder.BuildDocument(ctt_sources, savePath + "/options/" + optInfo.tCode + ".docx");
                                // tUrl records where this option's slice was written;
                                // SplitOptionContent converts that file.
                                optInfo.tUrl = savePath + "/options/" + optInfo.tCode + ".docx";

                                //根据标题类型执行选项的分割过程。
                                if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion")
                                {
                                    // Cloze, reading and composite items pass their topic as Itype
                                    // and an option path with tEnCode; the other topics pass
                                    // tEnCode as Itype and a path without it. Itype is read only
                                    // in SplitOptionContent's error handler.
                                    SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tTopic, ref alistOption, alias_code, si.tPath);
                                }
                                else
                                {
                                    SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tEnCode, ref alistOption, alias_code, si.tPath);
                                }
                            }
                            else
                            {
                                // With one to three markers, everything from the first marker to
                                // the end of the body is first tested as one block in which
                                // options might share paragraphs.
                                if (array_sourcePoints.Count >= 1)   //处理3.2选项的情况
                                {
                                    if (!Directory.Exists(savePath + "/options"))
                                    {
                                        Directory.CreateDirectory(savePath + "/options");
                                    }
                                    int cttt_start = optInfo.tCount - 1;
                                    // With all_count 10 and the first marker at tCount 6, start is
                                    // 5 and count is 5, covering elements 5 to 9.
                                    int cttt_count = all_count - cttt_start;

                                    List<Source> cttt_sources = new List<Source>
                                    {
                                        new Source(new WmlDocument(document), cttt_start, cttt_count, true),
                                    };
                                    DocumentBuilder.BuildDocument(cttt_sources, savePath + "/options/Distinguish.docx");
                                    string myPath = savePath + "/options/Distinguish.docx";
                                    // When the block holds two or more markers in its first
                                    // paragraph, it is rewritten one option per paragraph and then
                                    // sliced by DistinguishSplitOption.
                                    if (Distinguish(myPath))    //判断就行了
                                    {
                                        DistinguishOption(myPath);
                                        //执行二次分割选项
                                        if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion")
                                        {
                                            DistinguishSplitOption(savePath + "/options/", myPath, child_options, si.tCnCode, si.tMark, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", ref alistOption, alias_code, si.tPath);
                                        }
                                        else
                                        {
                                            DistinguishSplitOption(savePath + "/options/", myPath, child_options, si.tCnCode, si.tMark, "/" + si.tPath + "/" + si.tCode + "/options/", ref alistOption, alias_code, si.tPath);
                                        }
                                        // Leaves the for loop: the whole option block has already
                                        // been split from Distinguish.docx, so the later markers
                                        // are not sliced a second time.
                                        break;
                                    }
                                    else
                                    {
                                        // Not a shared-paragraph block, so the probe file is
                                        // deleted and the first option is sliced normally below.
                                        File.Delete(myPath);
                                    }
                                    // A single marker takes the rest of the document; otherwise
                                    // the slice ends just before the second marker's element.
                                    if (array_sourcePoints.Count == 1)
                                    {
                                        DocumentBuilder.BuildDocument(cttt_sources, savePath + "/options/" + optInfo.tCode + ".docx");
                                        optInfo.tUrl = savePath + "/options/" + optInfo.tCode + ".docx";
                                    }
                                    else
                                    {
                                        OtherInfo nt_optInfo = array_sourcePoints[i + 1] as OtherInfo;

                                        if (!Directory.Exists(savePath + "/options"))
                                        {
                                            Directory.CreateDirectory(savePath + "/options");
                                        }
                                        int ctt_start = optInfo.tCount - 1;
                                        int ctt_count = nt_optInfo.tCount - optInfo.tCount;
                                        List<Source> ctt_sources = new List<Source>
                                    {
                                        new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                                    };
                                        DocumentBuilder.BuildDocument(ctt_sources, savePath + "/options/" + optInfo.tCode + ".docx");
                                        optInfo.tUrl = savePath + "/options/" + optInfo.tCode + ".docx";

                                    }
                                    if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion")
                                    {
                                        SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tTopic, ref alistOption, alias_code, si.tPath);

                                        if (array_sourcePoints.Count == 1)
                                        {
                                            // statu -1 marks a partial result: the one option was
                                            // still converted, and this message is added after it
                                            // inside options.
                                            XmlElement child_err = xmldoc.CreateElement("message");
                                            child_err.SetAttribute("statu", "-1");
                                            child_err.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题下的第【" + si.tMark + "】小题只识别到一个选项。";
                                            child_options.AppendChild(child_err);
                                        }
                                    }
                                    else
                                    {
                                        SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tEnCode, ref alistOption, alias_code, si.tPath);

                                        if (array_sourcePoints.Count == 1)
                                        {
                                            XmlElement child_err = xmldoc.CreateElement("message");
                                            child_err.SetAttribute("statu", "-1");
                                            child_err.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题只识别到一个选项。";
                                            child_options.AppendChild(child_err);
                                        }

                                    }
                                }
                            }
                        }
                        else if (i == array_sourcePoints.Count - 1 && i != 0)   //处理普通最后一个选项
                        {
                            // Runs only for i > 0 at the last marker; the slice goes to the end of
                            // the body, for example all_count 12 and tCount 10 give start 9 and
                            // count 3.
                            if (!Directory.Exists(savePath + "/options"))
                            {
                                Directory.CreateDirectory(savePath + "/options");
                            }
                            int ctt_start = optInfo.tCount - 1;
                            int ctt_count = all_count - ctt_start;

                            List<Source> ctt_sources = new List<Source>
                {
                    new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                };
                            DocumentBuilder.BuildDocument(ctt_sources, savePath + "/options/" + optInfo.tCode + ".docx");
                            optInfo.tUrl = savePath + "/options/" + optInfo.tCode + ".docx";

                            // In this branch choicewordcompletion also takes the tEnCode path and
                            // passes its topic as Itype, which the first and middle branches do
                            // not.
                            if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion" || si.tTopic.ToLower() == "choicewordcompletion")
                            {
                                SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tTopic, ref alistOption, alias_code, si.tPath);
                            }
                            else
                            {
                                SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tEnCode, ref alistOption, alias_code, si.tPath);
                            }
                        }
                        else                                                //处理常规选项
                        {
                            // Index i + 1 exists because this branch is reached only when i is
                            // neither the first nor the last index.
                            OtherInfo nt_optInfo = array_sourcePoints[i + 1] as OtherInfo;

                            if (!Directory.Exists(savePath + "/options"))
                            {
                                Directory.CreateDirectory(savePath + "/options");
                            }
                            int ctt_start = optInfo.tCount - 1;
                            // Markers at tCount 8 and 11 give start 7 and count 3, covering
                            // elements 7 to 9.
                            int ctt_count = nt_optInfo.tCount - optInfo.tCount;
                            List<Source> ctt_sources = new List<Source>
                {
                    new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                };
                            DocumentBuilder.BuildDocument(ctt_sources, savePath + "/options/" + optInfo.tCode + ".docx");
                            optInfo.tUrl = savePath + "/options/" + optInfo.tCode + ".docx";

                            if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion")
                            {
                                SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tTopic, ref alistOption, alias_code, si.tPath);
                            }
                            else
                            {
                                SplitOptionContent(savePath + "/options/", optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, "/" + si.tPath + "/" + si.tCode + "/options/", si.tCnCode, si.tMark, si.tEnCode, ref alistOption, alias_code, si.tPath);
                            }
                        }

                    }
                    #endregion
                }
                else
                {
                    //执行整题的分割
                    if (!Directory.Exists(savePath))
                    {
                        // No body element matched OPTION_CODE, so the handling depends only on the
                        // topic.
                        Directory.CreateDirectory(savePath);
                    }
                    if (si.tTopic.ToLower() == "readingcomprehension")
                    {
                        // Reading items without markers keep the whole document as the stem and
                        // get an empty options element holding a statu -2 message.
                        XmlElement child_subject = si.tXml;     //什么原题
                        XmlElement child_title = xmldoc.CreateElement("title");
                        child_subject.AppendChild(child_title);

                        int gStart = 0;
                        // Start 0 with count all_count copies the whole document.
                        int gCount = all_count;
                        List<Source> gsources = new List<Source>
                    {
                        new Source(new WmlDocument(document), gStart, gCount, true),
                    };
                        DocumentBuilder.BuildDocument(gsources, savePath + "/title.docx");
                        string fpath = savePath + "/title.docx";
                        RulesTitle.SplitTitleContent(savePath, fpath, findTxt, child_title, ref qsavepath, ref txtUrl, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark);

                        XmlElement pOptions = xmldoc.CreateElement("options");
                        child_subject.AppendChild(pOptions);

                        XmlElement child_message = xmldoc.CreateElement("message");
                        child_message.SetAttribute("statu", "-2");
                        child_message.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题下的第【" + si.tMark + "】小题没有识别到选项。";
                        pOptions.AppendChild(child_message);
                    }
                    else if (si.tTopic.ToLower() == "cloze")
                    {
                        // This title element is never appended to the question node;
                        // SplitTitleContent still writes its files and sets qsavepath, and txtUrl
                        // is cleared right after.
                        XmlElement child_pTitle = xmldoc.CreateElement("title");
                        int gStart = 0;
                        int gCount = all_count;
                        List<Source> gsources = new List<Source>
                    {
                        new Source(new WmlDocument(document), gStart, gCount, true),
                    };
                        DocumentBuilder.BuildDocument(gsources, savePath + "/title.docx");
                        string fpath = savePath + "/title.docx";
                        RulesTitle.SplitTitleContent(savePath, fpath, findTxt, child_pTitle, ref qsavepath, ref txtUrl, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark);
                        txtUrl = "";
                        XmlElement child_subject = si.tXml;     //什么原题
                        XmlElement child_options = xmldoc.CreateElement("options");
                        child_subject.AppendChild(child_options);


                        //选项处理
                        if (!Directory.Exists(savePath + "/options"))
                        {
                            Directory.CreateDirectory(savePath + "/options");
                        }
                        int Start = 0;
                        int takeCount = all_count;
                        // This probe copy is taken from title.docx rather than the source file,
                        // using the source's element count; title.docx itself was built from the
                        // whole source.
                        List<Source> sources = new List<Source>
                {
                    new Source(new WmlDocument(fpath), Start, takeCount, true),
                };
                        DocumentBuilder.BuildDocument(sources, savePath + "/options/Distinguish.docx");
                        string myPath = savePath + "/options/Distinguish.docx";
                        // True when the first paragraph of the copy yields two or more letter
                        // markers, in which case it is rewritten and sliced into options.
                        if (Distinguish(myPath))    //判断就行了
                        {

                            DistinguishOption(myPath);
                            //执行二次分割选项
                            DistinguishSplitOption(savePath + "/options/", myPath, child_options, si.tCnCode, si.tMark, "/" + si.tPath + "/" + si.tEnCode + "/" + si.tCode + "/options/", ref alistOption, alias_code, si.tPath);
                        }
                        else
                        {
                            //执行清理
                            File.Delete(myPath);
                            // Picks the message: statu -1 when the first paragraph holds one
                            // letter marker, statu -2 when it holds none.
                            if (DistinguishA(fpath))
                            {
                                XmlElement child_message = xmldoc.CreateElement("message");
                                child_message.SetAttribute("statu", "-1");
                                child_message.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题下的第【" + si.tMark + "】小题只有一个选项，请检查。";
                                child_options.AppendChild(child_message);
                            }
                            else
                            {
                                XmlElement child_message = xmldoc.CreateElement("message");
                                child_message.SetAttribute("statu", "-2");
                                child_message.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题下的第【" + si.tMark + "】小题没有识别到选项。";
                                child_options.AppendChild(child_message);
                            }

                        }
                    }
                    else if (si.tTopic.ToLower() == "otherquestion")    //判断是否是其他题类型处理题干
                    {
                        RulesTitle.SplitTitle(savePath, document, findTxt, si, ref qsavepath, ref txtUrl);
                    }
                    else if (si.tTopic.ToLower() == "compositequestion")    //判断是否是问答题型处理题干
                    {
                        // Composite and word-completion items without markers are split as a stem
                        // only, with no options element and no message added.
                        RulesTitle.SplitTitle(savePath, document, findTxt, si, ref qsavepath, ref txtUrl);
                    }
                    else if (si.tTopic.ToLower() == "choicewordcompletion")    //判断是否是选词填空题型处理题干
                    {
                        RulesTitle.SplitTitle(savePath, document, findTxt, si, ref qsavepath, ref txtUrl);
                    }
                    else
                    {
                        // Any other topic gets its stem split and a statu -2 message appended
                        // directly to the question node, not inside an options element.
                        RulesTitle.SplitTitle(savePath, document, findTxt, si, ref qsavepath, ref txtUrl);
                        //写错误输出处理
                        XmlElement child_error = xmldoc.CreateElement("message");
                        child_error.SetAttribute("statu", "-2");
                        child_error.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到选项。请更正。";
                        si.tXml.AppendChild(child_error);
                    }
                }
            }
            // Returns the number of OPTION_CODE markers found among the top-level body elements,
            // not the number of options written; markers found later through Distinguish do not
            // change it.
            return array_sourcePoints.Count;
        }

        /// <summary>
        /// 通用选项分割
        /// </summary>
        /// <param name="strUrl">文件存储地址</param>
        /// <param name="findTxt">查找内容</param>
        /// <param name="strCode">输出节点名称</param>
        public static void SplitOptionContent(string savePath, string strUrl, string findTxt, XmlElement child_options, string strCode, string txtUrl, string strTX, string strXT, string Itype, ref ArrayList alistOption, string alias_code, string tPath)
        {
            // Converts one option .docx to HTML, keeps the body markup, and records it three ways:
            // an XML element named strCode holding the HTML as CDATA, a .txt copy of that HTML,
            // and a QuestionOption added to alistOption. Any exception in these steps appends a
            // statu -2 message carrying the exception text to child_options and is not rethrown.
            try
            {
                // sourcePath is the HTML file that WordConvertHelper.SaveHtml produces from
                // strUrl, given the Word application object Config.wApp and the findTxt pattern.
                string sourcePath = WordConvertHelper.SaveHtml(strUrl, Config.wApp, findTxt);

                // The HTML is decoded with Encoding.Default, so the result depends on the
                // platform's default encoding.
                StreamReader sr = new StreamReader(sourcePath, Encoding.Default);
                string myContent = sr.ReadToEnd();
                sr.Close();
                // The emphasis-dot rewrite runs on the whole file content, before the body is cut
                // out.
                myContent = HtmlFormatHelper.ReplaceFontEmphasizeDot(myContent, sourcePath);
                // Singleline and lazy matching makes the group the text between the first body
                // start tag and the first closing tag after it. With no match the group value is
                // an empty string, and an empty option is still stored.
                Regex rx1 = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                string body = rx1.Match(myContent).Groups["body"].Value;


                // The attributes and image links below are built from the URL form of savePath
                // returned by UrlConvert.
                txtUrl = UrlReplace.UrlConvert(savePath);
                // With a URL prefix ending in "/options/" and strCode "B", images point to
                // ".../options/B.files/".
                string imgUrl = txtUrl + strCode + ".files/";
                body = HtmlFormatHelper.ReplaceHtmlImageUrl(body, imgUrl);   //图片处理
                body = HtmlFormatHelper.ArtilceClear(body);


                // The element name is the option letter, for example an element named B; a
                // repeated letter produces a second element with the same name.
                XmlElement xe = xmldoc.CreateElement(strCode);
                XmlCDataSection csec = xmldoc.CreateCDataSection(body);
                xe.AppendChild(csec);
                xe.SetAttribute("url", txtUrl + strCode + ".docx");
                // htm holds the local savePath directly, while url uses the converted URL form.
                xe.SetAttribute("htm", savePath + strCode + ".htm");
                child_options.AppendChild(xe);

                // FileMode.Create replaces any existing .txt for the same letter in this folder.
                FileStream fs0 = new FileStream(savePath + strCode + ".txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs0);
                sw.WriteLine(body);
                sw.Close();
                fs0.Close();

                QuestionOption qo = new QuestionOption();
                qo.con_prior = "2";
                qo.txtUrl = txtUrl + strCode + ".txt";
                // Reached only when every earlier step succeeded, so an option that fails to
                // convert has no QuestionOption entry.
                alistOption.Add(qo);

            }
            catch (Exception ex)
            {
                // If the failure happens after the option element was appended, for example while
                // writing the .txt, the options element keeps that element and also gets this
                // message.
                XmlElement child_err = xmldoc.CreateElement("message");
                child_err.SetAttribute("statu", "-2");
                if (Itype.ToLower() == "cloze" || Itype.ToLower() == "readingcomprehension")
                {
                    child_err.InnerText = "选项文件转换失败。参考原因：" + ex.Message;
                }
                else
                {
                    child_err.InnerText = "选项文件转换失败。参考原因：" + ex.Message;
                }
                child_options.AppendChild(child_err);
            }
        }

        /// <summary>
        /// 将当前文件中的选项和题干进行二次判断。检查是否还存在选项
        /// </summary>
        /// <param name="document">文件路径</param>
        public static bool Distinguish(string document)
        {
            // Reports whether the first paragraph of a file holds two or more option letters,
            // meaning several options share that paragraph and need DistinguishOption. Any
            // exception, including a body with no paragraph, which makes Element(W.p) return null,
            // yields false.
            try
            {
                // Matches optional whitespace, one letter in either case because of IgnoreCase,
                // and then a punctuation mark from the final class such as "." "．" or "、", for
                // example "A." or "B、".
                string findTxt = @"(\s*)[A-Z](?![\s\dA-Za-z\u3007\u3400-\u4DB5\u4E00-\u9FCB\uE815-\uE864]|[\uD840-\uD87F][\uDC00-\uDFFF]|[\\]|[\']|[\’])[.|．|、]";
                // Caps the extra markers taken after the first one within a single run, counted
                // across the whole paragraph: at most three extras in total.
                int max = 3; //最大混乱选项数
                ArrayList array_sourcePoints = new ArrayList();
                using (var doc = WordprocessingDocument.Open(document, false))
                {
                    var xDoc = doc.MainDocumentPart.GetXDocument();
                    // Only the children of the first body paragraph are scanned, runs and
                    // paragraph properties alike; each child's Value is its combined text.
                    var firstParaChildren = xDoc.Root.Element(W.body).Element(W.p).Elements();
                    if (firstParaChildren.Count() > 0)
                    {
                        // 1-based child index stored as tCount; here only the number of markers
                        // decides the result.
                        int pointS = 1;
                        string lastText = "";
                        foreach (var one in firstParaChildren)
                        {
                            string docText = one.Value.Trim();
                            Match mc = new Regex(findTxt, RegexOptions.IgnoreCase).Match(docText);
                            if (mc.Success)
                            {
                                OtherInfo otf = new OtherInfo();
                                otf.tCount = pointS;
                                otf.tCode = Regex.Replace(mc.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                otf.tMark = mc.Value;
                                otf.tXTCode = "";

                                array_sourcePoints.Add(otf);
                                lastText = "";

                                //查找下一个位置
                                mc = mc.NextMatch();
                                // NextMatch continues in the same run's text after the previous
                                // match, so a run reading "A. red B. blue" yields markers A and B.
                                if (mc.Success)
                                {
                                    while (mc.Success)
                                    {
                                        #region
                                        if (max == 0) break;

                                        OtherInfo otf1 = new OtherInfo();
                                        otf1.tCount = pointS;
                                        otf1.tCode = Regex.Replace(mc.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                        otf1.tMark = mc.Value;
                                        otf1.tXTCode = "";

                                        array_sourcePoints.Add(otf1);

                                        mc = mc.NextMatch();
                                        max--;
                                        #endregion
                                    }
                                }

                            }
                            else
                            {
                                //查找合并相邻时A选项处理
                                docText = lastText + one.Value.Trim();
                                // A child with no direct marker is joined to the text of the child
                                // just before it and tested with OPTION_CODE, which catches a
                                // letter and its punctuation split across two runs. Only one
                                // previous child is kept, not a growing buffer.
                                Match mc1 = new Regex(OPTION_CODE, RegexOptions.IgnoreCase).Match(docText);
                                if (mc1.Success)
                                {
                                    OtherInfo otf = new OtherInfo();
                                    if (lastText == "")
                                    {
                                        otf.tCount = pointS;
                                    }
                                    else
                                    {
                                        // The joined match is attributed to the earlier child,
                                        // where the letter itself sits.
                                        otf.tCount = pointS - 1;
                                    }
                                    otf.tCode = Regex.Replace(mc1.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                    otf.tMark = mc1.Value;
                                    otf.tXTCode = "";
                                    array_sourcePoints.Add(otf);
                                    lastText = "";
                                }
                                else
                                {
                                    // Remembers this unmatched child's text for the join with the
                                    // next child; a matched child clears it.
                                    lastText = one.Value.Trim();
                                }
                            }
                            pointS = pointS + 1;
                        }
                    }
                }
                // True only for two or more markers; a single marker gives false.
                if (array_sourcePoints.Count > 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 将当前文件中的选项进行拆分
        /// </summary>
        /// <param name="document">文件路径</param>
        public static void DistinguishOption(string document)
        {
            // Rewrites a file in place so that each option found among its paragraph children
            // starts its own paragraph, for exactly two, three or four markers; any other count
            // leaves the body unchanged. Unlike Distinguish it scans the children of every body
            // paragraph as one flat sequence, and pointS starts at 0 so that it matches count in
            // the rebuild loops.
            string findTxt = @"(\s*)[A-Z](?![\s\dA-Za-z\u3007\u3400-\u4DB5\u4E00-\u9FCB\uE815-\uE864]|[\uD840-\uD87F][\uDC00-\uDFFF]|[\\]|[\']|[\’])[.|．|、]";
            int max = 3; //最大混乱选项数
            ArrayList array_sourcePoints = new ArrayList();
            // Opened for writing; the rebuilt body is written back by Document.Save inside this
            // using block.
            using (var doc = WordprocessingDocument.Open(document, true))
            {
                var xDoc = doc.MainDocumentPart.GetXDocument();
                var paraChildren = xDoc.Root.Element(W.body).Elements(W.p).Elements();
                // Body.RemoveAllChildren() below does not touch this cached XDocument, so the runs
                // re-read from paraChildren come from the original content.
                if (paraChildren.Count() > 0)
                {
                    int pointS = 0;
                    string lastText = "";
                    foreach (var one in paraChildren)
                    {
                        string docText = one.Value.Trim();
                        Match mc = new Regex(findTxt, RegexOptions.IgnoreCase).Match(docText);
                        if (mc.Success)
                        {
                            OtherInfo otf = new OtherInfo();
                            otf.tCount = pointS;
                            otf.tCode = Regex.Replace(mc.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                            otf.tMark = mc.Value;
                            otf.tXTCode = "";

                            array_sourcePoints.Add(otf);
                            lastText = "";

                            //查找下一个位置
                            mc = mc.NextMatch();
                            if (mc.Success)
                            {
                                while (mc.Success)
                                {
                                    #region
                                    if (max == 0) break;

                                    OtherInfo otf1 = new OtherInfo();
                                    otf1.tCount = pointS;
                                    otf1.tCode = Regex.Replace(mc.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                    otf1.tMark = mc.Value;
                                    otf1.tXTCode = "";

                                    array_sourcePoints.Add(otf1);

                                    mc = mc.NextMatch();
                                    max--;
                                    #endregion
                                }
                            }

                        }
                        else
                        {
                            //查找合并相邻时A选项处理
                            docText = lastText + one.Value.Trim();
                            Match mc1 = new Regex(OPTION_CODE, RegexOptions.IgnoreCase).Match(docText);
                            if (mc1.Success)
                            {
                                OtherInfo otf = new OtherInfo();
                                if (lastText == "")
                                {
                                    otf.tCount = pointS;
                                }
                                else
                                {
                                    otf.tCount = pointS - 1;
                                }
                                otf.tCode = Regex.Replace(mc1.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                otf.tMark = mc1.Value;
                                otf.tXTCode = "";
                                array_sourcePoints.Add(otf);
                                lastText = "";
                            }
                            else
                            {
                                lastText = one.Value.Trim();
                            }
                        }
                        pointS = pointS + 1;
                    }

                    // With two markers at flat indexes m0 and m1, children m0 to m1 - 1 go into
                    // the first paragraph and m1 onward into the second, and children before m0
                    // are dropped. For example, markers at 1 and 4 put children 1 to 3 in
                    // paragraph and 4 onward in paragraph1, and child 0 is lost.
                    if (array_sourcePoints.Count == 2)
                    {

                        // Removes every body child, tables and section properties included; only
                        // the rebuilt paragraphs are appended back.
                        doc.MainDocumentPart.Document.Body.RemoveAllChildren();

                        int count = 0;
                        Paragraph paragraph = new Paragraph();
                        Paragraph paragraph1 = new Paragraph();
                        foreach (var one in paraChildren)
                        {
                            // ToString gives the child's XML markup, which is appended to the new
                            // paragraph's InnerXml, so runs and properties are copied as markup.
                            string docText = one.ToString();
                            if (count >= (array_sourcePoints[0] as OtherInfo).tCount && count < (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                paragraph.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[0] as OtherInfo).tCount && count == (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                // When both markers sit in the same child, that child goes into
                                // the first paragraph with "<w:br />" inserted before the first
                                // occurrence of the second marker's tMark, which serves here as
                                // the regex pattern; the second paragraph gets nothing from that
                                // child.
                                docText = new Regex((array_sourcePoints[1] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[1] as OtherInfo).tMark, 1);
                                paragraph.InnerXml += docText;
                                // count is advanced before continue so that it stays aligned with
                                // the marker indexes.
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                paragraph1.InnerXml += docText;
                            }
                            count++;
                        }
                        doc.MainDocumentPart.Document.Body.Append(paragraph);
                        doc.MainDocumentPart.Document.Body.Append(paragraph1);
                        doc.MainDocumentPart.Document.Save();

                    }
                    else if (array_sourcePoints.Count == 3)
                    {
                        // Same rule as the two-marker case, applied pairwise: markers 0 to 1 fill
                        // paragraph, 1 to 2 fill paragraph1, and everything from marker 2 onward
                        // fills paragraph2.
                        doc.MainDocumentPart.Document.Body.RemoveAllChildren();

                        int count = 0;
                        Paragraph paragraph = new Paragraph();
                        Paragraph paragraph1 = new Paragraph();
                        Paragraph paragraph2 = new Paragraph();
                        foreach (var one in paraChildren)
                        {
                            string docText = one.ToString();
                            if (count >= (array_sourcePoints[0] as OtherInfo).tCount && count < (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                paragraph.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[0] as OtherInfo).tCount && count == (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                docText = new Regex((array_sourcePoints[1] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[1] as OtherInfo).tMark, 1);
                                paragraph.InnerXml += docText;
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[1] as OtherInfo).tCount && count < (array_sourcePoints[2] as OtherInfo).tCount)
                            {
                                paragraph1.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[1] as OtherInfo).tCount && count == (array_sourcePoints[2] as OtherInfo).tCount)
                            {
                                docText = new Regex((array_sourcePoints[2] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[2] as OtherInfo).tMark, 1);
                                paragraph1.InnerXml += docText;
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[2] as OtherInfo).tCount)
                            {
                                paragraph2.InnerXml += docText;
                            }
                            count++;
                        }
                        doc.MainDocumentPart.Document.Body.Append(paragraph);
                        doc.MainDocumentPart.Document.Body.Append(paragraph1);
                        doc.MainDocumentPart.Document.Body.Append(paragraph2);
                        doc.MainDocumentPart.Document.Save();
                    }
                    else if (array_sourcePoints.Count == 4)
                    {
                        // Four markers split the children into four paragraphs by the same
                        // pairwise rule; a shared child gets its line break before the later
                        // marker.
                        doc.MainDocumentPart.Document.Body.RemoveAllChildren();

                        int count = 0;
                        Paragraph paragraph = new Paragraph();
                        Paragraph paragraph1 = new Paragraph();
                        Paragraph paragraph2 = new Paragraph();
                        Paragraph paragraph3 = new Paragraph();
                        foreach (var one in paraChildren)
                        {
                            string docText = one.ToString();
                            if (count >= (array_sourcePoints[0] as OtherInfo).tCount && count < (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                paragraph.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[0] as OtherInfo).tCount && count == (array_sourcePoints[1] as OtherInfo).tCount)
                            {
                                docText = new Regex((array_sourcePoints[1] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[1] as OtherInfo).tMark, 1);
                                paragraph.InnerXml += docText;
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[1] as OtherInfo).tCount && count < (array_sourcePoints[2] as OtherInfo).tCount)
                            {
                                paragraph1.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[1] as OtherInfo).tCount && count == (array_sourcePoints[2] as OtherInfo).tCount)
                            {
                                docText = new Regex((array_sourcePoints[2] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[2] as OtherInfo).tMark, 1);
                                paragraph1.InnerXml += docText;
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[2] as OtherInfo).tCount && count < (array_sourcePoints[3] as OtherInfo).tCount)
                            {
                                paragraph2.InnerXml += docText;
                            }
                            else if (count == (array_sourcePoints[2] as OtherInfo).tCount && count == (array_sourcePoints[3] as OtherInfo).tCount)
                            {
                                docText = new Regex((array_sourcePoints[3] as OtherInfo).tMark).Replace(docText, "<w:br />" + (array_sourcePoints[3] as OtherInfo).tMark, 1);
                                paragraph2.InnerXml += docText;
                                count++;
                                continue;
                            }

                            if (count >= (array_sourcePoints[3] as OtherInfo).tCount)
                            {
                                paragraph3.InnerXml += docText;
                            }
                            count++;
                        }
                        doc.MainDocumentPart.Document.Body.Append(paragraph);
                        doc.MainDocumentPart.Document.Body.Append(paragraph1);
                        doc.MainDocumentPart.Document.Body.Append(paragraph2);
                        doc.MainDocumentPart.Document.Body.Append(paragraph3);
                        doc.MainDocumentPart.Document.Save();
                    }
                }
            }

            // max drops below 3 only when some child yielded a second marker, so the conversion
            // runs only then, whether or not the body was rebuilt.
            if (max < 3)
            {
                WsPreTreatment wt = new WsPreTreatment();
                // CovertFormatUseOffice is used when Config.IsOffice is set, otherwise
                // CovertFormatUseWPS; both receive the same file path.
                if (Config.IsOffice)
                {
                    wt.CovertFormatUseOffice(document);
                }
                else
                {
                    wt.CovertFormatUseWPS(document);
                }
            }
        }

        /// <summary>
        /// 单个文件拆分选项
        /// </summary>
        public static void DistinguishSplitOption(string savePath, string document, XmlElement child_options, string strTX, string strXT, string txtUrl, ref ArrayList alistOption, string alias_code, string tPath)
        {

            // Slices a file already rewritten by DistinguishOption into one .docx per option and
            // converts each one with SplitOptionContent. Markers are found with OPTION_CODE on
            // top-level body elements as in SplitOption, with 1-based tCount. savePath must end
            // with a separator because file names are appended to it directly; the callers pass a
            // path ending in "/options/".
            ArrayList array_sourcePoints = new ArrayList();
            int all_count = 0;

            using (WordprocessingDocument doc = WordprocessingDocument.Open(document, false))
            {
                var xDoc = doc.MainDocumentPart.GetXDocument();
                var bodyElements =
                    xDoc.Root.Element(W.body).Elements();
                // After DistinguishOption's rebuild, the body holds only the new paragraphs, so
                // this count is the number of option paragraphs.
                all_count = bodyElements.Count();
                //处理
                if (all_count > 0)
                {
                    int tCount = 1;//p
                    foreach (var item in bodyElements)
                    {
                        string docTxt = item.Value.Trim();
                        Match m_OptionCode = new Regex(OPTION_CODE, RegexOptions.IgnoreCase).Match(docTxt);

                        if (m_OptionCode.Success)
                        {
                            OtherInfo otf = new OtherInfo();
                            otf.tCount = tCount;
                            otf.tCode = Regex.Replace(m_OptionCode.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                            otf.tMark = m_OptionCode.Value;
                            otf.tXTCode = "";

                            array_sourcePoints.Add(otf);
                        }
                        tCount++;
                    }
                }
            }

            // With no marker, nothing is written or added to child_options.
            if (array_sourcePoints.Count > 0)
            {
                for (int i = 0; i < array_sourcePoints.Count; i++)
                {
                    // && binds tighter than ||, so this branch runs for the last of several
                    // markers or for a single marker.
                    if (i == array_sourcePoints.Count - 1 && i != 0 || array_sourcePoints.Count == 1)   //处理普通最后一个选项
                    {
                        OtherInfo optInfo = array_sourcePoints[i] as OtherInfo;
                        int ctt_start = optInfo.tCount - 1;
                        // Runs to the end of the body, for example all_count 3 and tCount 3 give
                        // start 2 and count 1.
                        int ctt_count = all_count - ctt_start;

                        List<Source> ctt_sources = new List<Source>
                        {
                            new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                        };
                        // Same folder and naming as SplitOption's option slices, so an existing
                        // file for the same letter is replaced.
                        DocumentBuilder.BuildDocument(ctt_sources, savePath + optInfo.tCode + ".docx");
                        optInfo.tUrl = savePath + optInfo.tCode + ".docx";

                        SplitOptionContent(savePath, optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, txtUrl, strTX, strXT, "", ref alistOption, alias_code, tPath);
                    }
                    else                                                //处理常规选项
                    {
                        OtherInfo optInfo = array_sourcePoints[i] as OtherInfo;
                        OtherInfo nt_optInfo = array_sourcePoints[i + 1] as OtherInfo;

                        int ctt_start = optInfo.tCount - 1;
                        // Markers at tCount 1 and 2 give start 0 and count 1, so each rebuilt
                        // paragraph becomes one option file.
                        int ctt_count = nt_optInfo.tCount - optInfo.tCount;
                        List<Source> ctt_sources = new List<Source>
                        {
                            new Source(new WmlDocument(document), ctt_start, ctt_count, true),
                        };
                        DocumentBuilder.BuildDocument(ctt_sources, savePath + optInfo.tCode + ".docx");
                        optInfo.tUrl = savePath + optInfo.tCode + ".docx";

                        SplitOptionContent(savePath, optInfo.tUrl, "<[a-zA-Z][.|．|、|。]", child_options, optInfo.tCode, txtUrl, strTX, strXT, "", ref alistOption, alias_code, tPath);
                    }

                }
            }

        }

        /// <summary>
        /// 兼容判断
        /// </summary>
        /// <param name="document">文件路径</param>
        public static bool DistinguishA(string document)
        {
            // Returns true when the first paragraph holds at least one option letter. Its pattern
            // also accepts "。" after the letter, and the joined-child check reuses that pattern
            // instead of OPTION_CODE. Any exception, such as a body without a paragraph, yields
            // false. Callers use it to choose between treating a stem as option A, or reporting a
            // single option, and reporting none.
            try
            {
                ArrayList array_sourcePoints = new ArrayList();
                using (var doc = WordprocessingDocument.Open(document, false))
                {
                    var xDoc = doc.MainDocumentPart.GetXDocument();
                    var firstParaChildren = xDoc.Root.Element(W.body).Element(W.p).Elements();
                    if (firstParaChildren.Count() > 0)
                    {
                        int pointS = 1;
                        string lastText = "";
                        foreach (var one in firstParaChildren)
                        {
                            string docText = one.Value.Trim();
                            // Unlike the pattern in Distinguish, "A。" also matches here; a single
                            // match is enough for a true result.
                            Match mc = new Regex(@"(\s*)[A-Z](?![\s\dA-Za-z\u3007\u3400-\u4DB5\u4E00-\u9FCB\uE815-\uE864]|[\uD840-\uD87F][\uDC00-\uDFFF]|[\\]|[\']|[\’])[.|．|。|、]", RegexOptions.IgnoreCase).Match(docText);
                            if (mc.Success)
                            {
                                OtherInfo otf = new OtherInfo();
                                otf.tCount = pointS;
                                otf.tCode = Regex.Replace(mc.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                otf.tMark = mc.Value;
                                otf.tXTCode = "";
                                array_sourcePoints.Add(otf);
                                lastText = "";
                            }
                            else
                            {
                                //查找合并相邻时A选项处理
                                docText = lastText + one.Value.Trim();
                                // The previous unmatched child's text is prefixed, so a letter in
                                // one run and its punctuation in the next still count as a marker.
                                Match mc1 = new Regex(@"(\s*)[A-Z](?![\s\dA-Za-z\u3007\u3400-\u4DB5\u4E00-\u9FCB\uE815-\uE864]|[\uD840-\uD87F][\uDC00-\uDFFF]|[\\]|[\']|[\’])[.|．|。|、]", RegexOptions.IgnoreCase).Match(docText);
                                if (mc1.Success)
                                {
                                    OtherInfo otf = new OtherInfo();
                                    if (lastText == "")
                                    {
                                        otf.tCount = pointS;
                                    }
                                    else
                                    {
                                        otf.tCount = pointS - 1;
                                    }
                                    otf.tCode = Regex.Replace(mc1.Value.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                                    otf.tMark = mc1.Value;
                                    otf.tXTCode = "";
                                    array_sourcePoints.Add(otf);
                                    lastText = "";
                                }
                                else
                                {
                                    lastText = one.Value.Trim();
                                }
                            }
                            pointS = pointS + 1;
                        }
                    }
                }
                // The tCount values collected above are not read afterwards; only whether any
                // marker was found decides the result.
                if (array_sourcePoints.Count >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

    }
}

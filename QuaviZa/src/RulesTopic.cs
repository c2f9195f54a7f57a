/*
 * Splits a Word document into one .docx file per section and one per question, and records the
 * result as an XML tree. FindTopic tests each top-level body element against the section-heading
 * patterns in a fixed priority order. It cuts the document at each heading into
 * savePath/<code><index>/ and appends one element per section under rootEle. FindSubject reopens
 * each section file, cuts it at each question start into subject folders, adds a subject element
 * under the section's element and passes each question file to RulesSubject or RulesSubjectChild
 * according to the section code. FindSubjectSingle repeats that hand-off for one existing question
 * file, and FindSubjectCount only counts question starts. FindSubject depends on the tUrl and tXml
 * values that FindTopic set, and on the list order staying the same, because folder names embed
 * the list index.
 */
using QuaviZa.Common;
using QuaviZa.Entity;
using OpenXmlPowerTools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace QuaviZa
{
    /// <summary>
    /// All members are static and use state inherited from Config: the pattern constants, xmldoc,
    /// splitSum, isClient, TokenSource, subjectNum, sCoefficient and MonitorMsg. Calls therefore
    /// share that state.
    /// </summary>
    public class RulesTopic : Config
    {
        /// <summary>
        /// Appends a TopicInfo to alistTX for each section heading it finds, writes each section to
        /// its own .docx file and adds one XML element per section to rootEle. Returns true if the
        /// list is non-empty afterwards. Otherwise it appends a -3 message element and returns
        /// false.
        /// </summary>
        public static bool FindTopic(string filePath, string savePath, ArrayList alistTX, XmlElement rootEle)
        {
            // Number of top-level body children, which can include tables and section properties
            // as well as paragraphs. Every position and count used later is measured against this
            // number.
            int countParaMt = 0;
            
            IEnumerable<XElement> paraCollectionList;

            using (var wDoc = WordprocessingDocument.Open(filePath, false))
            {
                try
                {
                    // The XDocument is already loaded into memory here, so the sequence can still
                    // be enumerated after the using block closes the package. Any failure while
                    // reading the body is reported with the single message below.
                    paraCollectionList = wDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Elements();
                    countParaMt = paraCollectionList.Count();
                }
                catch
                {
                    // Replaces the original exception, so its details are lost. The message
                    // advises copying the content into a newly created document and trying again.
                    throw new Exception("识别文档的格式版本异常。解决方法：可以尝试先新建一个文档，然后将此文档的内容拷贝到新建的文档中再进行切题。");
                }
            }

            // An empty body skips detection, so the result then depends only on what alistTX
            // already held.
            if (countParaMt > 0)
            {
                int paraIndex = 0;
                // The tests form an else-if chain, so each element gets at most one section type.
                // The first pattern that matches wins, in the order choice, single choice,
                // multiple choice, completion, answer, cloze, reading comprehension, judgment,
                // uncertain choice, other.
                foreach (XElement paraItem in paraCollectionList) //段落的数量
                {
                    // The index is 1-based and counts every body element, whether or not its text
                    // matches.
                    paraIndex++;
                    // Value joins all descendant text, so a table or another non-paragraph element
                    // is tested on its whole text content.
                    string paraInnerText = paraItem.Value.Trim();

                    //(一)选择题
                    Match match = new Regex(CHOICEQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                    if (match.Success)
                    {
                        TopicInfo topTX = new TopicInfo();
                        topTX.tCount = paraIndex;
                        topTX.tCode = "choiceQuestion";
                        // The greedy "(^.+)" backtracks to the last digit, whitespace, '.', '．',
                        // '、' or '|' that has at least one character before it, and the replace
                        // removes everything up to and including that character. For example
                        // "一、选择题" becomes "选择题". If no such character follows the first position,
                        // the text is left unchanged. The same rule sets tMark in every branch
                        // below.
                        topTX.tMark = Regex.Replace(match.Value, @"(^.+)[\d|\s|.|．|、]", "");
                        alistTX.Add(topTX);
                    }
                    else
                    {
                        //(二)单项选择题
                        Match singleChoiceQMatch = new Regex(SINGLECHOICEQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                        if (singleChoiceQMatch.Success)
                        {
                            TopicInfo topSCQues = new TopicInfo();
                            topSCQues.tCount = paraIndex;
                            topSCQues.tCode = "singleChoiceQuestion";
                            topSCQues.tMark = Regex.Replace(singleChoiceQMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                            alistTX.Add(topSCQues);
                        }
                        else
                        {
                            //(三)多项选择题
                            Match multiChoiceQMatch = new Regex(MULTICHOICEQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                            if (multiChoiceQMatch.Success)
                            {
                                TopicInfo topMCQueus = new TopicInfo();
                                topMCQueus.tCount = paraIndex;
                                topMCQueus.tCode = "multiChoiceQuestion";
                                topMCQueus.tMark = Regex.Replace(multiChoiceQMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                alistTX.Add(topMCQueus);
                            }
                            else
                            {
                                //(四)填空题
                                Match completionMatch = new Regex(COMPLETION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                if (completionMatch.Success)
                                {
                                    TopicInfo topComtX = new TopicInfo();
                                    topComtX.tCount = paraIndex;
                                    topComtX.tCode = "completion";
                                    topComtX.tMark = Regex.Replace(completionMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                    alistTX.Add(topComtX);
                                }
                                else
                                {
                                    //(五)简答题
                                    Match answerQuestionMatch = new Regex(ANSWERQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                    if (answerQuestionMatch.Success)
                                    {
                                        TopicInfo topAswTX = new TopicInfo();
                                        topAswTX.tCount = paraIndex;
                                        topAswTX.tCode = "answerQuestion";
                                        topAswTX.tMark = Regex.Replace(answerQuestionMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                        alistTX.Add(topAswTX);
                                    }
                                    else
                                    {
                                        //(六)完形填空题
                                        Match clozeMatch = new Regex(CLOZE_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                        if (clozeMatch.Success)
                                        {
                                            TopicInfo topClzTX = new TopicInfo();
                                            topClzTX.tCount = paraIndex;
                                            topClzTX.tCode = "cloze";
                                            topClzTX.tMark = Regex.Replace(clozeMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                            alistTX.Add(topClzTX);
                                        }
                                        else
                                        {
                                            //(七)阅读理解
                                            Match readingComprehensionMatch = new Regex(READINGCOMPREHENSION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                            if (readingComprehensionMatch.Success)
                                            {
                                                TopicInfo topRCTX = new TopicInfo();
                                                topRCTX.tCount = paraIndex;
                                                topRCTX.tCode = "readingComprehension";
                                                topRCTX.tMark = Regex.Replace(readingComprehensionMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                                alistTX.Add(topRCTX);
                                            }
                                            else
                                            {
                                                //(八)判断题
                                                Match judgmentMatch = new Regex(JUDGMENT_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                                if (judgmentMatch.Success)
                                                {
                                                    TopicInfo topJudMatX = new TopicInfo();
                                                    topJudMatX.tCount = paraIndex;
                                                    topJudMatX.tCode = "judgmentQuestion";
                                                    topJudMatX.tMark = Regex.Replace(judgmentMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                                    alistTX.Add(topJudMatX);
                                                }
                                                else
                                                {
                                                    //(九)不定项选择题
                                                    Match uncertainChoiceQuestionMatch = new Regex(UNCERTAINCHOICEQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                                    if (uncertainChoiceQuestionMatch.Success)
                                                    {
                                                        TopicInfo topUCQuestMat = new TopicInfo();
                                                        topUCQuestMat.tCount = paraIndex;
                                                        topUCQuestMat.tCode = "uncertainChoiceQuestion";
                                                        topUCQuestMat.tMark = Regex.Replace(uncertainChoiceQuestionMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                                        alistTX.Add(topUCQuestMat);
                                                    }
                                                    else
                                                    {
                                                        //其他
                                                        Match otherQuestionMatch = new Regex(OTHERQUESTION_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                                                        if (otherQuestionMatch.Success)
                                                        {
                                                            // The catch-all pattern only counts as a heading on
                                                            // short lines (20 characters or fewer after
                                                            // trimming), so long body text that happens to match
                                                            // it is not cut as a section.
                                                            if (paraInnerText.Length <= 20)
                                                            {
                                                                TopicInfo topOtherQuestionMatch = new TopicInfo();
                                                                topOtherQuestionMatch.tCount = paraIndex;
                                                                topOtherQuestionMatch.tCode = "otherQuestion";
                                                                topOtherQuestionMatch.tMark = Regex.Replace(otherQuestionMatch.Value, @"(^.+)[\d|\s|.|．|、]", "");
                                                                alistTX.Add(topOtherQuestionMatch);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            // alistTX may be non-empty even when nothing was found here, if the caller passed in
            // entries.
            if (alistTX.Count > 0)
            {

                // AscTopicInfo decides the order. The slicing below takes the gap to the next
                // entry as the length, so it needs entries in paragraph order; otherwise the
                // counts come out zero or negative.
                alistTX.Sort(new AscTopicInfo());
                for (int index = 0; index < alistTX.Count; index++)
                {
                    // The first entry takes the middle-entry path when more entries follow, and
                    // the last-entry path when it is the only one.
                    if (index == 0)
                    {
                        TopicInfo tx = alistTX[index] as TopicInfo;

                        if (alistTX.Count > 1)
                        {
                            // A section ends just before the next heading, so the next entry's
                            // position is needed to size this one.
                            TopicInfo tx1 = alistTX[index + 1] as TopicInfo;

                            // The folder name is code plus list index, for example "completion2",
                            // so two sections of the same type still get separate folders.
                            // FindSubject rebuilds this name from the same index.
                            if (!Directory.Exists(savePath + "/" + tx.tCode + index.ToString()))
                            {
                                Directory.CreateDirectory(savePath + "/" + tx.tCode + index.ToString());
                            }

                            // Converts the 1-based position to the 0-based start that Source
                            // expects. With headings at positions 3 and 10, this section starts at
                            // element 2 and takes 7 elements, namely 2 through 8.
                            int intStart = tx.tCount - 1;
                            int intCount = tx1.tCount - tx.tCount;
                            // The final true is the keepSections flag, which keeps section
                            // properties in the extracted range.
                            List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(filePath), intStart, intCount, true),
                                };
                            // The output file repeats the folder name, for example
                            // savePath/completion2/completion2.docx. tUrl stores that path for
                            // FindSubject to reopen.
                            DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx");
                            tx.tUrl = savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx";

                            //创建根节点
                            XmlElement subQuestion_TX = xmldoc.CreateElement(tx.tCode);
                            // The element is created from the shared xmldoc, so rootEle must
                            // belong to that same document or AppendChild throws.
                            rootEle.AppendChild(subQuestion_TX);
                            // FindSubject appends this section's subject and message elements
                            // under the element stored here.
                            tx.tXml = subQuestion_TX;

                        }
                        else
                        {
                            if (!Directory.Exists(savePath + "/" + tx.tCode + index.ToString()))
                            {
                                Directory.CreateDirectory(savePath + "/" + tx.tCode + index.ToString());
                            }

                            int intStart = tx.tCount - 1;
                            // The only section runs to the end of the body. A heading at position
                            // 3 in a 25-element body gives start 2 and count 23.
                            int intCount = countParaMt - intStart;
                            List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(filePath), intStart, intCount, true),
                                };
                            DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx");
                            tx.tUrl = savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx";

                            //创建根节点
                            XmlElement subQuestion_TX = xmldoc.CreateElement(tx.tCode);
                            rootEle.AppendChild(subQuestion_TX);
                            tx.tXml = subQuestion_TX;
                        }
                    }
                    else if (index == alistTX.Count - 1 && index != 0)
                    {
                        // The last section also runs to the end of the body, including any
                        // trailing section-properties element.
                        TopicInfo tx = alistTX[index] as TopicInfo;

                        if (!Directory.Exists(savePath + "/" + tx.tCode + index.ToString()))
                        {
                            Directory.CreateDirectory(savePath + "/" + tx.tCode + index.ToString());
                        }
                        int intStart = tx.tCount - 1;
                        // Headings at positions 3 and 10 in a 25-element body give this last
                        // section start 9 and count 16.
                        int intCount = countParaMt - intStart;
                        List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(filePath), intStart, intCount, true),
                                };
                        DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx");
                        tx.tUrl = savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx";

                        //创建根节点
                        XmlElement subQuestion_TX = xmldoc.CreateElement(tx.tCode);
                        rootEle.AppendChild(subQuestion_TX);
                        tx.tXml = subQuestion_TX;
                    }
                    else
                    {
                        // Middle sections are always followed by another entry, so reading index +
                        // 1 stays in range.
                        TopicInfo tx = alistTX[index] as TopicInfo;

                        TopicInfo tx1 = alistTX[index + 1] as TopicInfo;

                        if (!Directory.Exists(savePath + "/" + tx.tCode + index.ToString()))
                        {
                            Directory.CreateDirectory(savePath + "/" + tx.tCode + index.ToString());
                        }

                        int intStart = tx.tCount - 1;
                        // The length is the distance to the next heading, so the next heading is
                        // not included in this section.
                        int intCount = tx1.tCount - tx.tCount;
                        List<Source> sourceTX = new List<Source>
                        {
                            new Source(new WmlDocument(filePath), intStart, intCount, true),
                        };
                        DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx");
                        tx.tUrl = savePath + "/" + tx.tCode + index.ToString() + "/" + tx.tCode + index.ToString() + ".docx";

                        //创建根节点
                        XmlElement subQuestion_TX = xmldoc.CreateElement(tx.tCode);
                        rootEle.AppendChild(subQuestion_TX);
                        tx.tXml = subQuestion_TX;
                    }
                }
                // Returns true even if no files were written for entries that came from the
                // caller.
                return true;
            }
            else
            {

                //当切断题型出错的时候
                XmlElement subQuestion_ERROR = xmldoc.CreateElement("message");
                // Status -3 tells the caller that no section type was recognised at all.
                subQuestion_ERROR.SetAttribute("statu", "-3");
                subQuestion_ERROR.InnerText = "当前选择的文档中没有识别到任何题型，请检查文档的题型规则和格式！";
                rootEle.AppendChild(subQuestion_ERROR);
                return false;
            }
        }

        /// <summary>
        /// 进行子题查看
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="savePath"></param>
        /// <param name="alistTX"></param>
        /// <param name="rootEle"></param>
        public static void FindSubject(string filePath, string savePath, ArrayList alistTX,
            XmlElement rootEle, ArrayList questionXML,
            ArrayList referAnswer, ArrayList referAnswerAnalysis)
        {
            // Must run after FindTopic on the same, unreordered list, because it reads tUrl and
            // tXml from each entry and rebuilds folder names from the list index.
            for (int index = 0; index < alistTX.Count; index++)
            {
                // Fresh list per section, so question numbering restarts at 1 in every section.
                ArrayList alistSJ = new ArrayList();

                TopicInfo tx = alistTX[index] as TopicInfo;

                IEnumerable<XElement> paraCollectionListP;
                int paraCountRets = 0;
                string strOpenFileName = tx.tUrl;

                // Unlike FindTopic, a read failure here is not wrapped and propagates as it is.
                using (var wDoc = WordprocessingDocument.Open(strOpenFileName, false))
                {
                    paraCollectionListP = wDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Elements();
                    paraCountRets = paraCollectionListP.Count();
                }

                if (paraCountRets > 0)
                {
                    // 1-based position of each body element within the section file. It advances
                    // whether or not the element matches.
                    int index_sum = 1;
                    // Counts only the matches, so question codes run subject1, subject2 and so on,
                    // with no gaps.
                    int index_aj = 1;
                    foreach (XElement paraItem in paraCollectionListP)
                    {
                        string paraInnerTextItem = paraItem.Value.Trim();

                        //查找子题 (支持一个题型中可以有多种子题的情况)
                        Match subjectMatch = new Regex(SUBJECT_CODE, RegexOptions.IgnoreCase).Match(paraInnerTextItem);
                        // Every element that matches the question-start pattern opens a new
                        // question. Elements before the first match, such as the section heading,
                        // go into no question file.
                        if (subjectMatch.Success)
                        {
                            //查询到子题
                            SubjectInfo sj = new SubjectInfo();
                            sj.tCount = index_sum;
                            sj.tCode = "subject" + index_aj.ToString();
                            sj.tMark = subjectMatch.Value;
                            sj.tEnCode = tx.tCode;
                            sj.tCnCode = tx.tMark;
                            // Equals the section folder name FindTopic created, because both use
                            // the code plus the same list index.
                            sj.tPath = tx.tCode + index;
                            sj.tTopic = tx.tCode;
                            alistSJ.Add(sj);
                            index_aj++;
                        }
                        index_sum++;
                    }
                }

                // splitSum accumulates across sections and calls and is never reset here.
                if (alistSJ.Count > 0)
                {
                    //记录查找到的子题的数量
                    splitSum += alistSJ.Count;

                    //查找到子题，进行子题处理
                    for (int k = 0; k < alistSJ.Count; k++)
                    {

                        //判断是否是客户端访问而不是进度条访问
                        if (isClient)
                        {
                            // Checked only for client calls, once before each question. On
                            // cancellation the remaining questions and sections are skipped and
                            // the final 99 progress message is not sent.
                            if (TokenSource.IsCancellationRequested)
                            {
                                // Clearing the source means a later call with isClient set needs a
                                // new TokenSource assigned first.
                                TokenSource = null;
                                return;
                            }
                        }

                        // Progress is capped at 99, so these messages never report completion. For
                        // example subjectNum 95 with sCoefficient 7 would give 102, so 99 is sent
                        // instead.
                        if (subjectNum >= 100)
                        {
                            MonitorMsg("智能切题中...", 99);
                        }
                        else
                        {
                            if (subjectNum + sCoefficient >= 100)
                            {
                                MonitorMsg("智能切题中...", 99);
                            }
                            else
                            {
                                MonitorMsg("智能切题中...", subjectNum + sCoefficient);
                            }
                        }
                        SubjectInfo sj = alistSJ[k] as SubjectInfo;

                        // Each question gets its own folder under the section folder, for example
                        // savePath/completion2/subject1.
                        if (!Directory.Exists(savePath + "/" + sj.tPath + "/" + sj.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + sj.tPath + "/" + sj.tCode);
                        }

                        if (k == 0)
                        {
                            if (alistSJ.Count > 1)
                            {
                                SubjectInfo sj1 = alistSJ[k + 1] as SubjectInfo;
                                // Works the same way as the section slicing. In a 12-element
                                // section with questions at positions 2, 5 and 9, question 1 takes
                                // elements 1 to 3, question 2 takes 4 to 7 and question 3 takes 8
                                // to 11.
                                int intStart = sj.tCount - 1;
                                int intCount = sj1.tCount - sj.tCount;
                                List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(strOpenFileName), intStart, intCount, true),
                                };
                                // Because tCode is "subject" + (k + 1), the file name matches the
                                // folder name, for example .../subject1/subject1.docx.
                                DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx");
                                sj.tUrl = savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx";
                            }
                            else
                            {
                                int intStart = sj.tCount - 1;
                                // A lone question runs from its start to the end of the section
                                // file.
                                int intCount = paraCountRets - intStart;
                                List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(strOpenFileName), intStart, intCount, true),
                                };
                                DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx");
                                sj.tUrl = savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx";
                            }

                        }
                        else if (k == alistSJ.Count - 1 & k != 0)
                        {
                            // The last question also takes everything to the end of the section
                            // file, such as any trailing content after it.
                            int intStart = sj.tCount - 1;
                            int intCount = paraCountRets - intStart;
                            List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(strOpenFileName), intStart, intCount, true),
                                };
                            DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx");
                            sj.tUrl = savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx";
                        }
                        else
                        {
                            // Only reached when k is neither the first nor the last index, so k +
                            // 1 is in range.
                            SubjectInfo sj1 = alistSJ[k + 1] as SubjectInfo;
                            int intStart = sj.tCount - 1;
                            int intCount = sj1.tCount - sj.tCount;
                            List<Source> sourceTX = new List<Source>
                                {
                                    new Source(new WmlDocument(strOpenFileName), intStart, intCount, true),
                                };
                            DocumentBuilder.BuildDocument(sourceTX, savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx");
                            sj.tUrl = savePath + "/" + sj.tPath + "/" + sj.tCode + "/subject" + (k + 1).ToString() + ".docx";
                        }


                        // tXml was set by FindTopic. A list entry that did not pass through
                        // FindTopic has no element here.
                        XmlElement parXml = tx.tXml;
                        XmlElement subjQues = xmldoc.CreateElement("subject");
                        parXml.AppendChild(subjQues);
                        sj.tXml = subjQues;

                        //在xml文件中加入标签
                        string strSJUrl = sj.tUrl;

                        ////切题题型标记
                        if (sj.tEnCode.ToLower() == "singlechoicequestion" || sj.tEnCode.ToLower() == "multichoicequestion" || sj.tEnCode.ToLower() == "completion" || sj.tEnCode.ToLower() == "judgmentquestion")
                        {
                            XmlElement aliasCode = xmldoc.CreateElement("alias_code");
                            // The alias is looked up by the section's heading text (tMark), not by
                            // its type code.
                            aliasCode.InnerText = AliasHelper.GetCodeByName(sj.tCnCode);   //设置题型的别名
                            subjQues.AppendChild(aliasCode);

                            string tType = sj.tEnCode;
                            // tType is passed by reference so the split can report a different
                            // type. This branch ignores that change and writes the section code as
                            // the type attribute.
                            RulesSubject.SplitSubject(savePath, strSJUrl, sj, questionXML, sj.tCnCode, referAnswer, referAnswerAnalysis, ref tType);
                            // The doc attribute records the question file path so the file can be
                            // located again from the XML.
                            subjQues.SetAttribute("type", sj.tEnCode);
                            subjQues.SetAttribute("doc", strSJUrl);
                            continue;
                        }
                        else if (sj.tEnCode.ToLower() == "choicequestion" || sj.tEnCode.ToLower() == "uncertainchoicequestion")
                        {
                            XmlElement aliasCode = xmldoc.CreateElement("alias_code");
                            aliasCode.InnerText = AliasHelper.GetCodeByName(sj.tCnCode);   //设置题型的别名
                            subjQues.AppendChild(aliasCode);

                            string tType = sj.tEnCode;
                            RulesSubject.SplitSubject(savePath, strSJUrl, sj, questionXML, sj.tCnCode, referAnswer, referAnswerAnalysis, ref tType);
                            // Unlike the branch above, this one writes tType as returned by
                            // SplitSubject, so the split's own type decision is what the XML
                            // records.
                            subjQues.SetAttribute("type", tType);
                            subjQues.SetAttribute("doc", strSJUrl);
                            continue;
                        }
                        else if (sj.tEnCode.ToLower() == "answerquestion" || sj.tEnCode.ToLower() == "cloze" || sj.tEnCode.ToLower() == "readingcomprehension" || sj.tEnCode.ToLower() == "choicewordcompletion")
                        {
                            XmlElement aliasCode = xmldoc.CreateElement("alias_code");
                            aliasCode.InnerText = AliasHelper.GetCodeByName(sj.tCnCode);   //设置题型的别名
                            subjQues.AppendChild(aliasCode);

                            string tType = sj.tEnCode;
                            // These section types go to RulesSubjectChild instead of RulesSubject.
                            // The type attribute keeps the section code whatever tType becomes.
                            RulesSubjectChild.SplitSubjectChild(savePath, strSJUrl, sj, questionXML, sj.tCnCode, referAnswer, referAnswerAnalysis, ref tType);
                            subjQues.SetAttribute("type", sj.tEnCode);
                            subjQues.SetAttribute("doc", strSJUrl);
                            continue;
                        }
                        else if (sj.tEnCode.ToLower() == "compositequestion")
                        {
                            XmlElement aliasCode = xmldoc.CreateElement("alias_code");
                            aliasCode.InnerText = AliasHelper.GetCodeByName(sj.tCnCode);   //设置题型的别名
                            subjQues.AppendChild(aliasCode);

                            string tType = sj.tEnCode;
                            RulesSubjectChild.SplitSubjectChild(savePath, strSJUrl, sj, questionXML, sj.tCnCode, referAnswer, referAnswerAnalysis, ref tType);
                            subjQues.SetAttribute("type", sj.tEnCode);
                            subjQues.SetAttribute("doc", strSJUrl);
                            continue;
                        }
                        else
                        {

                            XmlElement aliasCode = xmldoc.CreateElement("alias_code");
                            aliasCode.InnerText = AliasHelper.GetCodeByName(sj.tCnCode);   //设置题型的别名
                            subjQues.AppendChild(aliasCode);

                            string tType = sj.tEnCode;
                            // Any other code, including otherQuestion, also uses SplitSubjectChild
                            // but records the returned tType, as the choice branch does.
                            RulesSubjectChild.SplitSubjectChild(savePath, strSJUrl, sj, questionXML, sj.tCnCode, referAnswer, referAnswerAnalysis, ref tType);
                            subjQues.SetAttribute("type", tType);
                            subjQues.SetAttribute("doc", strSJUrl);
                        }
                    }
                }
                else
                {
                    // A section with no question starts gets a status -1 message under its own
                    // element, and no question folders are created for it.
                    XmlElement parXml = tx.tXml;
                    XmlElement message = xmldoc.CreateElement("message");
                    message.SetAttribute("statu", "-1");
                    message.InnerText = "当前【" + tx.tMark + "】题型中没有识别到小题。";
                    parXml.AppendChild(message);
                }
            }
            // Sent after all sections are processed, still at 99 rather than 100.
            MonitorMsg("智能切题中...", 99);
        }

        /// <summary>
        /// 对大题列表中的是否包含个某个元素进行验证
        /// </summary>
        /// <param name="aryList"></param>
        /// <param name="strCode"></param>
        /// <returns></returns>
        public static bool ContainsCode(ArrayList aryList, string strCode)
        {
            // Compares case-insensitively and returns false for an empty list.
            bool rtn_b = false;
            // The foreach casts each entry to OtherInfo, so every item in the list must be of that
            // type.
            foreach (OtherInfo tx in aryList)
            {
                if (tx.tCode.ToLower() == strCode.ToLower())
                {
                    rtn_b = true;
                    // continue does not end the loop, so the whole list is always scanned even
                    // after a match.
                    continue;
                }
            }
            return rtn_b;
        }

        /// <summary>
        /// 对单个大题文档进行切分处理
        /// </summary>
        /// <param name="subjectFileUrl">文档路径</param>
        /// <param name="subjectType">题型英文代码</param>
        /// <param name="savePath"></param>
        /// <param name="questionXML"></param>
        /// <param name="child_sj"></param>
        public static void FindSubjectSingle(string subjectFileUrl, string subjectType, string savePath,
           ArrayList questionXML, XmlElement child_sj)
        {
            //资源文件夹
            string subFileUrl = subjectFileUrl.Replace("/" + Path.GetFileName(subjectFileUrl), "");
            // Strips the file name and then the savePath prefix from the path. For
            // savePath/completion2/subject1/subject1.docx this leaves "completion2/subject1".
            subFileUrl = subFileUrl.Replace(savePath + "/", "");
            // foldersub[0] is the section folder and foldersub[1] is the question folder. A path
            // with fewer than two segments below savePath throws at the index lookups below.
            string[] foldersub = subFileUrl.Split('/');

            // Holds at most one entry, because the scan stops at the first match.
            ArrayList alistSJ = new ArrayList();
            IEnumerable<XElement> paraCollectionListP;
            int paraCountRets = 0;

            // Opened read-only. The elements stay in memory after the using block for the scan
            // below.
            using (var wDoc = WordprocessingDocument.Open(subjectFileUrl, false))
            {
                paraCollectionListP = wDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Elements();
                paraCountRets = paraCollectionListP.Count();
            }

            if (paraCountRets > 0)
            {
                // 1-based position of the first matching element, the same convention FindSubject
                // uses.
                int index_sum = 1;
                foreach (XElement paraItem in paraCollectionListP)
                {
                    string paraInnerTextItem = paraItem.Value.Trim();

                    //查找子题 (支持一个题型中可以有多种子题的情况)
                    Match subjectMatch = new Regex(SUBJECT_CODE, RegexOptions.IgnoreCase).Match(paraInnerTextItem);
                    if (subjectMatch.Success)
                    {
                        //查询到子题
                        SubjectInfo sj = new SubjectInfo();
                        sj.tCount = index_sum;
                        // Reuses the existing folder names so any files produced are placed beside
                        // the original question file.
                        sj.tCode = foldersub[1];
                        sj.tMark = subjectMatch.Value;
                        sj.tEnCode = subjectType;
                        // Unlike FindSubject, the type code also stands in for the heading text
                        // passed on as tCnCode.
                        sj.tCnCode = subjectType;
                        sj.tPath = foldersub[0];
                        sj.tTopic = subjectType;
                        alistSJ.Add(sj);
                        // Only the first match matters, because the whole file is treated as one
                        // question.
                        break;
                    }
                    index_sum++;
                }
            }

            // If nothing matches the question-start pattern, the method returns without any
            // output.
            if (alistSJ.Count > 0)
            {
                //查找到子题，进行子题处理

                SubjectInfo sj = alistSJ[0] as SubjectInfo;

                //记录xml文件
                sj.tXml = child_sj;
                // The caller's existing XML element is reused, so nothing new is appended to the
                // tree and no alias_code or attributes are written here.
                sj.tUrl = subjectFileUrl;

                ////切题题型标记
                if (subjectType.ToLower() == "singlechoicequestion" || subjectType.ToLower() == "multichoicequestion" || subjectType.ToLower() == "completion" || subjectType.ToLower() == "judgmentquestion")
                {
                    // The answer and analysis lists are passed as null, and the tType set by
                    // reference is not used afterwards.
                    string tType = sj.tEnCode;
                    RulesSubject.SplitSubject(savePath, subjectFileUrl, sj, questionXML, sj.tCnCode, null, null, ref tType);
                    return;
                }
                else if (subjectType.ToLower() == "choicequestion" || subjectType.ToLower() == "uncertainchoicequestion")
                {
                    string tType = sj.tEnCode;
                    RulesSubject.SplitSubject(savePath, subjectFileUrl, sj, questionXML, sj.tCnCode, null, null, ref tType);
                    return;
                }
                else if (subjectType.ToLower() == "answerquestion" || subjectType.ToLower() == "cloze" || subjectType.ToLower() == "readingcomprehension" || subjectType.ToLower() == "choicewordcompletion")
                {
                    // This branch and the final one make the same call, so every code outside the
                    // two RulesSubject groups is handled by SplitSubjectChild.
                    string tType = sj.tEnCode;
                    RulesSubjectChild.SplitSubjectChild(savePath, subjectFileUrl, sj, questionXML, sj.tCnCode, null, null, ref tType);
                    return;
                }
                else
                {
                    string tType = sj.tEnCode;
                    RulesSubjectChild.SplitSubjectChild(savePath, subjectFileUrl, sj, questionXML, sj.tCnCode, null, null, ref tType);
                    return;
                }
            }
        }

        /// <summary>
        /// 重新切分时获取子题数量
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static int FindSubjectCount(string filePath)
        {
            // Same read and error handling as FindTopic, but it only counts matches and writes no
            // files.
            int countParaMt = 0;
            // Returns 0 when the body is empty or when no element matches.
            int index_sum = 0;
            IEnumerable<XElement> paraCollectionList;

            using (var wDoc = WordprocessingDocument.Open(filePath, false))
            {
                try
                {
                    paraCollectionList = wDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Elements();
                    countParaMt = paraCollectionList.Count();
                }
                catch
                {
                    // Read failures are rethrown with the same message FindTopic uses.
                    throw new Exception("识别文档的格式版本异常。解决方法：可以尝试先新建一个文档，然后将此文档的内容拷贝到新建的文档中再进行切题。");
                }
            }

            if (countParaMt > 0)
            {
                foreach (XElement paraItem in paraCollectionList) //段落的数量
                {
                    string paraInnerText = paraItem.Value.Trim();

                    // Counts every matching body element, so the result equals the number of
                    // question files FindSubject would cut from this file.
                    Match match = new Regex(SUBJECT_CODE, RegexOptions.IgnoreCase).Match(paraInnerText);
                    if (match.Success)
                    {
                        index_sum += 1;
                    }
                }
            }
            return index_sum;
        }
    }
}

/*
 * Splits a Word exam paper into a question part and a reference-answer part. It then cuts the
 * answer part into answer and analysis documents, one set per subject or per small question.
 * Finally it turns single answer and analysis documents into XML nodes, HTML text files and
 * QuestionAnswer records. The splits in SeparateReferAnswer, SplitReferAnswer,
 * SplitReferAnswerBySmallSubject and SplitReferAnalysis all work the same way: they count the
 * body's child elements, take the 1-based position of the element whose trimmed text matches a
 * marker pattern, and have OpenXmlPowerTools' DocumentBuilder copy a start/count range into a new
 * .docx. The call order is FindReferAnswer, then SeparateReferAnswer, which drives the other split
 * methods and fills the caller's lists; the CheckRefer* lookups then read tUrl values from those
 * lists. SplitAnswer and SplitAnalysis each take one cut document and write into a caller-owned
 * XmlDocument and QuestionInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Linq.Expressions;
using System.Drawing.Imaging;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenXmlPowerTools;
using QuaviZa.Common;

namespace QuaviZa
{
    /// <summary>
    /// Holds only static methods and no state of its own. The marker patterns SUBJECT_CODE,
    /// SMALLSUBJECT_CODE, ANALYSIS_CODE and the judgment codes come from the RulesTopic base.
    /// Results pass between the methods only through the ArrayList arguments and the tUrl and
    /// alistChildren fields of the info objects.
    /// </summary>
    public class ReferAnswer : RulesTopic
    {
        /// <summary>
        /// 读取参考答案数据
        /// </summary>
        /// <param name="filePath">源文档地址</param>
        public static int FindReferAnswer(ArrayList referAnswerList, string filePath)
        {
            // Stays 0 when the body has no child elements, and then the marker search below is
            // skipped.
            int xDocxCount = 0;
            // Deferred query over the in-memory XDocument tree. It is enumerated again after the
            // using block has closed the package, which works because the tree already sits in
            // memory.
            IEnumerable<XElement> biWordBodyContent;
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(filePath, false))
            {

                try
                {
                    //获得转换后的XML
                    XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                    //正文内容
                    biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                    // Counts the direct children of w:body. The same count later bounds the slice
                    // that runs to the end of the document.
                    xDocxCount = biWordBodyContent.Count();

                    // Numbering properties are removed from the strongly typed body tree. The
                    // package was opened read-only, and the XDocument text used below was taken
                    // before this step.
                    IEnumerable<NumberingProperties> numberingPropertiesArray = xDoc.MainDocumentPart.Document.Body.Descendants<NumberingProperties>();
                    if (numberingPropertiesArray.Count() > 0)
                    {
                        foreach (NumberingProperties np in numberingPropertiesArray)
                        {
                            np.Remove();
                        }
                    }
                }
                catch
                {
                    // Any failure while reading the main part, such as a missing body element, is
                    // replaced by this general exception. The original exception is dropped, and
                    // the message tells the user to paste the content into a new document and
                    // split again.
                    throw new Exception("识别文档的格式版本异常。解决方法：可以尝试先新建一个文档，然后将此文档的内容拷贝到新建的文档中再进行切题。");
                }
            }
            if (xDocxCount > 0)
            {
                // ck is the 1-based position of the element being tested, so the first body
                // element counts as 1.
                int ck = 0;
                foreach (XElement x in biWordBodyContent)
                {
                    ck++;
                    //文本内容
                    string txtContent = x.Value.Trim();
                    // x.Value joins all descendant text of the element, so a marker spread across
                    // several runs still matches after trimming.
                    Match codeMatch = new Regex(Config.REFERANSWER_CODE, RegexOptions.IgnoreCase).Match(txtContent);
                    // Only the first matching element is recorded, then the loop stops, so one
                    // call adds at most one ReferAnswerInfo. With no match the list is left
                    // unchanged.
                    if (codeMatch.Success)
                    {
                        ReferAnswerInfo xInfo = new ReferAnswerInfo();
                        // Worked example: a marker in the fifth body element gives findNumber 5.
                        // SeparateReferAnswer turns that into a question part of indexes 0 to 3
                        // and an answer part starting at index 4.
                        xInfo.findNumber = ck;
                        xInfo.findCodeEn = "referAnswer";
                        xInfo.findCodeCn = "参考答案";
                        referAnswerList.Add(xInfo);
                        break;
                    }
                }
            }
            // Returns the element count whether or not a marker was found, so an empty
            // referAnswerList has to be checked before SeparateReferAnswer is called.
            return xDocxCount;
        }

        /// <summary>
        /// 分离参考答案与题目部分
        /// </summary>
        /// <param name="filePath">源文档地址</param>
        /// <param name="savePath">保存参考答案地址</param>
        /// <param name="xDocxCount">文档包含标签数量</param>
        public static void SeparateReferAnswer(ArrayList referAnswerList, string filePath, string savePath, int xDocxCount, ArrayList referAnswer, ArrayList referAnswerAnalysis)
        {
            // Precondition: index 0 holds a ReferAnswerInfo, as FindReferAnswer adds it. An empty
            // list throws ArgumentOutOfRangeException, and any other element type gives null
            // through the as cast.
            ReferAnswerInfo xInfo = referAnswerList[0] as ReferAnswerInfo;

            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            //题目部分--识别的参考答案word上一点
            int tiBegin = 0;
            // Source takes a start index and an element count, so the findNumber - 1 elements
            // before the marker form the question part. A marker in the first element gives a
            // count of 0.
            int tiEnd = xInfo.findNumber - 1;
            List<Source> wordArrSource = new List<Source>()
            {
                new Source(new WmlDocument(filePath), tiBegin, tiEnd, true)
            };
            // The question part is written as topicInfo.docx under savePath. The answer part below
            // is cut again from the original filePath, not from this output.
            DocumentBuilder.BuildDocument(wordArrSource, savePath + "/topicInfo.docx");
            //参考答案部分
            int seBegin = xInfo.findNumber - 1;
            // Count from the marker to the end: with 20 body elements and findNumber 5, seBegin is
            // 4 and seEnd is 16, covering indexes 4 to 19.
            int seEnd = xDocxCount - seBegin;
            List<Source> wordArrSource2 = new List<Source>()
            {
                new Source(new WmlDocument(filePath), seBegin, seEnd, true)
            };
            // The marker element itself becomes the first element of referAnswer.docx.
            // SplitReferAnswer then re-reads the file from this saved path.
            DocumentBuilder.BuildDocument(wordArrSource2, savePath + "/referAnswer.docx");

            //分离参考文档里的答案
            SplitReferAnswer(savePath + "/referAnswer.docx", savePath, referAnswer, referAnswerAnalysis);
        }

        /// <summary>
        /// 分离参考文档里的答案
        /// </summary>
        /// <param name="filePath">参考答案更目录</param>
        /// <param name="savePath">保存参考答案地址</param>
        public static void SplitReferAnswer(string filePath, string savePath, ArrayList referAnswer, ArrayList referAnswerAnalysis)
        {
            // Element count of referAnswer.docx. It bounds the slice of the last subject, which
            // runs to the end of the document.
            int xDocxCount = 0;
            IEnumerable<XElement> biWordBodyContent;
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(filePath, false))
            {
                try
                {
                    //获得转换后的XML
                    XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                    //正文内容
                    biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                    xDocxCount = biWordBodyContent.Count();
                }
                catch
                {
                    // Handled as in FindReferAnswer: any read failure becomes a general exception
                    // that advises rebuilding the document.
                    throw new Exception("识别参考答案文档的格式版本异常。解决方法：可以尝试先新建一个文档，然后将此文档的内容拷贝到新建的文档中再进行切题。");
                }
            }

            if (xDocxCount > 0)
            {
                // tn is the 1-based element position. tlNum numbers the matches in order, so the
                // nth matched subject gets tCode subjectn whatever number is printed in the
                // document.
                int tn = 0;
                int tlNum = 1;
                foreach (XElement x in biWordBodyContent)
                {
                    tn++;

                    //文本内容
                    string txtContent = x.Value.Trim();
                    Match subjectMatch = new Regex(SUBJECT_CODE, RegexOptions.IgnoreCase).Match(txtContent);
                    if (subjectMatch.Success)
                    {
                        ReferAnswerSubjectInfo referInfo = new ReferAnswerSubjectInfo();
                        referInfo.tCount = tn;
                        referInfo.tCode = "subject" + tlNum.ToString();
                        // Regex.Replace with [^0-9]+ keeps only ASCII digits. A matched value
                        // "12." gives "12", and a value written only in Chinese numerals or
                        // full-width digits gives an empty tMark. The lookups compare this string,
                        // not tCode.
                        referInfo.tMark = Regex.Replace(subjectMatch.Value, "[^0-9]+", "");
                        // Subject entries keep tEnCode and tCnCode empty. SplitReferAnalysis
                        // copies this empty tCnCode into the analysis entry, and
                        // CheckReferAnalysis uses it to tell subject-level analyses from
                        // small-question ones.
                        referInfo.tEnCode = "";
                        referInfo.tCnCode = "";
                        // tPath is the first folder level under savePath for every slice written
                        // below.
                        referInfo.tPath = "referAnswer";

                        referAnswer.Add(referInfo);
                        tlNum++;
                    }
                }
            }

            // Slicing rule: each subject runs from its marker to the element before the next
            // marker, and the last one runs to the end. With markers at positions 2, 7 and 12 of
            // 15 elements, the slices are start 1 count 5, start 6 count 5, and start 11 count 4.
            if (referAnswer.Count > 0)
            {
                for (int i = 0; i < referAnswer.Count; i++)
                {
                    // The first entry has its own branch because it may also be the only one. In
                    // that case its slice runs to the end of the document.
                    if (i == 0)
                    {
                        ReferAnswerSubjectInfo xInfo = referAnswer[i] as ReferAnswerSubjectInfo;
                        if (referAnswer.Count > 1)
                        {
                            // The next entry is read only for its tCount, which ends this slice.
                            ReferAnswerSubjectInfo yInfo = referAnswer[i + 1] as ReferAnswerSubjectInfo;
                            // Each subject gets savePath/referAnswer/subjectN. CreateDirectory
                            // also creates any missing parent folders.
                            if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode))
                            {
                                Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode);
                            }
                            // Turns the 1-based tCount into a 0-based start index.
                            int aBegin = xInfo.tCount - 1;
                            // Length is the distance between two markers: tCount 2 and 7 give 5
                            // elements, indexes 1 to 5.
                            int aEnd = yInfo.tCount - xInfo.tCount;
                            List<Source> wordArrSource = new List<Source>()
                            {
                                new Source(new WmlDocument(filePath), aBegin, aEnd, true)
                            };
                            // The file number comes from i + 1, which equals the number in tCode
                            // because both count the matched subjects in order.
                            DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                            // tUrl first holds the whole subject slice. If
                            // SplitReferAnswerBySmallSubject finds no small question,
                            // SplitReferAnalysis runs on this whole slice and may overwrite tUrl
                            // with its answer-only part.
                            xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                            //第一步拆分答案--按小题拆分
                            if (!SplitReferAnswerBySmallSubject(filePath, savePath, xInfo.tUrl, xInfo, referAnswerAnalysis))
                            {
                                //第二步拆分答案解析
                                SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                            }
                        }
                        else
                        {
                            if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode))
                            {
                                Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode);
                            }
                            int aBegin = xInfo.tCount - 1;
                            // A single subject runs to the end: tCount 3 in 10 elements gives
                            // start 2 and count 8.
                            int aEnd = xDocxCount - aBegin;
                            List<Source> wordArrSource = new List<Source>()
                            {
                                new Source(new WmlDocument(filePath), aBegin, aEnd, true)
                            };
                            DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                            xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                            //第一步拆分答案--按小题拆分
                            if (!SplitReferAnswerBySmallSubject(filePath, savePath, xInfo.tUrl, xInfo, referAnswerAnalysis))
                            {
                                //第二步拆分答案解析
                                SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                            }
                        }
                    }
                    else if (i == (referAnswer.Count - 1) && i != 0)
                    {
                        // Last of several subjects. The i != 0 test keeps a one-entry list in the
                        // first branch.
                        ReferAnswerSubjectInfo xInfo = referAnswer[i] as ReferAnswerSubjectInfo;
                        if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode);
                        }
                        int aBegin = xInfo.tCount - 1;
                        // The last slice is bounded by the document's element count instead of a
                        // next marker.
                        int aEnd = xDocxCount - aBegin;
                        List<Source> wordArrSource = new List<Source>()
                            {
                                new Source(new WmlDocument(filePath), aBegin, aEnd, true)
                            };
                        DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                        xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                        //第一步拆分答案--按小题拆分
                        if (!SplitReferAnswerBySmallSubject(filePath, savePath, xInfo.tUrl, xInfo, referAnswerAnalysis))
                        {
                            //第二步拆分答案解析
                            SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                        }
                    }
                    else
                    {
                        ReferAnswerSubjectInfo xInfo = referAnswer[i] as ReferAnswerSubjectInfo;
                        // Middle entries always have a successor, because the last index goes to
                        // the branch above.
                        ReferAnswerSubjectInfo yInfo = referAnswer[i + 1] as ReferAnswerSubjectInfo;
                        if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tCode);
                        }
                        int aBegin = xInfo.tCount - 1;
                        int aEnd = yInfo.tCount - xInfo.tCount;
                        List<Source> wordArrSource = new List<Source>()
                        {
                            new Source(new WmlDocument(filePath), aBegin, aEnd, true)
                        };
                        DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                        xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                        //第一步拆分答案--按小题拆分
                        if (!SplitReferAnswerBySmallSubject(filePath, savePath, xInfo.tUrl, xInfo, referAnswerAnalysis))
                        {
                            //第二步拆分答案解析
                            SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 分离参考答案里的参考答案按小题数拆分
        /// </summary>
        /// <param name="filePath">源文档地址</param>
        /// <param name="savePath">拆分后文档保存地址</param>
        /// <param name="document">参考答案路径地址</param>
        public static bool SplitReferAnswerBySmallSubject(string filePath, string savePath, string document, ReferAnswerSubjectInfo si, ArrayList referAnswerAnalysis)
        {
            // Collects the small-question entries of this one subject. It becomes si.alistChildren
            // whether or not anything is found.
            ArrayList list = new ArrayList();

            int xDocxCount = 0;
            // Opens the subject slice passed as document, not filePath. Unlike the callers above,
            // read errors here are not caught or reworded.
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
            {
                //获得转换后的XML
                XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                //正文内容
                IEnumerable<XElement> biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                xDocxCount = biWordBodyContent.Count();

                //开始分离小题
                int subNum = 1;
                // tn counts positions inside the subject slice, so the tCount values here are
                // relative to that slice, not to referAnswer.docx.
                int tn = 0;
                foreach (XElement x in biWordBodyContent)
                {
                    //X就是每个段落xml代码
                    tn++;
                    //获取段落内容
                    string txtContent = x.Value.Trim();
                    Match smallSubjectMatch = new Regex(SMALLSUBJECT_CODE,RegexOptions.IgnoreCase).Match(txtContent);
                    if (smallSubjectMatch.Success)
                    {
                        ReferAnswerSubjectInfo referInfo = new ReferAnswerSubjectInfo();
                        referInfo.tCount = tn;
                        // Numbering restarts at smallsubject1 for each subject, because subNum is
                        // local to this call.
                        referInfo.tCode = "smallsubject" + subNum.ToString();
                        referInfo.tMark = Regex.Replace(smallSubjectMatch.Value, "[^0-9]+", "");
                        // Links each child to its parent. tEnCode holds the parent's tCode (such
                        // as subject2) for the folder name, and tCnCode holds the parent's digit
                        // mark for the lookups.
                        referInfo.tEnCode = si.tCode;
                        referInfo.tCnCode = si.tMark;
                        referInfo.tPath = si.tPath;

                        list.Add(referInfo);
                        subNum++;
                    }
                }
            }

            // Same slicing rule as in SplitReferAnswer, applied inside the subject slice: each
            // small question runs up to the next marker, and the last one runs to the end.
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (i == 0)
                    {
                        ReferAnswerSubjectInfo xInfo = list[i] as ReferAnswerSubjectInfo;

                        // Folder layout is savePath/tPath/parent tCode/smallsubjectN, for example
                        // savePath/referAnswer/subject2/smallsubject1.
                        if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode);
                        }
                        if (list.Count > 1)
                        {
                            ReferAnswerSubjectInfo yInfo = list[i + 1] as ReferAnswerSubjectInfo;

                            // Elements before the first small-question marker, such as the subject
                            // marker at index 0, go into no small-question slice, unless that
                            // element also matches the small-question pattern.
                            int bBegin = xInfo.tCount - 1;
                            int bEnd = yInfo.tCount - xInfo.tCount;
                            List<Source> wordArrSource = new List<Source>()
                            {
                                new Source(new WmlDocument(document), bBegin, bEnd, true)
                            };
                            // Slices are copied from document, the subject slice, so the start
                            // indexes refer to that file.
                            DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                            xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";
                        }
                        else
                        {
                            int bBegin = xInfo.tCount - 1;
                            // With one small question, its slice runs from its marker to the end
                            // of the subject slice.
                            int bEnd = xDocxCount - bBegin;
                            List<Source> wordArrSource = new List<Source>()
                            {
                                new Source(new WmlDocument(document), bBegin, bEnd, true)
                            };
                            DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                            xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";
                        }
                        //第二步拆分答案解析
                        SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                    }
                    else if (i == (list.Count - 1) && i != 0)
                    {
                        ReferAnswerSubjectInfo xInfo = list[i] as ReferAnswerSubjectInfo;
                        if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode);
                        }
                        int bBegin = xInfo.tCount - 1;
                        // Count to the end: a marker at position 4 of 9 gives start 3 and count 6.
                        int bEnd = xDocxCount - bBegin;
                        List<Source> wordArrSource = new List<Source>()
                        {
                            new Source(new WmlDocument(document), bBegin, bEnd, true)
                        };
                        DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                        xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                        //第二步拆分答案解析
                        SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                    }
                    else
                    {
                        ReferAnswerSubjectInfo xInfo = list[i] as ReferAnswerSubjectInfo;
                        ReferAnswerSubjectInfo yInfo = list[i + 1] as ReferAnswerSubjectInfo;

                        if (!Directory.Exists(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode);
                        }
                        int bBegin = xInfo.tCount - 1;
                        int bEnd = yInfo.tCount - xInfo.tCount;
                        List<Source> wordArrSource = new List<Source>()
                        {
                            new Source(new WmlDocument(document), bBegin, bEnd, true)
                        };
                        DocumentBuilder.BuildDocument(wordArrSource, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx");
                        xInfo.tUrl = savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode + "/referanswer" + (i + 1).ToString() + ".docx";

                        //第二步拆分答案解析
                        SplitReferAnalysis(filePath, savePath + "/" + xInfo.tPath + "/" + xInfo.tEnCode + "/" + xInfo.tCode, xInfo.tUrl, xInfo, referAnswerAnalysis);
                    }
                }

                // Returning true tells SplitReferAnswer that the analyses were split per small
                // question, so it skips the subject-level analysis split.
                si.alistChildren = list;
                return true;
            }
            else
            {
                // An empty list is still assigned, so the three-argument CheckReferAnswer finds
                // Count 0 for this subject instead of null.
                si.alistChildren = list;
                return false;
            }

        }

        /// <summary>
        /// 分离参考答案或小题里的答案解析
        /// </summary>
        /// <param name="filePath">参考答案更目录</param>
        /// <param name="savePath">保存参考答案地址</param>
        /// <param name="document">参考答案或小题路径地址</param>
        public static void SplitReferAnalysis(string filePath, string savePath, string document, ReferAnswerSubjectInfo si, ArrayList referAnswerAnalysis)
        {
            // Holds at most one entry, because the scan stops at the first analysis marker.
            ArrayList list = new ArrayList();
            int xDocxCount = 0;
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
            {
                //获得转换后的XML
                XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                //正文内容
                IEnumerable<XElement> biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                xDocxCount = biWordBodyContent.Count();

                //查找"解析"句柄出现的位置
                int tn = 0;
                foreach (XElement x in biWordBodyContent)
                {
                    tn++;

                    //文本内容
                    string txtContent = x.Value.Trim();
                    // The first element whose text matches ANALYSIS_CODE splits the document.
                    // Later matches are ignored.
                    Match analysisMatch = new Regex(ANALYSIS_CODE, RegexOptions.IgnoreCase).Match(txtContent);
                    if (analysisMatch.Success)
                    {
                        ReferAnswerSubjectInfo referInfo = new ReferAnswerSubjectInfo();
                        // 1-based position of the analysis marker within document.
                        referInfo.tCount = tn;
                        referInfo.tCode = "analysis";
                        // tMark and tCnCode are copied from the owner. For a subject, tCnCode is
                        // empty and tMark is the subject number. For a small question, tCnCode is
                        // the subject number and tMark is the small-question number.
                        // CheckReferAnalysis relies on this pairing.
                        referInfo.tMark = si.tMark;
                        referInfo.tEnCode = "";
                        referInfo.tCnCode = si.tCnCode;

                        list.Add(referInfo);
                        break;
                    }
                }
            }

            // Without a marker nothing is written, and si.tUrl keeps pointing at the whole slice.
            if (list.Count > 0)
            {
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                ReferAnswerSubjectInfo yInfo = list[0] as ReferAnswerSubjectInfo;
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                //answer部分
                int saBegin = 0;//第一段开始
                // The answer part is everything before the marker: a marker at position 4 gives
                // start 0 and count 3, and a marker in the first element gives count 0.
                int saEnd = yInfo.tCount - 1;//第二段开始得索引
                List<Source> wordArrSourceA = new List<Source>()
                {
                    new Source(new WmlDocument(document), saBegin, saEnd, true)
                };
                DocumentBuilder.BuildDocument(wordArrSourceA, savePath + "/answer.docx");
                // Overwrites the owner's tUrl, so CheckReferAnswer then returns the answer-only
                // file instead of the full slice.
                si.tUrl = savePath + "/answer.docx";

                //analysis部分
                int sbBegin = yInfo.tCount - 1;
                // The analysis part runs from the marker to the end: position 4 of 10 elements
                // gives start 3 and count 7.
                int sbEnd = xDocxCount - sbBegin;
                List<Source> wordArrSourceB = new List<Source>()
                {
                    new Source(new WmlDocument(document), sbBegin, sbEnd, true)
                };
                DocumentBuilder.BuildDocument(wordArrSourceB, savePath + "/analysis.docx");
                yInfo.tUrl = savePath + "/analysis.docx";

                // Entries are appended in processing order across all subjects and small
                // questions. CheckReferAnalysis searches them in that order.
                referAnswerAnalysis.Add(yInfo);
            }
        }

        /// <summary>
        /// 找参考答案中是否有对应学科的参考答案（关系为学科-答案）
        /// </summary>
        public static string CheckReferAnswer(string siTMark, ArrayList referAnswer)
        {
            // A null list gives an empty string, the same result as no match.
            if (referAnswer == null) return "";
            //中文序号学科的判断
            string tlMark = Regex.Replace(siTMark, "[^0-9]+", "");
            // Returns the first subject whose tMark equals the digits-only form of siTMark; "3."
            // matches an entry with tMark "3". A mark with no ASCII digits becomes "" and matches
            // an entry whose tMark is also empty.
            for(int i = 0; i< referAnswer.Count; i++) 
            {
                ReferAnswerSubjectInfo tlInfo = referAnswer[i] as ReferAnswerSubjectInfo;
                if(tlInfo.tMark == tlMark)
                {
                    // This is the full subject slice or, after an analysis split, its answer-only
                    // part.
                    return tlInfo.tUrl;
                }
            }
            return "";
        }

        /// <summary>
        /// 找参考答案中是否有对应学科里的参考答案（关系为学科-小题-答案）
        /// </summary>
        public static string CheckReferAnswer(string siTMark, string siTMark2, ArrayList referAnswer)
        {
            if (referAnswer == null) return "";
            //中文序号学科的判断
            string tlMark = Regex.Replace(siTMark, "[^0-9]+", "");
            for (int i = 0; i < referAnswer.Count; i++)
            {
                ReferAnswerSubjectInfo tlInfo = referAnswer[i] as ReferAnswerSubjectInfo;
                if (tlInfo.tMark == tlMark)
                {
                    // Reads the children set by SplitReferAnswerBySmallSubject. If no child
                    // matches, the scan goes on to later subjects with the same number.
                    ArrayList sList = tlInfo.alistChildren;
                    if(sList.Count > 0)
                    {
                        for (int j = 0; j < sList.Count; j++)
                        {
                            ReferAnswerSubjectInfo smallTlInfo = sList[j] as ReferAnswerSubjectInfo;
                            // siTMark2 is reduced to digits the same way, so "(2)" becomes "2".
                            string tlMark2 = Regex.Replace(siTMark2, "[^0-9]+", "");
                            if(smallTlInfo.tMark == tlMark2)
                            {
                                // The child's tUrl is its small-question slice, or the answer-only
                                // part when an analysis marker was found in it.
                                return smallTlInfo.tUrl;
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Looks up an analysis by subject number alone. Entries with an empty tCnCode are
        /// subject-level and compare tMark. The others compare their parent number tCnCode, so the
        /// first small-question analysis recorded under that subject also answers this lookup.
        /// Returns "" for a null list or no match.
        /// </summary>
        public static string CheckReferAnalysis(string siTMark, ArrayList referAnalysis)
        {
            if (referAnalysis == null) return "";
            //中文序号学科的判断
            string tlMark = Regex.Replace(siTMark, "[^0-9]+", "");
            for (int i = 0; i < referAnalysis.Count; i++)
            {
                ReferAnswerSubjectInfo tlInfo = referAnalysis[i] as ReferAnswerSubjectInfo;
                if(tlInfo.tCnCode == "")
                {
                    if (tlInfo.tMark == tlMark)
                    {
                        return tlInfo.tUrl;
                    }
                }
                else { 
                    if (tlInfo.tCnCode == tlMark)
                    {
                        return tlInfo.tUrl;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 找参考答案中是否有对应学科的参考答案解析（关系为学科-解析）
        /// </summary>
        public static string CheckReferAnalysis(string siTMark, string siTMark2, ArrayList referAnalysis)
        {
            if (referAnalysis == null) return "";
            //中文序号学科的判断
            string tlMark = Regex.Replace(siTMark, "[^0-9]+", "");
            //小题序号的判断
            string tlMark2 = Regex.Replace(siTMark2, "[^0-9]+", "");
            // Subject-level entries match on the subject number alone and ignore siTMark2.
            // Small-question entries need both numbers: subject "2" with small question "3"
            // matches only the entry with tCnCode "2" and tMark "3".
            for (int i = 0; i < referAnalysis.Count; i++)
            {
                ReferAnswerSubjectInfo tlInfo = referAnalysis[i] as ReferAnswerSubjectInfo;

                if (tlInfo.tCnCode == "")
                {
                    if (tlInfo.tMark == tlMark)
                    {
                        return tlInfo.tUrl;
                    }
                }
                else {
                    if (tlInfo.tCnCode == tlMark){
                        if(tlInfo.tMark == tlMark2)
                        {
                            return tlInfo.tUrl;
                        }
                    }
                }                   

            }
            return "";
        }

        /// <summary>
        /// 生成答案资源列表
        /// </summary>
        /// <param name="savePath">体裁路径</param>
        /// <param name="document">题目四大部分Word路径</param>
        /// <param name="si">题目Word主体部分里的SubjectInfo</param>
        /// <param name="xmldoc">xmlDocument</param>
        /// <param name="queinfo">体裁Word主体XML描述</param>
        /// <param name="child_tx">题目四大部分Xml节点</param>
        /// <param name="findTxt">底部回答查找字符</param>
        /// <param name="txtUrl">题目四大部分Xml节点地址</param>
        public static void SplitAnswer(string savePath, string document, SubjectInfo si, XmlDocument xmldoc, QuestionInfo queinfo, XmlElement child_tx, string findTxt, string txtUrl, int optNum = 0)
        {
            // topicName picks the branch below. A non-empty tTopic takes priority over tEnCode,
            // and both are compared in lowercase.
            string topicName = "";
            if (si.tTopic == null || si.tTopic == "")
            {
                topicName = si.tEnCode.ToLower();
            }
            else
            {
                topicName = si.tTopic.ToLower();
            }

            //生成【参考答案】
            int xDocxCount = 0;
            // Element count of the answer document, used whenever the whole document is copied.
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
            {
                //获得转换后的XML
                XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                //正文内容
                IEnumerable<XElement> biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                xDocxCount = biWordBodyContent.Count();
            }

            //针对客观题的选择题
            if (topicName == "multichoicequestion" || topicName == "uncertainchoicequestion" || topicName == "choicequestion" || (topicName == "otherquestion" && queinfo.cate != "3" && queinfo.cate != "0"))
            {
                // Choice branch: the listed choice types, plus otherquestion unless cate is "3" or
                // "0". The whole body text is reduced to its answer letters.
                string bodyTxt = "";
                using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
                {
                    //获得转换后的XML
                    bodyTxt = xDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Value; //正文内容                    
                }
                // Subject markers are removed first. Then every character outside A–Z in either
                // case is dropped, because of IgnoreCase, so a remainder such as "B、D" becomes
                // "BD".
                string bodyTxt2 = Regex.Replace(bodyTxt, SUBJECT_CODE, "", RegexOptions.IgnoreCase);
                bodyTxt2 = Regex.Replace(bodyTxt2.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                // With no letters left the answer is reported missing with statu -2, and queinfo
                // is left unchanged.
                if (bodyTxt2 == "")
                {
                    XmlElement xel_answer = xmldoc.CreateElement("answer");
                    XmlElement xel_message = xmldoc.CreateElement("message");
                    xel_message.SetAttribute("statu", "-2");
                    xel_message.InnerText = "答案缺失";
                    xel_answer.AppendChild(xel_message);
                    child_tx.AppendChild(xel_answer);
                }
                else
                {
                    char[] letters = bodyTxt2.ToCharArray();
                    // One letter counts as a single answer. The whole source document is kept as
                    // answer.docx.
                    if (letters.Count() == 1)
                    {
                        XmlElement child_topicString = xmldoc.CreateElement("answer");

                        Match nonLetterMatch = new Regex("[^A-Z]+", RegexOptions.IgnoreCase).Match(bodyTxt2.Trim());
                        if (nonLetterMatch.Success)
                        {
                            XmlElement xel_message = xmldoc.CreateElement("message");
                            xel_message.SetAttribute("statu", "-2");
                            xel_message.InnerText = "答案与规范不符";
                            child_topicString.AppendChild(xel_message);
                            child_tx.AppendChild(child_topicString);
                        }   
                            else
                        {
                            //3开始摘要
                            int aBegin = 0;
                            // Copies every element: start 0 with the full count.
                            int aEnd = xDocxCount;//整份文档的元素个数
                            List<Source> wordArrSource1 = new List<Source>()
                            {
                                new Source(new WmlDocument(document), aBegin, aEnd, true)
                            };
                            DocumentBuilder.BuildDocument(wordArrSource1, savePath + "/answer.docx");
                            string answerDocxPath = savePath + "/answer.docx";

                            // SaveHtml returns the path of the generated HTML, which is then read
                            // back as text. The numbering pattern is passed through to the
                            // converter.
                            string homeSubjectHtml = WordConvertHelper.SaveHtml(answerDocxPath, Config.wApp, "<[0-9]{1,3}[.|．|、|。]");

                            string subjectContent = "";
                            StreamReader sr = new StreamReader(homeSubjectHtml, Encoding.Default);
                            subjectContent = sr.ReadToEnd();
                            sr.Close();

                            //移除mso-fareast-font-family中绝对路径的字符
                            subjectContent = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent, homeSubjectHtml);

                            // (?is) lets . span line breaks, and the lazy group takes the first
                            // body's content. A page with no body tag gives an empty string.
                            Regex regex = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                            string subjectContentBody = regex.Match(subjectContent).Groups["body"].Value;

                            string localSaveFolder = savePath + "/";
                            // Image references are pointed at answer.files, next to answer.docx in
                            // the converted folder form.
                            string filesFolderUrl = UrlReplace.UrlConvert(localSaveFolder) + "answer" + ".files" + "/";

                            //移除网页中的空格
                            subjectContentBody = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody, filesFolderUrl);
                            //移除网页中的图片等格式
                            subjectContentBody = HtmlFormatHelper.ArtilceClear(subjectContentBody);

                            subjectContentBody = HtmlFormatHelper.RegexReplace(subjectContentBody, "&nbsp;", "");

                            XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody);
                            child_topicString.AppendChild(cdata_arc);

                            // url uses the converted folder form. htm is built from the local
                            // folder and answer.htm, not from the path SaveHtml returned.
                            child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "answer" +".docx");
                            child_topicString.SetAttribute("htm", localSaveFolder + "answer" + ".htm");

                            child_tx.AppendChild(child_topicString);

                            //生成html内容并保存
                            FileStream leFileHtmStream = new FileStream(localSaveFolder + "answer" + ".txt", FileMode.Create, FileAccess.Write);
                            // answer.txt is created or truncated (FileMode.Create) and receives
                            // the cleaned body HTML.
                            StreamWriter lesteamWriterLJW = new StreamWriter(leFileHtmStream);
                            lesteamWriterLJW.WriteLine(subjectContentBody);
                            lesteamWriterLJW.Close();
                            leFileHtmStream.Close();

                            QuestionAnswer queAnswer = new QuestionAnswer();
                            queAnswer.con_prior = "2";
                            // txtUrl is relative, as in paper_id/txtUrl/answer.txt, unlike the
                            // local folder the files are written to.
                            queAnswer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer" + ".txt";
                            // txtContent keeps the letter itself, such as "B".
                            queAnswer.txtContent = bodyTxt2.Trim();
                            ArrayList queAnswerList = new ArrayList();
                            queAnswerList.Add(queAnswer);
                            queinfo.alistAnswer = queAnswerList;
                            
                            // multichoicequestion keeps cate "2" even with one letter. Every other
                            // type in this branch becomes "1".
                            if (topicName == "multichoicequestion")
                            {
                                queinfo.cate = "2";
                            }
                            else
                            {
                                queinfo.cate = "1";
                            }

                            
                        }
                        
                    }
                    else
                    {
                        
                        // Several letters: the whole document becomes answer.docx and answer.txt,
                        // and each letter also gets its own answerN.docx, .txt and answer element.
                        int reAnIndex = 1;
                        ArrayList alist = new ArrayList();
                        //3开始摘要
                        int aBegin = 0;
                        int aEnd = xDocxCount;//整份文档的元素个数
                        List<Source> wordArrSource1 = new List<Source>()
                        {
                            new Source(new WmlDocument(document), aBegin, aEnd, true)
                        };
                        DocumentBuilder.BuildDocument(wordArrSource1, savePath + "/answer.docx");
                        string answerDocxPath = savePath + "/answer.docx";

                        string homeSubjectHtml = WordConvertHelper.SaveHtml(answerDocxPath, Config.wApp, "<[0-9]{1,3}[.|．|、|。]");

                        string subjectContent = "";
                        StreamReader sr = new StreamReader(homeSubjectHtml, Encoding.Default);
                        subjectContent = sr.ReadToEnd();
                        sr.Close();
                        // Unlike the single-letter path, ReplaceFontEmphasizeDot is not applied to
                        // this combined HTML before the body is taken.
                        Regex regex = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                        string subjectContentBody = regex.Match(subjectContent).Groups["body"].Value;

                        string localSaveFolder = savePath + "/";
                        string filesFolderUrl = UrlReplace.UrlConvert(localSaveFolder) + "answer" + ".files" + "/";

                        //移除网页中的空格
                        subjectContentBody = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody, filesFolderUrl);
                        //移除网页中的图片等格式
                        subjectContentBody = HtmlFormatHelper.ArtilceClear(subjectContentBody);                        
                        subjectContentBody = HtmlFormatHelper.RegexReplace(subjectContentBody, "&nbsp;", "");

                        //生成html内容并保存
                        FileStream leFileHtmStream = new FileStream(localSaveFolder + "answer" + ".txt", FileMode.Create, FileAccess.Write);
                        StreamWriter lesteamWriterLJW = new StreamWriter(leFileHtmStream);
                        lesteamWriterLJW.WriteLine(subjectContentBody);
                        lesteamWriterLJW.Close();
                        leFileHtmStream.Close();

                        // For "ACD" this gives answer1 for A, answer2 for C and answer3 for D.
                        // reAnIndex advances only when a letter is accepted.
                        foreach (char c in letters)
                        {
                            XmlElement child_topicString = xmldoc.CreateElement("answer");

                            Match nonLetterMatch = new Regex("[^A-Z]+", RegexOptions.IgnoreCase).Match(c.ToString().Trim());
                            if (nonLetterMatch.Success)
                            {
                                XmlElement xel_message = xmldoc.CreateElement("message");
                                xel_message.SetAttribute("statu", "-2");
                                xel_message.InnerText = "答案与规范不符";
                                child_topicString.AppendChild(xel_message);
                                child_tx.AppendChild(child_topicString);
                                break;     
                            }
                            else
                            {
                                string savePath2 = savePath + "/answer" + reAnIndex.ToString() + ".docx";
                                // Each per-letter document is built from the letter text alone,
                                // not copied from the source.
                                OpenXmlHelper.CreateWordDoc(savePath2, c.ToString().Trim());
                                // An empty pattern is passed to the converter for single letters.
                                string homeSubjectHtml2 = WordConvertHelper.SaveHtml(savePath2, Config.wApp, "");

                                string subjectContent2 = "";
                                StreamReader sr2 = new StreamReader(homeSubjectHtml2, Encoding.Default);
                                subjectContent2 = sr2.ReadToEnd();
                                sr2.Close();

                                //移除mso-fareast-font-family中绝对路径的字符
                                subjectContent2 = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent2, homeSubjectHtml2);

                                Regex regex2 = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                                string subjectContentBody2 = regex2.Match(subjectContent2).Groups["body"].Value;

                                string localSaveFolder2 = savePath + "/";
                                // Each letter's images resolve under its own answerN.files folder.
                                string filesFolderUrl2 = UrlReplace.UrlConvert(localSaveFolder2) + "answer" + reAnIndex.ToString() + ".files" + "/";

                                //移除网页中的空格
                                subjectContentBody2 = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody2, filesFolderUrl2);
                                //移除网页中的图片等格式
                                subjectContentBody2 = HtmlFormatHelper.ArtilceClear(subjectContentBody2);
                                subjectContentBody2 = HtmlFormatHelper.RegexReplace(subjectContentBody2, "&nbsp;", "");

                                XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody2);
                                child_topicString.AppendChild(cdata_arc);

                                child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder2) + "answer" + reAnIndex.ToString() + ".docx");
                                child_topicString.SetAttribute("htm", localSaveFolder2 + "answer" + reAnIndex.ToString() + ".htm");

                                child_tx.AppendChild(child_topicString);

                                

                                //生成html内容并保存
                                FileStream xFileHtmStream = new FileStream(localSaveFolder2 + "answer" + reAnIndex.ToString() + ".txt", FileMode.Create, FileAccess.Write);
                                StreamWriter xsteamWriterLJW = new StreamWriter(xFileHtmStream);
                                xsteamWriterLJW.WriteLine(subjectContentBody2);
                                xsteamWriterLJW.Close();
                                xFileHtmStream.Close();

                                QuestionAnswer que_answer = new QuestionAnswer();
                                que_answer.con_prior = "2";
                                // One relative path per letter, such as
                                // paper_id/txtUrl/answer2.txt.
                                que_answer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer" + reAnIndex.ToString() + ".txt";
                                que_answer.txtContent = c.ToString().Trim();
                                alist.Add(que_answer);

                                reAnIndex++;
                            }
                            
                        }

                        //自定义排序
                        alist.Sort(new AscQuestionAnswer());

                        // alist is sorted with AscQuestionAnswer before it replaces
                        // queinfo.alistAnswer. cate "2" marks several answers whatever the topic
                        // name.
                        queinfo.alistAnswer = alist;
                        queinfo.cate = "2";

                    }
                }

            }
            else if (topicName == "compositequestion" && queinfo.cate == "12" || (topicName == "otherquestion" && queinfo.cate == "0"))
            {
                // The condition groups as (compositequestion and cate "12") or (otherquestion and
                // cate "0"), because && binds tighter than ||. With optNum > 0 the answer is read
                // as choice letters, and the type attribute of child_tx is rewritten.
                if(optNum > 0){
                    string bodyTxt = "";
                    using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
                    {
                        //获得转换后的XML
                        bodyTxt = xDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Value; //正文内容                    
                    }
                    string bodyTxt2 = Regex.Replace(bodyTxt, SUBJECT_CODE, "", RegexOptions.IgnoreCase);
                    // Removes a label made of 答, one to four 案, and one of . ． : ：. A | inside a
                    // character class is a literal character, not an alternation.
                    bodyTxt2 = Regex.Replace(bodyTxt2, "答案{1,4}[.|．|:|：]", "", RegexOptions.IgnoreCase);
                    // findTxt is used as a regex pattern here, so any metacharacters in it take
                    // effect.
                    bodyTxt2 = Regex.Replace(bodyTxt2, findTxt, "", RegexOptions.IgnoreCase);

                    string retBodyTxt = Regex.Replace(bodyTxt2.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                    // No letters: the question is flagged as a probable choice question with no
                    // answer found, yet it is still retyped as singlechoicequestion with cate "1".
                    if (retBodyTxt == "")
                    {
                        XmlElement xel_answer = xmldoc.CreateElement("answer");

                        XmlElement xel_message = xmldoc.CreateElement("message");
                        xel_message.SetAttribute("statu", "-2");
                        xel_message.InnerText = "识别题型可能为选择题型，但未识别到答案，请检查";
                        xel_answer.AppendChild(xel_message);
                        child_tx.AppendChild(xel_answer);

                        queinfo.cate = "1";
                        child_tx.SetAttribute("type", "singlechoicequestion");
                    }
                    else
                    {
                        char[] letters = retBodyTxt.ToCharArray();
                        if (letters.Count() == 1)
                        {
                            XmlElement child_topicString = xmldoc.CreateElement("answer");

                            Match nonLetterMatch = new Regex("[^A-Z]+", RegexOptions.IgnoreCase).Match(retBodyTxt.Trim());
                            if (nonLetterMatch.Success)
                            {
                                XmlElement xel_message = xmldoc.CreateElement("message");
                                xel_message.SetAttribute("statu", "-2");
                                xel_message.InnerText = "答案与规范不符";
                                child_topicString.AppendChild(xel_message);
                                child_tx.AppendChild(child_topicString);
                            }
                            else
                            {
                            // Single letter: answer.docx is generated from the letter alone
                            // instead of being copied from document.
                            string savePath2 = savePath + "/answer.docx";
                            OpenXmlHelper.CreateWordDoc(savePath2, retBodyTxt.Trim());
                            string homeSubjectHtml2 = WordConvertHelper.SaveHtml(savePath2, Config.wApp, "<[0-9]{1,3}[.|．|、|。]");

                            string subjectContent2 = "";
                            StreamReader sr2 = new StreamReader(homeSubjectHtml2, Encoding.Default);
                            subjectContent2 = sr2.ReadToEnd();
                            sr2.Close();

                            //移除mso-fareast-font-family中绝对路径的字符
                            subjectContent2 = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent2, homeSubjectHtml2);

                            Regex regex2 = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                            string subjectContentBody2 = regex2.Match(subjectContent2).Groups["body"].Value;

                            string localSaveFolder2 = savePath + "/";
                            string filesFolderUrl2 = UrlReplace.UrlConvert(localSaveFolder2) + "answer" + ".files" + "/";

                            //移除网页中的空格
                            subjectContentBody2 = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody2, filesFolderUrl2);
                            //移除网页中的图片等格式
                            subjectContentBody2 = HtmlFormatHelper.ArtilceClear(subjectContentBody2);
                            subjectContentBody2 = HtmlFormatHelper.RegexReplace(subjectContentBody2, "&nbsp;", "");

                            XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody2);
                            child_topicString.AppendChild(cdata_arc);

                            child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder2) + "answer.docx");
                            child_topicString.SetAttribute("htm", localSaveFolder2 + "answer.htm");

                            child_tx.AppendChild(child_topicString);

                            //生成html内容并保存
                            FileStream xFileHtmStream = new FileStream(localSaveFolder2 + "answer.txt", FileMode.Create, FileAccess.Write);
                            StreamWriter xsteamWriterLJW = new StreamWriter(xFileHtmStream);
                            xsteamWriterLJW.WriteLine(subjectContentBody2);
                            xsteamWriterLJW.Close();
                            xFileHtmStream.Close();

                            QuestionAnswer que_answer = new QuestionAnswer();
                            que_answer.con_prior = "2";
                            que_answer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer.txt";
                            que_answer.txtContent = retBodyTxt.Trim();

                            ArrayList alist = new ArrayList();
                            alist.Add(que_answer);

                            queinfo.alistAnswer = alist;
                        }
                            // cate and type are set after the inner if/else, so they apply on the
                            // message path too.
                            queinfo.cate = "1";
                            child_tx.AppendChild(child_topicString);

                            child_tx.SetAttribute("type", "singlechoicequestion");
                        }
                        else
                        {
                            // Several letters: answer.docx and answer.txt hold all letters
                            // together. Then each letter gets answerN files, as in the choice
                            // branch, and the type becomes multichoicequestion.
                            int reAnIndex = 1;
                            ArrayList alist = new ArrayList();

                            string savePath2 = savePath + "/answer.docx";
                            OpenXmlHelper.CreateWordDoc(savePath2, retBodyTxt.Trim());

                            string homeSubjectHtml2 = WordConvertHelper.SaveHtml(savePath2, Config.wApp, "<[0-9]{1,3}[.|．|、|。]");

                            string subjectContent2 = "";
                            StreamReader sr2 = new StreamReader(homeSubjectHtml2, Encoding.Default);
                            subjectContent2 = sr2.ReadToEnd();
                            sr2.Close();

                            Regex regex2 = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                            string subjectContentBody2 = regex2.Match(subjectContent2).Groups["body"].Value;

                            string localSaveFolder2 = savePath + "/";
                            string filesFolderUrl2 = UrlReplace.UrlConvert(localSaveFolder2) + "answer" + ".files" + "/";

                            //移除网页中的空格
                            subjectContentBody2 = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody2, filesFolderUrl2);
                            //移除网页中的图片等格式
                            subjectContentBody2 = HtmlFormatHelper.ArtilceClear(subjectContentBody2);
                            subjectContentBody2 = HtmlFormatHelper.RegexReplace(subjectContentBody2, "&nbsp;", "");

                            //生成html内容并保存
                            FileStream xFileHtmStream = new FileStream(localSaveFolder2 + "answer" + ".txt", FileMode.Create, FileAccess.Write);
                            StreamWriter xsteamWriterLJW = new StreamWriter(xFileHtmStream);
                            xsteamWriterLJW.WriteLine(subjectContentBody2);
                            xsteamWriterLJW.Close();
                            xFileHtmStream.Close();

                            foreach (char c in letters)
                            {
                                XmlElement child_topicString = xmldoc.CreateElement("answer");

                                Match nonLetterMatch = new Regex("[^A-Z]+", RegexOptions.IgnoreCase).Match(c.ToString().Trim());
                                if (nonLetterMatch.Success)
                                {
                                    XmlElement xel_message = xmldoc.CreateElement("message");
                                    xel_message.SetAttribute("statu", "-2");
                                    xel_message.InnerText = "答案与规范不符";
                                    child_topicString.AppendChild(xel_message);
                                    child_tx.AppendChild(child_topicString);
                                    break;
                                }
                                else
                                {
                                    // The per-letter files are numbered from 1, so "BD" gives
                                    // answer1.docx with B and answer2.docx with D.
                                    string savePath3 = savePath + "/answer" + reAnIndex.ToString() + ".docx";
                                    OpenXmlHelper.CreateWordDoc(savePath3, c.ToString().Trim());
                                    string homeSubjectHtml3 = WordConvertHelper.SaveHtml(savePath3, Config.wApp, "");

                                    string subjectContent3 = "";
                                    StreamReader sr3 = new StreamReader(homeSubjectHtml3, Encoding.Default);
                                    subjectContent3 = sr3.ReadToEnd();
                                    sr3.Close();

                                    //移除mso-fareast-font-family中绝对路径的字符
                                    subjectContent3 = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent3, homeSubjectHtml3);

                                    Regex regex3 = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                                    string subjectContentBody3 = regex3.Match(subjectContent3).Groups["body"].Value;

                                    string localSaveFolder3 = savePath + "/";
                                    string filesFolderUrl3 = UrlReplace.UrlConvert(localSaveFolder3) + "answer" + reAnIndex.ToString() + ".files" + "/";

                                    //移除网页中的空格
                                    subjectContentBody3 = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody3, filesFolderUrl3);
                                    //移除网页中的图片等格式
                                    subjectContentBody3 = HtmlFormatHelper.ArtilceClear(subjectContentBody3);
                                    subjectContentBody3 = HtmlFormatHelper.RegexReplace(subjectContentBody3, "&nbsp;", "");

                                    XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody3);
                                    child_topicString.AppendChild(cdata_arc);

                                    child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder3) + "answer" + reAnIndex.ToString() + ".docx");
                                    child_topicString.SetAttribute("htm", localSaveFolder3 + "answer" + reAnIndex.ToString() + ".htm");

                                    child_tx.AppendChild(child_topicString);

                                    //生成html内容并保存
                                    FileStream xFileHtmStream2 = new FileStream(localSaveFolder3 + "answer" + reAnIndex.ToString() + ".txt", FileMode.Create, FileAccess.Write);
                                    StreamWriter xsteamWriterLJW2 = new StreamWriter(xFileHtmStream2);
                                    xsteamWriterLJW2.WriteLine(subjectContentBody3);
                                    xsteamWriterLJW2.Close();
                                    xFileHtmStream2.Close();

                                    QuestionAnswer que_answer = new QuestionAnswer();
                                    que_answer.con_prior = "2";
                                    que_answer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer" + reAnIndex.ToString() + ".txt";
                                    que_answer.txtContent = c.ToString().Trim();
                                    alist.Add(que_answer);

                                    reAnIndex++;
                                }
                            }

                            //自定义排序
                            alist.Sort(new AscQuestionAnswer());

                            queinfo.alistAnswer = alist;
                            queinfo.cate = "2";
                            // Replaces the composite or other type on child_tx with
                            // multichoicequestion.
                            child_tx.SetAttribute("type", "multichoicequestion");
                        }

                    }
                }
                else
                {

                    // Without options, the text decides between a judgment answer and an open
                    // answer.
                    XmlElement child_topicString = xmldoc.CreateElement("answer");

                    string bodyTxt = "";
                    int picCount = 0;

                    using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
                    {
                        //获得转换后的XML
                        bodyTxt = xDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Value; //正文内容
                        // Drawings are counted so that an answer made only of pictures is not
                        // reported as missing.
                        picCount = xDoc.MainDocumentPart.GetXDocument().Descendants(W.drawing).ToList().Count;
                    }
                    string bodyTxt2 = Regex.Replace(bodyTxt, SUBJECT_CODE, "", RegexOptions.IgnoreCase);
                    bodyTxt2 = Regex.Replace(bodyTxt2, "答案{1,4}[.|．|:|：]", "", RegexOptions.IgnoreCase);
                    bodyTxt2 = Regex.Replace(bodyTxt2, findTxt, "", RegexOptions.IgnoreCase);
                    //包括 对错判断题处理 答案为 对、√、T、true、true、,偏判断类止4个字，判断题目标识对错字符也是此4个字符
                    if (bodyTxt2.Length <= 4 && (Regex.IsMatch(bodyTxt2, JUDGMENT_TRUE_CODE, RegexOptions.IgnoreCase) || bodyTxt2.Contains("对") || bodyTxt2.Contains("正确") || bodyTxt2.Contains("√") || bodyTxt2.Contains("正")) && !bodyTxt2.Contains("不"))
                    {
                        // "正确" has 2 characters and no 不, so it becomes √ with cate "5". "不正确"
                        // fails this test because of 不 and matches the next one, becoming ×. Any
                        // remainder longer than 4 characters is an open answer.
                        bodyTxt2 = "√";
                        queinfo.cate = "5";
                        child_tx.SetAttribute("type", "judgmentquestion");
                    }
                    else if (bodyTxt2.Length <= 4 && (Regex.IsMatch(bodyTxt2, JUDGMENT_FALSE_CODE, RegexOptions.IgnoreCase) || bodyTxt2.Contains("错") || bodyTxt2.Contains("错误") || bodyTxt2.Contains("×") || bodyTxt2.Contains("负") || bodyTxt2.Contains("不对") || bodyTxt2.Contains("不正确")))
                    {
                        // False markers are tested only after the true test failed, such as "错" or
                        // "×".
                        bodyTxt2 = "×";
                        queinfo.cate = "5";
                        child_tx.SetAttribute("type", "judgmentquestion");
                    }
                    else
                    {
                        // Everything else is an open answer with cate "3". It is flagged missing
                        // only when no text and no drawing remain.
                        queinfo.cate = "3";
                        child_tx.SetAttribute("type", "answerquestion");
                        if (bodyTxt2 == "" && picCount == 0)
                        {
                            XmlElement xel_message = xmldoc.CreateElement("message");
                            xel_message.SetAttribute("statu", "-2");
                            xel_message.InnerText = "答案缺失";
                            child_topicString.AppendChild(xel_message);
                        }
                    }

                    int aBegin = 0;
                    int aEnd = xDocxCount;//整份文档的元素个数
                    List<Source> wordArrSource1 = new List<Source>()
                    {
                        new Source(new WmlDocument(document), aBegin, aEnd, true)
                    };
                    // The full document is still copied and converted, for judgment answers too.
                    DocumentBuilder.BuildDocument(wordArrSource1, savePath + "/answer.docx");
                    string answerDocxPath = savePath + "/answer.docx";

                    string homeSubjectHtml = WordConvertHelper.SaveHtml(answerDocxPath, Config.wApp, findTxt);
                    string subjectContent = "";
                    StreamReader sr = new StreamReader(homeSubjectHtml, Encoding.Default);
                    subjectContent = sr.ReadToEnd();
                    sr.Close();

                    //移除mso-fareast-font-family中绝对路径的字符
                    subjectContent = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent, homeSubjectHtml);

                    Regex regex = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                    string subjectContentBody = regex.Match(subjectContent).Groups["body"].Value;

                    string localSaveFolder = savePath + "/";
                    string filesFolderUrl = UrlReplace.UrlConvert(localSaveFolder) + "answer" + ".files" + "/";

                    //移除网页中的空格
                    subjectContentBody = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody, filesFolderUrl);
                    //移除网页中的图片等格式
                    subjectContentBody = HtmlFormatHelper.ArtilceClear(subjectContentBody);
                    
                    //生成html内容并保存
                    FileStream leFileHtmStream = new FileStream(localSaveFolder + "answer" + ".txt", FileMode.Create, FileAccess.Write);
                    StreamWriter lesteamWriterLJW = new StreamWriter(leFileHtmStream);
                    lesteamWriterLJW.WriteLine(subjectContentBody);
                    lesteamWriterLJW.Close();
                    leFileHtmStream.Close();

                    // The answer element shows the plain text bodyTxt2 (√, × or the cleaned open
                    // answer) wrapped in div/p/span, while answer.txt holds the converted HTML.
                    XmlCDataSection cdata_arc = xmldoc.CreateCDataSection("<div> <p><span>"+ bodyTxt2 + "</span></p> </div>");
                    child_topicString.AppendChild(cdata_arc);

                    child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "answer.docx");
                    child_topicString.SetAttribute("htm", localSaveFolder + "answer.htm");

                    //生成Txt内容并保存
                    ArrayList alist = new ArrayList();
                    QuestionAnswer queAnswer = new QuestionAnswer();
                    queAnswer.con_prior = "2";
                    queAnswer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer.txt";
                    // txtContent is set only for judgment answers, to √ or ×. Open answers leave
                    // it unset.
                    if(queinfo.cate == "5")
                    {
                        queAnswer.txtContent = bodyTxt2;
                    }                    
                    alist.Add(queAnswer);
                    queinfo.alistAnswer = alist;

                    child_tx.AppendChild(child_topicString);
                }

            }
            else
            {
                // All other topics: the full document becomes answer.docx, and its HTML goes to
                // answer.txt before the type-specific handling below.
                XmlElement child_topicString = xmldoc.CreateElement("answer");

                int aBegin = 0;
                int aEnd = xDocxCount;//整份文档的元素个数
                List<Source> wordArrSource1 = new List<Source>()
                {
                    new Source(new WmlDocument(document), aBegin, aEnd, true)
                };
                DocumentBuilder.BuildDocument(wordArrSource1, savePath + "/answer.docx");
                string answerDocxPath = savePath + "/answer.docx";

                // findTxt goes to the converter here, instead of the fixed numbering pattern used
                // in the choice branches.
                string homeSubjectHtml = WordConvertHelper.SaveHtml(answerDocxPath, Config.wApp, findTxt);
                string subjectContent = "";
                StreamReader sr = new StreamReader(homeSubjectHtml, Encoding.Default);
                subjectContent = sr.ReadToEnd();
                sr.Close();

                //移除mso-fareast-font-family中绝对路径的字符
                subjectContent = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent, homeSubjectHtml);

                Regex regex = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                string subjectContentBody = regex.Match(subjectContent).Groups["body"].Value;

                string localSaveFolder = savePath + "/";
                string filesFolderUrl = UrlReplace.UrlConvert(localSaveFolder) + "answer" + ".files" + "/";

                //移除网页中的空格
                subjectContentBody = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody, filesFolderUrl);

                //移除网页中的图片等格式
                subjectContentBody = HtmlFormatHelper.ArtilceClear(subjectContentBody);

                if (topicName == "choicequestion" || topicName == "singlechoicequestion" || topicName == "cloze" || topicName == "readingcomprehension" || topicName == "choicewordcompletion")
                {
                    // The &nbsp; entities are removed only for letter-answer types, so open
                    // answers keep their spacing.
                    subjectContentBody = HtmlFormatHelper.RegexReplace(subjectContentBody, "&nbsp;", "");
                }

                //生成html内容并保存
                FileStream leFileHtmStream = new FileStream(localSaveFolder + "answer" + ".txt", FileMode.Create, FileAccess.Write);
                StreamWriter lesteamWriterLJW = new StreamWriter(leFileHtmStream);
                lesteamWriterLJW.WriteLine(subjectContentBody);
                lesteamWriterLJW.Close();
                leFileHtmStream.Close();

                //对错判断题处理
                if (topicName == "judgmentquestion")
                {
                    string bodyTxt = "";
                    // Text is read from the copied answer.docx, not from document.
                    using (WordprocessingDocument xDoc = WordprocessingDocument.Open(answerDocxPath, false))
                    {
                        //获得转换后的XML
                        bodyTxt = xDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Value; //正文内容                    
                    }
                    // Unlike the branch above, there is no length limit here; T and F count only
                    // as whole words, and a negated true marker, such as "不对", is false.
                    if ((Regex.IsMatch(bodyTxt, JUDGMENT_TRUE_CODE, RegexOptions.IgnoreCase) || bodyTxt.Contains("对") || bodyTxt.Contains("正确") || bodyTxt.Contains("√") || bodyTxt.Contains("正")) && !bodyTxt.Contains("不"))
                    {
                        bodyTxt = "√";
                    }
                    else if (Regex.IsMatch(bodyTxt, JUDGMENT_FALSE_CODE, RegexOptions.IgnoreCase) || bodyTxt.Contains("错") || bodyTxt.Contains("错误") || bodyTxt.Contains("×") || bodyTxt.Contains("负") || bodyTxt.Contains("不对") || bodyTxt.Contains("不正确"))
                    {
                        bodyTxt = "×";
                    }
                    else
                    {
                        if (bodyTxt.Trim() == "")
                        {
                            XmlElement xel_message = xmldoc.CreateElement("message");
                            xel_message.SetAttribute("statu", "-2");
                            xel_message.InnerText = "答案缺失";
                            child_topicString.AppendChild(xel_message);
                        }
                        else
                        {
                            XmlElement xel_message = xmldoc.CreateElement("message");
                            xel_message.SetAttribute("statu", "-2");
                            xel_message.InnerText = "答案与规范不符";
                            child_topicString.AppendChild(xel_message);
                        }
                        // Empty or unrecognised text is stored as × after the message has been
                        // added.
                        bodyTxt = "×";
                    }

                    XmlCDataSection cdata_arc = xmldoc.CreateCDataSection("<div> <p><span>" + bodyTxt + "</span></p> </div>");
                    child_topicString.AppendChild(cdata_arc);

                    child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "answer.docx");
                    child_topicString.SetAttribute("htm", localSaveFolder + "answer.htm");

                    child_tx.AppendChild(child_topicString);

                    //生成Txt内容并保存
                    QuestionAnswer queAnswer = new QuestionAnswer();
                    queAnswer.con_prior = "2";
                    queAnswer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer.txt";
                    // In this branch txtContent is always √ or ×.
                    queAnswer.txtContent = bodyTxt;
                    ArrayList alist = new ArrayList();
                    alist.Add(queAnswer);
                    queinfo.alistAnswer = alist;
                }
                else
                {
                    //生成Txt内容并保存
                    QuestionAnswer queAnswer = new QuestionAnswer();
                    queAnswer.con_prior = "2";
                    queAnswer.txtUrl = Config.paper_id + "/" + txtUrl + "/answer.txt";
                    if (topicName == "singlechoicequestion"|| topicName == "cloze" || topicName == "readingcomprehension" || topicName == "choicewordcompletion")
                    {
                        // Letter-answer types re-read the text and keep only its letters.
                        string bodyTxt = "";
                        using (WordprocessingDocument xDoc = WordprocessingDocument.Open(answerDocxPath, false))
                        {
                            //获得转换后的XML
                            bodyTxt = xDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Value; //正文内容                    
                        }
                        if (bodyTxt.Trim() == "")
                        {
                            XmlElement xel_message = xmldoc.CreateElement("message");
                            xel_message.SetAttribute("statu", "-2");
                            // Every case sets the same missing-answer text.
                            if (topicName == "singlechoicequestion") { 
                                xel_message.InnerText = "答案缺失"; 
                            }
                            else if (topicName == "cloze")
                            {
                                xel_message.InnerText = "答案缺失";
                            }
                            else if (topicName == "readingcomprehension")
                            {
                                xel_message.InnerText = "答案缺失";
                            }
                            else if (topicName == "choicewordcompletion")
                            {
                                xel_message.InnerText = "答案缺失";
                            }
                            else
                            {
                                xel_message.InnerText = "答案缺失";
                            }
                            child_topicString.AppendChild(xel_message);
                        }
                        else
                        {
                            // "1. C" becomes "C". Text with no letters at all, such as digits
                            // only, leaves an empty string and is flagged.
                            bodyTxt = Regex.Replace(bodyTxt.Trim(), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                            if (bodyTxt == "")
                            {
                                XmlElement xel_message = xmldoc.CreateElement("message");
                                xel_message.SetAttribute("statu", "-2");
                                xel_message.InnerText = "答案与规范不符";
                                child_topicString.AppendChild(xel_message);
                            }
                            else
                            {
                                if (topicName.ToLower() == "singlechoicequestion")
                                {
                                    char[] letters = bodyTxt.ToCharArray();
                                    // More than one letter for a single choice adds a message, but
                                    // all letters are still recorded, such as "AB".
                                    if (letters.Count() > 1)
                                    {
                                        XmlElement xel_message = xmldoc.CreateElement("message");
                                        xel_message.SetAttribute("statu", "-2");
                                        xel_message.InnerText = "单选题答案超过1个";
                                        child_topicString.AppendChild(xel_message);
                                    }
                                }

                                // On the empty and no-letter paths above, txtContent stays unset
                                // and the element gets no url or htm attributes.
                                queAnswer.txtContent = bodyTxt;
                                bodyTxt = "<div> <p><span>" + bodyTxt + "</span></p> </div>";

                                XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(bodyTxt);
                                child_topicString.AppendChild(cdata_arc);

                                child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "answer.docx");
                                child_topicString.SetAttribute("htm", localSaveFolder + "answer.htm");
                            }
                        }

                    }
                    else {
                        
                        // Other types keep the converted HTML, with &nbsp; entities left in.
                        XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody);
                        child_topicString.AppendChild(cdata_arc);

                        child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "answer.docx");
                        child_topicString.SetAttribute("htm", localSaveFolder + "answer.htm");
                    }

                    // A QuestionAnswer is added even when only a message was recorded.
                    ArrayList alist = new ArrayList();
                    alist.Add(queAnswer);
                    queinfo.alistAnswer = alist;

                    child_tx.AppendChild(child_topicString);
                }

            }
        }

        /// <summary>
        /// 生成解答列表
        /// </summary>
        /// <param name="savePath">体裁路径</param>
        /// <param name="document">题目四大部分Word路径</param>
        /// <param name="si">题目Word主体部分里的SubjectInfo</param>
        /// <param name="xmldoc">xmlDocument</param>
        /// <param name="queinfo">体裁Word主体XML描述</param>
        /// <param name="child_tx">题目四大部分Xml节点</param>
        /// <param name="findTxt">底部回答查找字符</param>
        /// <param name="txtUrl">题目四大部分Xml节点地址</param>
        public static void SplitAnalysis(string savePath, string document, SubjectInfo si, XmlDocument xmldoc, QuestionInfo queinfo, XmlElement child_tx, string findTxt, string txtUrl)
        {
            //生成【解答】
            int xDocxCount = 0;
            // Handled like the final branch of SplitAnswer: the whole document is copied to
            // analysis.docx, converted, and stored both as CDATA and as analysis.txt.
            using (WordprocessingDocument xDoc = WordprocessingDocument.Open(document, false))
            {
                //获得转换后的XML
                XDocument xDocTX = xDoc.MainDocumentPart.GetXDocument();
                //正文内容
                IEnumerable<XElement> biWordBodyContent = xDocTX.Root.Element(W.body).Elements();
                xDocxCount = biWordBodyContent.Count();
            }

            XmlElement child_topicString = xmldoc.CreateElement("analysis");

            int aBegin = 0;
            int aEnd = xDocxCount;//整份文档的元素个数
            List<Source> wordArrSource1 = new List<Source>()
            {
                new Source(new WmlDocument(document), aBegin, aEnd, true)
            };
            DocumentBuilder.BuildDocument(wordArrSource1, savePath + "/analysis.docx");
            string analysisDocxPath = savePath + "/analysis.docx";

            // findTxt is handed to the converter, as in SplitAnswer.
            string homeSubjectHtml = WordConvertHelper.SaveHtml(analysisDocxPath, Config.wApp, findTxt);
            string subjectContent = "";
            StreamReader sr = new StreamReader(homeSubjectHtml, Encoding.Default);
            subjectContent = sr.ReadToEnd();
            sr.Close();

            //移除mso-fareast-font-family中绝对路径的字符
            subjectContent = HtmlFormatHelper.ReplaceFontEmphasizeDot(subjectContent, homeSubjectHtml);

            Regex regex = new Regex(@"(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
            string subjectContentBody = regex.Match(subjectContent).Groups["body"].Value;

            string localSaveFolder = savePath + "/";
            string filesFolderUrl = UrlReplace.UrlConvert(localSaveFolder) + "analysis" + ".files" + "/";

            //移除网页中的空格
            subjectContentBody = HtmlFormatHelper.ReplaceHtmlImageUrl(subjectContentBody, filesFolderUrl);
            //移除网页中的图片等格式
            subjectContentBody = HtmlFormatHelper.ArtilceClear(subjectContentBody);

            // &nbsp; entities are not removed from the analysis HTML.
            XmlCDataSection cdata_arc = xmldoc.CreateCDataSection(subjectContentBody);
            child_topicString.AppendChild(cdata_arc);

            child_topicString.SetAttribute("url", UrlReplace.UrlConvert(localSaveFolder) + "analysis.docx");
            child_topicString.SetAttribute("htm", localSaveFolder + "analysis.htm");

            child_tx.AppendChild(child_topicString);

            //生成html内容并保存
            FileStream leFileHtmStream = new FileStream(localSaveFolder + "analysis" + ".txt", FileMode.Create, FileAccess.Write);
            StreamWriter lesteamWriterLJW = new StreamWriter(leFileHtmStream);
            lesteamWriterLJW.WriteLine(subjectContentBody);
            lesteamWriterLJW.Close();
            leFileHtmStream.Close();

            // Only the relative analysis.txt path is recorded on queinfo. Analyses get no
            // QuestionAnswer list.
            queinfo.analysis = Config.paper_id + "/" + txtUrl + "/analysis.txt";
        }

    }
}

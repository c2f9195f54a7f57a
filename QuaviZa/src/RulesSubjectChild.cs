/*
 * Splits one question block, given as a .docx whose body elements are cut by position, into a
 * parent question and its sub-questions. Results go into questionXML as QuestionInfo objects and
 * under the block's XmlElement (si.tXml) as title, smallsubject and message elements.
 * SplitSubjectChild scans for sub-question markers. When it finds some, SplitSmallSubject cuts out
 * a stem and one .docx per sub-question, and each sub-question passes through
 * SplitSmallSubjectOther to SplitOtherInfo or SplitOtherInfoNoFind, depending on whether keyword
 * sections occur inside it. Every cut turns a 1-based tCount into start index tCount - 1 and runs
 * up to the next marker or to the end of the body. Gaps are reported as message elements whose
 * statu is -1 or -2, and reference answer and analysis files fill in what a sub-question lacks.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using PtOpenXml = OpenXmlPowerTools;
using System.Xml.XPath;
using System.Collections.Generic;
using SectionProperties = DocumentFormat.OpenXml.Wordprocessing.SectionProperties;

namespace QuaviZa
{
    /// <summary>
    /// All members are static and the class declares no fields. State travels through the
    /// parameters, through the shared Config.xmldoc that creates every XmlElement here, and through
    /// SubjectInfo objects, whose tXml the methods read and in places reassign.
    /// </summary>
    public class RulesSubjectChild : RulesSubject
    {
        /// <summary>
        /// resolvedType is passed by ref so the fallback paths can report back which type the block
        /// was actually treated as.
        /// </summary>
        public static void SplitSubjectChild(string savePath, string document, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // Filled by FindSmallSubject with one SubjectInfo per marker, in document order.
            ArrayList smsnArrayList = new ArrayList();
            // Body element count of the whole block document, which the last sub-question's range
            // needs in order to reach the end of the body.
            int xDocxCount = 0;
            //获取当前题块中所有含小题的信息
            FindSmallSubject(document, si, ref xDocxCount, ref smsnArrayList);
            //如果捕获到小题数组组中有数据，就按找到的情况处理
            if (smsnArrayList.Count > 0)
            {
                // Markers were found, so the stem and each sub-question are cut out and processed.
                // xDocxCount goes along so that the final sub-question can run to the last body
                // element.
                SplitSmallSubject(savePath, document, xDocxCount, smsnArrayList, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref  resolvedType);
            }
            else
            {
                // No marker was found, so the block goes to the keyword-based path, which records
                // a warning before splitting.
                SplitSmallSubjectNoFind(savePath, document, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref resolvedType);
            }
        }

        /// <summary>
        /// 检索当前文档中小题的情况
        /// </summary>
        /// <param name="document">文档路径</param>
        /// <param name="xDocxCount">找到的小题数量</param>
        /// <param name="arylistSubject">返回得到的小题位置数组</param>
        public static void FindSmallSubject(string document, SubjectInfo si, ref int xDocxCount, ref ArrayList arylistSubject)
        {
            // Elements() is lazy, so the loop below walks the body children of the XDocument
            // returned by GetXDocument. That XDocument is an in-memory tree, and the package is
            // already closed by then.
            IEnumerable<System.Xml.Linq.XElement> xDocx;
            using (WordprocessingDocument package = WordprocessingDocument.Open(document, false))
            {
                System.Xml.Linq.XDocument mainDocumentXDocument = PtOpenXml.PtOpenXmlExtensions.GetXDocument(package.MainDocumentPart);
                XElement bodyxDocx = mainDocumentXDocument.Root.Element(PtOpenXml.W.body);
                xDocx = bodyxDocx.Elements();
                // Counts every direct child of w:body, such as paragraphs, tables and the body's
                // section properties. All positions below are indices into that same sequence.
                xDocxCount = xDocx.Count();
            }
            if (xDocxCount > 0)
            {
                // 1-based position of the current body element. It advances for every element,
                // matched or not, so a marker in the third element gets tCount 3 and its piece
                // later starts at index 2.
                int lineNumber = 1;
                // Counts matches only and names the sub-questions smallsubject1, smallsubject2 and
                // so on, in document order.
                int smsnNumber = 1;
                foreach (var xDocxLine in xDocx)
                {
                    // Match searches the whole trimmed text of the element. Whether only a leading
                    // marker counts depends on the SMALLSUBJECT_CODE pattern itself.
                    string xDocxValue = xDocxLine.Value.Trim();
                    //SMALLSUBJECT_CODE 是小题的标记
                    Match match = new Regex(SMALLSUBJECT_CODE, RegexOptions.IgnoreCase).Match(xDocxValue);
                    if (match.Success)
                    {
                        SubjectInfo smsn = new SubjectInfo();
                        smsn.tCount = lineNumber;
                        smsn.tCode = "smallsubject" + smsnNumber.ToString();
                        // The matched text itself, later shown in messages as the sub-question's
                        // label.
                        smsn.tMark = match.Value;
                        // The sub-question takes the parent's values shifted one slot: tEnCode
                        // holds the parent's tCode, tCnCode the parent's tMark, and tTopic the
                        // parent's tEnCode. Later code depends on this. The relative answer path
                        // tPath/tEnCode/tCode becomes tPath/parentCode/smallsubjectN, which is the
                        // folder SplitSmallSubject creates, and messages read tCnCode as the
                        // parent's question number.
                        smsn.tEnCode = si.tCode;
                        smsn.tCnCode = si.tMark;
                        smsn.tPath = si.tPath;
                        smsn.tTopic = si.tEnCode;
                        arylistSubject.Add(smsn);
                        smsnNumber++;
                    }
                    lineNumber++;
                }
            }
        }

        /// <summary>
        /// 当当前题块中没有找到小题的情况下，分割小题选项的方法
        /// </summary>
        /// <param name="savePath">保存路径</param>
        /// <param name="document">当前文档路径</param>
        /// <param name="si">当前选择题题块信息</param>
        /// <param name="questionXML">当前返回的结果XML</param>
        /// <param name="alias_code">题型名称(大题标记)</param>
        /// <param name="referAnswer">参考答案docx文件列表</param>
        /// <param name="referAnswerAnalysis">参考解析docx文件列表</param>
        /// <param name="resolvedType">分割后确定的题型</param>
        public static void SplitSmallSubjectNoFind(string savePath, string document, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // The comparison ignores case. Blocks of type otherquestion pass on with no message.
            // For every other type, the lack of sub-question markers is recorded under si.tXml
            // before the fallback split.
            if (si.tEnCode.ToLower() != "otherquestion")
            {
                // Reading comprehension, cloze and choicewordcompletion get statu -2 and all other
                // types get -1. The message text is the same in both branches.
                if (si.tEnCode.ToLower() == "readingcomprehension" || si.tEnCode.ToLower() == "cloze" || si.tEnCode.ToLower() == "choicewordcompletion")
                {
                    XmlElement thisXmlElement = si.tXml;

                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-2");
                    messageElement.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到题目中的小题。";
                    thisXmlElement.AppendChild(messageElement);
                }
                else
                {
                    XmlElement thisXmlElement = si.tXml;

                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-1");
                    messageElement.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到题目中的小题。";
                    thisXmlElement.AppendChild(messageElement);
                }
            }
            // resolvedType starts as the block's own type and is then passed by ref to the split
            // that follows.
            resolvedType = si.tEnCode;
            //应为没有找到小题，这一块的处理可能不是按照小题的处理方式
            ArrayList arylistOther = new ArrayList();
            int xOherDocxCount = 0;
            // Fills arylistOther with the keyword sections found in the whole block, and
            // xOherDocxCount with the block's body element count.
            FindOtherKeyword(document, si, ref xOherDocxCount, ref arylistOther);
            if (arylistOther.Count > 0)
            {
                // These calls match the shorter SplitOtherInfo and SplitOtherInfoNoFind
                // signatures, which have no sequence number or parent id. By overload resolution
                // they do not bind to the sub-question versions declared in this class.
                SplitOtherInfo(savePath, document, xOherDocxCount, arylistOther, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref  resolvedType);
            }
            else
            {
                SplitOtherInfoNoFind(savePath, document, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref  resolvedType);
            }
        }

        /// <summary>
        /// 按照找到小题的处理方式
        /// </summary>
        /// <param name="document">文档路径</param>
        /// <param name="xDocxCount">一共多少条数据</param>
        /// <param name="arylistSubject">找到的小题位置数组</param>
        /// <param name="si">当前大题(题块)对象</param>
        /// <param name="questionXML">返回的QuestionInfo列表</param>
        public static void SplitSmallSubject(string savePath, string document, int xDocxCount, ArrayList arylistSubject, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // The block element receives one title element for the stem. Sub-questions later
            // append their smallsubject elements to this same element, because each smsn.tXml is
            // set to it below.
            XmlElement thisXmlElement = si.tXml;

            XmlElement thistg = Config.xmldoc.CreateElement("title");
            thisXmlElement.AppendChild(thistg);

            // One QuestionInfo stands for the whole block. Its id is a 32-digit hex GUID without
            // dashes, and it becomes the parentID of every sub-question created in the loop.
            QuestionInfo queinfo = new QuestionInfo();
            queinfo.id = Guid.NewGuid().ToString("N");
            queinfo.alias_code = si.tCnCode;

            // Receives one QuestionChildren entry per sub-question, added by
            // SplitSmallSubjectOther in loop order.
            ArrayList alistChildren = new ArrayList();
            // Example with markers at tCount 3, 7 and 12 in a 15-element body. The stem takes
            // indices 0-1. smallsubject1 starts at 2 with 7 - 3 = 4 elements, smallsubject2 starts
            // at 6 with 5, and smallsubject3, the last, starts at 11 with 15 - 11 = 4. The pieces
            // are contiguous and cover the body once.
            for (int i = 0; i < arylistSubject.Count; i++)
            {
                SubjectInfo smsn = arylistSubject[i] as SubjectInfo;
                // Each sub-question gets its own folder, savePath/tPath/tCode/smallsubjectN. Its
                // docx and split parts are written there.
                if (!Directory.Exists(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode))
                {
                    Directory.CreateDirectory(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode);
                }
                // Points the sub-question at the block element, so the smallsubject elements
                // created later sit beside the title element.
                smsn.tXml = thisXmlElement;
                //主题部分
                if (i == 0)
                {
                    // The stem is everything before the first marker. A first marker at tCount 3
                    // gives two elements starting at index 0, and a marker in the very first
                    // element gives a count of zero.
                    int soucesStart = 0;
                    int soucesCount = smsn.tCount - 1;
                    // The final true argument of Source keeps section properties in the built
                    // document. Every cut in this class passes it.
                    List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                {
                    new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                };
                    // Set only in this branch, so the block's qt_seq is always "0".
                    queinfo.qt_seq = i.ToString();

                    // Pattern for items such as "1." or "12、": one to three digits followed by one
                    // of the listed marks. Inside square brackets the pipes are literal
                    // characters, not alternation.
                    string xsRegCondition = "<[0-9]{1,3}[.|．|、|。]";
                    if (si.tTopic.ToLower() == "cloze")
                    {
                        // These four types build the stem into temporarytitle.docx and hand it to
                        // SplitTitleAndOther, which first looks for keyword sections inside the
                        // stem and writes its own title.docx from it. That way source and output
                        // paths differ. The cate codes 7, 8, 12, 13 and otherwise 3 match the
                        // switch used for sub-questions further down.
                        queinfo.cate = "7";

                        string temporaryDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/temporarytitle.docx";
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, temporaryDocument);
                        SplitTitleAndOther(savePath, temporaryDocument, xsRegCondition, si, thistg, queinfo);
                    }
                    else if (si.tTopic.ToLower() == "readingcomprehension")
                    {
                        queinfo.cate = "8";

                        string temporaryDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/temporarytitle.docx";
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, temporaryDocument);
                        SplitTitleAndOther(savePath, temporaryDocument, xsRegCondition, si, thistg, queinfo);
                    }
                    else if (si.tTopic.ToLower() == "compositequestion")
                    {
                        queinfo.cate = "12";

                        string temporaryDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/temporarytitle.docx";
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, temporaryDocument);
                        SplitTitleAndOther(savePath, temporaryDocument, xsRegCondition, si, thistg, queinfo);
                    }
                    else if (si.tTopic.ToLower() == "choicewordcompletion")
                    {
                        queinfo.cate = "13";

                        string temporaryDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/temporarytitle.docx";
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, temporaryDocument);
                        SplitTitleAndOther(savePath, temporaryDocument, xsRegCondition, si, thistg, queinfo);
                    }
                    else
                    {
                        // An otherquestion block that does contain sub-questions is reported
                        // through resolvedType as answerQuestion. cate is 3 in both branches.
                        if (si.tTopic.ToLower() == "otherquestion")
                        {
                            queinfo.cate = "3";
                            resolvedType = "answerQuestion";
                        }
                        else
                        {
                            queinfo.cate = "3";
                        }

                        // Every other type skips keyword detection in the stem and cuts title.docx
                        // directly.
                        string titleDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/title.docx";
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, titleDocument);
                        //分割题目
                        string savePath2 = "";
                        string txtUrl = "";
                        string serverUrl = "/" + si.tPath + "/" + si.tCode;
                        // SplitTitleContent gets the file-system folder as its first argument and
                        // the relative form "/tPath/tCode" as serverUrl. It fills the two ref
                        // strings that are then stored in queinfo.
                        RulesTitle.SplitTitleContent(savePath + "/" + si.tPath + "/" + si.tCode, titleDocument, xsRegCondition, thistg, ref savePath2, ref txtUrl, serverUrl, si.tCnCode, si.tMark);
                        queinfo.savePath = savePath2;
                        queinfo.txtUrl = txtUrl;
                    }

                    //大于1的涉及到要确定之间的关系，等于1的情况直接截取到最后即可
                    if (arylistSubject.Count > 1)
                    {
                        // With two or more markers, the first sub-question ends just before the
                        // second one. With only one, the else branch runs it to the end of the
                        // body, because arylistSubject[i + 1] would not exist.
                        SubjectInfo nextsmsn = arylistSubject[i + 1] as SubjectInfo;
                        int smsnStart = smsn.tCount - 1;
                        int smsnXMLCount = nextsmsn.tCount - smsn.tCount;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                    {
                        new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnXMLCount, true)
                    };
                        // Each piece is saved as smallsubjectN.docx in its own folder. That
                        // folder, the relative URL "/tPath/tCode/smallsubjectN", the index i as
                        // sequence number and the block's id as parent id go to
                        // SplitSmallSubjectOther.
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx");
                        smsn.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx";
                        //处理具体小题的情况
                        SplitSmallSubjectOther(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, smsn.tUrl, smsn, questionXML, i, queinfo.id, ref alistChildren, "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, alias_code, referAnswer, referAnswerAnalysis);
                    }
                    else
                    {
                        int smsnStart = smsn.tCount - 1;
                        // Single sub-question example: tCount 5 in a 9-element body gives start 4
                        // and 9 - 4 = 5 elements, indices 4 through 8.
                        int smsnXMLCount = xDocxCount - smsnStart;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                    {
                        new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnXMLCount, true)
                    };
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx");
                        smsn.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx";
                        //处理具体小题的情况
                        SplitSmallSubjectOther(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, smsn.tUrl, smsn, questionXML, i, queinfo.id, ref alistChildren, "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, alias_code, referAnswer, referAnswerAnalysis);
                    }
                }
                else if (i == arylistSubject.Count - 1 && i != 0)
                {
                    //后处理部分 剩余部分即为最后大题的全部
                    int soucesStart = smsn.tCount - 1;
                    // The last sub-question, reached only when there are at least two, takes
                    // everything from its marker to the end of the body.
                    int smsnXMLCount = xDocxCount - soucesStart;
                    List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                {
                    new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, smsnXMLCount, true)
                };
                    PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx");
                    smsn.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx";
                    //处理具体小题的情况
                    SplitSmallSubjectOther(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, smsn.tUrl, smsn, questionXML, i, queinfo.id, ref alistChildren, "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, alias_code, referAnswer, referAnswerAnalysis);
                }
                else
                {
                    SubjectInfo nextsmsn = arylistSubject[i + 1] as SubjectInfo;
                    int soucesStart = smsn.tCount - 1;
                    // A middle sub-question ends just before the next marker. Its length is the
                    // difference of the two 1-based positions, for example 12 - 7 = 5.
                    int smsnXMLCount = nextsmsn.tCount - smsn.tCount;
                    List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
            {
                new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, smsnXMLCount, true)
            };
                    PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx");
                    smsn.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode + "/" + smsn.tCode + ".docx";
                    //处理具体小题的情况
                    SplitSmallSubjectOther(savePath + "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, smsn.tUrl, smsn, questionXML, i, queinfo.id, ref alistChildren, "/" + si.tPath + "/" + si.tCode + "/" + smsn.tCode, alias_code, referAnswer, referAnswerAnalysis);
                }
            }
            // The block's QuestionInfo is added only after the loop. As a result, in questionXML
            // every sub-question entry comes before its parent's entry.
            queinfo.alistChildren = alistChildren;
            questionXML.Add(queinfo);
        }

        //分割主题部分避开会空主题情况
        public static void SplitTitleAndOther(string savePath, string document, string findTxt, SubjectInfo si, XmlElement child_tg, QuestionInfo queinfo)
        {
            //==================================对标记的方式先确保主题内容=======================
            //先处理干扰情况，防止标记表示在主题中需要切换开
            ArrayList arylistOther = new ArrayList();
            int xOherDocxCount = 0;
            // The base-class search runs on the stem document. Its results decide whether the
            // title is cut at the first keyword or taken whole.
            RulesSubject.FindOtherKeyword(document, si, ref xOherDocxCount, ref arylistOther);
            if (arylistOther.Count > 0)
            {
                AscOtherInfo ascOtherInfo = new AscOtherInfo();
                // The ranges below take each section's length as the next item's tCount minus this
                // one's, so the items must be in increasing tCount order. AscOtherInfo is the
                // comparer that orders them before any range is taken.
                arylistOther.Sort(ascOtherInfo);
                // The flags record whether sections with tCode "difficulty" or "characteristic"
                // were seen. Each missing one produces its own message after the loop.
                bool isDifficulty = false;
                bool isCharacteristic = false;
                for (int i = 0; i < arylistOther.Count; i++)
                {
                    OtherInfo otherInfo = arylistOther[i] as OtherInfo;
                    if (i == 0)
                    {
                        // The title is everything before the first keyword. It goes to
                        // savePath/tPath/tCode/title.docx and is split with the numbering pattern
                        // the caller passed as findTxt.
                        int soucesStart = 0;
                        int soucesCount = otherInfo.tCount - 1;
                        List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, savePath + "/" + si.tPath + "/" + si.tCode + "/title.docx");
                        string titleDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/title.docx";
                        //分割题目
                        string savePath2 = "";
                        string txtUrl = "";
                        string serverUrl = "/" + si.tPath + "/" + si.tCode;
                        RulesTitle.SplitTitleContent(savePath + "/" + si.tPath + "/" + si.tCode, titleDocument, findTxt, child_tg, ref savePath2, ref txtUrl, serverUrl, si.tCnCode, si.tMark);
                        queinfo.savePath = savePath2;
                        queinfo.txtUrl = txtUrl;
                        //大于1的涉及到要确定之间的关系，等于1的情况直接截取到最后即可
                        if (arylistOther.Count > 1)
                        {
                            // Each keyword section is saved as tCode.docx in the block folder, so
                            // a section with tCode difficulty becomes difficulty.docx. It goes to
                            // RulesOther.SplitOther with the block element si.tXml, the block's
                            // QuestionInfo and sequence number 0.
                            OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                            int smsnStart = otherInfo.tCount - 1;
                            int smsnXMLCount = nextOther.tCount - otherInfo.tCount;
                            List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                            {
                                new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnXMLCount, true)
                            };
                            PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                            otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";
                            //处理具体答案解析项的情况
                            XmlElement refXmlElement = si.tXml;
                            // The pattern is built from the section's marker text. Its characters
                            // form a character class matched one to four times, followed by one of
                            // the listed punctuation marks, as in the fixed "[解析]" pattern used
                            // further down.
                            RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", refXmlElement, queinfo, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                        }
                        else
                        {
                            // With a single keyword, its section runs to the end of the stem
                            // document, for a count of xOherDocxCount minus the start index.
                            int smsnStart = otherInfo.tCount - 1;
                            int smsnXMLCount = xOherDocxCount - smsnStart;
                            List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                            {
                                new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnXMLCount, true)
                            };
                            PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                            otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";
                            //处理具体答案解析项的情况
                            XmlElement refXmlElement = si.tXml;
                            RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", refXmlElement, queinfo, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                        }
                    }
                    else if (i == arylistOther.Count - 1 && i != 0)
                    {
                        //后处理部分 剩余部分即为最后大题的全部
                        int soucesStart = otherInfo.tCount - 1;
                        // The last of several sections runs from its marker to the end of the stem
                        // document.
                        int smsnXMLCount = xOherDocxCount - soucesStart;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, smsnXMLCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                        otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";
                        //处理具体答案解析项的情况
                        XmlElement refXmlElement = si.tXml;
                        RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", refXmlElement, queinfo, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                    }
                    else
                    {
                        OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                        int soucesStart = otherInfo.tCount - 1;
                        // A middle section ends just before the next keyword, with the same
                        // difference-of-positions length as the sub-question cuts.
                        int smsnXMLCount = nextOther.tCount - otherInfo.tCount;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, smsnXMLCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                        otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";
                        //处理具体答案解析项的情况
                        XmlElement refXmlElement = si.tXml;
                        RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", refXmlElement, queinfo, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                    }
                    //判断提示部分是否存在难度系数或者题目特点的情况
                    if (otherInfo.tCode == "difficulty")
                    {
                        isDifficulty = true;
                    }
                    if (otherInfo.tCode == "characteristic")
                    {
                        isCharacteristic = true;
                    }
                }
                // Each missing flag adds a separate statu -1 message to si.tXml. Neither one stops
                // processing.
                if (!isDifficulty)
                {
                    XmlElement thisXmlElement = si.tXml;

                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-1");
                    messageElement.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【难度系数】。";
                    thisXmlElement.AppendChild(messageElement);
                }
                if (!isCharacteristic)
                {
                    XmlElement thisXmlElement = si.tXml;

                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-1");
                    messageElement.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【题目特点】。";
                    thisXmlElement.AppendChild(messageElement);
                }
            }
            else
            {
                // With no keyword in the stem, the whole stem becomes title.docx: all
                // xOherDocxCount elements from index 0. One combined message then notes that
                // neither difficulty nor characteristic was found.
                string savePath2 = "";
                string txtUrl = "";
                string serverUrl = "/" + si.tPath + "/" + si.tCode;

                //分割题目
                string titleDocument = savePath + "/" + si.tPath + "/" + si.tCode + "/title.docx";
                //先分割本小题中的部分
                List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), 0, xOherDocxCount, true)
                        };
                PtOpenXml.DocumentBuilder.BuildDocument(mainSources, titleDocument);
                //分割题目及选项
                RulesTitle.SplitTitleContent(savePath + "/" + si.tPath + "/" + si.tCode, titleDocument, findTxt, child_tg, ref savePath2, ref txtUrl, serverUrl, si.tCnCode, si.tMark);
                queinfo.savePath = savePath2;
                queinfo.txtUrl = txtUrl;

                XmlElement refXmlElement = si.tXml;
                XmlElement messageElement = Config.xmldoc.CreateElement("message");
                messageElement.SetAttribute("statu", "-1");
                messageElement.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到难度系数、题目特点。";
                refXmlElement.AppendChild(messageElement);
            }
        }

        //处理小题Other部分
        public static void SplitSmallSubjectOther(string savePath, string document, SubjectInfo ssi, ArrayList questionXML, int siNumber, string siGuid, ref ArrayList alistChildren, string txtUrl, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis)
        {
            //此处重新定为小题的小题对应的GUID
            string ssiGuid = "";
            //小题的标记
            string resolvedType = ssi.tTopic;
            //找到截取的关键字
            ArrayList arylistOther = new ArrayList();
            // ssiGuid starts empty and is set to the new sub-question's id by whichever split
            // method runs. resolvedType is a local copy of ssi.tTopic passed by ref, and its value
            // is not used after the calls.
            int xOherDocxCount = 0;
            // Searches the sub-question's own .docx, so keyword positions and xOherDocxCount are
            // relative to that piece, not to the block.
            RulesSubject.FindOtherKeyword(document, ssi, ref xOherDocxCount, ref arylistOther);
            if (arylistOther.Count > 0)
            {
                // These calls carry the sequence number, parent id and relative URL, so they bind
                // to the sub-question versions declared below.
                SplitOtherInfo(savePath, document, xOherDocxCount, arylistOther, ssi, questionXML, siNumber, siGuid, ref ssiGuid, txtUrl, alias_code, referAnswer, referAnswerAnalysis, ref resolvedType);
            }
            else
            {
                SplitOtherInfoNoFind(savePath, document, ssi, questionXML, siNumber, siGuid, ref ssiGuid, txtUrl, alias_code, referAnswer, referAnswerAnalysis, ref resolvedType);
            }

            // The child link is added after processing and holds the id just assigned. The
            // sub-question's own QuestionInfo was already added to questionXML inside the called
            // method.
            QuestionChildren qchil = new QuestionChildren();
            qchil.childrenID = ssiGuid;

            alistChildren.Add(qchil);
        }

        /// <summary>
        /// 当小题的内容中没有找到内部关键信息情况的处理方式
        /// </summary>
        /// <param name="savePath">保存路径</param>
        /// <param name="document">当前小题处理文档</param>
        /// <param name="si">当前小题信息</param>
        /// <param name="questionXML">当前返回结果的XML</param>
        /// <param name="siNumber">当前小题的顺序ID</param>
        /// <param name="siGuid">当前小题的ID</param>
        /// <param name="ssiGuid">当前小题的下级小题</param>
        /// <param name="txtUrl">title--url</param>
        /// <param name="alias_code">题型名称(大题标记)</param>
        /// <param name="referAnswer">参考答案docx文件列表</param>
        /// <param name="referAnswerAnalysis">参考解析docx文件列表</param>
        /// <param name="resolvedType">分割后确定的题型</param>
        public static void SplitOtherInfoNoFind(string savePath, string document, SubjectInfo si, ArrayList questionXML, int siNumber, string siGuid, ref string ssiGuid, string txtUrl, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // Sub-question items are numbered in half- or full-width parentheses followed by a
            // mark, for example "(1)." or "（2）、". The same pattern is used for titles, options and
            // reference answers here.
            string xsRegCondition = "[\\(|（][0-9]{1,3}[\\)|）][.|．|、|。]";
            ArrayList alistOption = new ArrayList();
            //增加小题的对象信息
            QuestionInfo queinfos = new QuestionInfo();
            queinfos.alias_code = si.tCnCode;
            queinfos.qt_seq = siNumber.ToString();
            queinfos.parentID = siGuid;
            // qt_seq is the sub-question's 0-based position in the block and parentID is the
            // block's id. The newly generated id is handed back to the caller through ssiGuid.
            queinfos.id = Guid.NewGuid().ToString("N");
            ssiGuid = queinfos.id;
            string savePath2 = "";
            string txtUrl2 = "";
            XmlElement refXmlElement = si.tXml;
            // Appended to si.tXml, which SplitSmallSubject pointed at the block element, so all
            // sub-questions of a block sit side by side under it.
            XmlElement thischild = Config.xmldoc.CreateElement("smallsubject");
            refXmlElement.AppendChild(thischild);
            // Stays 0 unless the option path runs. It is passed on to ReferAnswer.SplitAnswer.
            int quetion_seq = 0;
            //对当前大题进行分类
            switch (si.tTopic.ToLower())
            {
                // cate comes from the sub-question's tTopic, which FindSmallSubject copied from
                // the block's tEnCode. Unlisted types, otherquestion included, get 3.
                case "answerquestion":
                    queinfos.cate = "3";
                    break;
                case "cloze":
                    queinfos.cate = "7";
                    break;
                case "readingcomprehension":
                    queinfos.cate = "8";
                    break;
                case "compositequestion":
                    queinfos.cate = "12";
                    break;
                case "choicewordcompletion":
                    queinfos.cate = "13";
                    break;
                default:
                    queinfos.cate = "3";
                    break;
            }
            // Only cloze, readingcomprehension and compositequestion take the option path.
            // choicewordcompletion keeps cate 13 but falls into the else branch and is tagged
            // answerquestion.
            if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "compositequestion")
            {
                thischild.SetAttribute("type", si.tTopic);
                // Because SubjectInfo is a reference type held in the caller's list, any later
                // read of si.tXml in this call, or through this object afterwards, gets the
                // smallsubject element instead of the block element.
                si.tXml = thischild;
                //处理选项信息或起始题干等信息
                quetion_seq = RulesOption.SplitOption(savePath, document, xsRegCondition, si, ref alistOption, ref savePath2, ref txtUrl2, alias_code);

                // These values come from the refs SplitOption filled while reading the whole
                // sub-question document. Its return value became quetion_seq.
                queinfos.savePath = savePath2;
                queinfos.txtUrl = txtUrl2;
                queinfos.alistOption = alistOption;
            }
            else
            {//先分割主题部分
                thischild.SetAttribute("type", "answerquestion");

                // The whole sub-question document is copied to title.docx. Source needs an
                // explicit count, so the body element count is read first.
                int soucesStart = 0;
                int soucesCount = 0;
                using (WordprocessingDocument package = WordprocessingDocument.Open(document, false))
                {
                    System.Xml.Linq.XDocument mainDocumentXDocument = PtOpenXml.PtOpenXmlExtensions.GetXDocument(package.MainDocumentPart);
                    XElement bodyxDocx = mainDocumentXDocument.Root.Element(PtOpenXml.W.body);
                    soucesCount = bodyxDocx.Elements().Count();
                }
                List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                {
                    new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                };
                string smsnDocx = savePath + "/title.docx";
                PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, smsnDocx);
                XmlElement thistg = Config.xmldoc.CreateElement("title");
                thischild.AppendChild(thistg);
                // txtUrl, the relative URL of the sub-question folder, is passed here as
                // serverUrl. txtUrl2 receives the resulting value.
                RulesTitle.SplitTitleContent(savePath, smsnDocx, xsRegCondition, thistg, ref savePath2, ref txtUrl2, txtUrl, si.tCnCode, si.tMark);
                queinfos.savePath = savePath2;
                queinfos.txtUrl = txtUrl2;
            }
            //处理额外的信息
            XmlElement otherXmlElement = thischild;
            // An empty string means no reference answer file matched this question number and
            // sub-question label. The analysis file is looked up only after an answer file was
            // found, so a missing answer yields the single -2 message below and no analysis
            // lookup.
            string referAnsFileName = ReferAnswer.CheckReferAnswer(si.tCnCode, si.tMark, referAnswer);
            if (referAnsFileName != "")
            {
                // The relative path tPath/tEnCode/tCode names the same folder SplitSmallSubject
                // created for this sub-question.
                ReferAnswer.SplitAnswer(savePath, referAnsFileName, si, Config.xmldoc, queinfos, otherXmlElement, xsRegCondition, si.tPath + "/" + si.tEnCode + "/" + si.tCode, quetion_seq);

                string referAnswerAnalysisFileName = ReferAnswer.CheckReferAnalysis(si.tCnCode, si.tMark, referAnswerAnalysis);
                if (referAnswerAnalysisFileName != "")
                {
                    // Analysis sections are found with a fixed pattern built the same way as the
                    // keyword patterns in this class.
                    ReferAnswer.SplitAnalysis(savePath, referAnswerAnalysisFileName, si, Config.xmldoc, queinfos, otherXmlElement, "<[解析]{1,4}[.|．|:|：]", si.tPath + "/" + si.tEnCode + "/" + si.tCode);
                }
                else
                {
                    // An answer file was found but no analysis file, which gives an advisory statu
                    // -1 message.
                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-1");
                    messageElement.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题的第【" + si.tMark + "】小题没有识别到分值、解析、难度系数、题目特点。";
                    otherXmlElement.AppendChild(messageElement);
                }
            }
            else
            {
                // No reference answer gives statu -2, and the message states that the answer is
                // required.
                XmlElement messageElement = Config.xmldoc.CreateElement("message");
                messageElement.SetAttribute("statu", "-2");
                messageElement.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题的第【" + si.tMark + "】小题没有识别到分值、答案、解析、难度系数、题目特点。其中【答案】为必填项，请更正。";
                otherXmlElement.AppendChild(messageElement);
            }
            // Added last, after every element for this sub-question has been written.
            questionXML.Add(queinfos);
        }

        /// <summary>
        /// 关键信息部分分割小题情
        /// </summary>
        /// <param name="savePath">连接地址</param>
        /// <param name="document">文档路径</param>
        /// <param name="xDocxCount">一共多少条数据</param>
        /// <param name="arylistOther">关键信息数组对象</param>
        /// <param name="si">当前大题对象</param>
        /// <param name="questionXML">返回XML数据</param>
        /// <param name="siNumber">当前大题的序号</param>
        /// <param name="siGuid">当前大题对象的ID</param>
        /// <param name="ssiGuid">当前小题对象的ID</param>
        /// <param name="txtUrl">title--url</param>
        /// <param name="alias_code">题型名称(大题标记)</param>
        /// <param name="referAnswer">参考答案docx文件列表</param>
        /// <param name="referAnswerAnalysis">参考解析docx文件列表</param>
        /// <param name="resolvedType">分割后确定的题型</param>
        public static void SplitOtherInfo(string savePath, string document, int xDocxCount, ArrayList arylistOther, SubjectInfo si, ArrayList questionXML, int siNumber, string siGuid, ref string ssiGuid, string txtUrl, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // Sorting has to happen before the loop, because each section's length is taken from
            // the next item's tCount.
            AscOtherInfo ascOtherInfo = new AscOtherInfo();
            arylistOther.Sort(ascOtherInfo);
            // These flags record whether the sub-question itself contained answer or analysis
            // sections. Only the missing ones are looked up in the reference files after the loop.
            bool isOtherPortionAnswer = false;
            bool isOtherPortionAnalysis = false;
            // Same parenthesised numbering pattern as in SplitOtherInfoNoFind.
            string xsRegCondition = "[\\(|（][0-9]{1,3}[\\)|）][.|．|、|。]";
            ArrayList alistOption = new ArrayList();
            //增加小题的对象信息
            QuestionInfo queinfos = new QuestionInfo();
            queinfos.alias_code = si.tCnCode;
            queinfos.qt_seq = siNumber.ToString();
            queinfos.parentID = siGuid;
            queinfos.id = Guid.NewGuid().ToString("N");
            ssiGuid = queinfos.id;
            //对当前题型进行分类
            switch (si.tTopic.ToLower())
            {
                case "answerquestion":
                    queinfos.cate = "3";
                    break;
                case "cloze":
                    queinfos.cate = "7";
                    break;
                case "readingcomprehension":
                    queinfos.cate = "8";
                    break;
                case "compositequestion":
                    queinfos.cate = "12";
                    break;
                case "choicewordcompletion":
                    queinfos.cate = "13";
                    break;
                default:
                    queinfos.cate = "3";
                    break;
            }
            XmlElement refXmlElement = si.tXml;
            XmlElement thischild = Config.xmldoc.CreateElement("smallsubject");
            refXmlElement.AppendChild(thischild);
            // Every .docx below is written into savePath, so the folder is created if it is
            // absent.
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            // Set only by the option path for the first piece. That happens at i == 0, before any
            // SplitOther call, so every section receives the final value.
            int quesion_seq = 0;
            for (int i = 0; i < arylistOther.Count; i++)
            {
                OtherInfo otherInfo = arylistOther[i] as OtherInfo;
                if (i == 0)
                {
                    // The first piece is everything before the first keyword. A keyword at tCount
                    // 4 gives indices 0 to 2.
                    int soucesStart = 0;
                    int soucesCount = otherInfo.tCount - 1;
                    string savePath2 = "";
                    // answerquestion and otherquestion cut a plain title. Every other type,
                    // choicewordcompletion included, goes through SplitOption, whereas
                    // SplitOtherInfoNoFind sends choicewordcompletion down the title path.
                    string txtUrl2 = "";
                    //判断是不是标准大题类型
                    if (si.tTopic.ToLower() == "answerquestion" || si.tTopic.ToLower() == "otherquestion")
                    {
                        thischild.SetAttribute("type", "answerquestion");

                        //先按照Title标记先分割题干
                        string titleDocument = savePath + "/title.docx";
                        XmlElement thistg = Config.xmldoc.CreateElement("title");
                        thischild.AppendChild(thistg);
                        List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, titleDocument);
                        RulesTitle.SplitTitleContent(savePath, titleDocument, xsRegCondition, thistg, ref savePath2, ref txtUrl2, txtUrl, si.tCnCode, si.tMark);
                        queinfos.savePath = savePath2;
                        queinfos.txtUrl = txtUrl2;
                    }
                    else
                    {
                        thischild.SetAttribute("type", si.tTopic);
                        // From here on, si.tXml points at the smallsubject element, both for the
                        // rest of this call and for any holder of this SubjectInfo.
                        si.tXml = thischild;
                        //先取出题干当中的选项
                        string titleDocument = savePath + "/temporarytitle.docx";
                        List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                        };
                        // The stem is built into temporarytitle.docx, and SplitOption reads that
                        // file rather than the whole sub-question.
                        PtOpenXml.DocumentBuilder.BuildDocument(mainSources, titleDocument);
                        quesion_seq = RulesOption.SplitOption(savePath, titleDocument, xsRegCondition, si, ref alistOption, ref savePath2, ref txtUrl2, alias_code);

                        queinfos.savePath = savePath2;
                        queinfos.txtUrl = txtUrl2;
                        queinfos.alistOption = alistOption;
                    }
                    //大于1的涉及到要确定之间的关系，等于1的情况直接截取到最后即可
                    if (arylistOther.Count > 1)
                    {
                        OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                        // Sections are saved as savePath/tCode.docx, such as answer.docx for the
                        // section whose tCode is answer. Each is split into thischild with the
                        // sub-question's QuestionInfo and quesion_seq.
                        int smsnStart = otherInfo.tCount - 1;
                        int smsnCount = nextOther.tCount - otherInfo.tCount;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                        {
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + otherInfo.tCode + ".docx");
                        otherInfo.tUrl = savePath + "/" + otherInfo.tCode + ".docx";
                        RulesOther.SplitOther(savePath, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", thischild, queinfos, otherInfo, txtUrl, si.tCnCode, si.tMark, si.tTopic, quesion_seq);
                    }
                    else
                    {
                        //剩余部分即为最后大题的全部
                        int smsnStart = otherInfo.tCount - 1;
                        // With one keyword at tCount 4 in a 10-element piece, the section takes 10
                        // - 3 = 7 elements, indices 3 to 9.
                        int smsnCount = xDocxCount - smsnStart;
                        List<PtOpenXml.Source> smsnSources = new List<PtOpenXml.Source>
                        {                           
                            new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), smsnStart, smsnCount, true)
                        };
                        PtOpenXml.DocumentBuilder.BuildDocument(smsnSources, savePath + "/" + otherInfo.tCode + ".docx");
                        otherInfo.tUrl = savePath + "/" + otherInfo.tCode + ".docx";
                        RulesOther.SplitOther(savePath, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", thischild, queinfos, otherInfo, txtUrl, si.tCnCode, si.tMark, si.tTopic, quesion_seq);
                    }
                }
                else if (i == arylistOther.Count - 1 && i != 0)
                {
                    //后处理部分
                    int soucesStart = otherInfo.tCount - 1;
                    // The last of several sections runs from its marker to the end of the
                    // sub-question document.
                    int soucesCount = xDocxCount - soucesStart;
                    List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                    {
                        new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                    };
                    PtOpenXml.DocumentBuilder.BuildDocument(mainSources, savePath + "/" + otherInfo.tCode + ".docx");
                    otherInfo.tUrl = savePath + "/" + otherInfo.tCode + ".docx";
                    RulesOther.SplitOther(savePath, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", thischild, queinfos, otherInfo, txtUrl, si.tCnCode, si.tMark, si.tTopic, quesion_seq);
                }
                else
                {
                    OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                    int soucesStart = otherInfo.tCount - 1;
                    // A middle section ends just before the next keyword.
                    int soucesCount = nextOther.tCount - otherInfo.tCount;
                    List<PtOpenXml.Source> mainSources = new List<PtOpenXml.Source>
                    {
                        new PtOpenXml.Source(new PtOpenXml.WmlDocument(document), soucesStart, soucesCount, true)
                    };
                    PtOpenXml.DocumentBuilder.BuildDocument(mainSources, savePath + "/" + otherInfo.tCode + ".docx");
                    otherInfo.tUrl = savePath + "/" + otherInfo.tCode + ".docx";
                    RulesOther.SplitOther(savePath, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", thischild, queinfos, otherInfo, txtUrl, si.tCnCode, si.tMark, si.tTopic, quesion_seq);
                }
                //对当前的判断问题
                if (otherInfo.tCode == "answer")
                {
                    // Flags compare tCode only and are set after the section was split. Duplicate
                    // answer sections are each processed and still count once.
                    isOtherPortionAnswer = true;
                }
                if (otherInfo.tCode == "analysis")
                {
                    isOtherPortionAnalysis = true;
                }
            }
            //针对捕获的进行分析，判断是否有答案、解析节点的存在情况
            if (!isOtherPortionAnswer)
            {
                //处理额外的信息
                XmlElement otherXmlElement = thischild;
                // This fallback runs only when the sub-question had no answer section. Unlike in
                // SplitOtherInfoNoFind, the analysis fallback below runs independently of whether
                // an answer file was found.
                string referAnsFileName = ReferAnswer.CheckReferAnswer(si.tCnCode, si.tMark, referAnswer);
                if (referAnsFileName != "")
                {
                    ReferAnswer.SplitAnswer(savePath, referAnsFileName, si, Config.xmldoc, queinfos, otherXmlElement, xsRegCondition, si.tPath + "/" + si.tEnCode + "/" + si.tCode, quesion_seq);
                }
                else
                {
                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    // statu -2 because the answer is required. A missing analysis below gets -1.
                    messageElement.SetAttribute("statu", "-2");
                    messageElement.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题的第【" + si.tMark + "】小题没有识别到【答案】。【答案】为必填项，请更正。";
                    otherXmlElement.AppendChild(messageElement);
                }
            }
            if (!isOtherPortionAnalysis)
            {
                //处理额外的信息
                XmlElement otherXmlElement = thischild;
                // This fallback runs only when the sub-question had no analysis section of its
                // own.
                string referAnswerAnalysisFileName = ReferAnswer.CheckReferAnalysis(si.tCnCode, si.tMark, referAnswerAnalysis);
                if (referAnswerAnalysisFileName != "")
                {
                    ReferAnswer.SplitAnalysis(savePath, referAnswerAnalysisFileName, si, Config.xmldoc, queinfos, otherXmlElement, "<[解析]{1,4}[.|．|:|：]", si.tPath + "/" + si.tEnCode + "/" + si.tCode);
                }
                else
                {
                    XmlElement messageElement = Config.xmldoc.CreateElement("message");
                    messageElement.SetAttribute("statu", "-1");
                    messageElement.InnerText = "当前【" + alias_code + "】题型中的第【" + si.tCnCode + "】题的第【" + si.tMark + "】小题没有识别到【解析】。";
                    otherXmlElement.AppendChild(messageElement);
                }
            }
            // Added after all sections and fallbacks, so the QuestionInfo carries everything set
            // above.
            questionXML.Add(queinfos);
        }
    }
}

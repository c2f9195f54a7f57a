/*
 * Turns one question's Word document into a QuestionInfo that is appended to questionXML, and
 * writes warnings as message elements under si.tXml. SplitSubject first calls FindOtherKeyword,
 * which walks the top-level body elements and records the 1-based position and matched text of
 * score, answer, analysis, difficulty and characteristic markers. If markers are found,
 * SplitOtherInfo sorts them and cuts the document into a stem file plus one file per marker, then
 * hands each to the RulesTitle, RulesOption and RulesOther splitters. If none are found,
 * SplitOtherInfoNoFind treats the whole document as the stem. Both fall back to the separate
 * reference answer and analysis lists when the document lacks them, and set resolvedType for
 * choice-like types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;
using System.IO;

namespace QuaviZa
{
    /// <summary>
    /// Splits a single question's Word document into a stem and its marked parts (score, answer,
    /// analysis, difficulty, characteristic), builds one QuestionInfo and appends it to
    /// questionXML, and records warnings under si.tXml. resolvedType is passed by ref so the caller
    /// learns how a choice-like question type was finally resolved.
    /// </summary>
    public class RulesSubject:RulesTopic
    {
        //split one subject document
        public static void SplitSubject(string savePath, string document, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // get the other element information  in the document
            ArrayList arylistOtherInfo = new ArrayList();
            //total count of other element in the document
            int i_xdocx_count = 0;
            // The count and the list are filled by reference here and reused by SplitOtherInfo.
            // The positions stored in arylistOtherInfo are 1-based indexes into the same body
            // element sequence whose length is i_xdocx_count, so both must come from this one
            // document.
            FindOtherKeyword(document, si, ref i_xdocx_count, ref arylistOtherInfo);
            // One recognised marker of any kind is enough to take the slicing path. A document
            // whose body matches none of the five patterns is split as a stem only. Its answer and
            // analysis can then come only from referAnswer and referAnswerAnalysis, and not at all
            // for cloze, readingcomprehension and choicewordcompletion.
            if (arylistOtherInfo.Count > 0)
            {
                //split all "other" element and title
                SplitOtherInfo(savePath, document, i_xdocx_count, arylistOtherInfo, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref resolvedType);
            }
            else//no find other element information
            {
                //split all "title"
                SplitOtherInfoNoFind(savePath, document, si, questionXML, alias_code, referAnswer, referAnswerAnalysis, ref resolvedType);
            }

        }

        //find "other" element information in the document
        public static void FindOtherKeyword(string document, SubjectInfo si, ref int xDocxCount, ref ArrayList arylistOther)
        {
            //What we want to retrieve.
            IEnumerable<XElement> xDocx;
            // Opens the package read-only and reads the main part's body children through
            // OpenXmlPowerTools' GetXDocument. xDocxCount counts every direct child of w:body,
            // whatever its kind, which is the indexing the Source ranges in SplitOtherInfo are
            // computed against.
            using (WordprocessingDocument wDoc = WordprocessingDocument.Open(document, false))
            {
                xDocx = wDoc.MainDocumentPart.GetXDocument().Root.Element(W.body).Elements();
                xDocxCount = xDocx.Count();
            }
            // An empty body gives a count of zero and leaves arylistOther untouched, so
            // SplitSubject takes the no-marker path.
            if (xDocxCount > 0)
            {
                int pCount = 0;
                foreach (XElement xe in xDocx)
                {
                    // pCount is 1-based, so the first body element gets 1. It is incremented for
                    // every element, matched or not, so it stays equal to the element's position
                    // in the body.
                    pCount = pCount + 1;
                    // Value joins the text of all descendants, so a marker split across several
                    // runs still gives one string to test, and a table element is tested on its
                    // whole text.
                    string eValue = xe.Value.Trim();

                    /*match score information in the element,the element text starts with 分值*/
                    Match cScrorereg = new Regex(SCORE_CODE, RegexOptions.IgnoreCase).Match(eValue);
                    // The five tests run in a fixed order: score, answer, analysis, difficulty,
                    // characteristic. Each match ends with continue, so an element whose text fits
                    // several patterns is recorded only under the first one in this order.
                    if (cScrorereg.Success)
                    {
                        OtherInfo otherobj = new OtherInfo();
                        // tCount is the slice boundary used later. This marker's part starts at
                        // 0-based index tCount - 1, and the previous part ends just before it.
                        otherobj.tCount = pCount;
                        otherobj.tCode = "score";
                        // tMark keeps the exact text the pattern matched. SplitOtherInfo later
                        // wraps it into the pattern passed to RulesOther.SplitOther for this part.
                        otherobj.tMark = cScrorereg.Value;
                        otherobj.tXTCode = si.tCode;
                        // An entry is added only when ContainsCode returns false for this
                        // tCode. The list is searched by kind, so a kind already listed is not
                        // added a second time.
                        if (!ContainsCode(arylistOther, otherobj.tCode))
                        {
                            arylistOther.Add(otherobj);
                        }
                        continue;
                    }


                    /*match answer information in the element，the element text starts with 答案*/
                    Match canswerreg = new Regex(ANSWER_CODE, RegexOptions.IgnoreCase).Match(eValue);
                    if (canswerreg.Success)
                    {
                        OtherInfo otherobj = new OtherInfo();
                        otherobj.tCount = pCount;
                        otherobj.tCode = "answer";
                        otherobj.tMark = canswerreg.Value;
                        otherobj.tXTCode = si.tCode;
                        if (!ContainsCode(arylistOther, otherobj.tCode))
                        {
                            arylistOther.Add(otherobj);
                        }
                        continue;
                    }


                    /*match analysis information in the element，the element text starts with 解析*/
                    Match cabalyreg = new Regex(ANALYSIS_CODE, RegexOptions.IgnoreCase).Match(eValue);
                    if (cabalyreg.Success)
                    {
                        OtherInfo otherobj = new OtherInfo();
                        otherobj.tCount = pCount;
                        otherobj.tCode = "analysis";
                        otherobj.tMark = cabalyreg.Value;
                        otherobj.tXTCode = si.tCode;
                        if (!ContainsCode(arylistOther, otherobj.tCode))
                        {
                            arylistOther.Add(otherobj);
                        }
                        continue;
                    }


                    /*match difficulty information in the element，the element text starts with 难度系数, e.g. 难度系数：0.6*/
                    Match cdifficultyreg = new Regex(DIFFICULTY_CODE, RegexOptions.IgnoreCase).Match(eValue);
                    if (cdifficultyreg.Success)
                    {
                        OtherInfo otherobj = new OtherInfo();
                        otherobj.tCount = pCount;
                        otherobj.tCode = "difficulty";
                        otherobj.tMark = cdifficultyreg.Value;
                        otherobj.tXTCode = si.tCode;
                        if (!ContainsCode(arylistOther, otherobj.tCode))
                        {
                            arylistOther.Add(otherobj);
                        }
                        continue;
                    }


                    /*match characteristic information in the element,the element text starts with 题目特点*/
                    Match ctcharacreg = new Regex(CHARACTERISTIC_CODE, RegexOptions.IgnoreCase).Match(eValue);
                    if (ctcharacreg.Success)
                    {
                        OtherInfo otherobj = new OtherInfo();
                        otherobj.tCount = pCount;
                        otherobj.tCode = "characteristic";
                        otherobj.tMark = ctcharacreg.Value;
                        otherobj.tXTCode = si.tCode;
                        if (!ContainsCode(arylistOther, otherobj.tCode))
                        {
                            arylistOther.Add(otherobj);
                        }
                        continue;
                    }
                }
            }
        }

        //find "other" element information in the document, if don't find these elements, split the all content for title
        public static void SplitOtherInfoNoFind(string savePath, string document, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            // Used when FindOtherKeyword found no marker. The whole document is the stem, so the
            // splitters receive the original file rather than a sliced copy. savePath1 and txtUrl1
            // receive through ref the locations each splitter reports, and are copied onto
            // questionObj in every case.
            string savePath1 = "";
            string txtUrl1 = "";
            // Numbering pattern handed unchanged to every title, option and reference-answer
            // splitter in this method; SplitOtherInfo uses the same literal.
            string numberParten = "<[0-9]{1,3}[.|．|、|。]";
            ArrayList arylistOption = new ArrayList();
            // questionObj collects stem, option, answer and analysis data from the calls below. It
            // is appended to questionXML at the end, once per call, whatever warnings were written
            // on the way.
            QuestionInfo questionObj = new QuestionInfo();
            questionObj.alias_code = si.tCnCode;
            ///Check and case the question type
            switch (si.tTopic.ToLower())
            {
                // The topic is lowercased, so matching ignores case. cate codes are: 4 completion,
                // 1 single choice, 2 multiple or undetermined choice, 5 judgment, 3 answer and
                // other questions, 7 cloze, 8 reading comprehension, 13 choicewordcompletion. A
                // topic matching no case leaves cate, savePath and txtUrl as QuestionInfo
                // initialised them, and sends the document to no splitter.
                case "completion": //fill in the blank question
                    // Non-choice types go through RulesTitle, which takes only the document and
                    // the numbering pattern and reports its saved locations through savePath1 and
                    // txtUrl1. No option list is attached to questionObj.
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is Title
                    questionObj.cate = "4";
                    break;
                case "singlechoicequestion": //Single choice  question
                    // Choice types go through RulesOption, so options are extracted into
                    // arylistOption as well as the stem. That list object is then stored on
                    // questionObj.
                    RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is singlechoicequestion
                    questionObj.cate = "1";
                    questionObj.alistOption = arylistOption;
                    break;
                case "multichoicequestion": //Multiple choice question
                    RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is multichoicequestion
                    questionObj.cate = "2";
                    questionObj.alistOption = arylistOption;
                    break;
                case "choicequestion": //selection item,also indefinite choice question
                case "uncertainchoicequestion":
                    // Both choicequestion and uncertainchoicequestion start as multiple choice,
                    // with cate 2 and resolvedType multiChoiceQuestion. The reference-answer step
                    // below can report them as single choice instead.
                    resolvedType = "multiChoiceQuestion";
                    RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is multiChoiceQuestion
                    questionObj.cate = "2";
                    questionObj.alistOption = arylistOption;
                    break;
                case "judgmentquestion"://judgment question
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is Judgment
                    questionObj.cate = "5";
                    break;
                case "answerquestion": //compute, analysis, and design problem
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is answerquestion
                    questionObj.cate = "3";
                    break;
                case "cloze": //Full Text       
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is cloze
                    questionObj.cate = "7";
                    break;
                case "readingcomprehension": //reading comprehension
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is readingcomprehension
                    questionObj.cate = "8";
                    break;
                case "choicewordcompletion": //Improper Vocabulary Selection
                    // resolvedType is written only for choicewordcompletion, the choice-like
                    // topics and otherquestion. For the other topics, the caller's value is left
                    // as it was passed in.
                    resolvedType = "choicewordcompletion";
                    RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref savePath1, ref txtUrl1);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    //col is ChoiceWordCompletion
                    questionObj.cate = "13";
                    break;
                case "otherquestion": //Other Question
                    // otherquestion starts as an answer question, with cate 3 and resolvedType
                    // answerQuestion. It is still run through RulesOption so that any options in
                    // it can be detected.
                    questionObj.cate = "3";
                    resolvedType = "answerQuestion";
                    RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                    questionObj.savePath = savePath1;
                    questionObj.txtUrl = txtUrl1;
                    // If at least one option was found, the question becomes multiple choice: cate
                    // 2, options attached, resolvedType multiChoiceQuestion. With an empty list it
                    // stays cate 3 and no option list is set.
                    if (arylistOption.Count > 0)
                    {
                        questionObj.alistOption = arylistOption;
                        questionObj.cate = "2";
                        resolvedType = "multiChoiceQuestion";
                    }
                    break;
            }

            //Set the serial number and ID
            //set serial number
            questionObj.qt_seq = "1";
            //set ID
            questionObj.id = Guid.NewGuid().ToString("N");

            //split refer answer, and answer & analysis
            XmlElement xResourceTree = si.tXml;
            // These three topics skip the reference answer and analysis lists entirely. Because no
            // markers were found in the document, they always get a warning that difficulty and
            // characteristic are missing.
            if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "choicewordcompletion")
            {
                //no difficulty and characteristic, find message
                XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                // statu -1 marks a warning; -2 is used below only when the required answer is
                // missing. The element is created from Config.xmldoc, and XmlNode.AppendChild
                // throws if si.tXml belongs to a different XmlDocument.
                xNewChild.SetAttribute("statu", "-1");
                xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到难度系数、题目特点。";
                xResourceTree.AppendChild(xNewChild);
            }
            else
            {
                // Looks up a reference answer file for this question by si.tMark in referAnswer.
                // An empty string is the only not-found result tested here.
                string referAnsFileName = ReferAnswer.CheckReferAnswer(si.tMark, referAnswer);
                if (referAnsFileName != "")
                {
                    //split this refer answer,find answer and analysis messager
                    ReferAnswer.SplitAnswer(savePath + "/" + si.tPath + "/" + si.tCode, referAnsFileName, si, Config.xmldoc, questionObj, xResourceTree, numberParten, si.tPath + "/" + si.tCode, 0);
                    // If questionObj.cate is "1" after SplitAnswer has run on it, a
                    // choicequestion, uncertainchoicequestion or otherquestion is reported to the
                    // caller as singleChoiceQuestion. Other topics keep the resolvedType set in
                    // the switch.
                    if (si.tTopic.ToLower() == "otherquestion")
                    {
                        if (questionObj.cate == "1")
                        {
                            resolvedType = "singleChoiceQuestion";
                        }
                    }
                    if (si.tTopic.ToLower() == "uncertainchoicequestion")
                    {
                        if (questionObj.cate == "1")
                        {
                            resolvedType = "singleChoiceQuestion";
                        }
                    }
                    if (si.tTopic.ToLower() == "choicequestion")
                    {
                        if (questionObj.cate == "1")
                        {
                            resolvedType = "singleChoiceQuestion";
                        }
                    }
                    // The analysis list is consulted only when a reference answer was found.
                    // Without an answer there is no analysis lookup, and the single -2 message
                    // covers every missing item.
                    string referAnswerAnalysisFileName = ReferAnswer.CheckReferAnalysis(si.tMark, referAnswerAnalysis);
                    if (referAnswerAnalysisFileName != "")
                    {
                        // SplitAnalysis gets its own marker pattern instead of numberParten. Like
                        // SplitAnswer, it also receives the folder path relative to savePath
                        // (tPath/tCode) as a later argument.
                        ReferAnswer.SplitAnalysis(savePath + "/" + si.tPath + "/" + si.tCode, referAnswerAnalysisFileName, si, Config.xmldoc, questionObj, xResourceTree, "<[解析]{1,4}[.|．|:|：]", si.tPath + "/" + si.tCode);
                    }
                    else
                    {
                        //no refer answer analysis,find message
                        XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                        // Written when the answer was found but the analysis was not. The text
                        // lists score, analysis, difficulty and characteristic as unrecognised,
                        // since none of them can come from the document on this path.
                        xNewChild.SetAttribute("statu", "-1");
                        xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到分值、解析、难度系数、题目特点。";
                        xResourceTree.AppendChild(xNewChild);
                    }

                }
                else
                {
                    //no refer answer,find message
                    XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                    // -2 is the severity reserved for the missing answer, which the message calls
                    // required. questionObj is still appended afterwards, carrying no answer data
                    // from this method.
                    xNewChild.SetAttribute("statu", "-2");
                    xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到分值、答案、解析、难度系数、题目特点。其中【答案】为必填项，请更正。";
                    xResourceTree.AppendChild(xNewChild);
                }
            }


            //append to array
            questionXML.Add(questionObj);
        }

        //find "other" element information in the document, and split the all content
        public static void SplitOtherInfo(string savePath, string document, int xDocxCount, ArrayList arylistOther, SubjectInfo si, ArrayList questionXML, string alias_code, ArrayList referAnswer, ArrayList referAnswerAnalysis, ref string resolvedType)
        {
            //array ascending
            // The slicing below assumes the entries are ordered by ascending tCount. Each part
            // runs from its own marker up to the next marker, so an unsorted list would give
            // negative or overlapping counts.
            arylistOther.Sort(new AscOtherInfo());

            //check the file  has  key element  
            Boolean isAnswer = false;
            // These flags record which marker kinds occurred in the document itself. After the
            // loop they decide whether the reference lists are consulted and which warnings are
            // written. Score has no flag, so a missing score produces no message here.
            Boolean isAnalysis = false;
            Boolean isDifficulty = false;
            Boolean isCharacteristic = false;


            //arylistSingleOption
            string savePath1 = "";
            string txtUrl1 = "";
            // Same numbering pattern as in SplitOtherInfoNoFind, used for the stem split and the
            // reference answer split.
            string numberParten = "<[0-9]{1,3}[.|．|、|。]";
            ArrayList arylistOption = new ArrayList();
            QuestionInfo questionObj = new QuestionInfo();
            questionObj.alias_code = si.tCnCode;
            ///Check and case the question type
            switch (si.tTopic.ToLower())
            {
                // Only the category is set here, with the same codes and resolvedType defaults as
                // SplitOtherInfoNoFind. The stem is split later, inside the loop, once it has been
                // cut out of the document before the first marker.
                case "completion": //fill in the blank question
                    //col is Title
                    questionObj.cate = "4";
                    break;
                case "singlechoicequestion": //Single choice  question
                    //col is singlechoicequestion
                    questionObj.cate = "1";
                    break;
                case "multichoicequestion": //Multiple choice question
                    //col is multichoicequestion
                    questionObj.cate = "2";

                    break;
                case "choicequestion": //selection item
                case "uncertainchoicequestion":
                    questionObj.cate = "2";
                    // Choice-like topics start as multiple choice here too; a final cate of "1"
                    // after the loop switches resolvedType to singleChoiceQuestion.
                    resolvedType = "multiChoiceQuestion";
                    break;
                case "judgmentquestion": //judgment question
                    //col is Judgment
                    questionObj.cate = "5";
                    break;
                case "answerquestion": //compute, analysis, and design problem
                    //col is answerquestion
                    questionObj.cate = "3";
                    break;
                case "cloze": //Full Text
                    //col is cloze
                    questionObj.cate = "7";
                    break;
                case "readingcomprehension": //reading comprehension
                    //col is readingcomprehension
                    questionObj.cate = "8";
                    break;
                case "choicewordcompletion"://Improper Vocabulary Selection
                    //col is ChoiceWordCompletion
                    questionObj.cate = "13";
                    break;
                case "otherquestion": //Other Question
                    // otherquestion starts as cate 3. If the stem split in the loop finds options,
                    // it is upgraded to multiple choice there.
                    questionObj.cate = "3";
                    resolvedType = "answerQuestion";
                    break;
            }


            //Split other info and main content
            for (int i = 0; i < arylistOther.Count; i++)
            {
                // Entries are visited in ascending position. Each one builds a part running from
                // its own marker element to the element before the next marker, or to the end of
                // the body for the last one. It then passes that part to RulesOther.SplitOther
                // together with questionObj.
                OtherInfo otherInfo = arylistOther[i] as OtherInfo;
                // The question folder must exist before DocumentBuilder writes into it. Later
                // iterations find it already created.
                if (!Directory.Exists(savePath + "/" + si.tPath + "/" + si.tCode))
                {
                    Directory.CreateDirectory(savePath + "/" + si.tPath + "/" + si.tCode);
                }
                // The first entry does double duty: it produces the stem from everything before
                // it, and then its own part. Entries after it use only the last-entry or
                // middle-entry branches.
                if (i == 0)
                {
                    //stem
                    int iStart = 0;
                    // Example: a first marker at position 5 gives iStart 0 and iCount 4, which is
                    // 0-based elements 0 to 3. A first marker at position 1 gives a count of 0.
                    int iCount = otherInfo.tCount - 1;
                    // The final true is the keepSections flag of Source, so section properties
                    // from the source are carried into the sliced file.
                    List<Source> xSources = new List<Source>(){
                        new Source(new WmlDocument(document), iStart, iCount, true)
                    };
                    OpenXmlPowerTools.DocumentBuilder.BuildDocument(xSources, savePath + "/" + si.tPath + "/" + si.tCode + "/subjecttitle.docx");
                    // document2 is the sliced stem copy, subjecttitle.docx. Every stem splitter
                    // below reads it instead of the original document.
                    string document2 = savePath + "/" + si.tPath + "/" + si.tCode + "/subjecttitle.docx";

                    // Same topic dispatch as in SplitOtherInfoNoFind, but applied to the stem
                    // copy. cate is already set, and only otherquestion changes it here.
                    switch (si.tTopic.ToLower())
                    {
                        case "completion": //fill in the blank question
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "singlechoicequestion": //Single choice  question
                            RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            questionObj.alistOption = arylistOption;
                            break;
                        case "multichoicequestion": //Multiple choice question
                            RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            questionObj.alistOption = arylistOption;
                            break;
                        case "choicequestion": //selection item
                        case "uncertainchoicequestion":
                            RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            questionObj.alistOption = arylistOption;
                            break;
                        case "judgmentquestion": //judgment question
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "answerquestion": //compute, analysis, and design problem
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "cloze": //Full Text       
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "readingcomprehension": //reading comprehension
                            //col is readingcomprehension
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "choicewordcompletion": //Improper Vocabulary Selection
                            //col is ChoiceWordCompletion
                            RulesTitle.SplitTitle(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref savePath1, ref txtUrl1);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            break;
                        case "otherquestion": //Other Question
                            RulesOption.SplitOption(savePath + "/" + si.tPath + "/" + si.tCode, document2, numberParten, si, ref arylistOption, ref savePath1, ref txtUrl1, alias_code);
                            questionObj.savePath = savePath1;
                            questionObj.txtUrl = txtUrl1;
                            // Example: an otherquestion whose stem yields any option becomes cate
                            // 2 with resolvedType multiChoiceQuestion. With no options it stays
                            // cate 3 and answerQuestion.
                            if (arylistOption.Count > 0)
                            {
                                questionObj.alistOption = arylistOption;
                                questionObj.cate = "2";
                                resolvedType = "multiChoiceQuestion";
                            }
                            break;

                    }

                    //other info
                    if (arylistOther.Count > 1)
                    {
                        // Count > 1 guarantees an entry at i + 1, whose position bounds the first
                        // marker's part.
                        OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                        if (!Directory.Exists(savePath + "/" + si.tPath + "/" + si.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + si.tPath + "/" + si.tCode);
                        }
                        int iStart1 = otherInfo.tCount - 1;
                        // Example: markers at positions 5 and 9 give iStart1 4 and iCount1 4,
                        // which is elements 4 to 7. The second marker's own element, index 8,
                        // starts the next part.
                        int iCount1 = nextOther.tCount - otherInfo.tCount;
                        List<Source> xSources1 = new List<Source>(){
                            new Source(new WmlDocument(document), iStart1, iCount1, true)
                        };
                        OpenXmlPowerTools.DocumentBuilder.BuildDocument(xSources1, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                        // The part is written as a file named after tCode in the question folder,
                        // and its path is stored in otherInfo.tUrl before SplitOther reads it.
                        // SplitOther also gets a pattern built by wrapping tMark, the text the
                        // marker regex matched.
                        otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";

                        //al questions include otherquestion,KNOWLEDGEBASE questions
                        XmlElement xResourceTree = si.tXml;
                        //the other info is Key, means medata, split information for "title"
                        RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", xResourceTree, questionObj, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                    }
                    else
                    {
                        if (!Directory.Exists(savePath + "/" + si.tPath + "/" + si.tCode))
                        {
                            Directory.CreateDirectory(savePath + "/" + si.tPath + "/" + si.tCode);
                        }
                        // With only one marker, its part runs to the end of the body.
                        int iStart2 = otherInfo.tCount - 1;
                        // Example: 12 body elements and a single marker at position 9 give iStart2
                        // 8 and iCount2 4, which is elements 8 to 11. This holds only if
                        // xDocxCount is the count FindOtherKeyword read from this same file.
                        int iCount2 = xDocxCount - iStart2;
                        List<Source> xSources2 = new List<Source>(){
                            new Source(new WmlDocument(document), iStart2, iCount2, true)
                        };
                        OpenXmlPowerTools.DocumentBuilder.BuildDocument(xSources2, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                        otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";

                        //al questions include otherquestion,KNOWLEDGEBASE questions
                        XmlElement xResourceTree = si.tXml;
                        //the other info is Key, means medata, split information for "title"
                        RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", xResourceTree, questionObj, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                    }

                }
                else if (i == (arylistOther.Count - 1) && i != 0)
                {
                    // Last of several markers: the same end-of-body slice as the single-marker
                    // case. There is no directory check because the first iteration already made
                    // the folder.
                    int iStart2 = otherInfo.tCount - 1;
                    int iCount2 = xDocxCount - iStart2;
                    List<Source> xSources2 = new List<Source>(){
                        new Source(new WmlDocument(document), iStart2, iCount2, true)
                    };
                    OpenXmlPowerTools.DocumentBuilder.BuildDocument(xSources2, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                    otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";

                    //al questions include otherquestion,KNOWLEDGEBASE questions
                    XmlElement xResourceTree = si.tXml;
                    //the other info is Key, means medata, split information for "title"
                    RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", xResourceTree, questionObj, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                }
                else
                {
                    // A middle marker runs up to the element before the next marker. Example: for
                    // markers at 5, 9 and 11, the one at 9 gives iStart1 8 and iCount1 2, which is
                    // elements 8 and 9.
                    OtherInfo nextOther = arylistOther[i + 1] as OtherInfo;
                    int iStart1 = otherInfo.tCount - 1;
                    int iCount1 = nextOther.tCount - otherInfo.tCount;
                    List<Source> xSources1 = new List<Source>(){
                        new Source(new WmlDocument(document), iStart1, iCount1, true)
                    };
                    OpenXmlPowerTools.DocumentBuilder.BuildDocument(xSources1, savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx");
                    otherInfo.tUrl = savePath + "/" + si.tPath + "/" + si.tCode + "/" + otherInfo.tCode + ".docx";

                    //al questions include otherquestion,KNOWLEDGEBASE questions
                    XmlElement xResourceTree = si.tXml;
                    //the other info is Key, means medata, split information for "title"
                    RulesOther.SplitOther(savePath + "/" + si.tPath + "/" + si.tCode, otherInfo.tUrl, "<[" + otherInfo.tMark + "]{1,4}[.|．|:|：]", xResourceTree, questionObj, otherInfo, "/" + si.tPath + "/" + si.tCode, si.tCnCode, si.tMark, si.tTopic, 0);
                }

                //Check other info
                //answer
                if (otherInfo.tCode == "answer")
                {
                    // A flag is set after SplitOther has run for its part, and only for these four
                    // kinds; a score part sets none.
                    isAnswer = true;
                }
                //analysis
                if (otherInfo.tCode == "analysis")
                {
                    isAnalysis = true;
                }
                //difficulty
                if (otherInfo.tCode == "difficulty")
                {
                    isDifficulty = true;
                }
                //characteristic
                if (otherInfo.tCode == "characteristic")
                {
                    isCharacteristic = true;
                }
            }


            //split refer answer, and answer & analysis
            if (si.tTopic.ToLower() == "cloze" || si.tTopic.ToLower() == "readingcomprehension" || si.tTopic.ToLower() == "choicewordcompletion")
            {
                // For these three topics only difficulty and characteristic are reported missing,
                // each with its own -1 message. No reference answer or analysis is looked up, even
                // when the document has no answer part.
                if (isDifficulty == false)
                {
                    //find difficulty message
                    XmlElement xResourceTree = si.tXml;
                    XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                    xNewChild.SetAttribute("statu", "-1");
                    xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【难度系数】。";
                    xResourceTree.AppendChild(xNewChild);
                }
                if (isCharacteristic == false)
                {
                    //find characteristic message
                    XmlElement xResourceTree = si.tXml;
                    XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                    xNewChild.SetAttribute("statu", "-1");
                    xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【题目特点】。";
                    xResourceTree.AppendChild(xNewChild);
                }
            }
            else
            {
                // Without an answer part, the reference answer list keyed by si.tMark is the
                // fallback. When the document has an answer part, referAnswer is never consulted.
                if (isAnswer == false)//find refer answer file
                {
                    //find answer message， check refer answer file
                    XmlElement xResourceTree = si.tXml;
                    string referAnsFileName = ReferAnswer.CheckReferAnswer(si.tMark, referAnswer);
                    // Unlike SplitOtherInfoNoFind, no topic-specific choice check follows
                    // SplitAnswer here. That check is done once below, for every topic, from the
                    // final cate.
                    if (referAnsFileName != "")
                    {
                        ReferAnswer.SplitAnswer(savePath + "/" + si.tPath + "/" + si.tCode, referAnsFileName, si, Config.xmldoc, questionObj, xResourceTree, numberParten, si.tPath + "/" + si.tCode, 0);
                    }
                    else
                    {
                        //no refer answer,find message
                        XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                        xNewChild.SetAttribute("statu", "-2");
                        xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【答案】。【答案】为必填项，请更正。";
                        xResourceTree.AppendChild(xNewChild);
                    }
                }

                // The analysis fallback does not depend on the answer: it runs whenever no
                // analysis part was found, whether or not an answer part or reference answer
                // existed.
                if (isAnalysis == false)//find refer analysis file
                {
                    //find answer analysis message， check refer  answer analysis file
                    XmlElement xResourceTree = si.tXml;
                    string referAnswerAnalysisFileName = ReferAnswer.CheckReferAnalysis(si.tMark, referAnswerAnalysis);
                    if (referAnswerAnalysisFileName != "")
                    {
                        ReferAnswer.SplitAnalysis(savePath + "/" + si.tPath + "/" + si.tCode, referAnswerAnalysisFileName, si, Config.xmldoc, questionObj, xResourceTree, "<[解析]{1,4}[.|．|:|：]", si.tPath + "/" + si.tCode);
                    }
                    else
                    {
                        //no refer answer analysis,find message
                        XmlElement xNewChild = Config.xmldoc.CreateElement("message");
                        xNewChild.SetAttribute("statu", "-1");
                        xNewChild.InnerText = "当前【" + si.tCnCode + "】题型中的第【" + si.tMark + "】题没有识别到【解析】。";
                        xResourceTree.AppendChild(xNewChild);
                    }
                }


            }

            //if the answer shows a single choice, mark the question as single choice
            if (questionObj.cate == "1")
            {
                // Any topic whose cate is "1" after the calls above is reported as
                // singleChoiceQuestion, including singlechoicequestion itself. Otherwise
                // resolvedType keeps the value set earlier in this method, or the caller's value.
                resolvedType = "singleChoiceQuestion";
            }



            //Set the serial number and ID 
            //set serial number
            questionObj.qt_seq = "1";
            //set ID
            questionObj.id = Guid.NewGuid().ToString("N");


            // qt_seq is fixed at "1" and id is a new GUID in N format (32 hex digits, no hyphens).
            // Both were assigned only after every split call had used questionObj, and the object
            // is appended once per document, as in SplitOtherInfoNoFind.
            questionXML.Add(questionObj);
        }

    }
}

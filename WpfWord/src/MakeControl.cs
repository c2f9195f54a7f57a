/*
 * Turns a word.xml question list into a WPF review view. ReadWordXml loads the XML from the folder
 * in LoginInfo.fileToUpload and walks each question-group element of the root. For every "subject"
 * child it calls CreateSubject (single and multiple choice) or CreateAnswerQuestionSubject (all
 * other kinds), and appends the returned Button card to bgStackPanel. Each builder collects tips
 * and a severity flag (0 fine, 1 warning, 2 error), adds a numbered jump button to spRight in that
 * colour, and raises errorNum on errors; the totals are written to the four TextBlocks at the end.
 * Cards are registered as "sp"+number in bgStackPanel's name scope so ItemDing_Click can find and
 * scroll to them. Stems, options, answers and analyses come from .txt files named after the XML
 * "htm" attributes, which SetRichTextBox reads as HTML and shows as FlowDocuments.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaviZa.Common;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Input;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace WpfWord
{
    /// <summary>
    /// Holds the target panels and summary text blocks given to the constructor; ReadWordXml fills
    /// them and the private builders it calls share them through these fields.
    /// </summary>
    public class MakeControl
    {
        /// <summary>
        /// Number of questions whose flag ended at 2 (error); each builder adds one per such
        /// question and nothing in this class resets it, so a second ReadWordXml on the same
        /// instance adds to the earlier count.
        /// </summary>
        public int errorNum;
        /// <summary>
        /// Receives one Button card per question, in document order, and also serves as the name
        /// scope where every card's "sp"+number panel is registered and later looked up.
        /// </summary>
        public StackPanel bgStackPanel;
        /// <summary>
        /// Receives the numbered jump buttons, one per question, coloured by that question's
        /// severity flag.
        /// </summary>
        public WrapPanel spRight;
        /// <summary>
        /// tbSum, tbSum1 and tbSum3 all show the question count, and tbSum2 shows errorNum, once
        /// ReadWordXml finishes.
        /// </summary>
        public TextBlock tbSum;
        public TextBlock tbSum1;
        public TextBlock tbSum2;
        public TextBlock tbSum3;

        /// <summary>
        /// Only stores the references; nothing is drawn until ReadWordXml is called.
        /// </summary>
        public MakeControl(StackPanel bg_StackPanel, WrapPanel sp_Right, TextBlock tb_Sum, TextBlock tb_Sum1, TextBlock tb_Sum2, TextBlock tb_Sum3)
        {
            bgStackPanel = bg_StackPanel;
            spRight = sp_Right;
            tbSum = tb_Sum;
            tbSum1 = tb_Sum1;
            tbSum2 = tb_Sum2;
            tbSum3 = tb_Sum3;
        }

        /// <summary>
        /// Builds every question card and jump button, then writes the totals; it must run on the
        /// UI thread since it creates and adds WPF elements.
        /// </summary>
        public void ReadWordXml()
        {
            // No file folder set means nothing is built and the summary text blocks keep their old
            // values.
            if (LoginInfo.fileToUpload == "" || LoginInfo.fileToUpload == null)
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by word.xml are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Normalize();
            // word.xml is read from inside the folder named by LoginInfo.fileToUpload, e.g.
            // "C:/up" gives "C:/up/word.xml"; a missing file or bad XML throws out of this method.
            doc.Load(LoginInfo.fileToUpload + "/word.xml");

            // The loop casts every root child to XmlElement, so the root's children must all be
            // elements; group names are compared in lower case.
            XmlNodeList childList = doc.DocumentElement.ChildNodes;
            // One counter numbers questions across all groups, e.g. two choice subjects then one
            // answer subject get 1, 2 and 3; the same number names the card ("sp3") and labels its
            // jump button.
            int subjectCount = 1;
            foreach (XmlElement item in childList)
            {
                // Group elements whose names match no case are skipped and do not advance the
                // counter.
                switch (item.Name.ToLower())
                {
                    //选择题情况
                    //多选题 single
                    case "singlechoicequestion":
                    case "multichoicequestion":
                        // childNodes is declared here and reused by the later cases, since a
                        // switch statement shares one scope for all its sections.
                        XmlNodeList childNodes = item.ChildNodes;
                        if (childNodes.Count > 0)
                        {
                            foreach (XmlElement childNode in childNodes)
                            {
                                // Only "subject" children become questions; any other element in a
                                // group is passed over without counting.
                                if (childNode.Name.ToLower() == "subject")
                                {

                                    //调用创建小题规则
                                    //多选题 single
                                    if (item.Name.ToLower() == "multichoicequestion")
                                    {
                                        // Every subject needs an alias_code child; its text is
                                        // looked up, and an empty result makes the card title fall
                                        // back to the fixed type label passed as the second name.
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            // Here both the shown name and the tooltip type are
                                            // the fixed multiple-choice label.
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, "多选题", "多选题", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, nameSubject, "多选题", spRight));
                                        }
                                    }
                                    else
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, "单选题", "单选题", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, nameSubject, "单选题", spRight));
                                        }
                                    }

                                    // Raised only after a card was built, keeping numbers
                                    // contiguous across the whole document.
                                    subjectCount++;
                                }
                            }

                        }
                        break;

                    //解答题情况,判断题
                    case "answerquestion":
                    case "completion":
                    case "judgmentquestion":
                        // Answer, fill-in and true/false groups all go through
                        // CreateAnswerQuestionSubject; the last argument picks which checks that
                        // method applies.
                        childNodes = item.ChildNodes;
                        if (childNodes.Count > 0)
                        {
                            foreach (XmlElement childNode in childNodes)
                            {
                                if (childNode.Name.ToLower() == "subject")
                                {
                                    if (item.Name.ToLower() == "answerquestion")
                                    {
                                        // The lookup-or-default choice works as in the choice
                                        // groups; only the label and code passed on differ.
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "解答题", "解答题", "answerquestion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "解答题", "answerquestion", spRight));
                                        }
                                    }
                                    else if (item.Name.ToLower() == "completion")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "填空题", "填空题", "completion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "填空题", "completion", spRight));
                                        }
                                    }
                                    else
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "判断题", "判断题", "judgmentquestion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "判断题", "judgmentquestion", spRight));
                                        }
                                    }

                                    subjectCount++;
                                }
                            }

                        }
                        break;

                    //复合题情况,完形，阅读理解,复合题
                    case "cloze":
                    case "readingcomprehension":
                    case "compositequestion":
                    case "choicewordcompletion":
                        // Cloze, reading, composite and word-choice groups are built from
                        // sub-questions ("smallsubject") by CreateAnswerQuestionSubject.
                        childNodes = item.ChildNodes;
                        if (childNodes.Count > 0)
                        {
                            foreach (XmlElement childNode in childNodes)
                            {
                                if (childNode.Name.ToLower() == "subject")
                                {
                                    // The group name decides the code; "compositequestion" is the
                                    // fallback else-branch, so any group reaching here that is
                                    // none of the first three gets composite handling.
                                    if (item.Name.ToLower() == "cloze")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "完形填空", "完形填空", "cloze", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "完形填空", "cloze", spRight));
                                        }
                                    }
                                    else if (item.Name.ToLower() == "readingcomprehension")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "阅读理解", "阅读理解", "readingcomprehension", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "阅读理解", "readingcomprehension", spRight));
                                        }
                                    }
                                    else if (item.Name.ToLower() == "choicewordcompletion")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "选词填空", "选词填空", "choicewordcompletion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "选词填空", "choicewordcompletion", spRight));
                                        }
                                    }
                                    else
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "复合题", "复合题", "compositequestion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "复合题", "compositequestion", spRight));
                                        }
                                    }

                                    // Counted once per subject, however many sub-questions it
                                    // holds.
                                    subjectCount++;
                                }
                            }

                        }
                        break;

                    //选择题 single
                    //不定项选择题
                    //其他题-看情况按照正常的创建
                    case "choicequestion":
                    case "uncertainchoicequestion":
                    case "otherquestion":

                        // In these mixed groups each subject's own "type" attribute picks the
                        // builder instead of the group name.
                        childNodes = item.ChildNodes;
                        if (childNodes.Count > 0)
                        {
                            foreach (XmlElement childNode in childNodes)
                            {
                                if (childNode.Name.ToLower() == "subject")
                                {
                                    //多选题情况
                                    if (childNode.Attributes["type"].Value.ToLower() == "multichoicequestion")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, "多选题", "多选题", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, nameSubject, "多选题", spRight));
                                        }
                                    }
                                    else if (childNode.Attributes["type"].Value.ToLower() == "singlechoicequestion")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, "单选题", "单选题", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateSubject(childNode, subjectCount, nameSubject, "单选题", spRight));
                                        }

                                    }
                                    else if (childNode.Attributes["type"].Value.ToLower() == "compositequestion")
                                    {
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "复合题", "复合题", "compositequestion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "复合题", "compositequestion", spRight));
                                        }

                                    }
                                    else
                                    {
                                        // Every type other than multiple, single or composite
                                        // choice, including unknown ones, is shown as an answer
                                        // question.
                                        string nameSubject = AliasHelper.GetNameByCode(childNode.SelectSingleNode("alias_code").InnerText);
                                        if (nameSubject == "")
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, "解答题", "解答题", "answerquestion", spRight));
                                        }
                                        else
                                        {
                                            bgStackPanel.Children.Add(CreateAnswerQuestionSubject(childNode, subjectCount, nameSubject, "解答题", "answerquestion", spRight));
                                        }

                                    }

                                    subjectCount++;
                                }
                            }

                        }
                        break;
                }
            }

            // The counter is one past the last number, e.g. three subjects leave it at 4 and the
            // text shows "3".
            tbSum.Text = (subjectCount - 1).ToString();
            tbSum1.Text = (subjectCount - 1).ToString();
            tbSum3.Text = (subjectCount - 1).ToString();

            // Both branches write errorNum's value; zero gives "0" either way.
            if (errorNum == 0)
            {
                tbSum2.Text = "0";
            }
            else
            {
                tbSum2.Text = errorNum.ToString();
            }
        }

        /// <summary>
        /// 创建复合题，解答题，完形填空，阅读理解
        /// </summary>
        private Button CreateAnswerQuestionSubject(XmlElement subject, int sjCount, string sjName, string sjNameType, string sjNameCode, WrapPanel wpRight)
        {
            // The flag only rises: errors set 2, and warnings set 1 only while it is still 0, so a
            // warning after an error keeps 2.
            int rightflg = 0; //right 0,warning 1,error 2
            // Collects error and warning tips as they are found; it is attached to the title grid
            // only after every check has run.
            WrapPanel wptip = new WrapPanel();
            wptip.HorizontalAlignment = HorizontalAlignment.Right;
            wptip.Margin = new Thickness(140, 0, 50, 0);

            Button btn = new Button();
            btn.Margin = new Thickness(0, 0, 0, 10);
            // FindResource searches from this not-yet-placed button up to application resources,
            // so the "Btn_SpiltResult" style must be defined there or the call throws.
            btn.Style = (Style)btn.FindResource("Btn_SpiltResult");
            StackPanel spSubject = new StackPanel();
            spSubject.Width = 930;
            // The name must be unique in bgStackPanel's scope; RegisterName throws
            // ArgumentException if "sp"+number is already registered there.
            spSubject.Name = "sp" + sjCount.ToString();
            bgStackPanel.RegisterName("sp" + sjCount.ToString(), spSubject);

            //创建标题
            Grid gdTitle = CreateTitle(subject, sjCount, sjName, sjNameType);
            // The title grid comes first so the tips added to it at the end appear in the card
            // header.
            spSubject.Children.Add(gdTitle);

            //创建题干
            StackPanel spMain = new StackPanel();
            // The subject's own stem; missing stems are an error.
            XmlNode subTitle = subject.SelectSingleNode("title");
            string titlehtm = "";
            // Any exception inside, such as a message node without "statu" or a title without
            // "htm", is swallowed; the stem path then keeps whatever value it had, usually empty,
            // and later checks still run.
            try
            {
                if (subTitle != null)
                {
                    XmlNodeList nodeList = subTitle.ChildNodes;
                    int b = 0;
                    foreach (XmlNode node in nodeList)
                    {
                        // Only "message" children with statu "-2" count as errors; each adds its
                        // own text as a tip.
                        if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                        {
                            b++;
                            SetTipWrong(wptip, node.InnerText);
                        }
                    }
                    if (b >= 1)
                    {
                        rightflg = 2;
                    }

                    // The XML names .htm files but the text is read from the matching .txt, e.g.
                    // "q1/title.htm" becomes "q1/title.txt"; Replace changes every ".htm" in the
                    // path, not just the ending.
                    titlehtm = subTitle.Attributes["htm"].Value;
                    titlehtm = titlehtm.Replace(".htm", ".txt");
                }
                else
                {
                    SetTipWrong(wptip, "缺少题干");
                    rightflg = 2;
                }
            }
            catch
            {
            }

            // An empty path leaves this box with its default empty document.
            spMain.Children.Add(CreateSubjectContent(titlehtm));

            //创建每个问题
            spSubject.Children.Add(spMain);

            // Sub-questions are direct "smallsubject" children; with none, the else branch builds
            // a single answer block for the whole subject.
            XmlNodeList itemList = subject.SelectNodes("smallsubject");
            if (itemList.Count > 0)
            {
                // Sub-question numbers restart at 1 for each subject and feed both the "(n)."
                // label and the tip texts.
                int index = 1;

                foreach (XmlNode item in itemList)
                {
                    //创建间隔
                    if (index > 1)
                    {
                        // A dashed rounded line separates sub-questions, so it is drawn before
                        // each one except the first.
                        StackPanel spSpace = new StackPanel();
                        spSpace.Margin = new Thickness(0, 10, 0, 0);
                        Rectangle rtgSpace = new Rectangle();
                        rtgSpace.Margin = new Thickness(20, 0, 26, 0);
                        rtgSpace.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        rtgSpace.RadiusX = 6;
                        rtgSpace.RadiusY = 6;
                        rtgSpace.StrokeDashArray = DoubleCollection.Parse("4");
                        spSpace.Children.Add(rtgSpace);
                        spSubject.Children.Add(spSpace);
                    }

                    WrapPanel wpMain = new WrapPanel();
                    wpMain.Margin = new Thickness(0, 10, 0, 10);

                    Grid gdContent = new Grid();
                    gdContent.Margin = new Thickness(20, 5, 20, 0);

                    TextBlock txt = new TextBlock();
                    txt.Foreground = new SolidColorBrush(Colors.Black);
                    // The label reads like "(2)." for the second sub-question.
                    txt.Inlines.Add("(" + index.ToString() + ").");
                    // A sub-question without a "type" attribute throws on the indexer and the
                    // catch leaves the label without a tooltip.
                    try
                    {
                        if (item.Attributes["type"].Value != null)
                        {
                            txt.ToolTip = item.Attributes["type"].Value;
                        }
                    }
                    catch
                    {
                    }
                    gdContent.Children.Add(txt);

                    //完型填空不加载题干了
                    if (sjNameCode != "cloze")
                    {
                        // Only non-cloze subjects reach this: cloze sub-questions show no stem of
                        // their own, and a missing stem is an error with the sub-question number
                        // in the tip.
                        XmlNode target = item.SelectSingleNode("title");
                        string targethtm = "";
                        try
                        {
                            if (target != null)
                            {
                                XmlNodeList nodeList = target.ChildNodes;
                                int b = 0;
                                foreach (XmlNode node in nodeList)
                                {
                                    if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                    {
                                        b++;
                                        SetTipWrong(wptip, "第" + index.ToString() + "小题" + node.InnerText);
                                    }
                                }
                                if (b >= 1)
                                {
                                    rightflg = 2;
                                }

                                targethtm = target.Attributes["htm"].Value;
                                targethtm = targethtm.Replace(".htm", ".txt");
                            }
                            else
                            {
                                SetTipWrong(wptip, "第" + index.ToString() + "小题缺少题干");
                                rightflg = 2;
                            }
                        }
                        catch
                        {
                        }


                        // The stem box is indented beside the "(n)." label inside the same grid
                        // cell.
                        RichTextBox rtbTarget = new RichTextBox();
                        rtbTarget.Margin = new Thickness(30, 0, 0, 0);
                        rtbTarget.IsReadOnly = true;
                        rtbTarget.BorderBrush = new SolidColorBrush(Colors.White);
                        rtbTarget.Cursor = Cursors.Arrow;
                        SetRichTextBox(rtbTarget, targethtm);
                        gdContent.Children.Add(rtbTarget);
                    }
                    wpMain.Children.Add(gdContent);

                    //完型填空阅读理解创建选项
                    if (sjNameCode == "cloze" || sjNameCode == "readingcomprehension")
                    {
                        // Cloze and reading sub-questions must carry "options"; a missing element
                        // is an error.
                        XmlNode options = item.SelectSingleNode("options");
                        if (options != null)
                        {
                            XmlNodeList nodes = options.ChildNodes;
                            if (nodes.Count > 0)
                            {
                                // The count covers every child node, message nodes included: 1 is
                                // an error, 2 or 3 a warning, 4 or more no tip, and 0 gives
                                // neither tip nor options; e.g. three options plus one message
                                // counts as 4 and passes silently.
                                if (nodes.Count <= 1)
                                {
                                    SetTipWrong(wptip, "第" + index.ToString() + "小题缺少选项");
                                    rightflg = 2;
                                }
                                else if (nodes.Count < 4)
                                {
                                    SetTipWarning(wptip, "第" + index.ToString() + "小题选项少于4个");
                                    if (rightflg == 0)
                                    {
                                        rightflg = 1;
                                    }
                                }

                                // Each child is cast to XmlElement outside any try, so text or
                                // comment nodes inside "options" would throw out of ReadWordXml.
                                foreach (XmlElement node in nodes)
                                {
                                    if (node.Name != "message")
                                    {
                                        string optContent = "";
                                        // The option element's own name is its label, e.g. an
                                        // element named A is shown as "A.".
                                        string optAssort = node.Name;
                                        try
                                        {
                                            // A missing "htm" attribute is caught, leaving the
                                            // option text empty while the label still shows.
                                            optContent = node.Attributes["htm"].Value;
                                            optContent = optContent.Replace(".htm", ".txt");
                                        }
                                        catch
                                        {
                                        }
                                        wpMain.Children.Add(CreateOption(optContent, optAssort));
                                    }
                                }
                            }
                        }
                        else
                        {
                            SetTipWrong(wptip, "第" + index.ToString() + "小题缺少选项");
                            rightflg = 2;
                        }
                    }
                    //复合题创建选项
                    else if (sjNameCode == "compositequestion")
                    {
                        try
                        {
                            // Only single and multiple choice sub-questions of a composite subject
                            // get options, with the same count rules as above; a missing "type" is
                            // caught and skips both options and their tips.
                            string SjType = item.Attributes["type"].Value;
                            if (SjType == "singlechoicequestion" || SjType == "multichoicequestion")
                            {
                                XmlNode op = item.SelectSingleNode("options");
                                if (op != null)
                                {
                                    XmlNodeList nodes = op.ChildNodes;

                                    if (nodes.Count > 0)
                                    {
                                        if (nodes.Count <= 1)
                                        {
                                            SetTipWrong(wptip, "第" + index.ToString() + "小题缺少选项");
                                            rightflg = 2;
                                        }
                                        else if (nodes.Count < 4)
                                        {
                                            SetTipWarning(wptip, "第" + index.ToString() + "小题选项少于4个");
                                            if (rightflg == 0)
                                            {
                                                rightflg = 1;
                                            }
                                        }

                                        foreach (XmlElement node in nodes)
                                        {
                                            if (node.Name != "message")
                                            {
                                                string optContent = "";
                                                string optAssort = node.Name;
                                                try
                                                {
                                                    optContent = node.Attributes["htm"].Value;
                                                    optContent = optContent.Replace(".htm", ".txt");
                                                }
                                                catch
                                                {
                                                }
                                                wpMain.Children.Add(CreateOption(optContent, optAssort));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SetTipWrong(wptip, "第" + index.ToString() + "小题缺少选项");
                                    rightflg = 2;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    //创建问题答案，如果个数大于1则读取合并的答案文件
                    StackPanel spAnswer = new StackPanel();
                    spAnswer.Margin = new Thickness(0, 10, 0, 0);
                    // Every sub-question gets an answer block; more than one "answer" element
                    // switches to a merged answer file in the first answer's folder.
                    XmlNodeList answerList = item.SelectNodes("answer");
                    if (answerList.Count > 1)
                    {
                        // Cloze and reading sub-questions allow a single answer; more is an error,
                        // but the merged answer is still shown.
                        if (sjNameCode == "cloze" || sjNameCode == "readingcomprehension")
                        {
                            SetTipWrong(wptip, "第" + index.ToString() + "小题答案超过1个");
                            rightflg = 2;
                        }


                        // Only the first "answer" element's messages and path are used in this
                        // branch.
                        XmlNode answerchild = item.SelectSingleNode("answer");
                        string filePath = "";
                        try
                        {
                            if (answerchild != null)
                            {
                                XmlNodeList nodeList = answerchild.ChildNodes;
                                int b = 0;
                                foreach (XmlNode node in nodeList)
                                {
                                    if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                    {
                                        b++;
                                        SetTipWrong(wptip, "第" + index.ToString() + "小题" + node.InnerText);
                                    }
                                }
                                if (b >= 1)
                                {
                                    rightflg = 2;
                                }

                                // A path with no folder part gives an empty folder name, so
                                // "a.htm" turns into "/answer.txt".
                                filePath = answerchild.Attributes["htm"].Value;
                                // Example: "q3/ans1.htm" becomes "q3/answer.htm" here and
                                // "q3/answer.txt" after the replace.
                                filePath = Path.GetDirectoryName(filePath) + "/" + "answer.htm";
                                filePath = filePath.Replace(".htm", ".txt");
                            }
                            else
                            {
                                SetTipWrong(wptip, "第" + index.ToString() + "小题缺少答案");
                                rightflg = 2;
                            }
                        }
                        catch
                        {
                        }

                        // CreateAnswer with an empty path shows only the label.
                        spAnswer.Children.Add(CreateAnswer(filePath));
                    }
                    else
                    {
                        // Also reached with zero answers, where the missing answer becomes an
                        // error.
                        XmlNode answer = item.SelectSingleNode("answer");
                        string filePath = "";
                        try
                        {
                            if (answer != null)
                            {
                                // Both branches run the same message scan; an answer without child
                                // nodes yields no tips either way.
                                if (sjNameCode == "cloze" || sjNameCode == "readingcomprehension" || sjNameCode == "choicewordcompletion")
                                {
                                    XmlNodeList nodeList = answer.ChildNodes;
                                    int b = 0;
                                    foreach (XmlNode node in nodeList)
                                    {
                                        if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                        {
                                            b++;
                                            SetTipWrong(wptip, "第" + index.ToString() + "小题" + node.InnerText);
                                        }
                                    }
                                    if (b >= 1)
                                    {
                                        rightflg = 2;
                                    }
                                }
                                else if (answer.ChildNodes.Count > 0)
                                {
                                    XmlNodeList nodeList = answer.ChildNodes;
                                    int b = 0;
                                    foreach (XmlNode node in nodeList)
                                    {
                                        if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                        {
                                            b++;
                                            SetTipWrong(wptip, "第" + index.ToString() + "小题" + node.InnerText);
                                        }
                                    }
                                    if (b >= 1)
                                    {
                                        rightflg = 2;
                                    }
                                }

                                // A missing "htm" attribute throws here and is caught, so tips
                                // already added stay and the answer box stays empty.
                                filePath = answer.Attributes["htm"].Value;
                                filePath = filePath.Replace(".htm", ".txt");
                            }
                            else
                            {
                                SetTipWrong(wptip, "第" + index.ToString() + "小题缺少答案");
                                rightflg = 2;
                            }
                        }
                        catch
                        {
                        }
                        spAnswer.Children.Add(CreateAnswer(filePath));
                    }

                    //创建题目解析
                    XmlNode analysis = item.SelectSingleNode("analysis");
                    // A missing analysis is not flagged; the analysis block is still added with
                    // only its label.
                    string analysisPath = "";
                    try
                    {
                        if (analysis != null)
                        {
                            analysisPath = analysis.Attributes["htm"].Value;
                            analysisPath = analysisPath.Replace(".htm", ".txt");
                        }
                    }
                    catch
                    {
                    }
                    spAnswer.Children.Add(CreateAnalysis(analysisPath));

                    // Answer and analysis sit after the options in the sub-question's wrap panel.
                    wpMain.Children.Add(spAnswer);
                    spSubject.Children.Add(wpMain);
                    index++;
                }
            }
            else
            {
                //创建间隔
                StackPanel spSpace = new StackPanel();
                // With no sub-questions, this dashed-line panel also holds the subject-level
                // answer and analysis.
                spSpace.Margin = new Thickness(0, 10, 0, 10);
                Rectangle rtgSpace = new Rectangle();
                rtgSpace.Margin = new Thickness(20, 0, 26, 0);
                rtgSpace.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                rtgSpace.RadiusX = 6;
                rtgSpace.RadiusY = 6;
                rtgSpace.StrokeDashArray = DoubleCollection.Parse("4");
                spSpace.Children.Add(rtgSpace);

                // These kinds need sub-questions, so the card gets only the error tip and an empty
                // separator panel.
                if (sjNameCode == "cloze" || sjNameCode == "readingcomprehension" || sjNameCode == "choicewordcompletion")
                {
                    SetTipWrong(wptip, "缺少小题");
                    rightflg = 2;
                }
                else
                {
                    // The same one-or-many answer rule as for sub-questions, but read from the
                    // subject itself and with tips carrying no sub-question number.
                    XmlNodeList answerList = subject.SelectNodes("answer");
                    if (answerList.Count > 1)
                    {
                        XmlNode answerchild = subject.SelectSingleNode("answer");
                        string filePath = "";
                        try
                        {
                            if (answerchild != null)
                            {
                                XmlNodeList nodeList = answerchild.ChildNodes;
                                int b = 0;
                                foreach (XmlNode node in nodeList)
                                {
                                    if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                    {
                                        b++;
                                        SetTipWrong(wptip, node.InnerText);
                                    }
                                }
                                if (b >= 1)
                                {
                                    rightflg = 2;
                                }

                                filePath = answerchild.Attributes["htm"].Value;
                                // The merged answer file is looked up next to the first answer's
                                // file, named answer.txt after the replace.
                                filePath = Path.GetDirectoryName(filePath) + "/" + "answer.htm";
                                filePath = filePath.Replace(".htm", ".txt");
                            }
                            else
                            {
                                SetTipWrong(wptip, "缺少答案");
                                rightflg = 2;
                            }
                        }
                        catch
                        {
                        }

                        // The answer lands inside the separator panel, below its dashed line.
                        spSpace.Children.Add(CreateAnswer(filePath));
                    }
                    else
                    {
                        XmlNode answer = subject.SelectSingleNode("answer");
                        string filePath = "";
                        try
                        {
                            if (answer != null)
                            {
                                XmlNodeList nodeList = answer.ChildNodes;
                                int b = 0;
                                foreach (XmlNode node in nodeList)
                                {
                                    if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                                    {
                                        b++;
                                        SetTipWrong(wptip, node.InnerText);
                                    }
                                }
                                if (b >= 1)
                                {
                                    rightflg = 2;
                                }

                                // Same .htm to .txt mapping as for stems.
                                filePath = answer.Attributes["htm"].Value;
                                filePath = filePath.Replace(".htm", ".txt");
                            }
                            else
                            {
                                SetTipWrong(wptip, "缺少答案");
                                rightflg = 2;
                            }
                        }
                        catch
                        {
                        }
                        spSpace.Children.Add(CreateAnswer(filePath));
                    }

                    //创建题目解析
                    XmlNode analysis = subject.SelectSingleNode("analysis");
                    string analysisPath = "";
                    try
                    {
                        if (analysis != null)
                        {
                            analysisPath = analysis.Attributes["htm"].Value;
                            analysisPath = analysisPath.Replace(".htm", ".txt");
                        }
                    }
                    catch
                    {
                    }
                    // The analysis goes after the answer in the same panel.
                    spSpace.Children.Add(CreateAnalysis(analysisPath));
                }
                // Added once, after the stem, for subjects without sub-questions.
                spSubject.Children.Add(spSpace);
            }

            // The whole card is the button's content, which also makes the button the parent used
            // by ItemDing_Click to scroll.
            btn.Content = spSubject;

            // Added last so every tip found above is in the header.
            gdTitle.Children.Add(wptip);
            // The jump button's colour shows the final flag value.
            wpRight.Children.Add(CreateBtnRight(sjCount, rightflg));

            // Only errors are counted; warnings leave errorNum unchanged.
            if (rightflg == 2)
            {
                errorNum++;
            }

            return btn;
        }

        /// <summary>
        /// 创建单选和多选题
        /// </summary>
        private Button CreateSubject(XmlElement subject, int sjCount, string sjName, string sjNameType, WrapPanel wpRight)
        {
            // The flag follows the same rising rule as in CreateAnswerQuestionSubject; sjNameType
            // is the fixed type label and drives the single-choice checks.
            int rightflg = 0; //right 0,warning 1,error 2
            WrapPanel wptip = new WrapPanel();
            wptip.HorizontalAlignment = HorizontalAlignment.Right;
            wptip.Margin = new Thickness(140, 0, 50, 0);

            Button btn = new Button();
            btn.Margin = new Thickness(0, 0, 0, 10);
            // Same style lookup rule as the other card builder: the resource must be reachable
            // from application resources.
            btn.Style = (Style)btn.FindResource("Btn_SpiltResult");
            StackPanel spSubject = new StackPanel();
            spSubject.Width = 930;
            spSubject.Name = "sp" + sjCount.ToString();
            // Registers the card panel under the name its jump button carries in Tag; a duplicate
            // name throws.
            bgStackPanel.RegisterName("sp" + sjCount.ToString(), spSubject);

            //创建标题
            Grid gdTitle = CreateTitle(subject, sjCount, sjName, sjNameType);
            spSubject.Children.Add(gdTitle);

            //创建题干
            StackPanel spMain = new StackPanel();
            // Missing stem or a statu "-2" message in it is an error; missing attributes are
            // swallowed by the catch.
            XmlNode subTitle = subject.SelectSingleNode("title");
            string titlehtm = "";
            try
            {
                if (subTitle != null)
                {
                    XmlNodeList nodeList1 = subTitle.ChildNodes;
                    int b = 0;
                    foreach (XmlNode node in nodeList1)
                    {
                        if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                        {
                            b++;
                            SetTipWrong(wptip, node.InnerText);
                        }
                    }
                    if (b >= 1)
                    {
                        rightflg = 2;
                    }

                    // Stem file path is the .htm name with ".htm" swapped for ".txt".
                    titlehtm = subTitle.Attributes["htm"].Value;
                    titlehtm = titlehtm.Replace(".htm", ".txt");
                }
                else
                {
                    SetTipWrong(wptip, "缺少题干");
                    rightflg = 2;
                }
            }
            catch
            {
            }
            // Options are gathered in a wrap panel placed under the stem.
            spMain.Children.Add(CreateSubjectContent(titlehtm));
            WrapPanel wpSelect = new WrapPanel();
            wpSelect.Margin = new Thickness(0, 10, 0, 0);

            //创建选项
            XmlNode options = subject.SelectSingleNode("options");
            // A missing "options" element is an error.
            if (options != null)
            {
                XmlNodeList nodes = options.ChildNodes;
                if (nodes.Count > 0)
                {
                    // Child nodes are counted with messages included: 1 node is an error, 2 or 3 a
                    // warning.
                    if (nodes.Count <= 1)
                    {
                        SetTipWrong(wptip, "缺少选项");
                        rightflg = 2;
                    }
                    else if (nodes.Count < 4)
                    {
                        SetTipWarning(wptip, "选项少于4个");
                        if (rightflg == 0)
                        {
                            rightflg = 1;
                        }
                    }

                    // Only for the single-choice label: more than 4 nodes is a warning, e.g. 5
                    // options; a single choice with 3 options gets the fewer-than-4 warning
                    // instead.
                    if (sjNameType == "单选题" && nodes.Count > 4)
                    {
                        SetTipWarning(wptip, "选项多于4个");
                        if (rightflg == 0)
                        {
                            rightflg = 1;
                        }
                    }

                    // Message elements are skipped; each other element becomes one labelled
                    // option, and a non-element child would throw here.
                    foreach (XmlElement node in nodes)
                    {
                        if (node.Name != "message")
                        {
                            string optContent = "";
                            string optAssort = node.Name;
                            try
                            {
                                // A missing "htm" leaves the option with its label and an empty
                                // box.
                                optContent = node.Attributes["htm"].Value;
                                optContent = optContent.Replace(".htm", ".txt");
                            }
                            catch
                            {
                            }
                            wpSelect.Children.Add(CreateOption(optContent, optAssort));
                        }
                    }
                }
            }
            else
            {
                SetTipWrong(wptip, "缺少选项");
                rightflg = 2;
            }
            // The options panel is appended after the stem box.
            spMain.Children.Add(wpSelect);
            //创建每个问题
            spSubject.Children.Add(spMain);

            // Dashed divider panel that also carries the answer and analysis blocks.
            StackPanel spSpace = new StackPanel();
            spSpace.Margin = new Thickness(0, 10, 0, 10);
            Rectangle rtgSpace = new Rectangle();
            rtgSpace.Margin = new Thickness(20, 0, 26, 0);
            rtgSpace.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
            rtgSpace.RadiusX = 6;
            rtgSpace.RadiusY = 6;
            rtgSpace.StrokeDashArray = DoubleCollection.Parse("4");
            spSpace.Children.Add(rtgSpace);

            XmlNodeList answerList = subject.SelectNodes("answer");
            // More than one answer is an error only for the single-choice label; multiple choice
            // shows the merged answer silently.
            if (answerList.Count > 1)
            {
                if (sjNameType == "单选题")
                {
                    SetTipWrong(wptip, "单选题答案超过1个");
                    rightflg = 2;
                }
                // Messages and the folder come from the first "answer" element only.
                XmlNode answerchild = subject.SelectSingleNode("answer");
                string filePath = "";
                try
                {
                    if (answerchild != null)
                    {
                        XmlNodeList nodeList = answerchild.ChildNodes;
                        int b = 0;
                        foreach (XmlNode node in nodeList)
                        {
                            if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                            {
                                b++;
                                SetTipWrong(wptip, node.InnerText);
                            }
                        }
                        if (b >= 1)
                        {
                            rightflg = 2;
                        }

                        filePath = answerchild.Attributes["htm"].Value;
                        // Example: "q5/a.htm" becomes "q5/answer.htm" here and "q5/answer.txt"
                        // after the replace.
                        filePath = Path.GetDirectoryName(filePath) + "/" + "answer.htm";
                        filePath = filePath.Replace(".htm", ".txt");
                    }
                    else
                    {
                        // Here the first answer is never null since the count was above 1; the
                        // branch keeps the shape of the single-answer path.
                        SetTipWrong(wptip, "缺少答案");
                        rightflg = 2;
                    }
                }
                catch
                {
                }

                // An empty path shows only the answer label.
                spSpace.Children.Add(CreateAnswer(filePath));
            }
            else
            {
                // Also reached with no answer element, which is reported as missing.
                XmlNode answer = subject.SelectSingleNode("answer");
                string filePath = "";
                try
                {
                    if (answer != null)
                    {
                        XmlNodeList nodeList = answer.ChildNodes;
                        int b = 0;
                        foreach (XmlNode node in nodeList)
                        {
                            if (node.Name == "message" && node.Attributes["statu"].Value == "-2")
                            {
                                b++;
                                SetTipWrong(wptip, node.InnerText);
                            }
                        }
                        if (b >= 1)
                        {
                            rightflg = 2;
                        }

                        // A missing "htm" throws and is caught, leaving the answer text empty.
                        filePath = answer.Attributes["htm"].Value;
                        filePath = filePath.Replace(".htm", ".txt");
                    }
                    else
                    {
                        SetTipWrong(wptip, "缺少答案");
                        rightflg = 2;
                    }
                }
                catch
                {
                }
                spSpace.Children.Add(CreateAnswer(filePath));
            }
            // A missing analysis adds no tip; the block shows only its label.
            XmlNode analysis = subject.SelectSingleNode("analysis");
            string analysisPath = "";
            try
            {
                if (analysis != null)
                {
                    analysisPath = analysis.Attributes["htm"].Value;
                    analysisPath = analysisPath.Replace(".htm", ".txt");
                }
            }
            catch
            {
            }
            // Analysis follows the answer inside the divider panel.
            spSpace.Children.Add(CreateAnalysis(analysisPath));

            // The divider panel ends the card after stem and options.
            spSubject.Children.Add(spSpace);

            btn.Content = spSubject;

            // Tips are attached after all checks so none are left out of the header.
            gdTitle.Children.Add(wptip);
            // Jump button coloured by the final flag.
            wpRight.Children.Add(CreateBtnRight(sjCount, rightflg));

            // Only error-level cards raise errorNum.
            if (rightflg == 2)
            {
                errorNum++;
            }
            return btn;
        }

        /// <summary>
        /// 创建问题解答
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private Grid CreateAnswer(string filePath)
        {
            // Label and text box share one grid cell; the box's 100-unit left margin clears the
            // 90-wide label so they sit side by side.
            Grid gd = new Grid();

            Label lb1 = new Label();
            lb1.Margin = new Thickness(8, 4, 0, 0);
            lb1.FontSize = 14;
            lb1.Height = 38;
            lb1.Width = 90;
            lb1.Content = "【参考答案】";
            lb1.FontFamily = new FontFamily("微软雅黑");
            lb1.HorizontalAlignment = HorizontalAlignment.Left;
            lb1.VerticalAlignment = VerticalAlignment.Top;


            // Read-only, with a white border and arrow cursor so it looks like plain text rather
            // than an editor.
            RichTextBox txt = new RichTextBox();
            txt.IsReadOnly = true;
            txt.Foreground = new SolidColorBrush(Colors.Black);
            txt.HorizontalAlignment = HorizontalAlignment.Left;
            txt.Margin = new Thickness(100, 10, 20, 0);
            txt.BorderBrush = new SolidColorBrush(Colors.White);
            txt.Cursor = Cursors.Arrow;
            // The answer text is loaded here; an empty path leaves the box empty, while a missing
            // file throws.
            SetRichTextBox(txt, filePath);

            gd.Children.Add(lb1);
            gd.Children.Add(txt);
            return gd;
        }

        /// <summary>
        /// 创建题目解析
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private Grid CreateAnalysis(string filePath)
        {
            // Same layout as CreateAnswer; only the label differs.
            Grid gd = new Grid();

            Label lb1 = new Label();
            lb1.Margin = new Thickness(8, 4, 0, 0);
            lb1.FontSize = 14;
            lb1.Height = 38;
            lb1.Width = 90;
            lb1.Content = "【题目解析】";
            lb1.FontFamily = new FontFamily("微软雅黑");
            lb1.HorizontalAlignment = HorizontalAlignment.Left;
            lb1.VerticalAlignment = VerticalAlignment.Top;


            RichTextBox txt = new RichTextBox();
            txt.IsReadOnly = true;
            txt.Foreground = new SolidColorBrush(Colors.Black);
            txt.HorizontalAlignment = HorizontalAlignment.Left;
            txt.Margin = new Thickness(100, 10, 20, 0);
            txt.BorderBrush = new SolidColorBrush(Colors.White);
            txt.Cursor = Cursors.Arrow;
            // Empty path leaves the analysis box empty.
            SetRichTextBox(txt, filePath);

            gd.Children.Add(lb1);
            gd.Children.Add(txt);
            return gd;
        }
 


        /// <summary>
        /// 创建选项
        /// </summary>
        private Grid CreateOption(string filePath, string optAssort)
        {
            // Returns a grid with the option's letter and its rich text, overlaid in one cell.
            Grid gd = new Grid();
            gd.Margin = new Thickness(20, 5, 20, 0);

            TextBlock lb1 = new TextBlock();
            lb1.Foreground = new SolidColorBrush(Colors.Black);
            // The label is the option element's name followed by a dot.
            lb1.Inlines.Add(optAssort + ".");

            RichTextBox txt = new RichTextBox();
            // The left margin moves the text clear of the label.
            txt.Margin = new Thickness(20, 0, 0, 0);
            txt.IsReadOnly = true;
            txt.BorderBrush = new SolidColorBrush(Colors.White);
            txt.Cursor = Cursors.Arrow;
            // An empty path leaves the option text blank.
            SetRichTextBox(txt, filePath);

            gd.Children.Add(lb1);
            gd.Children.Add(txt);
            return gd;
        }

        /// <summary>
        /// 创建题干
        /// </summary>
        private RichTextBox CreateSubjectContent(string filePath)
        {
            // Read-only stem box in a dark grey foreground with the same borderless look as the
            // other content boxes.
            RichTextBox rtbMain = new RichTextBox();
            rtbMain.IsReadOnly = true;
            rtbMain.Margin = new Thickness(20, 10, 20, 0);
            rtbMain.HorizontalAlignment = HorizontalAlignment.Left;
            rtbMain.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            rtbMain.BorderBrush = new SolidColorBrush(Colors.White);
            rtbMain.Cursor = Cursors.Arrow;
            // The stem file is loaded only when a path is given.
            SetRichTextBox(rtbMain, filePath);

            return rtbMain;
        }

        /// <summary>
        /// 右侧题号按钮
        /// </summary>
        private Button CreateBtnRight(int sjCount, int rightflg)
        {
            // Shows the question number; Tag carries the same "sp"+number name registered for the
            // card.
            Button btn = new Button();
            btn.Content = sjCount;
            btn.Margin = new Thickness(0, 10, 14, 0);
            btn.Tag = "sp" + sjCount.ToString();

            // Clicking scrolls bgStackPanel's card into view through ItemDing_Click.
            btn.Click += ItemDing_Click;
            // Flag 2 picks the red style, 1 yellow, any other value blue; each style key must
            // exist in application resources.
            if (rightflg == 2)
            {
                btn.Style = (Style)btn.FindResource("Btn_topic_red");
            }
            else if (rightflg == 1)
            {
                btn.Style = (Style)btn.FindResource("Btn_topic_yellow");
            }
            else
            {
                btn.Style = (Style)btn.FindResource("Btn_topic_blue");
            }

            return btn;
        }

        /// <summary>
        /// 创建题干的标题
        /// </summary>
        private Grid CreateTitle(XmlElement subject, int sjCount, string sjName, string sjNameType)
        {

            // Header grid: bottom border line, "number.name" label on the left and an edit button
            // on the right, all in one cell.
            Grid gd = new Grid();

            Border bdLine = new Border();
            bdLine.BorderThickness = new Thickness(0, 0, 0, 1);
            bdLine.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));

            Label lb1 = new Label();
            lb1.Margin = new Thickness(20, 0, 0, 0);
            lb1.FontSize = 14;
            lb1.Height = 48;
            // E.g. number 3 with a looked-up name shows "3." followed by that name; the tooltip
            // keeps the fixed type label.
            lb1.Content = sjCount.ToString() + "." + sjName;
            lb1.FontFamily = new FontFamily("微软雅黑");
            lb1.VerticalContentAlignment = VerticalAlignment.Center;
            lb1.HorizontalAlignment = HorizontalAlignment.Left;
            lb1.ToolTip = sjNameType;

            Button btn = new Button();
            btn.Margin = new Thickness(0, 0, 20, 0);
            btn.Cursor = Cursors.Hand;
            btn.Width = 22;
            btn.Height = 22;
            btn.Background = Brushes.Transparent;
            btn.BorderThickness = new Thickness(0);
            btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            btn.Style = (Style)btn.FindResource("Btn_SpiltResult");
            Image img = new Image();
            // The icon is taken from the application's own resources through a pack URI.
            img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_question_edit.png", UriKind.RelativeOrAbsolute));
            img.Width = 18;
            img.Height = 18;
            img.Margin = new Thickness(0, 0, 0, 0);
            img.Stretch = Stretch.Fill;
            btn.Content = img;
            // The edit button's Tag packs what ItemEdit_Click needs; the subject must have "doc"
            // and "type" attributes and an alias_code child, or this throws out of ReadWordXml
            // since nothing here catches it.
            Hashtable itemparse = new Hashtable();
            itemparse.Add("docUrl", subject.Attributes["doc"].Value);
            itemparse.Add("spName", "sp" + sjCount.ToString());
            itemparse.Add("docType", subject.Attributes["type"].Value);
            // The folder value is taken at build time, so a later change to LoginInfo.fileToUpload
            // does not affect cards already built.
            itemparse.Add("wordXmlPath", LoginInfo.fileToUpload);
            itemparse.Add("aliasCode", subject.SelectSingleNode("alias_code").InnerText);
            btn.Tag = itemparse;
            // The click handler reads back the Hashtable stored in Tag.
            btn.Click += ItemEdit_Click;
            btn.ToolTip = "编辑单题";

            // Order of adding sets drawing order within the shared cell; the tip panel added later
            // by the builders draws on top.
            gd.Children.Add(bdLine);
            gd.Children.Add(lb1);
            //img右侧设置图标
            gd.Children.Add(btn);


            return gd;
        }

        /// <summary>
        /// 编辑单题按钮点击事件
        /// </summary>
        public void ItemEdit_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a title edit button whose Tag is the Hashtable built in
            // CreateTitle.
            Button button = sender as Button;
            Hashtable myParam = (Hashtable)button.Tag;
            // The "as string" reads give null for any key that is absent.
            string docUrl = myParam["docUrl"] as string;
            string spName = myParam["spName"] as string;
            string docType = myParam["docType"] as string;
            string wordXmlPath = myParam["wordXmlPath"] as string;
            string aliasCode = myParam["aliasCode"] as string;

            // Passes the document path, card name, type, folder and alias code, in that order, to
            // the single-question editing call.
            QuaviZa.Config.MonitorEditSingle(docUrl, spName, docType, wordXmlPath, aliasCode);
        }


        /// <summary>
        /// 右侧题号点击事件
        /// </summary>
        public void ItemDing_Click(object sender, RoutedEventArgs e)
        {

            // The sender is a jump button whose Tag is the card name string.
            Button btn = sender as Button;

            string name = btn.Tag.ToString();
            // FindName searches bgStackPanel's name scope; an unknown name gives null, and the
            // next line would then throw.
            StackPanel subject = bgStackPanel.FindName(name) as StackPanel;


            // The panel's parent is the card Button, so the whole card, header included, is
            // scrolled into view.
            DependencyObject parent = subject.Parent;

            // Element parents and content-element parents expose BringIntoView on different base
            // types, hence the two checks.
            if (parent is FrameworkElement)
            {

                ((FrameworkElement)parent).BringIntoView();

                return;

            }

            if (parent is FrameworkContentElement)
            {

                ((FrameworkContentElement)parent).BringIntoView();

                return;

            }
        }





        /// <summary>
        /// Loads a content .txt file into the box; an empty path returns at once and leaves the box
        /// untouched.
        /// </summary>
        private void SetRichTextBox(RichTextBox rtb, string filePath)
        {
            if (filePath == "")
            {
                return;
            }

            string strHtmlContent;

            // A relative path is resolved against the process's current directory, and a missing
            // file throws to the caller, which does not catch it.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The file is decoded as UTF-8.
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
            {
                strHtmlContent = sr.ReadToEnd();
                sr.Close();
            }
            fs.Close();

            // The .txt file holds HTML. It is converted to FlowDocument XAML (asFlowDocument = true),
            // parsed, and the result is assigned to the box's document.
            string xaml = HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(strHtmlContent, true);
            using (MemoryStream stream = new MemoryStream(new UTF8Encoding().GetBytes(xaml)))
            {
                // If the parsed root is not a FlowDocument, the "as" cast yields null for the
                // document.
                rtb.Document = XamlReader.Load(stream) as FlowDocument;
            }
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        /// <param name="wptip"></param>
        /// <param name="msg"></param>
        private void SetTipWrong(WrapPanel wptip, string msg)
        {

            // Appends an icon and message pair; the wrap panel moves further pairs to new lines
            // when space runs out.
            Image img = new Image();
            img.Source = new BitmapImage(new Uri(@"..\..\Resources\img_prompt_wrong.png", UriKind.Relative));
            img.VerticalAlignment = VerticalAlignment.Center;
            img.Width = 16;
            img.Height = 16;
            img.Margin = new Thickness(10, 0, 0, 0);
            img.Stretch = Stretch.Fill;

            Label lb1 = new Label();
            lb1.Margin = new Thickness(0, 0, 0, 0);
            lb1.FontSize = 14;
            lb1.Height = 48;
            // Error tips differ from warning tips only in icon and text colour.
            lb1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFC3933"));
            lb1.Content = msg;
            lb1.FontFamily = new FontFamily("微软雅黑");
            lb1.VerticalContentAlignment = VerticalAlignment.Center;

            wptip.Children.Add(img);
            wptip.Children.Add(lb1);
        }

        /// <summary>
        /// 警告提示
        /// </summary>
        /// <param name="wptip"></param>
        /// <param name="msg"></param>
        private void SetTipWarning(WrapPanel wptip, string msg)
        {

            // Same layout as SetTipWrong with the warning icon and colour; callers decide the flag
            // change separately.
            Image img = new Image();
            img.Source = new BitmapImage(new Uri(@"..\..\Resources\img_prompt_warning.png", UriKind.Relative));
            img.VerticalAlignment = VerticalAlignment.Center;
            img.Width = 16;
            img.Height = 16;
            img.Margin = new Thickness(10, 0, 0, 0);
            img.Stretch = Stretch.Fill;

            Label lb1 = new Label();
            lb1.Margin = new Thickness(0, 0, 0, 0);
            lb1.FontSize = 14;
            lb1.Height = 48;
            // Warning text colour; the rest of the label matches the error tip.
            lb1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFAA00"));
            lb1.Content = msg;
            lb1.FontFamily = new FontFamily("微软雅黑");
            lb1.VerticalContentAlignment = VerticalAlignment.Center;

            wptip.Children.Add(img);
            wptip.Children.Add(lb1);
        }
    }
}

/*
 * Holds process-wide static settings for splitting a Word exam paper into questions. These include
 * regex patterns for question numbers, options, bracketed sub-question numbers, labelled fields
 * and section headings. Shared state includes the Word application object, the result XmlDocument
 * and paper metadata. IsWPS and IsOffice each probe the registry once and cache the answer in a
 * nullable field. MonitorMsg and MonitorEditSingle raise PartEvent and PartEventEdit with a null
 * sender, and MessageArgs and EditSingleArgs carry the event data.
 */
using System;
using System.IO;
using System.Xml;

namespace QuaviZa
{
    public class Config
    {
        /// <summary>
        /// Captures a leading number from 1 to 9999 with no leading zero, followed directly by a
        /// separator: "12." matches, while "0." and "12 ." do not.
        /// </summary>
        public const string SUBJECT_CODE = @"(^[1-9]\d{0,3})[.|．|、]";
        /// <summary>
        /// Matches optional whitespace, one uppercase letter, then a separator. The lookahead also
        /// rejects a letter followed by a digit, Latin letter, CJK character, surrogate pair,
        /// backslash or apostrophe, so "  C、" matches and "Ab." does not.
        /// </summary>
        public const string OPTION_CODE = @"^(\s*)[A-Z](?![\s\dA-Za-z\u3007\u3400-\u4DB5\u4E00-\u9FCB\uE815-\uE864]|[\uD840-\uD87F][\uDC00-\uDFFF]|[\\]|[\']|[\’])[.|．|、]";
        /// <summary>
        /// Same numbering as SUBJECT_CODE, but inside ASCII or full-width parentheses, e.g. "(3)."
        /// or "（3）、".
        /// </summary>
        public const string SMALLSUBJECT_CODE = @"(^[（|(][1-9]\d{0,3}[)|）])[.|．|、]";
        /// <summary>
        /// These label patterns only anchor a fixed word at the start of the text; the empty (^)
        /// group captures nothing.
        /// </summary>
        public const string SCORE_CODE = @"(^)分值";
        public const string ANSWER_CODE = @"(^)答案";
        public const string ANALYSIS_CODE = @"(^)解析";
        public const string DIFFICULTY_CODE = @"(^)难度系数";
        public const string CHARACTERISTIC_CODE = @"(^)题目特点";
        /// <summary>
        /// A judgment answer's letters count only as a whole word, T or TRUE and F or FALSE in any
        /// case, so the letters inside words such as "incorrect" or "not" do not.
        /// </summary>
        public const string JUDGMENT_TRUE_CODE = @"(?<![a-z])t(rue)?(?![a-z])";
        /// <summary>
        /// Mirrors JUDGMENT_TRUE_CODE for F or FALSE; the lookarounds test only lowercase letters,
        /// so the f in "of" is rejected because of the preceding o.
        /// </summary>
        public const string JUDGMENT_FALSE_CODE = @"(?<![a-z])f(alse)?(?![a-z])";

        /// <summary>
        /// Declared dynamic, so member calls bind at run time and a missing member fails only when
        /// it is used.
        /// </summary>
        public static dynamic wApp;                              //wApp是Word应用程序对象
        public static XmlDocument xmldoc;                       //切题结果XML(写入word.xml)
        public static string paper_id;                          //试题试卷业务id
        public static string paper_name;                        //试题试卷名称
        public static int splitSum =0;    //拆分试题总数
        /// <summary>
        /// Opens the 32-bit view of HKEY_CLASSES_ROOT and treats the mere presence of the
        /// KWPS.Application key as installed; later reads return the cached value.
        /// </summary>
        public static bool IsWPS                                //是否安装WPS
        {
            get
            {
                if (!isWPS.HasValue)
                {
                    Microsoft.Win32.RegistryKey classesRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.ClassesRoot, Microsoft.Win32.RegistryView.Registry32);
                    Microsoft.Win32.RegistryKey wps = classesRoot.OpenSubKey("KWPS.Application");

                    if (wps == null)
                    {
                        isWPS = false;
                    }
                    else
                    {
                        isWPS = true;
                    }

                }

                return isWPS.Value;
            }
        }

        /// <summary>
        /// Null means not yet probed; IsWPS and IsOffice fill these on their first read.
        /// </summary>
        private static bool? isWPS = null;
        private static bool? isOffice = null;

        /// <summary>
        /// Reads the InstallRoot Path value under both the native and the Wow6432Node Office key
        /// for the given version, and returns true if WINWORD.EXE exists there. Path is joined with
        /// no separator, so it must already end in a backslash.
        /// </summary>
        private static bool isOfficeInstall(string officever)
        {
            bool isInstallOffice = false;
            Microsoft.Win32.RegistryKey machine = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + officever + @"\Common\InstallRoot");
            Microsoft.Win32.RegistryKey mach32 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\" + officever + @"\Common\InstallRoot");
            if (machine != null)
            {
                if (machine.GetValue("Path") != null)
                {
                    string path = machine.GetValue("Path").ToString();
                    if (System.IO.File.Exists(path + "WINWORD.EXE"))
                    {
                        isInstallOffice = true;
                    }
                }
            }
            if (mach32 != null)
            {
                if (mach32.GetValue("Path") != null)
                {
                    string path = mach32.GetValue("Path").ToString();
                    if (System.IO.File.Exists(path + "WINWORD.EXE"))
                    {
                        isInstallOffice = true;
                    }
                }
            }

            // Only for 16.0, and only when both common keys failed, a Word-specific InstallRoot
            // key is tried as a third place.
            if (officever == "16.0" && !isInstallOffice)
            {
                Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + officever + @"\Word\InstallRoot");
                if (root != null)
                {
                    if (root.GetValue("Path") != null)
                    {
                        string path = root.GetValue("Path").ToString();
                        if (System.IO.File.Exists(path + "WINWORD.EXE"))
                        {
                            isInstallOffice = true;
                        }
                    }
                    root.Close();
                }
            }
            machine?.Close();
            mach32?.Close();
            return isInstallOffice;

        }

        /// <summary>
        /// Tries versions in the order 15.0, 16.0, 14.0, 12.0 and stops at the first hit; true or
        /// false is cached, so the registry is read only on the first access.
        /// </summary>
        public static bool IsOffice
        {
            get
            {
                if (!isOffice.HasValue)
                {
                    isOffice = false;

                    isOffice = isOfficeInstall("15.0");
                    if (isOffice == false)
                    {
                        isOffice = isOfficeInstall("16.0");
                    }
                    if (isOffice == false)
                    {
                        isOffice = isOfficeInstall("14.0");
                    }
                    if (isOffice == false)
                    {
                        isOffice = isOfficeInstall("12.0");
                    }

                }

                return isOffice.Value;
            }
        }
        /// <summary>
        /// 进度消息事件：消息文本和当前计数
        /// </summary>
        public static event EventHandler<MessageArgs> PartEvent;

        public static double subjectNum = 0;    //总题数
        public static double sCoefficient = 5; //文本框进度展示刷新频率

        //处理需Cancel的请求
        public static System.Threading.CancellationTokenSource TokenSource = null;
        /// <summary>
        /// Raises PartEvent on the caller's thread; nothing happens when isClient is false or no
        /// handler is attached.
        /// </summary>
        public static void MonitorMsg(String message, double currcount)
        {
            if (isClient)
            {
                MessageArgs e = new MessageArgs(message, currcount);

                //调用事件
                PartEvent?.Invoke(null, e);
            }
        }
        //split线程和Client线程传值，用于修改split线程中的单个文件
        public static event EventHandler<EditSingleArgs> PartEventEdit;
        /// <summary>
        /// Unlike MonitorMsg, this ignores isClient and raises PartEventEdit whenever a handler is
        /// attached.
        /// </summary>
        public static void MonitorEditSingle(string docurl, string spname, string doctype, string wordxmlpath, string aliascode)
        {
            EditSingleArgs e = new EditSingleArgs(docurl, spname, doctype, wordxmlpath, aliascode);

            //触发事件
            if (PartEventEdit != null)
                PartEventEdit(null, e);
        }

        /// <summary>
        /// 是否发送进度消息
        /// </summary>
        public static bool isClient = true;

        /// <summary>
        /// Matches one or more leading Chinese numeral characters, one separator, then two to nine
        /// CJK ideographs.
        /// </summary>
        public static string OTHERQUESTION_CODE = @"(^[一|二|三|四|五|六|七|八|九|十|百|千|万]+)[\d|\s|.|．|、][\u4e00-\u9fa5]{2,9}";
        /// <summary>
        /// Each heading pattern needs at least one character, then a digit, whitespace or dot-like
        /// separator, then a fixed question-type word. Unlike the const patterns, these are mutable
        /// statics that can be reassigned at run time.
        /// </summary>
        public static string UNCERTAINCHOICEQUESTION_CODE = @"(^.+)[\d|\s|.|．|、](不定项选择|不定项选择题)";
        public static string REFERANSWER_CODE = @"(^)参考答案";
        public static string CHOICEQUESTION_CODE = @"(^.+)[\d|\s|.|．|、]选择题";
        public static string SINGLECHOICEQUESTION_CODE = @"(^.+)[\d|\s|.|．|、]单选题";
        public static string MULTICHOICEQUESTION_CODE = @"(^.+)[\d|\s|.|．|、]多选题";
        public static string COMPLETION_CODE = @"(^.+)[\d|\s|.|．|、]填空题";
        public static string ANSWERQUESTION_CODE = @"(^.+)[\d|\s|.|．|、]解答题";
        public static string CLOZE_CODE = @"(^.+)[\d|\s|.|．|、](完形填空|完型填空)";
        public static string READINGCOMPREHENSION_CODE = @"(^.+)[\d|\s|.|．|、]阅读理解";
        public static string JUDGMENT_CODE = @"(^.+)[\d|\s|.|．|、]判断题";

        /// <summary>
        /// sample:1.0.5
        /// </summary>
        public static string version = "1.0.0";
        /// <summary>
        /// All paper metadata fields start empty except paper_type, which defaults to "1".
        /// </summary>
        public static string point_dir_id = "";
        public static string paper_type = "1";
        public static string paper_credit = "";
        public static string paper_pass_line = "";
        public static string paper_total_score = "";
        public static string paper_qt_count = "";
    }
    //事件传值
    public class MessageArgs : EventArgs
    {
        public String txtMessage { get; set; }
        public double currCount { get; set; }
        public MessageArgs(String message, double currcount)
        {
            this.txtMessage = message;
            this.currCount = currcount;
        }
    }
    /// <summary>
    /// The constructor copies its five strings into the same-named properties, in the same order
    /// MonitorEditSingle passes them.
    /// </summary>
    public class EditSingleArgs : EventArgs
    {
        public string docUrl { get; set; }
        public string spName { get; set; }
        public string docType { get; set; }
        public string wordXmlPath { get; set; }
        public string aliasCode { get; set; }
        public EditSingleArgs(string docurl, string spname, string doctype, string wordxmlpath, string aliascode)
        {
            this.docUrl = docurl;
            this.spName = spname;
            this.docType = doctype;
            this.wordXmlPath = wordxmlpath;
            this.aliasCode = aliascode;
        }
    }
}

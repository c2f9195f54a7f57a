/*
 * Converts word-processing documents through COM automation, and each method takes one of two
 * paths depending on the inherited IsOffice flag. SaveHtml uses an application object supplied by
 * the caller. It can delete the first wildcard match of a pattern, then resaves the source in
 * place. It writes an RTF copy beside the source, reopens that copy and exports filtered HTML,
 * returning the HTML path. SavePDF starts its own application, exports a PDF, writes a document
 * copy to a path the caller chooses, then quits. The static objects at the end supply the
 * by-reference COM arguments both methods pass.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using _Application = Microsoft.Office.Interop.Word._Application;
using Document = Microsoft.Office.Interop.Word.Document;

namespace QuaviZa.Common
{
    public class WordConvertHelper : Config
    {

        public static void SaveHtmlUseOpenXml()
        {
        }

        /// <summary>
        /// 保存成HTML
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="wApp">Word或WPS应用对象</param>
        /// <param name="findtxt">需要查找替换的内容</param>
        /// <returns>生成的html文件路径</returns>
        public static string SaveHtml(string path, object wApp, string findtxt)
        {
            // When IsOffice is true the source is added as a new document based on the file;
            // otherwise the file itself is opened. Both paths end with the same RTF-then-HTML
            // export.
            if (IsOffice)
            {
                object ofilename = path;
                object addToRecentFiles = false;

                // wdReplaceOne makes each Find.Execute below replace only the first match in the
                // content, not every match.
                object replaceOne = WdReplace.wdReplaceOne;

                #region Word转Docx文件
                // The caller owns this application object: the method hides it and silences alerts
                // but never quits it, so one instance can serve many calls.
                dynamic wordApp = wApp;

                wordApp.Visible = false;
                //关闭警告
                wordApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

                // Documents.Add creates a new document that uses the file as its template, so
                // edits stay in memory until SaveAs2 writes them back over path.
                Document myDoc = wordApp.Documents.Add(ofilename);

                #endregion

                //拼写检查关闭
                myDoc.SpellingChecked = false;
                //自动检查更改
                myDoc.ShowSpellingErrors = false;

                if (findtxt != "")
                {
                    #region 2019-7-25 添加文件标号的处理，不采用改变字体的方式
                    // With wildcards on, findtxt is read as a Word wildcard pattern, and each
                    // match is replaced by the empty replaceWith, which deletes it.
                    object matchWildcards = true;
                    object replaceWith = "";
                    // A first pass runs only when findtxt is exactly this string. Here < anchors
                    // the start of a word, so a single letter followed by one character from the
                    // bracketed set matches, e.g. 'a.' or 'B、'.
                    if (findtxt == "<[a-zA-Z][.|．|、|。]")
                    {

                        // The '(*\t)' group stretches the match back over text ending in a tab
                        // before such a marker, so that whole first span is deleted together with
                        // the marker.
                        object tabMarkerPattern = "(*\t)<[a-zA-Z][.|．|、|。]";
                        myDoc.Content.Find.Execute(ref tabMarkerPattern, ref Nothing, ref Nothing, ref matchWildcards, ref Nothing,
                                                               ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref replaceWith, ref replaceOne, ref Nothing,
                                                               ref Nothing, ref Nothing, ref Nothing);



                    }
                    #endregion 2019-7-25

                    //录入信息 
                    object findText = findtxt;
                    //查找替换内容 
                    myDoc.Content.Find.Execute(ref findText, ref Nothing, ref Nothing, ref matchWildcards, ref Nothing,
                                                           ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref replaceWith, ref replaceOne, ref Nothing,
                                                           ref Nothing, ref Nothing, ref Nothing);
                }

                // The edited document is written back over path in the default format before any
                // copies are made, so the input file itself carries the deletions.
                myDoc.SaveAs2(ref ofilename, WdSaveFormat.wdFormatDocumentDefault, Nothing, Nothing, addToRecentFiles, Nothing, Nothing,
                               Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);

                #region 保存成.rtf转换为html ，保留图片
                // The RTF copy is made so images survive the HTML export. The RTF and HTML paths
                // take the input's name with another extension, whatever its own extension is.
                object tfilename = Path.ChangeExtension(path, ".rtf");
                // Any error from the RTF save is swallowed; the File.Exists check after Close
                // decides which file the HTML step reads.
                try
                {

                    myDoc.SaveAs2(ref tfilename, WdSaveFormat.wdFormatRTF, Nothing, Nothing, addToRecentFiles, Nothing, Nothing,
                              Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);

                }
                catch
                {
                }

                #endregion

                //对word文档进行操作结束后，要对wdDoc文档进行关闭操作 
                myDoc.Close(ref wdDoNotSaveChanges, ref wdWordDocument, ref Nothing);

                // Without an RTF file, the HTML export falls back to path, which already holds the
                // resaved, edited content.
                if (!System.IO.File.Exists(tfilename.ToString()))
                {
                    //保存失败 进行原始复制
                    tfilename = path;
                }

                #region 将docx转换成Html文档
                // The HTML source is again added as a new document, and it is closed without
                // saving, so the export does not change the RTF or fallback file.
                Document docWord = wordApp.Documents.Add(tfilename);


                docWord.SpellingChecked = false;
                docWord.ShowSpellingErrors = false;

                // Example: path 'report.doc' gives 'report.rtf' above and 'report.htm' here, so
                // the HTML sits beside the input with the same base name.
                object htmlfilename = Path.ChangeExtension(path, ".htm");
                docWord.SaveAs2(ref htmlfilename, WdSaveFormat.wdFormatFilteredHTML, Nothing, Nothing, addToRecentFiles, Nothing, Nothing,
                                   Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);

                docWord.Close(ref wdDoNotSaveChanges, ref wdWordDocument, ref Nothing);
                #endregion

                // The application is left running for the caller; only the two documents opened
                // here were closed.
                return htmlfilename.ToString();
            }
            else
            {

                #region 本地WPS生成
                //使用传入的应用对象
                object ofilename = path;
                // readOnly false allows the opened file to be saved back over itself below.
                object readOnly = false;
                object addToRecentFiles = false;
                object replaceOne = Microsoft.Office.Interop.Word.WdReplace.wdReplaceOne;

                dynamic wordApp = wApp;
                wordApp.Visible = false;
                //关闭警告
                wordApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

                // The file is opened directly rather than added as a template, and every call goes
                // through dynamic dispatch.
                dynamic wordDocument = wordApp.Documents.Open(ref ofilename, ref Nothing, ref readOnly, ref Nothing, ref Nothing,
                                ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                                ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing);

                //拼写检查关闭
                wordDocument.SpellingChecked = false;
                //自动检查更改
                wordDocument.ShowSpellingErrors = false;

                // This path runs only the given pattern, without the extra tab-marker pass of the
                // other path.
                if (findtxt != "")
                {
                    //录入信息 
                    object findText = findtxt;
                    object replacements = "";
                    //查找替换内容 
                    object matchWildcards = true;
                    wordDocument.Content.Find.Execute(ref findText, Type.Missing, Type.Missing, ref matchWildcards, Type.Missing,
                                                           Type.Missing, Type.Missing, Type.Missing, Type.Missing, ref replacements, ref replaceOne, Type.Missing,
                                                           Type.Missing, Type.Missing, Type.Missing);
                }

                // Only the name and addToRecentFiles are given; the other save options are left as
                // Missing.
                wordDocument.SaveAs2(ref ofilename, ref Nothing, ref Nothing, ref Nothing, ref addToRecentFiles, ref Nothing, ref Nothing,
                                   ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing);


                #region 保存成.rtf转换为html ，保留图片
                object tfilename = Path.ChangeExtension(path, ".rtf");
                try
                {
                    wordDocument.SaveAs2(ref tfilename, WdSaveFormat.wdFormatRTF, Nothing, Nothing, addToRecentFiles, Nothing, Nothing,
                              Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);
                }
                catch
                {
                }

                #endregion

                //对word文档进行操作结束后，要对wdDoc文档进行关闭操作 
                wordDocument.Close(ref wdDoNotSaveChanges, ref wdWordDocument, ref Nothing);

                if (!System.IO.File.Exists(tfilename.ToString()))
                {
                    //保存失败 进行原始复制
                    tfilename = path;
                }

                #region 将docx转换成Html文档
                // As on the other path, HTML comes from the RTF copy when it exists, otherwise
                // from the resaved file at path.
                Document docWord = wordApp.Documents.Add(tfilename);


                docWord.SpellingChecked = false;
                docWord.ShowSpellingErrors = false;

                object htmlfilename = Path.ChangeExtension(path, ".htm");
                docWord.SaveAs2(ref htmlfilename, WdSaveFormat.wdFormatFilteredHTML, Nothing, Nothing, addToRecentFiles, Nothing, Nothing,
                                   Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);

                docWord.Close(ref wdDoNotSaveChanges, ref wdWordDocument, ref Nothing);
                #endregion

                // The returned path is built from path alone, whatever the export did.
                return htmlfilename.ToString();
                #endregion
            }
        }

        /// <summary>
        /// word转pdf
        /// </summary>
        /// <param name="wordName">word文件路径</param>
        /// <param name="pdfName">pdf文件路径</param>
        /// <param name="docxName">word转换的docx文件路径</param>
        public void SavePDF(string wordName, string pdfName, string docxName)
        {
            // Unlike SaveHtml, this is an instance method that creates and quits its own
            // application instead of borrowing one.
            if (IsOffice)
            {
                // A new application is started on every call. It is quit after success and inside
                // the catch, so it does not outlive a failed export.
                _Application oAppWord = new Microsoft.Office.Interop.Word.Application();
                oAppWord.Visible = false;
                oAppWord.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                Microsoft.Office.Interop.Word.Document oDoc;

                try
                {
                    object objWordName = wordName;

                    // The file is added as a new document and then fetched through ActiveDocument,
                    // which assumes the newly added document is the active one.
                    oAppWord.Documents.Add(ref objWordName, ref Nothing, ref Nothing, ref Nothing);
                    oDoc = oAppWord.ActiveDocument;
                    // Exports all pages to pdfName, optimised for print. Document properties,
                    // heading bookmarks and structure tags are included, text in fonts that cannot
                    // be embedded is bitmapped, and PDF/A is not used.
                    oDoc.ExportAsFixedFormat(pdfName,
                   Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF,
                   false,                         //OpenAfterExport
                   Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                   Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument,
                   0, 0,                          //From，To
                   Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent,
                   true,                          //IncludeDocProps
                   true,                          //KeepIRM
                   Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateHeadingBookmarks,
                   true,                          //DocStructureTags
                   true,                          //BitmapMissingFonts
                   false,                         //UseISO19005_1
                   ref Nothing
               );

                    object objfilename = docxName;
                    // After the export, the same in-memory document is saved to docxName in the
                    // default format with Word 2013 compatibility mode.
                    oDoc.SaveAs2(ref objfilename, WdSaveFormat.wdFormatDocumentDefault, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, WdCompatibilityMode.wdWord2013);

                    //关闭
                    oDoc.Close(ref wdDoNotSaveChanges, ref wdWordDocument, ref Nothing);
                    oAppWord.Quit(ref wdDoNotSaveChanges, ref Nothing, ref Nothing);
                }
                catch (Exception ex)
                {
                    // Quit runs before the rethrow so the started application is closed even when
                    // the export or save fails.
                    oAppWord.Quit(ref wdDoNotSaveChanges, ref Nothing, ref Nothing);
                    throw ex;
                }

            }
            else
            {
                #region 使用WPS转换
                //创建WPS对象
                Type wordType = Type.GetTypeFromProgID("KWPS.Application");
                // The application is created from the ProgID at run time, so each member name is
                // resolved only when its dynamic call runs.
                dynamic wordApp = Activator.CreateInstance(wordType);
                dynamic wordDocument = null;
                try
                {
                    // Visible: false is passed as a named argument, so all other optional Open
                    // parameters keep their defaults.
                    wordDocument = wordApp.Documents.Open(wordName, Visible: false);

                    // Only the target name and PDF format are given, so the other export options
                    // keep the application's defaults.
                    wordDocument.ExportAsFixedFormat(pdfName, WdExportFormat.wdExportFormatPDF);

                    string filenamelast = Path.GetExtension(wordName);

                    // Example: 'Report.DOC' gives '.DOC', lowered to '.doc', so it is saved in XML
                    // document format; '.docx' or '.rtf' inputs take the else branch.
                    if (filenamelast.ToLower() == ".doc")
                    {
                        //doc文档  DOC转DOCX
                        wordDocument.SaveAs2(docxName, WdSaveFormat.wdFormatXMLDocument, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                                       ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, WdCompatibilityMode.wdWord2013);
                    }
                    else
                    {
                        // Here the format argument is left as Missing; only the compatibility mode
                        // is set.
                        wordDocument.SaveAs2(docxName, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                                       ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, WdCompatibilityMode.wdWord2013);
                    }
                }
                finally
                {
                    // Close and Quit run on every path, so a failed export leaves no WPS open.
                    if (wordDocument != null)
                    {
                        wordDocument.Close();
                    }
                    if (wordApp != null)
                    {
                        wordApp.Quit();
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Missing.Value marks an omitted optional COM argument. Keeping it in a static object
        /// field lets it be passed by ref to the interop methods.
        /// </summary>
        public static object Nothing = System.Reflection.Missing.Value;
        /// <summary>
        /// Boxed into objects so they can be passed by ref to every Close call: documents close
        /// without saving, with Word document as the original-format argument.
        /// </summary>
        public static object wdDoNotSaveChanges = WdSaveOptions.wdDoNotSaveChanges;
        public static object wdWordDocument = WdOriginalFormat.wdWordDocument;
    }
}

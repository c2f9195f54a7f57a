/*
 * Copies a question-stem Word file into a save folder as title.docx, converts that copy to HTML,
 * and records the result under a new title element in the subject's XML. SplitTitle builds the
 * copy and prepares the values that SplitTitleContent uses to convert it. Both methods write into
 * the shared xmldoc. SplitTitleContent reports problems as message elements with statu -2 inside
 * the title element rather than throwing. It hands the folder and the text-file URL back through
 * its ref parameters only when the whole conversion finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using QuaviZa.Common;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using M = DocumentFormat.OpenXml.Math;
using A14 = DocumentFormat.OpenXml.Office2010.Drawing;

using OpenXmlPowerTools;
namespace QuaviZa
{
    public class RulesTitle:Config
    {
        #region 题干切分方法
        /// <summary>
        /// 题干切分方法
        /// </summary>
        /// <param name="savePath">题干保存文件夹</param>
        /// <param name="document">题干所在的Word文件</param>
        /// <param name="findTxt">题干原文</param>
        /// <param name="si">子题库信息</param>
        public static void SplitTitle(string savePath,string document,string findTxt,SubjectInfo si,ref string qsavepath,ref string qtxtUrl)
        {
            //在子题库下添加一个新节点title
            XmlElement child_title = xmldoc.CreateElement("title");
            // The title element is attached before any file work, so it stays in si.tXml even when
            // later steps add only error messages to it.
            si.tXml.AppendChild(child_title);
        
            int count = 0;
            using (WordprocessingDocument ot = WordprocessingDocument.Open(document, false))
            {
                XDocument mainDoc = ot.MainDocumentPart.GetXDocument();
                // The number of top-level body elements decides how much of the source is copied.
                count = mainDoc.Root.Element(W.body).Elements().Count();
            }
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            // Starting at element 0 and keeping count elements copies the whole body; for a body
            // of 12 elements, elements 0 through 11 are copied.
            int deleteParaCount = 0;
            int keepParaCount = count - deleteParaCount;
            var sources = new List<Source>()
            {
                new Source(new WmlDocument(document), deleteParaCount, keepParaCount, true),
            };
            // SplitTitleContent converts this copy, not the original document.
            DocumentBuilder.BuildDocument(sources, savePath + @"/title.docx");


            string strUrl = savePath + @"/title.docx";
            // SplitTitleContent uses this value only to spot choiceWordCompletion items, and
            // replaces it before building any output.
            string txtUrl = "/" + si.tPath + "/" + si.tCode;
            string txtTX = si.tCnCode;
            string txtXT = si.tMark;
            SplitTitleContent(savePath, strUrl, findTxt, child_title, ref qsavepath, ref qtxtUrl, txtUrl, txtTX, txtXT);
        #region 题干内容转换
        }
        public static void SplitTitleContent(string savePath, string strUrl, string findTxt, XmlElement child_title, ref string q_savePath, ref string q_txtUrl, string txtUrl, string txtTX, string txtXT)
        {
            try
            {
                // The HTML file path returned here is read back after the emptiness check.
                string qHtmFile = WordConvertHelper.SaveHtml(strUrl, wApp, findTxt);
                string content = "";
                int qImageCount = 0;
                using (WordprocessingDocument ot = WordprocessingDocument.Open(strUrl, false))
                {
                    XDocument mainDoc = ot.MainDocumentPart.GetXDocument();
                    content = mainDoc.Root.Element(W.body).Value;
                    if (ot.MainDocumentPart.ImageParts.Count() > 0)
                    {
                        qImageCount = ot.MainDocumentPart.ImageParts.Count();
                    }

                }
                // A stem is flagged as empty only when it has neither text nor images, and
                // choiceWordCompletion items are exempt; processing continues after the message,
                // so the title still receives its HTML.
                if (content.Trim() == "")
                {
                    if (qImageCount == 0)
                    {
                        if (txtUrl.Contains("choiceWordCompletion"))//选词填空不检测了
                        {
                        }
                        else
                        {
                            XmlElement child_statu = xmldoc.CreateElement("message");
                            child_statu.SetAttribute("statu", "-2");
                            child_statu.InnerText = "题干不能为空";

                            child_title.AppendChild(child_statu);
                        }
                    }
                }
                string contentHtml = "";
                // The HTML is read with the system's default code page.
                StreamReader sr = new StreamReader(qHtmFile, Encoding.Default);
                contentHtml = sr.ReadToEnd();
                sr.Close();

                //替换p标签下的span标签为style='EMPHASIS-DOT:none'为标签样式无小圈儿
                contentHtml = HtmlFormatHelper.ReplaceFontEmphasizeDot(contentHtml, qHtmFile);
                // Captures the inner markup of body across lines; if no body tag matches, the
                // group value is an empty string and an empty CDATA section is stored.
                Regex r = new Regex("(?is)<body[^>]*>(?<body>.*?)</body>", RegexOptions.IgnoreCase);
                string bodyHtml = r.Match(contentHtml).Groups["body"].Value;


                //替换图片地址为文件夹路径
                string txtSavePath = savePath + "/";
                // From here txtUrl is the site URL of the save folder, so the image paths, the url
                // attribute and the returned text URL all come from savePath.
                txtUrl = UrlReplace.UrlConvert(txtSavePath);
                string imageUrl = txtUrl + "title.files/";//生成文件的站内图片地址
                bodyHtml = HtmlFormatHelper.ReplaceHtmlImageUrl(bodyHtml, imageUrl);
                //清除样式
                bodyHtml = HtmlFormatHelper.ArtilceClear(bodyHtml);
                XmlCDataSection qs = xmldoc.CreateCDataSection(bodyHtml);
                child_title.AppendChild(qs);

                child_title.SetAttribute("url", txtUrl + @"title.docx");
                child_title.SetAttribute("htm", txtSavePath + @"title.htm");
                // The text file is created or truncated and holds the same cleaned body markup as
                // the CDATA section.
                FileStream nFs1 = new FileStream(txtSavePath + @"/title.txt", FileMode.Create, FileAccess.Write);
                StreamWriter m_streamWriter1 = new StreamWriter(nFs1);
                m_streamWriter1.WriteLine(bodyHtml);
                m_streamWriter1.Close();
                nFs1.Close();
                // These ref outputs are set only on success; after an exception the caller keeps
                // the values it passed in.
                q_savePath = txtSavePath;
                q_txtUrl = txtUrl + "title.txt";
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure in conversion, reading or writing is recorded as a statu -2 message
                // with the exception text instead of propagating.
                XmlElement child_err = xmldoc.CreateElement("message");
                child_err.SetAttribute("statu", "-2");
                child_err.InnerText = "题干文件转换失败。参考原因：" + ex.Message;
                child_title.AppendChild(child_err);
            }
        }
        #endregion
    }
}

/*
 * Writes a new Word document at filepath holding msg as one paragraph with a single run of text.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;

namespace QuaviZa.Common
{
    public class OpenXmlHelper
    {
        public static void CreateWordDoc(string filepath, string msg)
        {
            // Disposing the package at the end of the using block saves the document parts to the
            // file.
            using (WordprocessingDocument package = WordprocessingDocument.Create(filepath, WordprocessingDocumentType.Document))
            {
                MainDocumentPart mainPart = package.AddMainDocumentPart();
                mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
                Body body1 = mainPart.Document.AppendChild(new Body());

                Paragraph para1 = body1.AppendChild(new Paragraph());
                Run run = para1.AppendChild(new Run());
                run.AppendChild(new Text(msg));
            }
        }
    }
}

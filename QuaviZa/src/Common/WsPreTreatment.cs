/*
 * Rewrites an option file in place through the shared Config.wApp. Every manual line break in the
 * whole content becomes a paragraph mark, the result is saved over the same path as .docx, and the
 * document is closed. The Office path uses Documents.Add, which builds a new document with the
 * file as template. The WPS path uses Open. Both then share Covert.
 */
using Microsoft.Office.Interop.Word;

namespace QuaviZa.Common
{
    /// <summary>
    /// 选项文件预处理：DistinguishOption在同一行的选项之间插入了手动换行符，
    /// 通过Word(或WPS)把手动换行符(^l)替换为段落标记(^p)，再按docx保存回原文件
    /// </summary>
    public class WsPreTreatment
    {
        public void CovertFormatUseOffice(string document)
        {
            Document doc = Config.wApp.Documents.Add(document);
            Covert(doc, document);
        }

        public void CovertFormatUseWPS(string document)
        {
            Document doc = Config.wApp.Documents.Open(document);
            Covert(doc, document);
        }

        private static void Covert(Document doc, string document)
        {
            object nothing = WordConvertHelper.Nothing;
            object findText = "^l";
            object replaceText = "^p";
            object replaceAll = WdReplace.wdReplaceAll;
            doc.Content.Find.Execute(ref findText, ref nothing, ref nothing, ref nothing, ref nothing,
                ref nothing, ref nothing, ref nothing, ref nothing, ref replaceText, ref replaceAll, ref nothing,
                ref nothing, ref nothing, ref nothing);

            object fileName = document;
            doc.SaveAs2(ref fileName, WdSaveFormat.wdFormatXMLDocument, nothing, nothing, false, nothing, nothing,
                nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing);
            // The edits are already on disk from SaveAs2, so closing without saving avoids a
            // second save or a prompt.
            doc.Close(ref WordConvertHelper.wdDoNotSaveChanges, ref WordConvertHelper.wdWordDocument, ref nothing);
        }
    }
}

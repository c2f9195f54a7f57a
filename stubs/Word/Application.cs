// Plain stand-in for Word's interop (Microsoft.Office.Interop.Word), shaped by the engine's calls:
// the application object (static through _Application, late-bound through dynamic) and its
// Documents collection. No COM: documents are .docx files loaded into memory.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        bool Visible { get; set; }
        WdAlertLevel DisplayAlerts { get; set; }
        Documents Documents { get; }
        Document ActiveDocument { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            Documents = new Documents();
        }

        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get; private set; }

        /// <summary>最后打开的文档</summary>
        public Document ActiveDocument
        {
            get
            {
                if (Documents.list.Count == 0) throw new InvalidOperationException("No document is open.");
                return Documents.list[Documents.list.Count - 1];
            }
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Quit(WdSaveOptions.wdDoNotSaveChanges);
        }

        // Late-bound callers pass only the save option; a plain class cannot omit ref arguments.
        public void Quit(WdSaveOptions SaveChanges)
        {
            foreach (Document d in Documents.list.ToArray()) d.Release();
        }
    }

    public class Documents
    {
        internal List<Document> list = new List<Document>();

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return Add(Template);
        }

        /// <summary>读入文件的副本（Word的Add以文件为模板新建文档）</summary>
        public Document Add(object Template)
        {
            Document d = new Document(this, Template.ToString());
            list.Add(d);
            return d;
        }

        public Document Open(object FileName)
        {
            return Add(FileName);
        }
    }
}

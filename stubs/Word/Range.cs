// Plain stand-in for Word's interop (Microsoft.Office.Interop.Word), shaped by the engine's calls:
// Document.Content (the whole main story) and its Find.Execute.
using System;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal Range(Document doc)
        {
            Find = new Find(doc);
        }

        public Find Find { get; private set; }
    }

    public class Find
    {
        Document doc;

        internal Find(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>查找（并替换）；找到时返回true</summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl)
        {
            // MatchWholeWord, Forward, Wrap, Format and the other options are ignored here, though
            // Word applies them.
            WdReplace replace = Replace is WdReplace || Replace is int ? (WdReplace)Convert.ToInt32(Replace) : WdReplace.wdReplaceNone;
            return doc.Find(FindText.ToString(), MatchCase is bool && (bool)MatchCase, MatchWildcards is bool && (bool)MatchWildcards,
                ReplaceWith as string, replace);
        }
    }
}

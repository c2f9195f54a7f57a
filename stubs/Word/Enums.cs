// Plain stand-in for Word's interop (Microsoft.Office.Interop.Word), shaped by the engine's calls:
// only the enum members the engine names.
namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0 }

    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }

    public enum WdOriginalFormat { wdWordDocument = 0 }

    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }

    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatRTF = 6, wdFormatFilteredHTML = 10, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16 }

    public enum WdExportFormat { wdExportFormatPDF = 17 }

    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }

    public enum WdExportRange { wdExportAllDocument = 0 }

    public enum WdExportItem { wdExportDocumentContent = 0 }

    public enum WdExportCreateBookmarks { wdExportCreateHeadingBookmarks = 1 }

    public enum WdCompatibilityMode { wdWord2013 = 15 }
}

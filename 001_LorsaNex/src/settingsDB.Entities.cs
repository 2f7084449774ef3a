namespace LorsaNex
{
    using System;
    using System.Linq;

    // Database-first entities of settingsDBEntities; settingsDB.csdl/.ssdl/.msl map them to the
    // tables of CleanDB.sdf (CleanDB.sql).

    public partial class dbVersion
    {
        public int Id { get; set; }
        public string version { get; set; }
    }

    public partial class xmlBySchemaCategory
    {
        public int Id { get; set; }
        public string xmlPartName { get; set; }
        public string element { get; set; }
        public string Attribute { get; set; }
        public string ContainerProperty { get; set; }
        public string schema { get; set; }
        public string type { get; set; }
        public string nameSpace { get; set; }
        public string elementValue { get; set; }
        public string DisplayLabel { get; set; }
        public string category { get; set; }
        public string EntryFullName { get; set; }
    }

    public partial class TrialByDate
    {
        public int Id { get; set; }
    }

    public partial class Folders
    {
        public int Id { get; set; }
        public string folder { get; set; }
        public bool useFolder { get; set; }
    }

    public partial class specificFilesSelected
    {
        public int Id { get; set; }
        public string path { get; set; }
        public string displayName { get; set; }
        public string docType { get; set; }
        public bool useFile { get; set; }
        public bool removeFile { get; set; }
        public int FolderId { get; set; }
    }

    public partial class DocumentPropertyChanges
    {
        public int Id { get; set; }
        public string category { get; set; }
        public int? XmlSchemaId { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string fileName { get; set; }
        public string ContainerElement { get; set; }
    }

    public partial class ImagesToBeReplaced
    {
        public int Id { get; set; }
    }

    public partial class parameters
    {
        public int id { get; set; }
        public bool Body { get; set; }
        public bool caseInsensitive { get; set; }
        public bool endNotes { get; set; }
        public bool entireCellMustMatch { get; set; }
        public bool footer { get; set; }
        public bool footNotes { get; set; }
        public bool Header { get; set; }
        public bool hyperlinks { get; set; }
        public bool QuickUpdate { get; set; }
        public string TextToFind { get; set; }
        public string TextToReplace { get; set; }
        public bool wholeWordMustMatch { get; set; }
        public bool WildCardsFind { get; set; }
        public bool WildCardsReplace { get; set; }
        public bool RegExpFind { get; set; }
        public bool RegExpReplace { get; set; }
        public string type { get; set; }
        public int XmlSchemaId { get; set; }
        public bool FileName { get; set; }
        public string ContainerElement { get; set; }
        public bool ExcelFormula { get; set; }
        public bool MarkAsUsedForDocument { get; set; }
        public bool FollowCase { get; set; }
        public string ItalicsPost { get; set; }
        public string ItalicsPre { get; set; }
        public string UnderlinePost { get; set; }
        public string UnderlinePre { get; set; }
        public string BoldPost { get; set; }
        public string BoldPre { get; set; }
        public string StrikePost { get; set; }
        public string StrikePre { get; set; }
        public string StylePre { get; set; }
        public string StylePreId { get; set; }
        public string FontColorPre { get; set; }
        public string FontColorPost { get; set; }
        public string HighlightColorPre { get; set; }
        public string HighlightColorPost { get; set; }
        public string FontColorIdPre { get; set; }
        public string FontColorIdPost { get; set; }
        public string HighlightColorIdPre { get; set; }
        public string HighlightColorIdPost { get; set; }
        public string VerticalAlignSuperscriptPost { get; set; }
        public string VerticalAlignSuperscriptPre { get; set; }

        /// <summary>
        /// True when any format to find is set; "A" means any format.
        /// </summary>
        public bool anyFormatsToFind { get { return new[] { ItalicsPre, UnderlinePre, BoldPre, StrikePre, StylePre, FontColorPre, HighlightColorPre, VerticalAlignSuperscriptPre }.Any(f => !string.IsNullOrEmpty(f) && f != "A"); } }
        /// <summary>
        /// True when any format to apply is set; "A" leaves the format as it is.
        /// </summary>
        public bool anyFormatsToReplace { get { return new[] { ItalicsPost, UnderlinePost, BoldPost, StrikePost, FontColorPost, HighlightColorPost, VerticalAlignSuperscriptPost }.Any(f => !string.IsNullOrEmpty(f) && f != "A"); } }
    }

    public partial class Styles
    {
        public int Id { get; set; }
    }

    public partial class FontColors
    {
        public int Id { get; set; }
    }

    public partial class HighLights
    {
        public int Id { get; set; }
    }

    public partial class localSettings
    {
        public int Id { get; set; }
        public bool CBexcel { get; set; }
        public bool CBpowerPoint { get; set; }
        public bool CBword { get; set; }
        public bool CBtext { get; set; }
        public bool CBfolderDepth { get; set; }
        public bool CBvisio { get; set; }
        public bool CBoverrideoutputDirectory { get; set; }
        public string InputFolder { get; set; }
        public string OutputFolder { get; set; }
        public string TBfileMask { get; set; }
        public bool SpecificFileWasChanged { get; set; }
        public int images { get; set; }
        public int imageDocuments { get; set; }
        public string GlobalFontName { get; set; }
        public int? GlobalFontSize { get; set; }
        public bool AdvancedSearchOptions { get; set; }
        public bool PreserveInputSubfolders { get; set; }
        public bool ignoreTemporaryFiles { get; set; }
        public string lastInputDirectory { get; set; }
        public string lastOutputDirectory { get; set; }
        public string ExcelGraphsImageDirectory { get; set; }
        public string ExcelGrpahImageType { get; set; }
        public string lastExcelGraphsImageDirectory { get; set; }
        public bool WriteUnchangedFilesToOutput { get; set; }
        public bool MergeFields { get; set; }
        public bool OCRappendImageWithText { get; set; }
        public bool OCRreplaceImageWithText { get; set; }
        public bool ConvertToWord { get; set; }
        public bool updatetemplatenamewhenhyperlink { get; set; }
        public bool DontPerformBackup { get; set; }
        public string BackupDirectory { get; set; }
        public bool MergeUpdateMultipleFromSingleList { get; set; }
        public bool PreserveBinaryExtension { get; set; }
        public bool includeParentFolder { get; set; }
        public bool IgnoreCompatibilityPack { get; set; }
        public bool CBrtf { get; set; }
        public string PDFWatermark { get; set; }
        public short PDFWatermarkAngle { get; set; }
        public bool PDFWatermarkBold { get; set; }
        public bool PDFWatermarkItalic { get; set; }
        public string PDFWatermarkFont { get; set; }
        public short PDFWatermarkFontSize { get; set; }
        /// <summary>
        /// The name the windows bind to; it is the same value as PDFWatermarkFontSize.
        /// </summary>
        public short _PDFWatermarkFontSize { get { return PDFWatermarkFontSize; } set { PDFWatermarkFontSize = value; } }
        public bool CBcustom { get; set; }
        public string customTypes { get; set; }
        public bool UseConstants { get; set; }
        public string ImageTypes { get; set; }
        public int NumberOfParagraphs { get; set; }
        public bool RemoveHeader { get; set; }
        public bool RemoveFooter { get; set; }
        public bool BackupInTheSameFolder { get; set; }
        public bool ApplyEquiv { get; set; }
        public string EquivList { get; set; }
        public string WordBoundaryChar { get; set; }
        public bool RemoveHighlight { get; set; }
        public bool PreserveOldFileDates { get; set; }
        public bool RemoveEmptyParagraph { get; set; }
        public bool UsebinaryDocs { get; set; }
        public bool ReplaceFooter { get; set; }
        public bool ReplaceHeader { get; set; }
        public string ReplaceFooterSourceFile { get; set; }
        public string ReplaceHeaderSourceFile { get; set; }
        public double ProcessEfficiency { get; set; }
        public string GlobalFontNameHeadingMajor { get; set; }
        public bool ConvertToPdf { get; set; }
        public bool CBpdf { get; set; }
        public bool RemoveHyperlinkLeaveText { get; set; }
        public bool ReplaceVB { get; set; }
        public string ReplaceVBsourceFile { get; set; }
    }
}

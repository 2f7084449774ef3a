/*
 * Holds the rows of the settings tables as entity classes that SettingsDataAccess reads, adds,
 * changes and removes through settingsDBEntities. dbVersion, xmlBySchemaCategory, TrialByDate,
 * DocumentPropertyChanges, ImagesToBeReplaced, Styles, FontColors and HighLights are plain
 * auto-property classes. Folders, specificFilesSelected, parameters and localSettings keep each
 * value in a private backing field, and their setters call a private changed helper that raises
 * PropertyChanged with the property's name. The setters never compare the old and new values, so
 * assigning the same value still raises the event. The classes are partial, so each declares a
 * single PropertyChanged event and a single changed helper.
 */
namespace LorsaNex
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    // Database-first entities of settingsDBEntities; settingsDB.csdl/.ssdl/.msl map them to the
    // tables of CleanDB.sdf (CleanDB.sql). The ones the windows bind to tell of their changes.

    public partial class dbVersion
    {
        public int Id { get; set; }
        public string version { get; set; }
    }

    public partial class xmlBySchemaCategory
    {
        /// <summary>
        /// Key of the catalogue row; writeXmlBySchemaCategory adds the row and saves at once, so
        /// the key is assigned by that save.
        /// </summary>
        public int Id { get; set; }
        public string xmlPartName { get; set; }
        public string element { get; set; }
        public string Attribute { get; set; }
        public string ContainerProperty { get; set; }
        public string schema { get; set; }
        /// <summary>
        /// deleteCusomXmlSchemaByCategory removes a row only when this is exactly "custom.xml" and
        /// category also matches, so rows of any other type in the same category stay stored.
        /// </summary>
        public string type { get; set; }
        public string nameSpace { get; set; }
        public string elementValue { get; set; }
        public string DisplayLabel { get; set; }
        /// <summary>
        /// getXmlBySchemaCategory returns every row unfiltered, so a caller that wants one category
        /// has to filter on this value itself.
        /// </summary>
        public string category { get; set; }
        public string EntryFullName { get; set; }
    }

    public partial class TrialByDate
    {
        public int Id { get; set; }
    }

    public partial class Folders : INotifyPropertyChanged
    {
        private int _Id_;
        /// <summary>
        /// Key of the input folder; deleteFolderById looks a folder up by this value and first
        /// removes the selected files whose FolderId equals it. An id with no stored folder still
        /// removes those files.
        /// </summary>
        public int Id { get { return _Id_; } set { _Id_ = value; changed(); } }
        private string _folder_;
        public string folder { get { return _folder_; } set { _folder_ = value; changed(); } }
        private bool _useFolder_;
        /// <summary>
        /// Setting this raises PropertyChanged but writes nothing; the change reaches the database
        /// only when a later SaveChanges runs, for example through saveSettings.
        /// </summary>
        public bool useFolder { get { return _useFolder_; } set { _useFolder_ = value; changed(); } }

        /// <summary>
        /// Handlers run synchronously inside the setter, on whatever thread assigns the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so the setter of useFolder
        /// raises "useFolder" without passing a string. A call from anywhere else reports that
        /// member's name instead.
        /// </summary>
        private void changed([CallerMemberName] string name = null)
        {
            // The null-conditional call reads the event field once, so a class with no subscribers
            // simply skips raising it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class specificFilesSelected : INotifyPropertyChanged
    {
        private int _Id_;
        /// <summary>
        /// SettingsDataAccess.track treats 0 as a row not yet stored: with Id 0 it adds the file as
        /// new, and with a stored Id it copies this object's values onto the tracked row and
        /// returns that row instead.
        /// </summary>
        public int Id { get { return _Id_; } set { _Id_ = value; changed(); } }
        private string _path_;
        public string path { get { return _path_; } set { _path_ = value; changed(); } }
        private string _displayName_;
        public string displayName { get { return _displayName_; } set { _displayName_ = value; changed(); } }
        private string _docType_;
        public string docType { get { return _docType_; } set { _docType_ = value; changed(); } }
        private bool _useFile_;
        /// <summary>
        /// writeSelectedFile sets this on the stored row found by Id and saves. An Id with no
        /// stored row changes nothing and saves nothing.
        /// </summary>
        public bool useFile { get { return _useFile_; } set { _useFile_ = value; changed(); } }
        private bool _removeFile_;
        public bool removeFile { get { return _removeFile_; } set { _removeFile_ = value; changed(); } }
        private int _FolderId_;
        /// <summary>
        /// Links the file to a Folders row; deleteFolderById removes every file whose FolderId
        /// equals the removed folder's Id, in the same save as the folder.
        /// </summary>
        public int FolderId { get { return _FolderId_; } set { _FolderId_ = value; changed(); } }

        /// <summary>
        /// Same notification pattern as Folders: each setter raises this with its own property
        /// name, and handlers run inside the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fills name from the calling setter, so path raises "path" and FolderId raises
        /// "FolderId".
        /// </summary>
        private void changed([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class DocumentPropertyChanges
    {
        public int Id { get; set; }
        /// <summary>
        /// DeleteDocumentPropertyChangesForCategory removes every row whose category equals the
        /// given one in a single save, whatever its other values.
        /// </summary>
        public string category { get; set; }
        /// <summary>
        /// Nullable here, while parameters.XmlSchemaId and UniquePropertyList.XmlSchemaId are plain
        /// int, so a value read from this column may be null where those expect a number.
        /// </summary>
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

    public partial class parameters : INotifyPropertyChanged
    {
        private int _id_;
        /// <summary>
        /// Key of the parameter row, passed to track by writeMultipleParameter and
        /// upsertMultipleParameters. With 0 the row is added and receives its key on save;
        /// otherwise the stored row with this key takes this object's values.
        /// </summary>
        public int id { get { return _id_; } set { _id_ = value; changed(); } }
        private bool _Body_;
        public bool Body { get { return _Body_; } set { _Body_ = value; changed(); } }
        private bool _caseInsensitive_;
        public bool caseInsensitive { get { return _caseInsensitive_; } set { _caseInsensitive_ = value; changed(); } }
        private bool _endNotes_;
        public bool endNotes { get { return _endNotes_; } set { _endNotes_ = value; changed(); } }
        private bool _entireCellMustMatch_;
        public bool entireCellMustMatch { get { return _entireCellMustMatch_; } set { _entireCellMustMatch_ = value; changed(); } }
        private bool _footer_;
        public bool footer { get { return _footer_; } set { _footer_ = value; changed(); } }
        private bool _footNotes_;
        public bool footNotes { get { return _footNotes_; } set { _footNotes_ = value; changed(); } }
        private bool _Header_;
        public bool Header { get { return _Header_; } set { _Header_ = value; changed(); } }
        private bool _hyperlinks_;
        public bool hyperlinks { get { return _hyperlinks_; } set { _hyperlinks_ = value; changed(); } }
        private bool _QuickUpdate_;
        public bool QuickUpdate { get { return _QuickUpdate_; } set { _QuickUpdate_ = value; changed(); } }
        private string _TextToFind_;
        public string TextToFind { get { return _TextToFind_; } set { _TextToFind_ = value; changed(); } }
        private string _TextToReplace_;
        public string TextToReplace { get { return _TextToReplace_; } set { _TextToReplace_ = value; changed(); } }
        private bool _wholeWordMustMatch_;
        public bool wholeWordMustMatch { get { return _wholeWordMustMatch_; } set { _wholeWordMustMatch_ = value; changed(); } }
        private bool _WildCardsFind_;
        public bool WildCardsFind { get { return _WildCardsFind_; } set { _WildCardsFind_ = value; changed(); } }
        private bool _WildCardsReplace_;
        public bool WildCardsReplace { get { return _WildCardsReplace_; } set { _WildCardsReplace_ = value; changed(); } }
        private bool _RegExpFind_;
        public bool RegExpFind { get { return _RegExpFind_; } set { _RegExpFind_ = value; changed(); } }
        private bool _RegExpReplace_;
        public bool RegExpReplace { get { return _RegExpReplace_; } set { _RegExpReplace_ = value; changed(); } }
        private string _type_;
        /// <summary>
        /// Groups the rows for the bulk calls: deleteMultipleParametersbytype removes every row
        /// with this type, and upsertMultipleParameters removes the stored rows of this type that
        /// the given list no longer holds, leaving rows of other types untouched.
        /// </summary>
        public string type { get { return _type_; } set { _type_ = value; changed(); } }
        private int _XmlSchemaId_;
        /// <summary>
        /// Plain int, so a row without a schema holds 0 rather than null; compare
        /// DocumentPropertyChanges.XmlSchemaId, which may be null.
        /// </summary>
        public int XmlSchemaId { get { return _XmlSchemaId_; } set { _XmlSchemaId_ = value; changed(); } }
        private bool _FileName_;
        public bool FileName { get { return _FileName_; } set { _FileName_ = value; changed(); } }
        private string _ContainerElement_;
        public string ContainerElement { get { return _ContainerElement_; } set { _ContainerElement_ = value; changed(); } }
        private bool _ExcelFormula_;
        public bool ExcelFormula { get { return _ExcelFormula_; } set { _ExcelFormula_ = value; changed(); } }
        private bool _MarkAsUsedForDocument_;
        public bool MarkAsUsedForDocument { get { return _MarkAsUsedForDocument_; } set { _MarkAsUsedForDocument_ = value; changed(); } }
        private bool _FollowCase_;
        public bool FollowCase { get { return _FollowCase_; } set { _FollowCase_ = value; changed(); } }
        /// <summary>
        /// Formats come in Pre and Post pairs: the Pre value describes the format to find and the
        /// Post value the format to apply, as the two anyFormats checks below read them.
        /// </summary>
        private string _ItalicsPost_;
        public string ItalicsPost { get { return _ItalicsPost_; } set { _ItalicsPost_ = value; changed(); } }
        private string _ItalicsPre_;
        public string ItalicsPre { get { return _ItalicsPre_; } set { _ItalicsPre_ = value; changed(); } }
        private string _UnderlinePost_;
        public string UnderlinePost { get { return _UnderlinePost_; } set { _UnderlinePost_ = value; changed(); } }
        private string _UnderlinePre_;
        public string UnderlinePre { get { return _UnderlinePre_; } set { _UnderlinePre_ = value; changed(); } }
        private string _BoldPost_;
        public string BoldPost { get { return _BoldPost_; } set { _BoldPost_ = value; changed(); } }
        private string _BoldPre_;
        public string BoldPre { get { return _BoldPre_; } set { _BoldPre_ = value; changed(); } }
        private string _StrikePost_;
        public string StrikePost { get { return _StrikePost_; } set { _StrikePost_ = value; changed(); } }
        private string _StrikePre_;
        public string StrikePre { get { return _StrikePre_; } set { _StrikePre_ = value; changed(); } }
        /// <summary>
        /// StylePre has no Post counterpart and anyFormatsToReplace lists no style field, so a row
        /// whose only format is StylePre = "Heading" gives anyFormatsToFind true but
        /// anyFormatsToReplace false.
        /// </summary>
        private string _StylePre_;
        public string StylePre { get { return _StylePre_; } set { _StylePre_ = value; changed(); } }
        private string _StylePreId_;
        /// <summary>
        /// Neither anyFormats check reads StylePreId; only StylePre decides whether a style counts
        /// as a format to find.
        /// </summary>
        public string StylePreId { get { return _StylePreId_; } set { _StylePreId_ = value; changed(); } }
        private string _FontColorPre_;
        public string FontColorPre { get { return _FontColorPre_; } set { _FontColorPre_ = value; changed(); } }
        private string _FontColorPost_;
        public string FontColorPost { get { return _FontColorPost_; } set { _FontColorPost_ = value; changed(); } }
        private string _HighlightColorPre_;
        public string HighlightColorPre { get { return _HighlightColorPre_; } set { _HighlightColorPre_ = value; changed(); } }
        private string _HighlightColorPost_;
        public string HighlightColorPost { get { return _HighlightColorPost_; } set { _HighlightColorPost_ = value; changed(); } }
        /// <summary>
        /// The four ColorId fields are read by neither anyFormats check: a row with FontColorIdPre
        /// set but FontColorPre empty gives anyFormatsToFind false.
        /// </summary>
        private string _FontColorIdPre_;
        public string FontColorIdPre { get { return _FontColorIdPre_; } set { _FontColorIdPre_ = value; changed(); } }
        private string _FontColorIdPost_;
        public string FontColorIdPost { get { return _FontColorIdPost_; } set { _FontColorIdPost_ = value; changed(); } }
        private string _HighlightColorIdPre_;
        public string HighlightColorIdPre { get { return _HighlightColorIdPre_; } set { _HighlightColorIdPre_ = value; changed(); } }
        private string _HighlightColorIdPost_;
        public string HighlightColorIdPost { get { return _HighlightColorIdPost_; } set { _HighlightColorIdPost_ = value; changed(); } }
        private string _VerticalAlignSuperscriptPost_;
        public string VerticalAlignSuperscriptPost { get { return _VerticalAlignSuperscriptPost_; } set { _VerticalAlignSuperscriptPost_ = value; changed(); } }
        private string _VerticalAlignSuperscriptPre_;
        public string VerticalAlignSuperscriptPre { get { return _VerticalAlignSuperscriptPre_; } set { _VerticalAlignSuperscriptPre_ = value; changed(); } }

        /// <summary>
        /// True when any format to find is set; "A" means any format.
        /// </summary>
        public bool anyFormatsToFind { get { return new[] { ItalicsPre, UnderlinePre, BoldPre, StrikePre, StylePre, FontColorPre, HighlightColorPre, VerticalAlignSuperscriptPre }.Any(f => !string.IsNullOrEmpty(f) && f != "A"); } }
        /// <summary>
        /// True when any format to apply is set; "A" leaves the format as it is.
        /// </summary>
        public bool anyFormatsToReplace { get { return new[] { ItalicsPost, UnderlinePost, BoldPost, StrikePost, FontColorPost, HighlightColorPost, VerticalAlignSuperscriptPost }.Any(f => !string.IsNullOrEmpty(f) && f != "A"); } }

        /// <summary>
        /// Raised with the property's name by every setter, and by neither of the computed
        /// anyFormats properties, which have no setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the setter's property name, for example "TextToFind", so each
        /// setter calls this with no argument.
        /// </summary>
        private void changed([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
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

    public partial class localSettings : INotifyPropertyChanged
    {
        private int _Id_;
        /// <summary>
        /// Key of the settings row; loadSettings always uses the first row, and when the table is
        /// empty it adds the defaults from createDefaultSettings and saves them before returning.
        /// </summary>
        public int Id { get { return _Id_; } set { _Id_ = value; changed(); } }
        private bool _CBexcel_;
        public bool CBexcel { get { return _CBexcel_; } set { _CBexcel_ = value; changed(); } }
        private bool _CBpowerPoint_;
        public bool CBpowerPoint { get { return _CBpowerPoint_; } set { _CBpowerPoint_ = value; changed(); } }
        private bool _CBword_;
        public bool CBword { get { return _CBword_; } set { _CBword_ = value; changed(); } }
        private bool _CBtext_;
        public bool CBtext { get { return _CBtext_; } set { _CBtext_ = value; changed(); } }
        private bool _CBfolderDepth_;
        public bool CBfolderDepth { get { return _CBfolderDepth_; } set { _CBfolderDepth_ = value; changed(); } }
        private bool _CBvisio_;
        public bool CBvisio { get { return _CBvisio_; } set { _CBvisio_ = value; changed(); } }
        private bool _CBoverrideoutputDirectory_;
        public bool CBoverrideoutputDirectory { get { return _CBoverrideoutputDirectory_; } set { _CBoverrideoutputDirectory_ = value; changed(); } }
        private string _InputFolder_;
        /// <summary>
        /// Like every setting here, assigning this only raises PropertyChanged; saveSettings writes
        /// the changed values of the loaded row.
        /// </summary>
        public string InputFolder { get { return _InputFolder_; } set { _InputFolder_ = value; changed(); } }
        private string _OutputFolder_;
        public string OutputFolder { get { return _OutputFolder_; } set { _OutputFolder_ = value; changed(); } }
        private string _TBfileMask_;
        public string TBfileMask { get { return _TBfileMask_; } set { _TBfileMask_ = value; changed(); } }
        private bool _SpecificFileWasChanged_;
        public bool SpecificFileWasChanged { get { return _SpecificFileWasChanged_; } set { _SpecificFileWasChanged_ = value; changed(); } }
        private int _images_;
        public int images { get { return _images_; } set { _images_ = value; changed(); } }
        private int _imageDocuments_;
        public int imageDocuments { get { return _imageDocuments_; } set { _imageDocuments_ = value; changed(); } }
        private string _GlobalFontName_;
        public string GlobalFontName { get { return _GlobalFontName_; } set { _GlobalFontName_ = value; changed(); } }
        private int? _GlobalFontSize_;
        /// <summary>
        /// Nullable, so a settings row may hold no global font size at all, which readers must
        /// handle apart from any number.
        /// </summary>
        public int? GlobalFontSize { get { return _GlobalFontSize_; } set { _GlobalFontSize_ = value; changed(); } }
        private bool _AdvancedSearchOptions_;
        public bool AdvancedSearchOptions { get { return _AdvancedSearchOptions_; } set { _AdvancedSearchOptions_ = value; changed(); } }
        private bool _PreserveInputSubfolders_;
        public bool PreserveInputSubfolders { get { return _PreserveInputSubfolders_; } set { _PreserveInputSubfolders_ = value; changed(); } }
        private bool _ignoreTemporaryFiles_;
        public bool ignoreTemporaryFiles { get { return _ignoreTemporaryFiles_; } set { _ignoreTemporaryFiles_ = value; changed(); } }
        private string _lastInputDirectory_;
        public string lastInputDirectory { get { return _lastInputDirectory_; } set { _lastInputDirectory_ = value; changed(); } }
        private string _lastOutputDirectory_;
        public string lastOutputDirectory { get { return _lastOutputDirectory_; } set { _lastOutputDirectory_ = value; changed(); } }
        private string _ExcelGraphsImageDirectory_;
        public string ExcelGraphsImageDirectory { get { return _ExcelGraphsImageDirectory_; } set { _ExcelGraphsImageDirectory_ = value; changed(); } }
        private string _ExcelGrpahImageType_;
        public string ExcelGrpahImageType { get { return _ExcelGrpahImageType_; } set { _ExcelGrpahImageType_ = value; changed(); } }
        private string _lastExcelGraphsImageDirectory_;
        public string lastExcelGraphsImageDirectory { get { return _lastExcelGraphsImageDirectory_; } set { _lastExcelGraphsImageDirectory_ = value; changed(); } }
        private bool _WriteUnchangedFilesToOutput_;
        public bool WriteUnchangedFilesToOutput { get { return _WriteUnchangedFilesToOutput_; } set { _WriteUnchangedFilesToOutput_ = value; changed(); } }
        private bool _MergeFields_;
        public bool MergeFields { get { return _MergeFields_; } set { _MergeFields_ = value; changed(); } }
        private bool _OCRappendImageWithText_;
        public bool OCRappendImageWithText { get { return _OCRappendImageWithText_; } set { _OCRappendImageWithText_ = value; changed(); } }
        private bool _OCRreplaceImageWithText_;
        public bool OCRreplaceImageWithText { get { return _OCRreplaceImageWithText_; } set { _OCRreplaceImageWithText_ = value; changed(); } }
        private bool _ConvertToWord_;
        public bool ConvertToWord { get { return _ConvertToWord_; } set { _ConvertToWord_ = value; changed(); } }
        private bool _updatetemplatenamewhenhyperlink_;
        public bool updatetemplatenamewhenhyperlink { get { return _updatetemplatenamewhenhyperlink_; } set { _updatetemplatenamewhenhyperlink_ = value; changed(); } }
        private bool _DontPerformBackup_;
        public bool DontPerformBackup { get { return _DontPerformBackup_; } set { _DontPerformBackup_ = value; changed(); } }
        private string _BackupDirectory_;
        public string BackupDirectory { get { return _BackupDirectory_; } set { _BackupDirectory_ = value; changed(); } }
        private bool _MergeUpdateMultipleFromSingleList_;
        public bool MergeUpdateMultipleFromSingleList { get { return _MergeUpdateMultipleFromSingleList_; } set { _MergeUpdateMultipleFromSingleList_ = value; changed(); } }
        private bool _PreserveBinaryExtension_;
        public bool PreserveBinaryExtension { get { return _PreserveBinaryExtension_; } set { _PreserveBinaryExtension_ = value; changed(); } }
        private bool _includeParentFolder_;
        public bool includeParentFolder { get { return _includeParentFolder_; } set { _includeParentFolder_ = value; changed(); } }
        private bool _IgnoreCompatibilityPack_;
        public bool IgnoreCompatibilityPack { get { return _IgnoreCompatibilityPack_; } set { _IgnoreCompatibilityPack_ = value; changed(); } }
        private bool _CBrtf_;
        public bool CBrtf { get { return _CBrtf_; } set { _CBrtf_ = value; changed(); } }
        private string _PDFWatermark_;
        public string PDFWatermark { get { return _PDFWatermark_; } set { _PDFWatermark_ = value; changed(); } }
        private short _PDFWatermarkAngle_;
        /// <summary>
        /// A short, so the angle fits within -32768 to 32767.
        /// </summary>
        public short PDFWatermarkAngle { get { return _PDFWatermarkAngle_; } set { _PDFWatermarkAngle_ = value; changed(); } }
        private bool _PDFWatermarkBold_;
        public bool PDFWatermarkBold { get { return _PDFWatermarkBold_; } set { _PDFWatermarkBold_ = value; changed(); } }
        private bool _PDFWatermarkItalic_;
        public bool PDFWatermarkItalic { get { return _PDFWatermarkItalic_; } set { _PDFWatermarkItalic_ = value; changed(); } }
        private string _PDFWatermarkFont_;
        public string PDFWatermarkFont { get { return _PDFWatermarkFont_; } set { _PDFWatermarkFont_ = value; changed(); } }
        private short _PDFWatermarkFontSize_;
        /// <summary>
        /// The alias _PDFWatermarkFontSize sets its value through this setter and then raises its
        /// own event, so one assignment through the alias raises "PDFWatermarkFontSize" first and
        /// "_PDFWatermarkFontSize" second.
        /// </summary>
        public short PDFWatermarkFontSize { get { return _PDFWatermarkFontSize_; } set { _PDFWatermarkFontSize_ = value; changed(); } }
        /// <summary>
        /// The name the windows bind to; it is the same value as PDFWatermarkFontSize.
        /// </summary>
        public short _PDFWatermarkFontSize { get { return PDFWatermarkFontSize; } set { PDFWatermarkFontSize = value; changed(); } }
        private bool _CBcustom_;
        public bool CBcustom { get { return _CBcustom_; } set { _CBcustom_ = value; changed(); } }
        private string _customTypes_;
        public string customTypes { get { return _customTypes_; } set { _customTypes_ = value; changed(); } }
        private bool _UseConstants_;
        public bool UseConstants { get { return _UseConstants_; } set { _UseConstants_ = value; changed(); } }
        private string _ImageTypes_;
        public string ImageTypes { get { return _ImageTypes_; } set { _ImageTypes_ = value; changed(); } }
        private int _NumberOfParagraphs_;
        public int NumberOfParagraphs { get { return _NumberOfParagraphs_; } set { _NumberOfParagraphs_ = value; changed(); } }
        private bool _RemoveHeader_;
        public bool RemoveHeader { get { return _RemoveHeader_; } set { _RemoveHeader_ = value; changed(); } }
        private bool _RemoveFooter_;
        public bool RemoveFooter { get { return _RemoveFooter_; } set { _RemoveFooter_ = value; changed(); } }
        private bool _BackupInTheSameFolder_;
        public bool BackupInTheSameFolder { get { return _BackupInTheSameFolder_; } set { _BackupInTheSameFolder_ = value; changed(); } }
        private bool _ApplyEquiv_;
        public bool ApplyEquiv { get { return _ApplyEquiv_; } set { _ApplyEquiv_ = value; changed(); } }
        private string _EquivList_;
        public string EquivList { get { return _EquivList_; } set { _EquivList_ = value; changed(); } }
        private string _WordBoundaryChar_;
        public string WordBoundaryChar { get { return _WordBoundaryChar_; } set { _WordBoundaryChar_ = value; changed(); } }
        private bool _RemoveHighlight_;
        public bool RemoveHighlight { get { return _RemoveHighlight_; } set { _RemoveHighlight_ = value; changed(); } }
        private bool _PreserveOldFileDates_;
        public bool PreserveOldFileDates { get { return _PreserveOldFileDates_; } set { _PreserveOldFileDates_ = value; changed(); } }
        private bool _RemoveEmptyParagraph_;
        public bool RemoveEmptyParagraph { get { return _RemoveEmptyParagraph_; } set { _RemoveEmptyParagraph_ = value; changed(); } }
        private bool _UsebinaryDocs_;
        public bool UsebinaryDocs { get { return _UsebinaryDocs_; } set { _UsebinaryDocs_ = value; changed(); } }
        private bool _ReplaceFooter_;
        public bool ReplaceFooter { get { return _ReplaceFooter_; } set { _ReplaceFooter_ = value; changed(); } }
        private bool _ReplaceHeader_;
        public bool ReplaceHeader { get { return _ReplaceHeader_; } set { _ReplaceHeader_ = value; changed(); } }
        private string _ReplaceFooterSourceFile_;
        public string ReplaceFooterSourceFile { get { return _ReplaceFooterSourceFile_; } set { _ReplaceFooterSourceFile_ = value; changed(); } }
        private string _ReplaceHeaderSourceFile_;
        public string ReplaceHeaderSourceFile { get { return _ReplaceHeaderSourceFile_; } set { _ReplaceHeaderSourceFile_ = value; changed(); } }
        private double _ProcessEfficiency_;
        public double ProcessEfficiency { get { return _ProcessEfficiency_; } set { _ProcessEfficiency_ = value; changed(); } }
        private string _GlobalFontNameHeadingMajor_;
        public string GlobalFontNameHeadingMajor { get { return _GlobalFontNameHeadingMajor_; } set { _GlobalFontNameHeadingMajor_ = value; changed(); } }
        private bool _ConvertToPdf_;
        public bool ConvertToPdf { get { return _ConvertToPdf_; } set { _ConvertToPdf_ = value; changed(); } }
        private bool _CBpdf_;
        public bool CBpdf { get { return _CBpdf_; } set { _CBpdf_ = value; changed(); } }
        private bool _RemoveHyperlinkLeaveText_;
        public bool RemoveHyperlinkLeaveText { get { return _RemoveHyperlinkLeaveText_; } set { _RemoveHyperlinkLeaveText_ = value; changed(); } }
        private bool _ReplaceVB_;
        public bool ReplaceVB { get { return _ReplaceVB_; } set { _ReplaceVB_ = value; changed(); } }
        private string _ReplaceVBsourceFile_;
        public string ReplaceVBsourceFile { get { return _ReplaceVBsourceFile_; } set { _ReplaceVBsourceFile_ = value; changed(); } }

        /// <summary>
        /// Handlers see every assignment, including ones that leave the value unchanged, because no
        /// setter compares values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Also called by the _PDFWatermarkFontSize alias, where CallerMemberName gives the alias's
        /// own name.
        /// </summary>
        private void changed([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

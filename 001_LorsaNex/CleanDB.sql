-- Schema of the clean settings template CleanDB.sdf (a SQLite file, see stubs/SqlServerCe).
-- Rebuild it with: sqlite3 CleanDB.sdf < CleanDB.sql
CREATE TABLE [dbVersion] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [version] nvarchar
);
CREATE TABLE [xmlBySchemaCategory] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [xmlPartName] nvarchar,
  [element] nvarchar,
  [Attribute] nvarchar,
  [ContainerProperty] nvarchar,
  [schema] nvarchar,
  [type] nvarchar,
  [nameSpace] nvarchar,
  [elementValue] nvarchar,
  [DisplayLabel] nvarchar,
  [category] nvarchar,
  [EntryFullName] nvarchar
);
CREATE TABLE [TrialByDate] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [Folders] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [folder] nvarchar,
  [useFolder] bit NOT NULL DEFAULT 0
);
CREATE TABLE [specificFilesSelected] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [path] nvarchar,
  [displayName] nvarchar,
  [docType] nvarchar,
  [useFile] bit NOT NULL DEFAULT 0,
  [removeFile] bit NOT NULL DEFAULT 0,
  [FolderId] int NOT NULL DEFAULT 0
);
CREATE TABLE [DocumentPropertyChanges] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [category] nvarchar,
  [XmlSchemaId] int,
  [OldValue] nvarchar,
  [NewValue] nvarchar,
  [fileName] nvarchar,
  [ContainerElement] nvarchar
);
CREATE TABLE [ImagesToBeReplaced] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [parameters] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [Body] bit NOT NULL DEFAULT 0,
  [caseInsensitive] bit NOT NULL DEFAULT 0,
  [endNotes] bit NOT NULL DEFAULT 0,
  [entireCellMustMatch] bit NOT NULL DEFAULT 0,
  [footer] bit NOT NULL DEFAULT 0,
  [footNotes] bit NOT NULL DEFAULT 0,
  [Header] bit NOT NULL DEFAULT 0,
  [hyperlinks] bit NOT NULL DEFAULT 0,
  [QuickUpdate] bit NOT NULL DEFAULT 0,
  [TextToFind] nvarchar,
  [TextToReplace] nvarchar,
  [wholeWordMustMatch] bit NOT NULL DEFAULT 0,
  [WildCardsFind] bit NOT NULL DEFAULT 0,
  [WildCardsReplace] bit NOT NULL DEFAULT 0,
  [RegExpFind] bit NOT NULL DEFAULT 0,
  [RegExpReplace] bit NOT NULL DEFAULT 0,
  [type] nvarchar,
  [XmlSchemaId] int NOT NULL DEFAULT 0,
  [FileName] bit NOT NULL DEFAULT 0,
  [ContainerElement] nvarchar,
  [ExcelFormula] bit NOT NULL DEFAULT 0,
  [MarkAsUsedForDocument] bit NOT NULL DEFAULT 0,
  [FollowCase] bit NOT NULL DEFAULT 0,
  [ItalicsPost] nvarchar,
  [ItalicsPre] nvarchar,
  [UnderlinePost] nvarchar,
  [UnderlinePre] nvarchar,
  [BoldPost] nvarchar,
  [BoldPre] nvarchar,
  [StrikePost] nvarchar,
  [StrikePre] nvarchar,
  [StylePre] nvarchar,
  [StylePreId] nvarchar,
  [FontColorPre] nvarchar,
  [FontColorPost] nvarchar,
  [HighlightColorPre] nvarchar,
  [HighlightColorPost] nvarchar,
  [FontColorIdPre] nvarchar,
  [FontColorIdPost] nvarchar,
  [HighlightColorIdPre] nvarchar,
  [HighlightColorIdPost] nvarchar,
  [VerticalAlignSuperscriptPost] nvarchar,
  [VerticalAlignSuperscriptPre] nvarchar
);
CREATE TABLE [Styles] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [FontColors] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [HighLights] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [localSettings] (
  [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
  [CBexcel] bit NOT NULL DEFAULT 0,
  [CBpowerPoint] bit NOT NULL DEFAULT 0,
  [CBword] bit NOT NULL DEFAULT 0,
  [CBtext] bit NOT NULL DEFAULT 0,
  [CBfolderDepth] bit NOT NULL DEFAULT 0,
  [CBvisio] bit NOT NULL DEFAULT 0,
  [CBoverrideoutputDirectory] bit NOT NULL DEFAULT 0,
  [InputFolder] nvarchar,
  [OutputFolder] nvarchar,
  [TBfileMask] nvarchar,
  [SpecificFileWasChanged] bit NOT NULL DEFAULT 0,
  [images] int NOT NULL DEFAULT 0,
  [imageDocuments] int NOT NULL DEFAULT 0,
  [GlobalFontName] nvarchar,
  [GlobalFontSize] int,
  [AdvancedSearchOptions] bit NOT NULL DEFAULT 0,
  [PreserveInputSubfolders] bit NOT NULL DEFAULT 0,
  [ignoreTemporaryFiles] bit NOT NULL DEFAULT 0,
  [lastInputDirectory] nvarchar,
  [lastOutputDirectory] nvarchar,
  [ExcelGraphsImageDirectory] nvarchar,
  [ExcelGrpahImageType] nvarchar,
  [lastExcelGraphsImageDirectory] nvarchar,
  [WriteUnchangedFilesToOutput] bit NOT NULL DEFAULT 0,
  [MergeFields] bit NOT NULL DEFAULT 0,
  [OCRappendImageWithText] bit NOT NULL DEFAULT 0,
  [OCRreplaceImageWithText] bit NOT NULL DEFAULT 0,
  [ConvertToWord] bit NOT NULL DEFAULT 0,
  [updatetemplatenamewhenhyperlink] bit NOT NULL DEFAULT 0,
  [DontPerformBackup] bit NOT NULL DEFAULT 0,
  [BackupDirectory] nvarchar,
  [MergeUpdateMultipleFromSingleList] bit NOT NULL DEFAULT 0,
  [PreserveBinaryExtension] bit NOT NULL DEFAULT 0,
  [includeParentFolder] bit NOT NULL DEFAULT 0,
  [IgnoreCompatibilityPack] bit NOT NULL DEFAULT 0,
  [CBrtf] bit NOT NULL DEFAULT 0,
  [PDFWatermark] nvarchar,
  [PDFWatermarkAngle] smallint NOT NULL DEFAULT 0,
  [PDFWatermarkBold] bit NOT NULL DEFAULT 0,
  [PDFWatermarkItalic] bit NOT NULL DEFAULT 0,
  [PDFWatermarkFont] nvarchar,
  [PDFWatermarkFondSize] smallint NOT NULL DEFAULT 0,
  [CBcustom] bit NOT NULL DEFAULT 0,
  [customTypes] nvarchar,
  [UseConstants] bit NOT NULL DEFAULT 0,
  [ImageTypes] nvarchar,
  [NumberOfParagraphs] int NOT NULL DEFAULT 0,
  [RemoveHeader] bit NOT NULL DEFAULT 0,
  [RemoveFooter] bit NOT NULL DEFAULT 0,
  [BackupInTheSameFolder] bit NOT NULL DEFAULT 0,
  [ApplyEquiv] bit NOT NULL DEFAULT 0,
  [EquivList] nvarchar,
  [WordBoundaryChar] nvarchar,
  [RemoveHighlight] bit NOT NULL DEFAULT 0,
  [PreserveOldFileDates] bit NOT NULL DEFAULT 0,
  [RemoveEmptyParagraph] bit NOT NULL DEFAULT 0,
  [UsebinaryDocs] bit NOT NULL DEFAULT 0,
  [ReplaceFooter] bit NOT NULL DEFAULT 0,
  [ReplaceHeader] bit NOT NULL DEFAULT 0,
  [ReplaceFooterSourceFile] nvarchar,
  [ReplaceHeaderSourceFile] nvarchar,
  [ProcessEfficiency] real NOT NULL DEFAULT 0,
  [GlobalFontNameHeadingMajor] nvarchar,
  [ConvertToPdf] bit NOT NULL DEFAULT 0,
  [CBpdf] bit NOT NULL DEFAULT 0,
  [RemoveHyperlinkLeaveText] bit NOT NULL DEFAULT 0,
  [ReplaceVB] bit NOT NULL DEFAULT 0,
  [ReplaceVBsourceFile] nvarchar
);
INSERT INTO [dbVersion] ([version]) VALUES ('1');

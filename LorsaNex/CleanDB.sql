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
-- The catalogue of changeable values: document properties (ids 3-50, as the Document Properties
-- window uses them; 6 and 7 also set the file dates), connection strings and fonts.
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (3, 'app.xml', 'Company', '', 'Properties', 'extended-properties', '', '', '', 'Company', 'documentproperties', 'docProps/app.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (4, 'app.xml', 'Characters', '', 'Properties', 'extended-properties', '', '', '', 'Number of characters', 'documentproperties', 'docProps/app.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (5, 'core.xml', 'cp:lastModifiedBy', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Last modified by', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (6, 'core.xml', 'dcterms:created', '', 'cp:coreProperties', 'core-properties', '', 'xsi:type="dcterms:W3CDTF"', '', 'Date created', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (7, 'core.xml', 'dcterms:modified', '', 'cp:coreProperties', 'core-properties', '', 'xsi:type="dcterms:W3CDTF"', '', 'Date modified', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (8, 'core.xml', 'cp:category', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Categories', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (9, 'core.xml', 'cp:keywords', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Tags', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (10, 'core.xml', 'dc:subject', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Subject', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (11, 'core.xml', 'dc:title', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Title', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (13, 'core.xml', 'dc:creator', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Author', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (14, 'app.xml', 'Manager', '', 'Properties', 'extended-properties', '', '', '', 'Manager', 'documentproperties', 'docProps/app.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (15, 'core.xml', 'dc:description', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Comments', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (49, 'app.xml', 'HyperlinkBase', '', 'Properties', 'extended-properties', '', '', '', 'Hyperlink base', 'documentproperties', 'docProps/app.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (50, 'core.xml', 'cp:contentStatus', '', 'cp:coreProperties', 'core-properties', '', '', '', 'Status', 'documentproperties', 'docProps/core.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (60, 'connections.xml', 'dbPr', 'connection', '', '', '', '', '', 'Connection string', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (61, 'connections.xml', 'dbPr', 'command', '', '', '', '', '', 'Command text', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (62, 'connections.xml', 'connection', 'odcFile', '', '', '', '', '', 'Connection file', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (63, 'connections.xml', 'textPr', 'sourceFile', '', '', '', '', '', 'Text file', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (64, 'connections.xml', 'webPr', 'url', '', '', '', '', '', 'Web query address', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (65, 'connections.xml', 'connection', 'savePassword', '', '', '01', '', '', 'Save password', 'connectionstrings', 'xl/connections.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (70, 'styles.xml', 'w:rFonts', 'w:ascii', '', '', '', '', '', 'Font', 'fonts', 'word/styles.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (71, 'styles.xml', 'w:rFonts', 'w:hAnsi', '', '', '', '', '', 'Font (other text)', 'fonts', 'word/styles.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (72, 'styles.xml', 'w:sz', 'w:val', '', '', '03', '', '', 'Font size', 'fonts', 'word/styles.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (73, 'styles.xml', 'name', 'val', '', '', '', '', '', 'Font', 'fonts', 'xl/styles.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (74, 'styles.xml', 'sz', 'val', '', '', '', '', '', 'Font size', 'fonts', 'xl/styles.xml');
INSERT INTO [xmlBySchemaCategory] ([Id], [xmlPartName], [element], [Attribute], [ContainerProperty], [schema], [type], [nameSpace], [elementValue], [DisplayLabel], [category], [EntryFullName]) VALUES (75, 'theme1.xml', 'a:latin', 'typeface', '', '', '', '', '', 'Theme font', 'fonts', 'ppt/theme/theme1.xml');

/*
 * Holds the per-file state for a find-and-replace pass over a document and sets that state up from
 * the caller's settings and change lists. The constructor records the input file's original
 * timestamps and builds the word-boundary delimiters. It clones the replacement parameters,
 * optionally adding equivalent-text variants, then classifies the file by extension and picks the
 * XML namespace prefix strings used for Word, PDF, RTF, Excel or PowerPoint content. The small
 * helpers convert Excel column letters to numbers and back, copy a stream into a new zip entry and
 * collapse repeated newlines.
 */
using DocumentFormat.OpenXml;
using LorsaNex;
using LorsaNex.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using SollaTra;
using SollaTra.Common;
using X = DocumentFormat.OpenXml.Spreadsheet;
using XDR = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace SollaTra.Common
{
	public partial class ExcelReader
	{

		private bool DEBUG_FLAG = false;

		private bool DEBUG_FLAG2 = false;

		private bool DEBUG_FLAG3_TIMINGS = false;

		private bool replceregexandformattingcombineparagraphs = false;

		private TextFormatting _currentFont;

		/// <summary>
		/// Marker token for a line break; its paragraph counterpart below is searched for in every
		/// TextToReplace during construction.
		/// </summary>
		private const string carriageReturnStringPattern = "{{/n}}";

		private const string paragraphStringPattern = "{{/p}}";

		private List<string> _excelFontNames;

		private List<string> _excelFontNamesMajorMinor;

		private List<string> _excelFontSizeList;

		private XmlWriterSettings _XMLWriterSettings;

		private List<GofrMessages> _GofrMessageList;

		System.Collections.Generic.List<DuplicateImageChecker> dupImageChecker = new List<DuplicateImageChecker>();

		private List<string> _listOfExcelStyleElementsToaddBackIn = new List<string>() { "sz", "name", "family", "scheme" };

		private string tempFileNameForTesting = "";

		private int _dupImageNumber = 500;

		private bool _isThisSharedStrings = false;

		private List<string> ExcelDrawingIdsToRemove = new List<string>();

		Encoding CurrentEntryEncoding = null;

		public OldDocumentConversionMethod _conversionMethod = OldDocumentConversionMethod.none;

		private List<string> removeEmptyArchiveEntries = new List<string>();

		private StreamWriter _logFile = null;
		private FileStream _outputFileStream = null;
		private localSettings _localSettings = null;
		private List<parameters> _multipleParameters = null;

		private List<ExcelsharedStringsHelper> _excelSharedStringsHelper = new List<ExcelsharedStringsHelper>();

		int _numberOfErrors;

		/// <summary>
		/// Setting any nonzero value adds one to the shared OFDRerrors.errorCount, whatever the
		/// previous value was; setting 3 and then 4 adds two, and setting 0 adds nothing.
		/// </summary>
		public int numberOfErrors
		{
			get { return _numberOfErrors; }
			set
			{
				_numberOfErrors = value;
				if (value != 0)
				{
					OFDRerrors.errorCount += 1;
				}
			}
		}

		public string errorMessage { get; set; }

		public string tempFileName { get; set; }

		private string _customDocPropertiesXmlName = "docProps/custom.xml";

		/// <summary>
		/// Matches a name that ends in a dot and one of the listed extensions; for "logo.png" the
		/// lazy group captures "logo" and the second group "png".
		/// </summary>
		public string ImageRegularExpression = @"(.*?)\.(jpg|gif|png|bmp|tif|ico|tiff|jpeg|wmf|emf)$";

		public string _NewOfficeFileName { get; set; }

		public bool _oldOfficeDocument { get; set; }

		public bool _oldWordDoc = false;
		public bool _oldExcelDoc = false;
		public bool _oldPptDoc = false;
		public bool _oldVisio = false;


		private string _docType { get; set; }

		public string _outputFileName { get; set; }

		private int cellXfsCount = -1;

		private int _excelStyleCount = 0;

		private int cellXfsIDCount = -1;

		private List<ExcelsharedStringsHelper> _excelSharedStringsHelperNewExcelEntries = new List<ExcelsharedStringsHelper>();

		private List<TextFormatting> listOfExcelFormats = new List<TextFormatting>();



		private List<TextFormatting> listOfCellStyleXfs = new List<TextFormatting>();

		//need referral to the CellStyleXfs format record
		private List<int> listOfnumFmtIds = new List<int>();

		private TextFormatting _currentCellStyleXfs = null;

		private TextFormatting _currentCellStyle = null;

		private List<TextFormatting> listOfCellStyles = new List<TextFormatting>();

		private List<ExcelTable> _listOfExcelTables = new List<ExcelTable>();

		private List<ExcelsharedStringsToBeInerted> _excelStringsToBeInserted = new List<ExcelsharedStringsToBeInerted>();

		private List<parameters> _connectionsStringsChanges = new List<parameters>();

		private int sharedStringCounter = -1;

		private int newSharedStringCounter = -1;

		private bool doesParagraphStringPatternExist = false;

		private bool haveIremovedAnyImages = false;

		private bool _isThisDocumentPasswordProtected = false;

		//custom types
		private bool _isThisExcel = false;
		private bool _isThisWord = false;

		private bool _isThisPowerPoint = false;

		private bool _isThisPdf = false;


		private bool _isThisVisio = false;

		private string ExcelDrawingIdsToRemoveEntryName = "";

		private bool _isThisRtf = false;
		private bool _isThisCustom = false;

		private bool _isThisText = false;

		private bool _isThisAVB = false;

		private XNamespace _tempNamespace = "";

		private XNamespace _tempDrawingChartNamespace = "";
		private XNamespace _xmlNamespace = "xml";
		private XNamespace _localNameSpace = "";

		private string _localNamespaceString = "";

		private string _localNamespace2 = "";
		private string _localNamespace3 = "";

		private string _localNamespace4 = "";


		private string _tempNamespaceString = "";
		private string _thisNamespace2 = "";
		private string _thisNamespace3 = "";
		private string _thisNamespace4 = "";

		private string _thisDrawingChartNamespaceString = "";

		private string _thisDrawingChartNamespace4 = "";
		private string _thisDrawingChartNamespace2 = "";
		private string _thisDrawingChartNamespace3 = "";

		private List<parameters> _documentPropertyChanges;

		private List<xmlBySchemaCategory> _documentPropertyChangesXref;
		private List<parameters> _fontChanges;

		private bool _areThereAnyHyperlinksToReplace = false;

		public int numberOfSubstitutions { get; set; }
		public int documentPropertyChanges { get; set; }
		public int connectionStringChanges { get; set; }

		public int numberOfImageSubstitutions { get; set; }

		private bool _customXmlExists { get; set; }

		private string _backupDirectoryForThisRun { get; set; }

		private specificFilesSelected _inputFile { get; set; }

		private bool _overwriteOriginalFile { get; set; }

		private object _lockObject;
		private List<Folders> _listOfFolders { get; set; }


		private List<UpdateXMLtrace> listOfXmlTrace;


		private bool _AreThereAnyTextFormatsToFind = false;

		private bool _AreThereAnyTextFormatsToReplace = false;

		public bool halfWayPointReached { get; set; }

		private bool _ExcelNamespaceOverride = false;

		private DateTime? OriginalFileCreationDateTime = null;

		private DateTime? OriginalFileAccessedDateTime = null;

		private DateTime? OriginalFileWriteDateTime = null;

		DateTime datetimestarted = DateTime.Now;
		DateTime datetimeended = DateTime.Now;

		System.Diagnostics.Stopwatch st = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Default boundary characters; the constructor replaces this array, and its fallback list
		/// also includes the no-break space.
		/// </summary>
		private char[] delimiters = new char[] { '+', '=', '-', '(', ')', ' ', '/', '\'', '<', '>', '?', '^', '&', '%', '$', '#', '@', '!', ';', '.', ':', ',', '[', ']', '\n', '\f', '\r', '\t' };

		private bool _docPropsFound = false;


		/// <summary>
		/// Each constructor step writes the fields that later steps read: the cloned parameter list
		/// must exist before the equivalence expansion and the formatting and hyperlink flags, and
		/// _docType must be set before the type flags and namespace strings.
		/// </summary>
		public ExcelReader(StreamWriter fs, localSettings ls, List<parameters> mp,
			specificFilesSelected inputFile, bool overwriteOriginalFile, object lo, string backupDirectoryForThisRun,
			List<parameters> docChanges, List<xmlBySchemaCategory> docChangesSchema, List<parameters> connectionsStringsChanges, List<parameters> fontChages,
			List<Folders> listOfFolders, System.Collections.Generic.List<GofrMessages> GofrMessagesList)
		{
			_GofrMessageList = GofrMessagesList;
			// Writers built from these settings emit unindented XML with no declaration and allow
			// async writes.
			this._XMLWriterSettings = new XmlWriterSettings
			{
				Indent = false,
				OmitXmlDeclaration = true,
				ConformanceLevel = ConformanceLevel.Document,
				Async = true,
			};
			_logFile = fs;
			_localSettings = ls;


			// If any timestamp lookup throws, all three are reset to null, so later code never
			// sees a partial set of original times.
			try
			{
				OriginalFileWriteDateTime = System.IO.File.GetLastWriteTime(inputFile.path);
				OriginalFileCreationDateTime = System.IO.File.GetCreationTime(inputFile.path);
				OriginalFileAccessedDateTime = System.IO.File.GetLastAccessTime(inputFile.path);
			}
			catch (Exception fileErr)
			{
				OriginalFileAccessedDateTime = null;
				OriginalFileCreationDateTime = null;
				OriginalFileWriteDateTime = null;
			}


			//allow users to change WordBoundaryChar
			//but protect file from becoming corrupt

			try
			{
				// The user's boundary characters are extended with newline, tab, form feed,
				// carriage return and no-break space; for example "+-" yields seven delimiters.
				delimiters = (_localSettings.WordBoundaryChar + "\n\t\f\r\u00A0").ToCharArray();

			}
			catch (Exception regexerror)
			{
				writeError(String.Format("Modified delimiters were improperly formatted: {0}", _localSettings.WordBoundaryChar), "");
				delimiters = new char[] { '+', '=', '-', '(', ')', ' ', '/', '\'', '<', '>', '?', '^', '&', '%', '$', '#', '@', '!', ';', '.', ':', ',', '[', ']', '\n', '\f', '\r', '\t', '\u00A0' };

			}

			this._multipleParameters = new List<parameters>();

			// Besides cloning, this loop flags whether any replacement text contains the paragraph
			// marker.
			foreach (parameters x in mp)
			{

				this._multipleParameters.Add((parameters)Util.CloneObject(x)); //a copy for you - to avoid threading issues
				if (x.TextToReplace.Contains(paragraphStringPattern))
					doesParagraphStringPatternExist = true;

			}


			// Equivalence expansion: EquivList is split on '|'. For each plain, non-wildcard,
			// non-regex parameter whose find text contains any listed term, every ordered pair (i,
			// j) with i different from j replaces all occurrences of term j with term i. Each
			// result that differs from the original and is not already known becomes a new cloned
			// parameter. With "colour|color" and find text "colour chart", the pair i=1, j=0 adds
			// "color chart".
			if (_localSettings.ApplyEquiv)
			{
				try
				{
					List<parameters> addlist = new List<parameters>();
					List<string> equivList = new List<string>();
					equivList = _localSettings.EquivList.Split('|').ToList();
					if (equivList.Count > 0 && _multipleParameters.Count > 0)
					{
						foreach (parameters currentParameter in _multipleParameters)
						{
							System.Collections.Generic.List<int> equivIndex = new System.Collections.Generic.List<int>();
							if (!currentParameter.WildCardsFind && !currentParameter.RegExpFind && equivList.Any(s => currentParameter.TextToFind.Contains(s)))
							{
								//wildcards cannot be compared or converted
								for (int i = 0; i < equivList.Count; i++)
								{
									var element = equivList[i];
									for (int j = 0; j < equivList.Count; j++)
									{
										if ((j != i))
										{
											string tempString = currentParameter.TextToFind.Replace(equivList[j], element);
											if (tempString != currentParameter.TextToFind)
											{
												// Duplicates are rejected against both the pending
												// additions and the existing list, so two terms
												// mapping to the same text add one parameter only.
												if (!addlist.Any(p1 => p1.TextToFind == tempString) && !_multipleParameters.Any(p1 => p1.TextToFind == tempString))
												{
													parameters tempParameters = (parameters)Util.CloneObject(currentParameter);
													tempParameters.TextToFind = tempString;
													//our current parameters object clone match found
													addlist.Add(tempParameters);
													tempParameters.TextToFind = tempString;
												}
											}
										}

									}
								}

							}
						}
					}
					// The additions are appended after the loop because _multipleParameters is
					// being enumerated inside it. New entries are not expanded again, so each
					// differs from its source by one substitution pair.
					_multipleParameters.AddRange(addlist);
				}
				catch (Exception)
				{
					// On any failure the list is rebuilt from mp itself, discarding the expansion
					// and the clones made earlier.
					_multipleParameters = new List<parameters>();
					_multipleParameters.AddRange(mp);
				}
			}




			this._inputFile = inputFile;
			this._overwriteOriginalFile = overwriteOriginalFile;
			_lockObject = lo;
			this._NewOfficeFileName = "";
			this._oldOfficeDocument = false;
			this._backupDirectoryForThisRun = backupDirectoryForThisRun;
			this._documentPropertyChanges = docChanges;
			this._documentPropertyChangesXref = docChangesSchema;

			// Connection-string changes are cloned one by one, while the document-property and
			// font change lists are kept as the caller's references.
			foreach (parameters dp in connectionsStringsChanges)
			{
				parameters tempDp = (parameters)Util.CloneObject(dp);
				_connectionsStringsChanges.Add(tempDp);
			}
			_fontChanges = fontChages;

			// The extension includes the leading dot, such as ".xlsx", and each check below trims
			// and lower-cases it before the lookup.
			this._docType = Path.GetExtension(_inputFile.displayName);

			this._listOfFolders = listOfFolders;


			this._customXmlExists = false;

			// The extension is lower-cased for every type check.
			if (Util._AllwordDocs.Contains(_docType.Trim().ToLower())) _isThisWord = true;
			if (Util._AllexcelDocs.Contains(_docType.Trim().ToLower())) _isThisExcel = true;
			if (Util._AllpptDocs.Contains(_docType.Trim().ToLower())) _isThisPowerPoint = true;

			if (Util._pdfdocs.Contains(_docType.Trim().ToLower())) _isThisPdf = true;
			if (Util._AllvisioDocs.Contains(_docType.Trim().ToLower())) _isThisVisio = true;

			if (Util._rtfdocs.Contains(_docType.Trim().ToLower())) _isThisRtf = true;
			if (Util._customDocs.Contains(_docType.Trim().ToLower())) _isThisCustom = true;
			if (Util._textDocs.Contains(_docType.Trim().ToLower())) _isThisText = true;
			// VB handling is flagged only when ReplaceVB is on and no ReplaceVBsourceFile is set.
			if (Util._AllVBexcelDocs.Contains(_docType.Trim().ToLower()) && _localSettings.ReplaceVB && string.IsNullOrEmpty(_localSettings.ReplaceVBsourceFile)) _isThisAVB = true;
			// The find flag is true if any parameter has any "Pre" property other than "A",
			// StylePre included. The replace flag checks the "Post" properties, which have no
			// style counterpart.
			_AreThereAnyTextFormatsToFind = _multipleParameters.Any(p => p.BoldPre != "A" || p.ItalicsPre != "A" || p.StrikePre != "A" || p.UnderlinePre != "A" || p.FontColorPre != "A" || p.StylePre != "A" || p.HighlightColorPre != "A" || p.VerticalAlignSuperscriptPre != "A");
			_AreThereAnyTextFormatsToReplace = _multipleParameters.Any(p => p.BoldPost != "A" || p.ItalicsPost != "A" || p.StrikePost != "A" || p.UnderlinePost != "A" || p.FontColorPost != "A" || p.HighlightColorPost != "A" || p.VerticalAlignSuperscriptPost != "A");


			_areThereAnyHyperlinksToReplace = _multipleParameters.Any(p => p.hyperlinks);


			// Word, PDF and RTF share the "w" prefix. _thisNamespace3 maps the prefix to a URI
			// equal to itself, giving xmlns:w="w". Other types not matched here keep the empty
			// defaults.
			if (_isThisWord || _isThisPdf || _isThisRtf)
			{
				_tempNamespace = "w";
				_tempNamespaceString = "w";
				_thisNamespace2 = "xmlns=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";
				_thisNamespace4 = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";
				_thisNamespace3 = "xmlns:" + _tempNamespace + "=\"" + _tempNamespace + "\"";
			}
			else if (_isThisExcel)
			{//there are two namespaces at the m:r shared strings level - one highlighted and one not
				// For Excel only _thisNamespace2 is set, to empty; _thisNamespace3 and
				// _thisNamespace4 keep their empty initial values.
				_tempNamespace = "e";
				_tempNamespaceString = "e";
				_thisNamespace2 = "";
			}
			else if (_isThisPowerPoint)
			{
				_tempNamespace = "a";
				_tempNamespaceString = "a";
				_thisNamespace2 = "xmlns=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";
				_thisNamespace4 = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";
				_thisNamespace3 = "xmlns:" + _tempNamespace + "=\"" + _tempNamespace + "\"";
			}

			// The drawing and chart namespace strings use the DrawingML "a" prefix for every
			// document type.
			_thisDrawingChartNamespaceString = "a";
			_tempDrawingChartNamespace = "a";
			_thisDrawingChartNamespace4 = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";
			_thisDrawingChartNamespace2 = "xmlns=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";
			_thisDrawingChartNamespace3 = "xmlns:" + _tempDrawingChartNamespace + "=\"" + _tempDrawingChartNamespace + "\"";
		}

		/// <summary>
		/// Creates a new entry and copies the bytes of fromEntry from its current position to the
		/// end. The UTF-8 writer serves only to reach its BaseStream, so the bytes are copied
		/// unchanged, and disposing it closes the entry.
		/// </summary>
		private void writeZipArchiveEntry(string nameOfTheEntry, ZipArchive archive, Stream fromEntry)
		{
			ZipArchiveEntry entryinZipFile = archive.CreateEntry(nameOfTheEntry);

			using (var fsEntry = new StreamWriter(entryinZipFile.Open(), new UTF8Encoding(false)))
			{
				fromEntry.CopyTo(fsEntry.BaseStream);
			}


		}


		/// <summary>
		/// Reads the letters as a base-26 number with A=1 and no zero digit: "AB" gives 1*26+2 = 28
		/// and "Z" gives 26. Null or empty returns -1, and characters are not checked to be
		/// letters.
		/// </summary>
		private int ExcelColumnNameToNumber(string columnName)
		{
			if (string.IsNullOrEmpty(columnName)) return -1;

			columnName = columnName.ToUpperInvariant();

			int sum = 0;

			for (int i = 0; i < columnName.Length; i++)
			{
				sum *= 26;
				sum += (columnName[i] - 'A' + 1);
			}

			return sum;
		}

		/// <summary>
		/// Converts a zero-based index into column letters, so it returns the name whose
		/// ExcelColumnNameToNumber is num+1. For 0 it gives "A" and for 25 it gives "Z". For 27 the
		/// first pass takes 'B' and leaves num 1, which is decremented to 0, then 'A' is prepended,
		/// giving "AB".
		/// </summary>
		private string GenerateSequence(int num)
		{

			string s = "";
			while (true)
			{
				int p, q;
				p = num % 26 + 65;
				num = num / 26;
				q = (char)p;
				s = (char)q + s;
				// The decrement after each division makes the numbering have no zero digit;
				// without it 26 would yield "BA" instead of "AA".
				if (num > 0) num--;
				else if (num == 0)
					break;
			}

			return s;
		}



		/// <summary>
		/// Collapses each run of two or more "\n" into one, so "a\n\n\nb" becomes "a\nb"; runs
		/// broken by "\r", as in "\r\n\r\n", are left as they are.
		/// </summary>
		private string ReplaceRepeatingNewlines(string input)
		{
			string pattern = @"(\n)\1+";
			string replacement = "\n";
			return Regex.Replace(input, pattern, replacement);
		}

	}

}

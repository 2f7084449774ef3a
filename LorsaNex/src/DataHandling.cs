/*
 * Static helpers used around a document find-and-replace setup: they format stored font sizes as
 * display text, turn a wildcard search syntax into a .NET regular expression, and check that a
 * regex compiles. They also write and read lists as XML files, reporting failures through the
 * errorHandler delegate, and stream rows from a SQL query on an Entity Framework DbContext as
 * string-keyed dictionaries. Settings and parameter objects are first built from fixed defaults. A
 * dynamic row, such as one produced by DynamicListFromSql, is then copied over those defaults one
 * recognised key at a time. The small converters at the end turn each value into a string, bool,
 * int or short, using "", false or 0 when the value is null or does not parse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Xml.Serialization;

using LorsaNex.Common;

namespace LorsaNex {
    /// <summary>
    /// Callback that exportClass and importClass invoke on failure. They pass a readable message,
    /// the caught exception and a StackTrace built with file and line information.
    /// </summary>
    public delegate void errorHandler(string errormessage, System.Exception thisException = null, System.Diagnostics.StackTrace thisStackTrace = null);
}

namespace LorsaNex.Common {
    /// <summary>
    /// Stateless static helpers: every method works only on its arguments or on the file system and
    /// database it is given, so calls can be made in any order.
    /// </summary>
    static public class LorsaNexUtil {
        /// <summary>
        /// Changes the font size from 3.0 formant to 4.0 format.
        /// 3.0 format stores font sizes in half size so for example if a font size of 11 is 
        /// stored it is 5.5 (5.5 x 2 = 11) whereas in 4.0 is is represented as 1000 times font size 
        /// so font size 11 is 11000 (11 * 1000 = 11000)
        /// Set type to "03" to format using 3.0, "04" format for 4.0 and "05" for times 100 format
        /// If type number is not recognized the font size is converted to as string and returned.
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="type"></param>
        /// <returns></returns>

        public static string FormatIntegerFontSize(int fontSize, string type = "03") {
            // "03" and "06" both treat the stored value as half-points. For example, 11 becomes
            // 5.5 and is formatted as "5.5", while 22 becomes 11.0, formatted as "11.0".
            if (type == "03" || type == "06") {
                double this_font_size = fontSize / 2d;
                string finalFontSize = string.Format("{0:F1}", this_font_size);
                // Values with no ".0" in them, such as "5.5", are returned as formatted. Otherwise
                // trailing zeros and then a bare trailing period are trimmed, so "11.0" becomes
                // "11." and then "11". Because TrimEnd('0') stops at the period, "10.0" keeps its
                // leading digits and becomes "10".
                if (!finalFontSize.Contains(".0")) return finalFontSize;

                return finalFontSize.TrimEnd('0').TrimEnd('.');
            } else if (type == "04") {
                // Divides by 100 and then halves, so 2200 gives 11 ("11.00", trimmed to "11") and
                // 2250 gives 11.25. 2300 gives 11.5, formatted "11.50"; that text has no ".0", so
                // it is returned with the trailing zero.
                double this_font_size = (fontSize / 100.0d) / 2f;
                string finalFontSize = string.Format("{0:F2}", this_font_size);
                if (!finalFontSize.Contains(".0")) return finalFontSize;

                return finalFontSize.TrimEnd('0').TrimEnd('.');
            } else if (type == "05") {
                // Divides by 100 only, so 1100 gives "11.00", which trims to "11", and 1150 gives
                // "11.50", which is returned unchanged.
                double this_font_size = (fontSize / 100.0d);
                string finalFontSize = string.Format("{0:F2}", this_font_size);
                if (!finalFontSize.Contains(".0")) return finalFontSize;

                return finalFontSize.TrimEnd('0').TrimEnd('.');
            }

            // Any other type string, including null, falls through to the plain integer text.
            return fontSize.ToString();
        }

        /// <summary>
        /// Change the font size a to string and returns the value
        /// As it now can have a decimal eg the ppt format is 1000 times size etc 
        /// but that is no longer used
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>

        public static string FormatStringFontSize(string fontSize) {
            // Parses a numeric string and halves it, in the same way as the "03" branch of
            // FormatIntegerFontSize. "22" gives "11" and "11" gives "5.5".
            double this_font_size = 0d;

            // A null, empty or non-numeric string fails TryParse, and the method then returns "".
            if (double.TryParse(fontSize, out this_font_size)) {
                this_font_size /= 2f;

                string finalFontSize = string.Format("{0:F1}", this_font_size);
                // F1 rounds to one decimal place before the ".0" check, and the same trailing-zero
                // and period trimming is used as in FormatIntegerFontSize.
                if (!finalFontSize.Contains(".0")) return finalFontSize;

                return finalFontSize.TrimEnd('0').TrimEnd('.');
            }

            return "";
        }

        /// <summary>
        /// Converts text strinh to a Regex which is used for case sensistive and whole word
        /// | ! $ ^ must be escaped with a backslack
        /// # backslash with a backslash
        /// + = ignore .,. = /. .?. =  /. (c) = /(c/) .?. = / .?.
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>

        public static string WildcardToRegex(string pattern) {
            // A typed backslash followed by a digit 1 to 9 is a group reference. It has to survive
            // the backslash doubling and the "$" escaping below, so it is first swapped for
            // placeholder text.
            string escape1 = @"(\\)([1-9])";  //Escape where \\2 and \9 has been used , relevant when using various wild card searches
            Guid desescape = new Guid();
            // In Regex.Replace, "$2" in the replacement inserts the captured digit, so "\3"
            // becomes the Guid's text followed by "3". Guid text is made of hex digits and
            // hyphens, and none of the replacements below alter those characters. At the end the
            // placeholder turns into "$", so "\3" comes out as "$3".
            string escape2 = string.Format("{0}$2", desescape.ToString()); //unlikley to use glid text in a search for it to be replaced.

            // Runs before the backslash doubling, so these group references are not doubled.
            pattern = System.Text.RegularExpressions.Regex.Replace(pattern, escape1, escape2, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // A typed backslash is a literal backslash. It is doubled before the escapes below are
            // added, so their own backslashes stay single.
            pattern = pattern.Replace(@"\", @"\\");

            // need to escape regex charactors that are not meant to be wild
            //https://regex101.com/
            pattern = pattern.Replace("+", @"\+");
            // Each of these characters has a regex meaning. Backslashes were already doubled, so
            // the backslash added here stays a single escape and makes the character match
            // literally.
            pattern = pattern.Replace("|", @"\|");
            pattern = pattern.Replace("^", @"\^");
            pattern = pattern.Replace("$", @"\$");
            // Next, "!" becomes "^", a literal "." is escaped, and "?" becomes ".", which matches
            // any one character. A typed "^" was escaped just above, so only "!" produces a regex
            // "^". The "?" replacement has to come after the dot escaping, or its new "." would be
            // escaped too.
            pattern = pattern.Replace("#", @"\#");


            // need to make some characters that are not normal wild into wild
            // eg ! is not but ^ normally is so make ^ and ! into !
            pattern = pattern.Replace("!", "^");

            //make . into \. = else it is any character .aab = abab. = ababa
            pattern = pattern.Replace(".", @"\.");



            //make ? into a wild .. but had to do it after the .'s
            pattern = pattern.Replace("?", ".");

            // Index of the most recent "*", or -1 when no "*" is pending. A "*" before a "<" still
            // counts, because "<" does not reset it.
            int counter = -1;
            // True after a "<" until the next ">", so that a ">" closing a "<" can be told apart
            // from a stray ">".
            bool skip = false;
            // Position of c in the pattern. It stays valid because the loop's replacement keeps
            // the pattern the same length.
            int count = 0;
            // One-character marker for a "*" that should become greedy. It is swapped for ".*" at
            // the end, after the remaining stars have become lazy ".*?".
            string greedyMarker = '\u0000'.ToString();

            // foreach walks the string that pattern held when the loop began. Remove(counter,
            // 1).Insert(counter, greedyMarker) keeps the length the same, so count still lines up with
            // the modified pattern. For example, "<ab*>" turns its "*" at index 3 into the marker.
            foreach (char c in pattern) { //this section = \bword\b and gets last * which is *word\b
                // A "<" starts a whole-word group. Both "<" and ">" later become "\b".
                if (c == '<') {
                    skip = true;
                }
                // A later "*" overwrites an earlier one, so only the last star before the closing
                // ">" is marked.
                if (c == '*') counter = count;                              //<  chr 65533 &brvbar;      

                // Closing ">" after a "<": the last pending star becomes greedy, so "<colo?r*>"
                // ends up as "\bcolo.r.*\b". If no star is pending, the state is simply reset.
                if (c == '>' & skip) //edited
                {
                    if (counter > -1) {
                        pattern = pattern.Remove(counter, 1).Insert(counter, greedyMarker);
                    }
                    skip = false;
                    counter = -1;
                } else if (c == '>' && !skip) {
                    counter = -1;
                }

                count++;
            }

            // Every star not marked above becomes a lazy match, so "a*b" gives "a.*?b".
            pattern = pattern.Replace("*", ".*?");  //modified 3/15/2017 .* = * in notepad++ is a non-greedy search.
            // Word boundaries are inserted only after the loop, which needs the "<" and ">"
            // characters to find the groups.
            pattern = pattern.Replace("<", @"\b");
            pattern = pattern.Replace(">", @"\b");

            //only replaces \* since a single slash * since single slash is reserved for the last 'word* hacked in above
            pattern = pattern.Replace(desescape.ToString(), "$");

            // The greedy marker is replaced last, so its ".*" is not affected by the "*"
            // replacement above.
            pattern = pattern.Replace(greedyMarker, ".*");

            return pattern;

        }

        /// <summary>
        /// Test if a regular expression is valid
        /// </summary>
        /// <param name="testPattern"></param>
        /// <returns></returns>
        public static bool VerifyRegEx(string testPattern) {
            // Returns true only for a non-blank pattern that the Regex engine accepts.
            bool isValid = true;
            // Null, empty and whitespace-only patterns count as invalid without trying to compile
            // them.
            if (testPattern != null && testPattern.Trim().Length > 0) {
                try {
                    // Matching against an empty string forces the pattern to be parsed. The match
                    // result is ignored, because only a parse failure matters here.
                    System.Text.RegularExpressions.Regex.Match("", testPattern);
                } catch (ArgumentException) {
                    // Regex reports a malformed pattern with ArgumentException. Other exception
                    // types are not caught here and reach the caller.
                    isValid = false;
                }
            } else {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Export List to xml for a class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="poco"></param>
        /// <param name="fileName"></param>
        /// <param name="Errorhandler"></param>
        /// <returns></returns>
        internal static bool exportClass<T>(List<T> poco, String fileName, errorHandler Errorhandler) {
            // Writes the whole list to fileName as one XML document. It returns true on success,
            // and false after reporting through Errorhandler.
            try {
                // FileMode.Create makes a new file or truncates an existing one, so a previous
                // export at the same path is replaced.
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
                    // The serializer is built for List<T>, so importClass must use the same T to
                    // read the file back.
                    XmlSerializer ser = new XmlSerializer(typeof(List<T>));
                    ser.Serialize(stream, poco);
                    stream.Flush();
                }
            } catch (Exception er) {
                // Every exception in opening, serializing or flushing comes here, and the caller
                // only sees false.
                Errorhandler($"Could not import xml table {fileName} {er.Message}", er, new System.Diagnostics.StackTrace(true));
                return false;
            }
            // Reached only when serialization finished without an exception.
            return true;
        }

        /// <summary>
        /// Imports List from xml 
        /// </summary>
        /// <typeparam name="T"></typeparam>

        /// <param name="fileName"></param>
        /// <param name="Errorhandler"></param>
        /// <returns></returns>
        internal static List<T> importClass<T>(String fileName, errorHandler Errorhandler) {
            // The returned list is never null: a missing file or a failed read gives an empty
            // list.
            var poco = new List<T>();
            // A missing file is not treated as an error, and Errorhandler is not called.
            if (File.Exists(fileName)) {
                try {
                    using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                        XmlSerializer ser = new XmlSerializer(typeof(List<T>));
                        // Deserialize reads the whole file before anything is added to poco. If it
                        // throws, the list returned by the catch block is still empty.
                        var x = ser.Deserialize(stream);
                        stream.Flush();

                        // The items are copied into the list created above, so the caller always
                        // gets a List<T> built by this method.
                        foreach (T td in (List<T>)x) {
                            poco.Add(td);
                        }
                    }
                } catch (Exception er) {
                    // Reports the error and returns the list, which is empty when deserialization
                    // failed.
                    Errorhandler($"Could not import xml table {fileName} {er.Message}", er, new System.Diagnostics.StackTrace(true));
                    return poco;
                }

            }
            return poco;
        }



        /// <summary>
        /// Converts a table from the Entity Framework to a dynamic list for using in grids this library does not use list from Entityframerwork
        /// but usees the Poco library from interfacingText.
        /// Example: attr = (DbContextTransaction interne, string Sql, dictionary<string,object> para);
        /// yield return dynamic object as a dictionary
        ///         foreach (KeyValuePair<string, object> thesevalues in attr as classInternalContext) {
        ///            foreach (KeyValuePair<string, object> all in thesevalues) {
        ///                string key1 = all.Key;
        ///                object value1 = all.Value;
        /// 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="Sql"></param>
        /// <param name="Params"></param>
        /// <returns></returns>
        static public IEnumerable<object> DynamicListFromSql(this DbContext db, string Sql, Dictionary<string, object> Params) {
            // This is an iterator, so none of this runs until the caller starts enumerating. The
            // command, and the reader below, are disposed when the enumeration ends or is
            // disposed.
            using (DbCommand cmd = db.Database.Connection.CreateCommand()) {
                cmd.CommandText = Sql;

                // The connection belongs to the DbContext. It is opened only if it is not already
                // open, and it is not closed here.
                if (cmd.Connection.State != ConnectionState.Open) {
                    cmd.Connection.Open();
                }

                // Each dictionary entry becomes one DbParameter whose name is the key and whose
                // value is the dictionary value. Params must not be null, because foreach over
                // null throws.
                foreach (KeyValuePair<string, object> p in Params) {
                    DbParameter dbParameter = cmd.CreateParameter();
                    dbParameter.ParameterName = p.Key;
                    dbParameter.Value = p.Value;
                    cmd.Parameters.Add(dbParameter);
                }

                // Rows are read one at a time and handed out as they are read, so the reader stays
                // open while the caller processes each row.
                using (DbDataReader dataReader = cmd.ExecuteReader()) {
                    while (dataReader.Read()) {
                        // A new ExpandoObject for each row, so rows yielded earlier are not
                        // changed by later ones. It can be read as a dictionary or through dynamic
                        // member access.
                        IDictionary<string, object> row = new ExpandoObject();
                        // Keys are the column names as the reader reports them, and SQL nulls
                        // arrive as DBNull.Value. Two columns with the same name would make Add
                        // throw for the second one.
                        for (var fieldCount = 0; fieldCount < dataReader.FieldCount; fieldCount++)
                            row.Add(dataReader.GetName(fieldCount), dataReader[fieldCount]);
                        yield return row; //this is the equivatent of list add in sql relational access
                    }
                }
            }
        }

        /// <summary>
        /// Create default Settings instance
        /// </summary>
        /// <returns></returns>
        static public localSettings createDefaultSettings() {
            // Returns a new instance on every call. UpdateLocalSettingsFromDictionary starts from
            // these values, so a key missing from a row keeps the value set here. Properties not
            // listed here, such as ConvertToPdf or CBpdf, keep whatever localSettings itself
            // initialises them to. ProcessEfficiency's 1.5 is also the fallback used when a row
            // holds an unparseable value, so the two should change together.
            return new localSettings() {
                CBexcel = false,
                CBpowerPoint = false,
                CBword = false,
                CBtext = false,
                CBfolderDepth = true,
                CBvisio = false,
                CBoverrideoutputDirectory = true,
                InputFolder = "",
                OutputFolder = "",
                TBfileMask = ".*",
                SpecificFileWasChanged = false,
                images = 0,
                imageDocuments = 0,
                GlobalFontName = "",
                GlobalFontSize = 0,
                AdvancedSearchOptions = false,
                PreserveInputSubfolders = true,
                ignoreTemporaryFiles = true,
                lastInputDirectory = "",
                lastOutputDirectory = "",
                ExcelGraphsImageDirectory = "",
                ExcelGrpahImageType = "jpg",
                lastExcelGraphsImageDirectory = "",
                WriteUnchangedFilesToOutput = true,
                MergeFields = false,
                OCRappendImageWithText = false,
                OCRreplaceImageWithText = false,
                ConvertToWord = false,
                updatetemplatenamewhenhyperlink = true,
                DontPerformBackup = false,
                BackupDirectory = "",
                MergeUpdateMultipleFromSingleList = false,
                PreserveBinaryExtension = false,
                includeParentFolder = false,
                IgnoreCompatibilityPack = false,
                CBrtf = false,
                PDFWatermark = "",
                PDFWatermarkAngle = -45,
                PDFWatermarkBold = false,
                PDFWatermarkItalic = false,
                PDFWatermarkFont = "Calibri",
                PDFWatermarkFontSize = 90,
                CBcustom = false,
                customTypes = "",
                UseConstants = false,
                ImageTypes = @"(.*?)\.(jpg|gif|png|bmp|tif|ico|tiff|jpeg|wmf|emf|)$",
                NumberOfParagraphs = 50,
                RemoveHeader = false,
                RemoveFooter = false,
                BackupInTheSameFolder = false,
                ApplyEquiv = false,
                EquivList = "'|‛|‘|’|`",
                WordBoundaryChar = "+=-() /'<>?^&%$#@!;.:,\u00A0[]",  //\u00A0 = not a newline,
                RemoveHighlight = false,
                PreserveOldFileDates = false,
                RemoveEmptyParagraph = false,
                UsebinaryDocs = true,
                ReplaceFooter = false,
                ReplaceHeader = false,
                ReplaceFooterSourceFile = "",
                ReplaceHeaderSourceFile = "",
                ProcessEfficiency = 1.5
            };
        }

        /// <summary>
        ///  Create default Parameters instance
        /// </summary>
        /// <param name="intype"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        static public parameters createDefaultParameter(String intype, bool defaultValue = false) {
            // defaultValue sets only the scope flags: Body, caseInsensitive, endNotes, footer,
            // footNotes, Header and hyperlinks. The match mode flags and QuickUpdate are always
            // false. The Pre and Post formatting fields all start as "A", and the id fields start
            // at 0.
            return new parameters {
                Body = defaultValue,
                caseInsensitive = defaultValue,
                endNotes = defaultValue,
                entireCellMustMatch = false,
                footer = defaultValue,
                footNotes = defaultValue,
                Header = defaultValue,
                hyperlinks = defaultValue,
                QuickUpdate = false,
                TextToFind = "",
                TextToReplace = "",
                wholeWordMustMatch = false,
                WildCardsFind = false,
                WildCardsReplace = false,
                RegExpFind = false,
                RegExpReplace = false,
                type = intype,
                XmlSchemaId = 0,
                id = 0,
                FileName = false,
                ContainerElement = "",
                ExcelFormula = false,
                MarkAsUsedForDocument = false,
                FollowCase = false,
                ItalicsPost = "A",
                ItalicsPre = "A",
                UnderlinePost = "A",
                UnderlinePre = "A",
                BoldPost = "A",
                BoldPre = "A",
                StrikePost = "A",
                StrikePre = "A",
                StylePre = "A",
                StylePreId = "Normal",
                FontColorPre = "A",
                FontColorPost = "A",
                HighlightColorPre = "A",
                HighlightColorPost = "A",
                FontColorIdPre = "#FF000000",
                FontColorIdPost = "#FF000000",
                HighlightColorIdPre = "#FFFFFFFF",
                HighlightColorIdPost = "#FFFFFFFF",
                VerticalAlignSuperscriptPost = "A",
                VerticalAlignSuperscriptPre = "A",

            };


        }

        /// <summary>
        /// Called via dynamic object from WPF
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        internal static parameters UpdateParametersFromDictionary(dynamic row) {
            // Starts from the "text" defaults with every scope flag false, so any key not present
            // in the row stays at that default.
            parameters rtn = createDefaultParameter("text", false);
            // The whole copy sits in one try block that ignores every exception. If the cast or a
            // converter throws, the remaining keys are skipped, the values already copied are
            // kept, and the method still returns rtn.
            try {
                // row must be usable as IDictionary<string, object>, as the ExpandoObject rows
                // from DynamicListFromSql are. Keys must match the case labels exactly, including
                // case, and unknown keys are ignored.
                foreach (KeyValuePair<string, object> thesevalues in (IDictionary<string, object>)row) {
                    switch (thesevalues.Key) {
                        case ("TextToFind"): rtn.TextToFind = getStringFromValue(thesevalues.Value); break;
                        case ("entireCellMustMatch"): rtn.entireCellMustMatch = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("Header"): rtn.Header = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("footer"): rtn.footer = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("footNotes"): rtn.footNotes = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("endNotes"): rtn.endNotes = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("Body"): rtn.Body = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("hyperlinks"): rtn.hyperlinks = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("wholeWordMustMatch"): rtn.wholeWordMustMatch = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("caseInsensitive"): rtn.caseInsensitive = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("TextToReplace"): rtn.TextToReplace = getStringFromValue(thesevalues.Value); break;

                        case ("type"): rtn.type = getStringFromValue(thesevalues.Value); break;
                        case ("RegExpFind"): rtn.RegExpFind = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("RegExpReplace"): rtn.RegExpReplace = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("WildCardsFind"): rtn.WildCardsFind = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("WildCardsReplace"): rtn.WildCardsReplace = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("XmlSchemaId"): rtn.XmlSchemaId = getIntFromValue(thesevalues.Value); break;
                        case ("FileName"): rtn.FileName = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ContainerElement"): rtn.ContainerElement = getStringFromValue(thesevalues.Value); break;
                        case ("ExcelFormula"): rtn.ExcelFormula = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("QuickUpdate"): rtn.QuickUpdate = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("MarkAsUsedForDocument"): rtn.MarkAsUsedForDocument = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("FollowCase"): rtn.FollowCase = getTrueFalseFromValue(thesevalues.Value); break;

                        case "ItalicsPre": rtn.ItalicsPre = getStringFromValue(thesevalues.Value); break;
                        case "ItalicsPost": rtn.ItalicsPost = getStringFromValue(thesevalues.Value); break;
                        case "UnderlinePre": rtn.UnderlinePre = getStringFromValue(thesevalues.Value); break;
                        case "UnderlinePost": rtn.UnderlinePost = getStringFromValue(thesevalues.Value); break;
                        case "BoldPre": rtn.BoldPre = getStringFromValue(thesevalues.Value); break;
                        case "BoldPost": rtn.BoldPost = getStringFromValue(thesevalues.Value); break;
                        case "StrikePre": rtn.StrikePre = getStringFromValue(thesevalues.Value); break;
                        case "StrikePost": rtn.StrikePost = getStringFromValue(thesevalues.Value); break;
                        case "StylePre": rtn.StylePre = getStringFromValue(thesevalues.Value); break;
                        case "StylePreId": rtn.StylePreId = getStringFromValue(thesevalues.Value); break;
                        case "FontColorPre": rtn.FontColorPre = getStringFromValue(thesevalues.Value); break;
                        case "FontColorPost": rtn.FontColorPost = getStringFromValue(thesevalues.Value); break;
                        case "HighlightColorPre": rtn.HighlightColorPre = getStringFromValue(thesevalues.Value); break;
                        case "HighlightColorPost": rtn.HighlightColorPost = getStringFromValue(thesevalues.Value); break;
                        case "FontColorIdPre": rtn.FontColorIdPre = getStringFromValue(thesevalues.Value); break;
                        case "FontColorIdPost": rtn.FontColorIdPost = getStringFromValue(thesevalues.Value); break;
                        case "HighlightColorIdPre": rtn.HighlightColorIdPre = getStringFromValue(thesevalues.Value); break;
                        case "HighlightColorIdPost": rtn.HighlightColorIdPost = getStringFromValue(thesevalues.Value); break;

                        case "VerticalAlignSuperscriptPost": rtn.VerticalAlignSuperscriptPost = getStringFromValue(thesevalues.Value); break;
                        case "VerticalAlignSuperscriptPre": rtn.VerticalAlignSuperscriptPre = getStringFromValue(thesevalues.Value); break;


                        // Id is skipped, so the returned parameters always keep id 0 from the
                        // defaults.
                        case ("Id"): break;
                    }
                }
            } catch (Exception) {
            }
            return rtn;
        }

        /// <summary>
        /// Builds a localSettings from a dynamic row in the same way as
        /// UpdateParametersFromDictionary. It starts from createDefaultSettings, overwrites the
        /// fields for recognised keys, and ignores every exception, returning whatever was copied
        /// before the failure.
        /// </summary>
        internal static localSettings UpdateLocalSettingsFromDictionary(dynamic row) {
            // The defaults cover keys that are absent from the row. Keys that are present but null
            // become "", false or 0 through the converters below, and do not fall back to these
            // defaults.
            localSettings rtn = createDefaultSettings();
            try {
                // Keys are matched by exact, case-sensitive name. A key with no case label leaves
                // its setting at the default.
                foreach (KeyValuePair<string, object> thesevalues in (IDictionary<string, object>)row) {
                    switch (thesevalues.Key) {
                        case ("CBexcel"): rtn.CBexcel = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBvisio"): rtn.CBvisio = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBpowerPoint"): rtn.CBpowerPoint = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBword"): rtn.CBword = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBrtf"): rtn.CBrtf = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBtext"): rtn.CBtext = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBfolderDepth"): rtn.CBfolderDepth = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("CBcustom"): rtn.CBcustom = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("customTypes"): rtn.customTypes = getStringFromValue(thesevalues.Value); break;
                        case ("CBoverrideoutputDirectory"): rtn.CBoverrideoutputDirectory = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("InputFolder"): rtn.InputFolder = getStringFromValue(thesevalues.Value); break;
                        case ("OutputFolder"): rtn.OutputFolder = getStringFromValue(thesevalues.Value); break;
                        case ("TBfileMask"): rtn.TBfileMask = getStringFromValue(thesevalues.Value); break;
                        case ("SpecificFileWasChanged"): rtn.SpecificFileWasChanged = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("images"): rtn.images = getIntFromValue(thesevalues.Value); break;
                        case ("imageDocuments"): rtn.imageDocuments = getIntFromValue(thesevalues.Value); break;
                        case ("NumberOfParagraphs"): rtn.NumberOfParagraphs = getIntFromValue(thesevalues.Value); break;

                        case ("GlobalFontSize"): rtn.GlobalFontSize = getIntFromValue(thesevalues.Value); break;
                        case ("GlobalFontName"): rtn.GlobalFontName = getStringFromValue(thesevalues.Value); break;
                        case ("GlobalFontNameHeadingMajor"): rtn.GlobalFontNameHeadingMajor = getStringFromValue(thesevalues.Value); break;
                        case ("AdvancedSearchOptions"): rtn.AdvancedSearchOptions = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("PreserveInputSubfolders"): rtn.PreserveInputSubfolders = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ignoreTemporaryFiles"): rtn.ignoreTemporaryFiles = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("lastInputDirectory"): rtn.lastInputDirectory = getStringFromValue(thesevalues.Value); break;
                        case ("lastOutputDirectory"): rtn.lastOutputDirectory = getStringFromValue(thesevalues.Value); break;
                        case ("BackupDirectory"): rtn.BackupDirectory = getStringFromValue(thesevalues.Value); break;
                        case ("ConvertToPdf"): rtn.ConvertToPdf = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ExcelGraphsImageDirectory"): rtn.ExcelGraphsImageDirectory = getStringFromValue(thesevalues.Value); break;
                        case ("ExcelGrpahImageType"): rtn.ExcelGrpahImageType = getStringFromValue(thesevalues.Value); break;
                        case ("lastExcelGraphsImageDirectory"): rtn.lastExcelGraphsImageDirectory = getStringFromValue(thesevalues.Value); break;
                        case ("WriteUnchangedFilesToOutput"): rtn.WriteUnchangedFilesToOutput = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("PreserveBinaryExtension"): rtn.PreserveBinaryExtension = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("includeParentFolder"): rtn.includeParentFolder = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("MergeFields"): rtn.MergeFields = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("OCRappendImageWithText"): rtn.OCRappendImageWithText = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("OCRreplaceImageWithText"): rtn.OCRreplaceImageWithText = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ReplaceVB"): rtn.ReplaceVB = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ReplaceVBsourceFile"): rtn.ReplaceVBsourceFile = getStringFromValue(thesevalues.Value); break;

                        case ("CBpdf"): rtn.CBpdf = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ConvertToWord"): rtn.ConvertToWord = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("updatetemplatenamewhenhyperlink"): rtn.updatetemplatenamewhenhyperlink = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("DontPerformBackup"): rtn.DontPerformBackup = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("MergeUpdateMultipleFromSingleList"): rtn.MergeUpdateMultipleFromSingleList = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("IgnoreCompatibilityPack"): rtn.IgnoreCompatibilityPack = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("PDFWatermark"): rtn.PDFWatermark = getStringFromValue(thesevalues.Value); break;
                        case ("PDFWatermarkFont"): rtn.PDFWatermarkFont = getStringFromValue(thesevalues.Value); break;
                        case ("PDFWatermarkAngle"): rtn.PDFWatermarkAngle = getShortIntFromValue(thesevalues.Value); break;
                        case ("PDFWatermarkItalic"): rtn.PDFWatermarkItalic = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("PDFWatermarkBold"): rtn.PDFWatermarkBold = getTrueFalseFromValue(thesevalues.Value); break;
                        // The row key spelled PDFWatermarkFondSize is the one that fills
                        // PDFWatermarkFontSize. A key spelled PDFWatermarkFontSize matches no case
                        // and is ignored.
                        case ("PDFWatermarkFondSize"): rtn.PDFWatermarkFontSize = getShortIntFromValue(thesevalues.Value); break;


                        case ("UseConstants"): rtn.UseConstants = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ImageTypes"): rtn.ImageTypes = getStringFromValue(thesevalues.Value); break;

                        case ("RemoveHeader"): rtn.RemoveHeader = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("RemoveFooter"): rtn.RemoveFooter = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("BackupInTheSameFolder"): rtn.BackupInTheSameFolder = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ApplyEquiv"): rtn.ApplyEquiv = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("EquivList"): rtn.EquivList = getStringFromValue(thesevalues.Value); break;
                        case ("RemoveHighlight"): rtn.RemoveHighlight = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("WordBoundaryChar"): rtn.WordBoundaryChar = getStringFromValue(thesevalues.Value); break;
                        case ("RemoveHyperlinkLeaveText"): rtn.RemoveHyperlinkLeaveText = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("PreserveOldFileDates"): rtn.PreserveOldFileDates = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("RemoveEmptyParagraph"): rtn.RemoveEmptyParagraph = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("UsebinaryDocs"): rtn.UsebinaryDocs = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ReplaceHeader"): rtn.ReplaceHeader = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ReplaceFooter"): rtn.ReplaceFooter = getTrueFalseFromValue(thesevalues.Value); break;
                        case ("ReplaceHeaderSourceFile"): rtn.ReplaceHeaderSourceFile = getStringFromValue(thesevalues.Value); break;
                        case ("ReplaceFooterSourceFile"): rtn.ReplaceFooterSourceFile = getStringFromValue(thesevalues.Value); break;
                        // A missing key keeps 1.5 from the defaults. A present value is converted
                        // to text and parsed, and null, "" or non-numeric text also gives 1.5.
                        case ("ProcessEfficiency"):
                            double result;
                            if (!double.TryParse(getStringFromValue(thesevalues.Value), out result)) {
                                rtn.ProcessEfficiency = 1.5;
                            } else {
                                rtn.ProcessEfficiency = result;
                            }
                            break;
                        // Id is skipped, so whatever Id the row carries is not copied into the
                        // settings.
                        case ("Id"): break;//read only
                    }
                }
            } catch (Exception) {
            }

            return rtn;
        }




        /// <summary>
        /// Parses the value's text as a short. Null, non-numeric text, decimals such as "90.5" and
        /// values outside -32768 to 32767, such as 40000, all give 0, while "-45" gives -45.
        /// </summary>
        private static short getShortIntFromValue(object value) {
            if (value != null) {
                short i = 0;
                // Parsing goes through ToString, so a numeric value of any type only needs text
                // that reads as a whole number.
                if (short.TryParse(value.ToString(), out i)) {
                    return i;
                } else {
                    return 0;
                }
            } else {
                return 0;
            }
        }
        /// <summary>
        /// Same rules as getShortIntFromValue, but with the int range. "11" gives 11, while "11.0",
        /// "" and null give 0.
        /// </summary>
        private static int getIntFromValue(object value) {
            if (value != null) {
                int i = 0;
                if (int.TryParse(value.ToString(), out i)) {
                    return i;
                } else {
                    return 0;
                }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Null becomes "" and any other value becomes its ToString text. A DBNull value from a
        /// database row also gives "", because DBNull's text is empty.
        /// </summary>
        private static string getStringFromValue(object value) {
            if (value != null) {
                return value.ToString();
            } else {
                return "";
            }
        }

        /// <summary>
        /// True only when the value's text is exactly "True", which is how a boxed bool true
        /// prints. The string "true", the integer 1, DBNull and null all give false.
        /// </summary>
        private static bool getTrueFalseFromValue(object value) {
            if (value != null) {
                if (value.ToString() == "True") {
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Deletes the file if it exists. A missing file, or any failure to delete it, is ignored,
        /// so the caller cannot tell whether the file is gone.
        /// </summary>
        internal static void removeFile(string ls_filename) {
            if (File.Exists(ls_filename)) {
                try {
                    // Exceptions from File.Delete, such as a locked file or a permission problem,
                    // are caught and discarded.
                    File.Delete(ls_filename);
                } catch (Exception) { }
            }
        }

    }

}

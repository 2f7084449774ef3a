using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using LorsaNex;
using LorsaNex.Common;
using SollaTra.Properties;

namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        // Elements that hold an image and are read whole when images are to be changed.
        private static readonly string[] imageElementNames = { "w:drawing", "w:pict", "w:numPicBullet", "p:pic", "a:blipFill", "xdr:pic", "drawing" };

        // The order of the run properties in w:rPr; Word rejects them out of order.
        private static readonly string[] wordRunPropertyOrder = { "rStyle", "rFonts", "b", "bCs", "i", "iCs", "caps", "smallCaps", "strike", "dstrike", "outline", "shadow", "emboss", "imprint",
            "noProof", "snapToGrid", "vanish", "webHidden", "color", "spacing", "w", "kern", "position", "sz", "szCs", "highlight", "u", "effect", "bdr", "shd", "fitText", "vertAlign",
            "rtl", "cs", "em", "lang", "eastAsianLayout", "specVanish", "oMath" };

        /// <summary>
        /// Processes the buffered paragraphs (Word and PowerPoint w:p/a:p, Excel si and drawing
        /// a:p): each paragraph's text is searched and replaced through the XML trace, its format
        /// changes are applied, and the result is written. The buffer is then emptied.
        /// </summary>
        private void processParagraphWordPowerPoint_ExcelDrawingTextBoxesWithParagraphs2(XmlReader reader, StreamWriter xmlWriter, ref int currentParagraphcount, ref string bodyOfPgraph,
            ref string runType, string vmlTextBoxXmlParagraphs, string vmlTextBoxInnerXmlText, bool textBoxOnly, string documentPart, string entryName, string entryFullName, List<parameters> parms)
        {
            string block = bodyOfPgraph;
            bodyOfPgraph = "";
            currentParagraphcount = 0;
            if (string.IsNullOrEmpty(block)) return;
            string area = (_isThisPowerPoint && (runType == "hdr" || runType == "ftr")) ? runType : (string.IsNullOrEmpty(documentPart) ? "body" : documentPart);
            string result = block;
            try
            {
                XElement root = XElement.Parse(string.Format("{0}{1}{2}", vmlTextBoxXmlParagraphs, block, vmlTextBoxInnerXmlText), LoadOptions.PreserveWhitespace);
                // A picture replaced with a text run leaves that run inside the picture's run;
                // it is moved out behind it.
                foreach (XElement inner in root.Descendants().Where(r => r.Name.LocalName == "r" && r.Parent != null && r.Parent.Name == r.Name).ToList())
                {
                    XElement outer = inner.Parent;
                    inner.Remove();
                    outer.AddAfterSelf(inner);
                }
                foreach (XElement paragraph in root.Elements().ToList())
                {
                    if (_isThisExcel && paragraph.Name.LocalName == "si")
                    {
                        processSharedString(paragraph, area, parms);
                    }
                    else
                    {
                        replaceInParagraph(paragraph, area, parms);
                    }
                }
                result = withoutWrapper(root);
            }
            catch (Exception e)
            {
                writeError(string.Format("Could not process the paragraphs of {0}: {1}", entryFullName, e.Message), "");
            }
            if (_isThisPowerPoint && (runType == "hdr" || runType == "ftr")) runType = "";
            // Values outside paragraphs (attributes, relationship targets) are replaced as plain
            // text, not through this paragraph's trace.
            listOfXmlTrace = new List<UpdateXMLtrace>();
            writemyxml(xmlWriter, result.Replace(carriageReturnStringPattern, _isThisExcel ? "\n" : carriageReturnStringPattern));
        }

        /// <summary>
        /// Searches and replaces one paragraph's text, body runs and then hyperlink runs, and
        /// applies the format changes that the replacements recorded.
        /// </summary>
        private void replaceInParagraph(XElement paragraph, string area, List<parameters> parms)
        {
            foreach (bool hyperlinks in new[] { false, true })
            {
                listOfXmlTrace = new List<UpdateXMLtrace>();
                string text = retrieveRunsAndReplacetWithNumberCreateFormat2(paragraph, hyperlinks, null);
                if (listOfXmlTrace.Count == 0) continue;
                List<KeyValuePair<XElement, int>> textNodes = numberedTextNodes(paragraph, hyperlinks);
                int before = numberOfSubstitutions;
                replaceValueForEachParameter(text, false, hyperlinks ? "hyperlink" : area, parms);
                updateRunsByUsingXmlTrace2(paragraph, hyperlinks);
                if (numberOfSubstitutions != before)
                {
                    applyTraceFormatting(textNodes);
                    replaceLineBreakMarkers(paragraph);
                }
            }
        }

        /// <summary>
        /// One Excel shared string. With formats to find or apply, the string is kept as it was
        /// and the changed one is recorded, so the cells that use it are pointed at a new string
        /// carrying their own font.
        /// </summary>
        private void processSharedString(XElement si, string area, List<parameters> parms)
        {
            sharedStringCounter++;
            XElement original = new XElement(si);
            _excelSharedStringsHelper.Add(new ExcelsharedStringsHelper() { sharedString = string.Concat(si.Descendants().Where(p => p.Name.LocalName == "t").Select(p => p.Value)), positionInStrings = sharedStringCounter, mergeStringId = sharedStringCounter });
            if (_localSettings.MergeUpdateMultipleFromSingleList) return;
            int before = numberOfSubstitutions;
            replaceInParagraph(si, area, parms);
            if (numberOfSubstitutions != before && (_AreThereAnyTextFormatsToFind || _AreThereAnyTextFormatsToReplace))
            {
                _excelStringsToBeInserted.Add(new ExcelsharedStringsToBeInerted(withoutNamespaceDeclarations(si), sharedStringCounter, withoutNamespaceDeclarations(original), "", ""));
                si.ReplaceWith(original);
            }
        }

        private static string withoutNamespaceDeclarations(XElement element)
        {
            return System.Text.RegularExpressions.Regex.Replace(element.ToString(SaveOptions.DisableFormatting), @" xmlns(:\w+)?=""[^""]*""", "")
                .Replace("temporaryspaceattribute=\"preserve\"", "xml:space=\"preserve\"");
        }

        /// <summary>
        /// The text nodes that the retrieve pass numbered (those of the body or of the hyperlink
        /// runs), with their trace index, in document order.
        /// </summary>
        private List<KeyValuePair<XElement, int>> numberedTextNodes(XElement element, bool hyperlinks)
        {
            string runName = getLocalRunName(element.ToString());
            List<KeyValuePair<XElement, int>> nodes = new List<KeyValuePair<XElement, int>>();
            foreach (XElement t in element.Descendants().Where(p => p.Name.LocalName == "t" || (p.Name.LocalName == "instrText" && _localSettings.MergeFields)))
            {
                XElement run = t.AncestorsAndSelf().FirstOrDefault(p => p.Name.LocalName == runName);
                int index;
                if (run != null && isMyParentaHyperlink(run) == hyperlinks && int.TryParse(t.Value, out index) && index >= 0 && index < listOfXmlTrace.Count)
                {
                    nodes.Add(new KeyValuePair<XElement, int>(t, index));
                }
            }
            return nodes;
        }

        /// <summary>
        /// "{{/n}}" in replaced text becomes a line break of the document's kind.
        /// </summary>
        private void replaceLineBreakMarkers(XElement paragraph)
        {
            if (_isThisExcel) return;
            foreach (XElement t in paragraph.Descendants().Where(p => p.Name.LocalName == "t" && p.Value.Contains(carriageReturnStringPattern)).ToList())
            {
                XElement run = t.Parent;
                string[] lines = t.Value.Split(new[] { carriageReturnStringPattern }, StringSplitOptions.None);
                List<XElement> pieces = new List<XElement>();
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        if (_isThisWord || _isThisPdf || _isThisRtf)
                        {
                            XElement breakRun = new XElement(run);
                            breakRun.Elements().Where(p => p.Name.LocalName != "rPr").Remove();
                            breakRun.Add(new XElement(run.Name.Namespace + "br"));
                            pieces.Add(breakRun);
                        }
                        else
                        {
                            pieces.Add(new XElement(run.Name.Namespace + "br", run.Elements().Where(p => p.Name.LocalName == "rPr").Select(p => new XElement(p))));
                        }
                    }
                    XElement piece = new XElement(run);
                    piece.Elements().Single(p => p.Name.LocalName == t.Name.LocalName).Value = lines[i];
                    pieces.Add(piece);
                }
                run.ReplaceWith(pieces);
            }
        }

        /// <summary>
        /// Splits each run whose trace entry has format changes into pieces of equal formatting,
        /// and adds or removes the formats in the pieces' run properties.
        /// </summary>
        private void applyTraceFormatting(List<KeyValuePair<XElement, int>> textNodes)
        {
            foreach (KeyValuePair<XElement, int> node in textNodes)
            {
                UpdateXMLtrace trace = listOfXmlTrace[node.Value];
                if (trace.formatToUpdate.Count == 0 || string.IsNullOrEmpty(trace.value) || node.Key.Parent == null) continue;
                string[] changes = new string[trace.value.Length];
                List<Format>[] adds = new List<Format>[trace.value.Length];
                List<Format>[] removes = new List<Format>[trace.value.Length];
                for (int i = 0; i < trace.value.Length; i++)
                {
                    adds[i] = new List<Format>();
                    removes[i] = new List<Format>();
                    foreach (UpdateXMLtraceFormatting f in trace.formatToUpdate)
                    {
                        int start = new[] { f.italicsStart, f.boldStart, f.underlineStart, f.strikeStart, f.fontColorStart, f.HighlightColorStart, f.VerticalAlignSubscriptStart }.Where(p => p >= 0).DefaultIfEmpty(-1).Min();
                        int end = new[] { f.italicsEnd, f.boldEnd, f.underlineEnd, f.strikeEnd, f.fontColorEnd, f.HighlightColorEnd, f.VerticalAlignSubscriptEnd }.Max();
                        if (start < 0 || i < start || i > end) continue;
                        adds[i].AddRange(f.AddFormat);
                        removes[i].AddRange(f.RemoveFormat);
                    }
                    changes[i] = string.Join(",", adds[i].Select(p => "+" + p.format + p.formatValue).Concat(removes[i].Select(p => "-" + p.format)));
                }
                XElement t = node.Key;
                bool plainSharedString = _isThisExcel && t.Parent.Name.LocalName == "si";
                XElement run = plainSharedString ? new XElement(t.Parent.Name.Namespace + "r", new XElement(t)) : t.Parent;
                List<XElement> pieces = new List<XElement>();
                for (int start = 0; start < trace.value.Length;)
                {
                    int end = start;
                    while (end + 1 < trace.value.Length && changes[end + 1] == changes[start]) end++;
                    XElement piece = new XElement(run);
                    XElement text = piece.Elements().First(p => p.Name.LocalName == t.Name.LocalName);
                    text.Value = trace.value.Substring(start, end - start + 1);
                    if (text.Value.StartsWith(" ") || text.Value.EndsWith(" ")) text.SetAttributeValue(XNamespace.Xml + "space", "preserve");
                    if (changes[start].Length > 0) setRunFormats(piece, adds[start], removes[start]);
                    pieces.Add(piece);
                    start = end + 1;
                }
                if (plainSharedString) t.ReplaceWith(pieces);
                else run.ReplaceWith(pieces);
            }
        }

        private void setRunFormats(XElement run, List<Format> adds, List<Format> removes)
        {
            XNamespace ns = run.Name.Namespace;
            bool drawingRun = ns.NamespaceName.Contains("drawingml");
            XElement rPr = run.Elements().FirstOrDefault(p => p.Name.LocalName == "rPr");
            if (rPr == null)
            {
                rPr = new XElement(ns + "rPr");
                run.AddFirst(rPr);
            }
            foreach (Format f in removes)
            {
                if (drawingRun)
                {
                    switch (f.format)
                    {
                        case "b": rPr.SetAttributeValue("b", "0"); break;
                        case "i": rPr.SetAttributeValue("i", "0"); break;
                        case "u": rPr.SetAttributeValue("u", "none"); break;
                        case "s": rPr.SetAttributeValue("strike", "noStrike"); break;
                        case "v": rPr.SetAttributeValue("baseline", null); break;
                        case "c": rPr.Elements(ns + "solidFill").Remove(); break;
                        case "h": rPr.Elements(ns + "highlight").Remove(); break;
                    }
                }
                else
                {
                    rPr.Elements().Where(p => p.Name.LocalName == formatElementName(f.format)).Remove();
                }
            }
            foreach (Format f in adds)
            {
                if (drawingRun)
                {
                    switch (f.format)
                    {
                        case "b": rPr.SetAttributeValue("b", "1"); break;
                        case "i": rPr.SetAttributeValue("i", "1"); break;
                        case "u": rPr.SetAttributeValue("u", "sng"); break;
                        case "s": rPr.SetAttributeValue("strike", "sngStrike"); break;
                        case "v": rPr.SetAttributeValue("baseline", "30000"); break;
                        case "c":
                            rPr.Elements(ns + "solidFill").Remove();
                            XElement line = rPr.Element(ns + "ln");
                            XElement fill = new XElement(ns + "solidFill", new XElement(ns + "srgbClr", new XAttribute("val", f.formatValue6chars)));
                            if (line != null) line.AddAfterSelf(fill); else rPr.AddFirst(fill);
                            break;
                        case "h":
                            rPr.Elements(ns + "highlight").Remove();
                            XElement highlight = new XElement(ns + "highlight", new XElement(ns + "srgbClr", new XAttribute("val", f.formatValue6chars)));
                            XElement after = rPr.Elements().LastOrDefault(p => p.Name.LocalName == "ln" || p.Name.LocalName.EndsWith("Fill") || p.Name.LocalName == "effectLst");
                            if (after != null) after.AddAfterSelf(highlight); else rPr.AddFirst(highlight);
                            break;
                    }
                }
                else
                {
                    string name = formatElementName(f.format);
                    rPr.Elements().Where(p => p.Name.LocalName == name).Remove();
                    XElement element = new XElement(ns + name);
                    XName val = _isThisExcel ? (XName)"val" : ns + "val";
                    switch (f.format)
                    {
                        case "u": element.SetAttributeValue(val, _isThisExcel ? "single" : "single"); break;
                        case "c":
                            if (_isThisExcel) element.SetAttributeValue("rgb", f.formatValue8chars);
                            else element.SetAttributeValue(val, f.formatValue6chars);
                            break;
                        case "h": element.SetAttributeValue(val, f.formatValue); break;
                        case "v": element.SetAttributeValue(val, "superscript"); break;
                    }
                    if (_isThisExcel)
                    {
                        rPr.Add(element);
                    }
                    else
                    {
                        int order = Array.IndexOf(wordRunPropertyOrder, name);
                        XElement next = rPr.Elements().FirstOrDefault(p => Array.IndexOf(wordRunPropertyOrder, p.Name.LocalName) > order);
                        if (next != null) next.AddBeforeSelf(element); else rPr.Add(element);
                    }
                }
            }
        }

        private static string formatElementName(string format)
        {
            switch (format)
            {
                case "b": return "b";
                case "i": return "i";
                case "u": return "u";
                case "s": return "strike";
                case "c": return "color";
                case "h": return "highlight";
                default: return "vertAlign";
            }
        }

        /// <summary>
        /// The element's content as written in the part: without the wrapping root and the
        /// namespace declarations it lent.
        /// </summary>
        private string withoutWrapper(XElement root)
        {
            string all = root.ToString(SaveOptions.DisableFormatting).Replace("temporaryspaceattribute=\"preserve\"", "xml:space=\"preserve\"");
            if (!root.Nodes().Any()) return "";
            int start = all.IndexOf('>') + 1;
            int end = all.LastIndexOf("</", StringComparison.Ordinal);
            return all.Substring(start, end - start);
        }

        /// <summary>
        /// The run element that holds a paragraph's text: "si" for an Excel shared string without
        /// DrawingML runs, otherwise "r". It must match updateRunsByUsingXmlTrace2.
        /// </summary>
        private string getLocalRunName(string elementXml)
        {
            return (_isThisExcel && !elementXml.Contains("a:r")) ? "si" : "r";
        }

        /// <summary>
        /// True when the tag (or the element's whole markup) is one of the elements that hold an
        /// image.
        /// </summary>
        private bool weHaveAnImage(string xml)
        {
            if (string.IsNullOrEmpty(xml) || xml.Length < 2 || xml[0] != '<') return false;
            int end = xml.IndexOfAny(new[] { ' ', '>', '/', '\t', '\r', '\n' }, 1);
            string name = end < 0 ? xml.Substring(1) : xml.Substring(1, end - 1);
            return imageElementNames.Contains(name);
        }

        /// <summary>
        /// Searches and replaces the DrawingML and Word paragraphs inside an element that was
        /// read whole (a picture or text box).
        /// </summary>
        private string processTextBlock(string xml, string vmlTextBoxXmlParagraphs, string vmlTextBoxInnerXmlText, XElement visioText)
        {
            try
            {
                XElement root = XElement.Parse(string.Format("{0}{1}{2}", vmlTextBoxXmlParagraphs, xml, vmlTextBoxInnerXmlText), LoadOptions.PreserveWhitespace);
                foreach (XElement paragraph in root.Descendants().Where(p => p.Name.LocalName == "p" && !p.Ancestors().Any(a => a.Name.LocalName == "p")).ToList())
                {
                    replaceInParagraph(paragraph, "body", _multipleParameters);
                }
                listOfXmlTrace = new List<UpdateXMLtrace>();
                return withoutWrapper(root);
            }
            catch (Exception e)
            {
                writeError(string.Format("Could not process a text box: {0}", e.Message), "");
                return xml;
            }
        }

        /// <summary>
        /// The markup that takes the place of a picture replaced with text: a run in Word, a text
        /// box shape in PowerPoint and Excel.
        /// </summary>
        private string getOfficeTextRunImageReplaceWithText(string text, string font, string fontSize, int imageCounter, string offsetX, string offsetY, string extentX, string extentY,
            bool hasDrawingNamespace, bool hasWordNamespace)
        {
            bool withFont = !string.IsNullOrEmpty(font);
            double points;
            bool withSize = double.TryParse(fontSize, NumberStyles.Float, CultureInfo.InvariantCulture, out points) && points > 0;
            string template;
            if (_isThisPowerPoint)
                template = withFont && withSize ? Resources.PPTextRunWithAll : withFont ? Resources.PPTextRunWithFont : withSize ? Resources.PPTextRunWithFontSize : Resources.PPTextRun;
            else if (_isThisExcel)
                template = withFont && withSize ? Resources.ExcelTextRunWithAll : withFont ? Resources.ExcelTextRunWithFont : withSize ? Resources.ExcelTextRunWithFontSize : Resources.ExcelTextRun;
            else if (hasWordNamespace || !hasDrawingNamespace)
                template = withFont && withSize ? Resources.WordTextRunWithAll : withFont ? Resources.WordTextRunWithFont : withSize ? Resources.WordTextRunWithFontSize : Resources.WordTextRun;
            else
                template = withFont && withSize ? Resources.WordTextRunWithAlla : withFont ? Resources.WordTextRunWithFonta : withSize ? Resources.WordTextRunWithFontSizea : Resources.WordTextRuna;
            // Word sizes are in half points, DrawingML sizes in hundredths of a point.
            string size = (_isThisWord || _isThisPdf || _isThisRtf) && (hasWordNamespace || !hasDrawingNamespace) ? ((int)Math.Round(points * 2)).ToString() : ((int)Math.Round(points * 100)).ToString();
            return template.Replace("[TEXT]", replaceXmlInvalidCharacters(text ?? "", true)).Replace("[FONT]", replaceXmlInvalidCharacters(font ?? "", true)).Replace("[SIZE]", size)
                .Replace("[ID]", imageCounter.ToString()).Replace("[X]", offsetX).Replace("[Y]", offsetY).Replace("[CX]", extentX).Replace("[CY]", extentY);
        }

        /// <summary>
        /// The element's markup without indentation or line breaks.
        /// </summary>
        private string getXElementWithoutNewLine(XElement element)
        {
            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Replaces the quoted value "oldValue" (the last one in the tag text) with "newValue". The
        /// tag text is escaped markup, so both values are escaped first.
        /// </summary>
        private string replaceWithQuotes(string xml, string oldValue, string newValue)
        {
            string quotedOld = string.Format("\"{0}\"", replaceXmlInvalidCharacters(oldValue, true));
            int position = xml.LastIndexOf(quotedOld, StringComparison.Ordinal);
            if (position < 0) return xml;
            return xml.Remove(position, quotedOld.Length).Insert(position, string.Format("\"{0}\"", replaceXmlInvalidCharacters(newValue, true)));
        }

        /// <summary>
        /// Makes text safe to write as XML: characters XML does not allow are dropped and &lt;,
        /// &gt; and &amp; are escaped. With escapeAll quotes are escaped too and every &amp; is
        /// escaped; without it an &amp; that already starts an entity is kept.
        /// </summary>
        private string replaceXmlInvalidCharacters(string value, bool escapeAll)
        {
            if (string.IsNullOrEmpty(value)) return value;
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (char.IsHighSurrogate(c) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]))
                {
                    sb.Append(c).Append(value[++i]);
                    continue;
                }
                if (!XmlConvert.IsXmlChar(c)) continue;
                switch (c)
                {
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append(escapeAll ? "&quot;" : "\""); break;
                    case '&':
                        sb.Append(!escapeAll && startsEntity(value, i) ? "&" : "&amp;");
                        break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private static bool startsEntity(string value, int position)
        {
            int end = value.IndexOf(';', position);
            if (end < 0 || end - position > 10) return false;
            string name = value.Substring(position + 1, end - position - 1);
            return name.Length > 0 && (name[0] == '#' || name.All(char.IsLetter));
        }

        private static string unescapeXml(string value)
        {
            return value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// The new text of a property element (a core or extended property, or a custom property
        /// by name): the changes of its catalogue rows applied to the current value. An empty or
        /// ".*" find sets the value. Returns the escaped value, the current one when nothing
        /// applies.
        /// </summary>
        private string UpdateDocumentPropertiesValue(string currentValue, string elementName, string entryName, string entryFullName)
        {
            string value = unescapeXml(currentValue ?? "");
            bool changed = false;
            foreach (xmlBySchemaCategory xmlSchema in _documentPropertyChangesXref.Where(p => p.element != null && p.xmlPartName != null && string.IsNullOrEmpty(p.Attribute)
                && string.Compare(p.element, elementName, true, CultureInfo.InvariantCulture) == 0
                && (entryName.EndsWith(p.xmlPartName, StringComparison.OrdinalIgnoreCase) || entryFullName.EndsWith(p.xmlPartName, StringComparison.OrdinalIgnoreCase))))
            {
                foreach (parameters p in _documentPropertyChanges.Where(d => d.XmlSchemaId == xmlSchema.Id))
                {
                    string newValue = applyPropertyChange(value, p, true, false);
                    if (newValue != value)
                    {
                        value = newValue;
                        changed = true;
                    }
                }
            }
            return changed ? replaceXmlInvalidCharacters(value, true) : currentValue;
        }

        /// <summary>
        /// The new value of an attribute that the catalogue row xmlSchemaId points at: the
        /// changes (document properties, connection strings, or fonts of the current style)
        /// applied to it. Font sizes are compared in points; "01" values are made 0 or 1.
        /// Returns the escaped value.
        /// </summary>
        private string UpdateDocumentPropertiesAttributesForElementByAttribute(string attributeName, string attributeValue, int xmlSchemaId, List<parameters> changes,
            bool documentProperty, bool connectionString, string schemaType, string currentStyleId)
        {
            string value = attributeValue ?? "";
            int fontSize;
            double factor = 0;
            bool isFontSize = Util.isFontSizeType(schemaType) && int.TryParse(value, out fontSize);
            if (isFontSize)
            {
                factor = schemaType == "04" ? 200 : schemaType == "05" ? 100 : 2;
                value = LorsaNexUtil.FormatIntegerFontSize(int.Parse(value), schemaType);
            }
            bool fontChange = !documentProperty && !connectionString;
            foreach (parameters p in changes.Where(d => (d.XmlSchemaId == xmlSchemaId || (documentProperty && d.XmlSchemaId == 0))
                && (!fontChange || d.ContainerElement == currentStyleId)))
            {
                value = applyPropertyChange(value, p, documentProperty, connectionString);
            }
            double points;
            if (isFontSize && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out points))
            {
                value = ((int)Math.Round(points * factor)).ToString();
            }
            if (schemaType == "01") value = Util.get0or1fromvalue(value, attributeValue);
            return replaceXmlInvalidCharacters(value, true);
        }

        /// <summary>
        /// One property change: an empty or ".*" find sets the value, a whole-value find replaces
        /// only an equal value, and any other find is a search and replace in the value. Each
        /// change counts as a document property, connection string or (fonts) substitution.
        /// </summary>
        private string applyPropertyChange(string value, parameters p, bool documentProperty, bool connectionString)
        {
            if (string.IsNullOrEmpty(p.TextToFind) || p.TextToFind.Trim() == ".*")
            {
                if (p.TextToReplace == null || p.TextToReplace == value) return value;
                if (documentProperty) documentPropertyChanges++;
                else if (connectionString) connectionStringChanges++;
                else numberOfSubstitutions++;
                return _localSettings.UseConstants ? CalculateVariablesAndConstants(p.TextToReplace) : p.TextToReplace;
            }
            if (p.entireCellMustMatch && documentProperty)
            {
                bool valueChanged = false;
                return checkEntireValue(value, p.TextToFind, p.caseInsensitive, p.TextToReplace, ref valueChanged, false, documentProperty, p.FollowCase);
            }
            return applyRegExToText(value, p, false, documentProperty, connectionString, false);
        }
    }
}

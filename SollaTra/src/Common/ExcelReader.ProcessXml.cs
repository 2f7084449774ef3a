using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using LorsaNex;
using SollaTra;
using SollaTra.Properties;

namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        /// <summary>
        /// Entry names are matched in two ways: EntryName by equality or suffix (custom.xml,
        /// core.xml, xmlPartName), EntryFullName by substring (styles, theme, sheet, custom), so
        /// callers must pass the short name and the full path consistently.
        /// </summary>
        private void processXml(Stream fromEntry, StreamWriter xmlWriter, string EntryName
          , string EntryFullName)
        {

            // Scratch target for int.TryParse of fontId and xfId values in the styles part; it is
            // shared by several branches, so its value only means something right after a
            // successful parse.
            int tempFontId;
            // Index read from a shared-string cell's v text, used to find either a merge entry or
            // a string queued for insertion at that position.
            int sharedStringId = 0;
            // Style index from the current cell's s attribute, compared with excelXfId of the
            // fonts in listOfExcelFormats; it becomes -1 when s does not parse or once a
            // shared-string value has been handled, and -2 at every </c>, so a later cell without
            // s does not pick up an earlier cell's style.
            int currentExcelFormatIdinSheet = 0;

            // Set once an element declares xmlns:a or xmlns:w; both flags go to the image-to-text
            // builder, and the Word one decides whether a replaced image is wrapped in w:p or a:p.
            bool hasDrawingNamespace = false;
            bool hasWordNamespace = false;
            // Theme entries get the theme font replacements below and keep their image markup when
            // an image is otherwise turned into text.
            bool isThemeEntry = EntryFullName.ToLower().Contains("theme");
            // calcChain parts also contain c elements; this flag keeps them from receiving the s
            // attribute that is added to worksheet cells when a global font is set.
            bool excelCalcChainEntry = EntryName.ToLower().Contains("calcchain");
            string elementText = "";
            // Stored with each shared string queued for insertion, next to the cell reference, so
            // the string can be tied back to its sheet.
            string SheetNumberString = "";
            XmlNodeType nodeType = XmlNodeType.Attribute;
            string nodeName = "";
            string cellReference = "";
            bool nodeIsEmpty = false;
            string nodeValue = "";
            // These three flags are true between the start and end of cellXfs, cellStyles and
            // cellStyleXfs in the styles part, so that xf and cellStyle attributes are sorted into
            // the right list.
            bool styleCellXfs = false;
            bool styleCellStyles = false;
            bool styleCellStylesXfs = false;
            // numPicBulletId values of Word picture bullets whose image was removed; a later
            // w:lvlPicBulletId pointing at one of them is dropped from the output.
            List<string> removedPictureBulletIds = new List<string>();
            // Entry name used to match an image relationship; for an Excel sheet whose image is
            // found by its own id attribute it becomes ExcelDrawingIdsToRemoveEntryName instead.
            string tempEntryName = "";
            // Names of the attributes already written on the current element, cleared per element;
            // checked before a connection attribute or a core-properties namespace is appended so
            // that none is written twice.
            List<string> elementAttributeNames = new List<string>();
            // Set when the current element holds a document property to change; the next text
            // node, the element's empty form or its end tag then takes the value from
            // UpdateDocumentPropertiesValue, and whitespace is dropped meanwhile.
            bool thisIsMetaData = false;
            // customPropertyFound and customPropertyName remember a custom.xml property whose name
            // attribute matches a change, so that its following vt: value text is replaced.
            bool customPropertyFound = false;
            string customPropertyName = "";
            // Highest pid attribute seen in custom.xml; properties added at the container's end
            // take the next numbers. Example: pids 2, 3 and 5 make the next added property 6, then
            // 7.
            int numberPidForCustom = 0;
            int tempPidForCustom = 0;
            // True inside an Excel f or calculatedColumnFormula element; formula text is then
            // escaped with the formula flag and keeps its newlines as they are.
            bool excelIsFormula = false;
            // While skippingElement is true, start tags, text and whitespace are not written, and
            // end tags are ignored until one named skippedElementName arrives.
            bool skippingElement = false;
            string skippedElementName = "";
            string styleXml = "";
            // Markup for the node being handled, built as a string: the start tag, then each
            // attribute, then the close, or a whole element read with ReadOuterXml.
            string thisXml = "";
            // Part kind taken from the root element name (body, hdr, ftr, footnotes, endnotes) and
            // passed to the replacement helpers and to the paragraph helper.
            string documentPart = "";
            // Run kind passed by reference to the paragraph helper; set to "hyperlink" by
            // hyperlink elements and to "ftr" or "hdr" by a PowerPoint type attribute.
            string runType = "";
            // Name of the most recent start element; attribute and text handling rely on it
            // because reader.Name then names the attribute or is empty.
            string lastElement = "";
            // True when the current cell's t attribute is "s" or "str"; reset at every c start so
            // each cell decides for itself how its v text is treated.
            bool isSharedStringCell = false;
            // Either "/>" or ">", appended after the attributes so an empty element stays
            // self-closing in the output.
            string elementClose = "";
            // Holds the markup of the open paragraphs; everything goes here instead of to the
            // writer while currentParagraphcount is above zero, and it is passed by reference to
            // the paragraph helper.
            string bodyOfPgraph = "";
            // True between w:del and its end; an image turned into text there gets w:delText
            // instead of w:t so it stays deleted text.
            bool IsTrackedChange = false;
            // findFontHeadingMajor and findFontHeading are true inside a:majorFont and a:minorFont
            // until the first a:latin typeface there has been replaced or the element ends.
            bool findFontHeadingMajor = false;
            bool findFontHeading = false;
            // Makes writeExcelOverrideCols run at most once per entry, and not at all when the
            // sheet already has a cols element before sheetData.
            bool excelOverrideColsWritten = false;
            // True inside an Excel font element while a global font setting is active; name,
            // scheme and sz values seen there are collected for the font appended at </fonts>.
            bool readingExcelFont = false;
            // True inside w:docDefaults; only there are w:sz, w:szCs and w:rFonts values replaced
            // with the global font settings.
            bool findDocDefaults = false;
            // szFound and szCsFound record whether docDefaults held w:sz and w:szCs; the missing
            // ones are added from resource templates when its w:rPr ends.
            bool szFound = false;
            bool szCsFound = false;
            // True when the current c element already has an s attribute; only cells without one
            // get the appended global-font style.
            bool cellStyleAttributeFound = false;
            bool documentPartFound = false;
            // An empty w:p or a:p does not open a paragraph buffer, since it has no end tag that
            // could close it.
            bool currentElementIsEmpty = false;
            // True until the root element has been read; the root sets documentPart and becomes
            // the wrapper used for paragraph parsing.
            bool firstElement = true;
            string valueToAdd = "";
            // Start and end tags of a wrapper root placed around paragraph or shape markup so it
            // can be parsed with its namespace prefixes; set per docType below and replaced by the
            // entry's real root once that is read.
            string vmlTextBoxXmlParagraphs = "<xhdr:wsDr xmlns:xhdr=\"http://x.x\" xmlns:a=\"http://x.x\">";
            string vmlTextBoxInnerXmlText = "</xhdr:wsDr>";
            // Rises by one for each matched image and is passed to the text-run builder, so each
            // image turned into text in this entry gets a different number.
            int imageCounter = 500000;
            // Offset and extent read from the image's off and ext elements; they position the text
            // that replaces an image in PowerPoint and Excel.
            string imageOffsetX = "";
            string imageOffsetY = "";
            string imageExtentX = "";
            string imageExtentY = "";
            // True between an Excel font start and its end in the styles part; the font's b, i, u,
            // strike and rgb values and its written markup are stored on _currentFont meanwhile.
            bool excelFontFound = false;
            // Value of the latest w:styleId; font changes use it, falling back to
            // Util.setDefaultStyleName when none has been seen.
            string currentStyleId = "";
            // Last path segment of the first namespace URI met in the entry, used to match
            // metadata elements to their schema.
            string thisSchema = "";
            // numFmtId of the xf the current cell's s attribute points to, or -1 when s does not
            // parse or points past listOfnumFmtIds; it holds until the next s attribute.
            int currentNumFmtId = 0;
            int cellStyleIndex = 0;

            // Example: an Excel entry "xl/worksheets/sheet3.xml" gives "3", the first run of
            // digits in the path.
            if (_isThisExcel && EntryFullName.Contains("sheet"))
            {
                SheetNumberString = Regex.Match(EntryFullName, @"\d+").Value;
            }

            // Picks the default wrapper tags by document type; any other type keeps the values set
            // at the declarations.
            switch (_docType.Trim().ToLower())
            {
                case "xlsx":
                    vmlTextBoxXmlParagraphs = "<xhdr:wsDr xmlns:xhdr=\"http://x.x\" xmlns:a=\"http://x.x\">";
                    vmlTextBoxInnerXmlText = "</xhdr:wsDr>";
                    break;
                case "pptx":
                    vmlTextBoxXmlParagraphs = "<p:sld xmlns:a=\"http://x.x\" xmlns:r=\"http://x.x\" xmlns:p=\"http://x.x\">";
                    vmlTextBoxInnerXmlText = "</p:sld>";
                    break;
                case "docx":
                    vmlTextBoxXmlParagraphs = "<p:sld xmlns:a=\"http://x.x\" xmlns:r=\"http://x.x\" xmlns:p=\"http://x.x\">";
                    vmlTextBoxInnerXmlText = "</p:sld>";
                    break;

            }
            // Number of paragraphs collected in the current batch; while above zero all output
            // goes to bodyOfPgraph.
            int currentParagraphcount = 0;
            // Nesting depth of open a:p and w:p elements; a batch is only flushed at the top of
            // the loop once this is back at zero.
            int levelOfparagraphCount = 0;
            // Parsed Visio shape text, also handed to processTextBlock when image markup contains
            // a:t.
            XElement visioText = null;
            // Lower-cased names of elements met inside the current property container; properties
            // not found there are added when the container ends.
            List<string> XmlElementCollection = new List<string>();
            // Name of the container element currently open for a property change, or empty;
            // attribute changes with a ContainerProperty only match inside it.
            string LastContainerElement = "";

            // The reader pulls one node at a time, so memory stays bounded except where whole
            // elements are read with ReadOuterXml.
            using (XmlReader reader = XmlReader.Create(fromEntry))
            {
                while (reader.Read())
                {
                    // thisSchema is only worked out when document property changes exist, and only
                    // once per entry, from the first node with a namespace.
                    if (_documentPropertyChanges.Any() && string.IsNullOrEmpty(thisSchema) && !string.IsNullOrEmpty(reader.NamespaceURI))  // if we're dealing with the document properties
                    {

                        // Example: a namespace URI ending in "/props" gives "props"; a URI without
                        // a slash is kept whole.
                        if (!string.IsNullOrEmpty(reader.NamespaceURI) && string.IsNullOrEmpty(thisSchema))
                        {
                            thisSchema = reader.NamespaceURI;
                            if (thisSchema.Contains("/")) thisSchema = thisSchema.Substring(thisSchema.LastIndexOf(@"/") + 1);
                        }

                    }

                    // Flush rule: once every paragraph is closed, a batch is handed over when the
                    // next node is anything but another w:p or a:p, or when the batch already
                    // holds NumberOfParagraphs. Bookmarks and whitespace between paragraphs never
                    // end a batch. Example with NumberOfParagraphs 3: three w:p in a row build a
                    // batch of 3, and the node after the third is handled only after the flush,
                    // even if it is a fourth w:p.
                    if (levelOfparagraphCount == 0 && currentParagraphcount > 0
                        && ((reader.Name != "a:p" && reader.Name != "w:p") || currentParagraphcount >= _localSettings.NumberOfParagraphs)
                        && reader.Name != "w:bookmarkStart" && reader.Name != "w:bookmarkEnd"
                        && reader.NodeType != XmlNodeType.Whitespace && reader.NodeType != XmlNodeType.SignificantWhitespace)
                    {
                        // The count is set to 1 before the call, whatever the batch size; the
                        // helper gets it, the buffer and runType by reference, so what they hold
                        // afterwards decides whether the node now being read is buffered or
                        // written.
                        currentParagraphcount = 1;
                        processParagraphWordPowerPoint_ExcelDrawingTextBoxesWithParagraphs2(reader, xmlWriter, ref currentParagraphcount, ref bodyOfPgraph, ref runType, vmlTextBoxXmlParagraphs, vmlTextBoxInnerXmlText, false, documentPart, EntryName, EntryFullName, _multipleParameters);
                    }

                    // The do-while re-runs the switch on the node that ReadOuterXml or
                    // ReadInnerXml left the reader on; calling Read instead would skip that node.
                    bool dispatchAgain;
                    do
                    {
                        dispatchAgain = false;
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // Excel-only bookkeeping for the styles part runs for every
                                    // element before any removal check, so it still sees elements
                                    // that are later dropped.
                                    if (_isThisExcel)
                                    {

                                        // Inside an Excel font, b, i, u and strike children set
                                        // the matching flags on the font being collected.
                                        if (excelFontFound)
                                        {
                                            switch (reader.Name)
                                            {
                                                case "b":
                                                    _currentFont.Bold = true;
                                                    break;
                                                case "i":
                                                    _currentFont.Italics = true;
                                                    break;
                                                case "u":
                                                    _currentFont.Underlined = true;
                                                    break;
                                                case "strike":
                                                    _currentFont.Strike = true;
                                                    break;
                                            }

                                        }

                                        // Each font in the styles part gets a TextFormatting whose
                                        // id is its position in listOfExcelFormats, matching the
                                        // zero-based fontId used by xf entries.
                                        if (!excelFontFound && reader.Name == "font" && EntryFullName.ToLower().Contains("styles"))
                                        {
                                            _currentFont = new TextFormatting();
                                            _currentFont.id = listOfExcelFormats.Count();
                                            listOfExcelFormats.Add(_currentFont);
                                            excelFontFound = true;
                                        }

                                        // These flags route xf and cellStyle attributes in the
                                        // attribute loop; they are cleared at the matching end
                                        // tags.
                                        if (reader.Name == "cellXfs") styleCellXfs = true;
                                        if (reader.Name == "cellStyleXfs")
                                        {
                                            styleCellStylesXfs = true;
                                        }

                                        if (reader.Name == "cellStyles")
                                        {
                                            styleCellStyles = true;
                                        }
                                    }

                                    // Header and footer references are dropped by leaving the
                                    // switch before anything is written; each one counts as a
                                    // substitution.
                                    if ((_isThisWord || _isThisPdf) && (_localSettings.RemoveFooter || _localSettings.RemoveHeader))
                                    {
                                        if (_localSettings.RemoveHeader && reader.Name == "w:headerReference")
                                        {
                                            numberOfSubstitutions++;
                                            break;
                                        }
                                        if (_localSettings.RemoveFooter && reader.Name == "w:footerReference")
                                        {
                                            numberOfSubstitutions++;
                                            break;
                                        }
                                    }

                                    // The Excel hyperlinks list and PowerPoint a:hlinkClick are
                                    // dropped with all their content, leaving the linked text
                                    // itself in place. ReadInnerXml moves past the element, so the
                                    // next node is dispatched again; an empty element is simply
                                    // not written.
                                    if ((_isThisExcel || _isThisPowerPoint) && (reader.Name == "hyperlinks" || reader.Name == "a:hlinkClick") && _localSettings.RemoveHyperlinkLeaveText)
                                    {
                                        numberOfSubstitutions++;
                                        if (!reader.IsEmptyElement)
                                        {
                                            reader.ReadInnerXml();
                                            dispatchAgain = true;
                                        }
                                        break;
                                    }

                                    // w:highlight is dropped without writing it; a non-empty
                                    // a:highlight is read up to the first end element so its
                                    // children are not written either.
                                    if (_localSettings.RemoveHighlight && (reader.Name == "w:highlight" || reader.Name == "a:highlight"))
                                    {
                                        numberOfSubstitutions++;
                                        if (!reader.IsEmptyElement && reader.Name == "a:highlight")
                                        {
                                            while (reader.NodeType != XmlNodeType.EndElement)
                                            {
                                                reader.Read();
                                            }

                                        }
                                        break;

                                    }

                                    // Checks above this line still run on skipped content, so
                                    // removals inside a skipped element are still counted.
                                    if (skippingElement) break;

                                    // Once any image has been removed or turned into text,
                                    // PowerPoint p:timing is skipped whole, start tag through end
                                    // tag.
                                    if (_isThisPowerPoint && haveIremovedAnyImages && reader.Name == "p:timing")
                                    {
                                        skippingElement = true;
                                        skippedElementName = reader.Name;
                                        break;
                                    }

                                    // A new cell starts; whether it is a shared-string cell is
                                    // decided again from its t attribute.
                                    if (reader.Name.ToLower() == "c") isSharedStringCell = false;
                                    if (reader.Name.ToLower() == "w:del") IsTrackedChange = true;

                                    if (_isThisExcel && reader.Name == "calculatedColumnFormula")
                                    {
                                        excelIsFormula = true;
                                    }

                                    // Entering a container named by a property change starts a
                                    // fresh list of the elements found in it.
                                    if (_documentPropertyChangesXref.Any())
                                    {
                                        if (_documentPropertyChangesXref.Any(p => !string.IsNullOrEmpty(p.ContainerProperty) && p.ContainerProperty.ToLower() == reader.Name.ToLower() && EntryName.EndsWith(p.xmlPartName, true, null)))
                                        {
                                            XmlElementCollection = new List<string>();
                                            LastContainerElement = reader.Name;
                                        }
                                    }

                                    // The cross-reference and the change list are joined on schema
                                    // id; an element with no attribute in the match, in the schema
                                    // of this entry, is treated as metadata whose text is
                                    // replaced.
                                    if (_documentPropertyChanges.Any() && EntryName != "custom.xml")
                                    {

                                        var theseChanges = _documentPropertyChangesXref
                                                .Join(_documentPropertyChanges, d => (int?)d.Id, c => c.XmlSchemaId,
                                                (d, c) =>
                                                    new { c.XmlSchemaId, d.xmlPartName, d.Attribute, d.element, d.schema }
                                                );
                                        if (theseChanges.Any(p => p.element.ToLower() == reader.Name.ToLower() &&
                                                string.IsNullOrEmpty(p.Attribute) && p.schema == thisSchema))
                                        {
                                            thisIsMetaData = true;
                                            XmlElementCollection.Add(reader.Name.ToLower());
                                        }
                                    }

                                    // Visio shapes are handled whole: each Shape is read as one
                                    // string, edited as XElement, and written out before moving
                                    // on.
                                    if (_isThisVisio)
                                    {
                                        // Theme fonts are replaced by reading the whole
                                        // a:majorFont or a:minorFont and setting the latin
                                        // typeface through updatCellAttribute.
                                        if (isThemeEntry && (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor)))
                                        {
                                            if (reader.Name == "a:majorFont" && !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor))
                                            {
                                                thisXml = reader.ReadOuterXml();

                                                XElement visiofontElement = XElement.Parse(thisXml);
                                                updatCellAttribute(visiofontElement, "latin", "typeface", _localSettings.GlobalFontNameHeadingMajor);


                                                writemyxml(xmlWriter, visiofontElement.ToString().Trim());
                                                numberOfSubstitutions++;

                                                // ReadOuterXml has already moved the reader to the
                                                // next node, which is dispatched again.
                                                dispatchAgain = true;
                                                break;
                                            }
                                            if (reader.Name == "a:minorFont" && !string.IsNullOrEmpty(_localSettings.GlobalFontName))
                                            {
                                                thisXml = reader.ReadOuterXml();

                                                XElement visiofontElement = XElement.Parse(thisXml);
                                                updatCellAttribute(visiofontElement, "latin", "typeface", _localSettings.GlobalFontName);


                                                writemyxml(xmlWriter, visiofontElement.ToString().Trim());
                                                numberOfSubstitutions++;

                                                dispatchAgain = true;
                                                break;
                                            }

                                        }

                                        // The Shapes start tag is written bare, so any attributes
                                        // it carries are left out of the output.
                                        if (reader.Name == "Shapes")
                                        {
                                            writemyxml(xmlWriter, "<Shapes>");
                                            break;

                                        }
                                        if (reader.Name == "Shape")
                                        {

                                            // The whole shape is read here; later steps test this
                                            // string with Contains before parsing it, so shapes
                                            // without fonts, text, hyperlinks or foreign data are
                                            // written unchanged.
                                            thisXml = reader.ReadOuterXml();
                                            // A shape with a Font cell has it updated when a
                                            // heading font is set; the count returned is added to
                                            // numberOfSubstitutions and the edited XML replaces
                                            // thisXml.
                                            if (thisXml.Contains("\"Font\"") && !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor))
                                            {

                                                XElement visiofontSizeElement = XElement.Parse(thisXml);
                                                int updateCount1 = updatCellAttributeBasedOnAnotherAttributeVisioVN(visiofontSizeElement, "Cell", "N", "Font", "V", "0", 2);
                                                if (updateCount1 > 0)
                                                {
                                                    thisXml = visiofontSizeElement.ToString();
                                                    numberOfSubstitutions = numberOfSubstitutions + updateCount1;
                                                }

                                            }

                                            // Shape text is parsed inside the wrapper root so its
                                            // prefixes resolve; formatting is gathered and the
                                            // runs are flattened by
                                            // retrieveVisioRunsAndReplaceWithNumber2 into the text
                                            // the parameters work on.
                                            if (thisXml.Contains("<Text") && thisXml.Contains("/Text>"))
                                            {
                                                // numberOfSubstitutions is remembered so that the
                                                // shape is rebuilt only when the body parameters
                                                // changed the counter.
                                                int t = numberOfSubstitutions;
                                                listOfXmlTrace = new List<UpdateXMLtrace>();
                                                string outputSentence = "";
                                                string outputTemp = "";
                                                bodyOfPgraph = string.Format("{0}{1}{2}", vmlTextBoxXmlParagraphs, thisXml, vmlTextBoxInnerXmlText);
                                                using (StringReader sreader = new StringReader(bodyOfPgraph))
                                                {
                                                    // When loading or flattening throws, the error is
                                                    // ignored and outputTemp stays empty, so the
                                                    // parameters run on an empty string.
                                                    try
                                                    {
                                                        visioText = XElement.Load(sreader, LoadOptions.PreserveWhitespace);
                                                        List<TextFormatting> visioTypeFormattingList = getVisioTextFormatting(visioText, new List<TextFormatting>());
                                                        outputTemp = retrieveVisioRunsAndReplaceWithNumber2(thisXml, visioTypeFormattingList, out outputSentence);
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                                // Whole-word parameters go through
                                                // breakUpIntoWordsAndThenCompare, the others through
                                                // applyRegExToText.
                                                foreach (parameters p in _multipleParameters.Where(d => d.Body))
                                                {
                                                    if (p.wholeWordMustMatch)
                                                    {
                                                        outputTemp = breakUpIntoWordsAndThenCompare(outputTemp, p, false, false);

                                                    }
                                                    else
                                                    {
                                                        outputTemp = applyRegExToText(outputTemp, p, false, false, false, false);
                                                    }

                                                }


                                                if (t != numberOfSubstitutions)
                                                {
                                                    // The rebuild is based on outputSentence, the value
                                                    // returned through the out parameter, not on
                                                    // outputTemp.
                                                    thisXml = updateVisioRunsUsingXMLtrace(outputSentence);

                                                }

                                            }
                                            // Address and ExtraInfo are joined with "?" so one
                                            // pass of the hyperlink parameters covers both, then
                                            // split again. Example: "page.htm" and "x=1" become
                                            // "page.htm?x=1" for the replacements.
                                            if (thisXml.Contains("Hyperlink"))
                                            {
                                                XElement visiohyperlinkElement = XElement.Parse(thisXml);
                                                string hyperlinkDesc = getVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "Address", "V");
                                                string hyperLinkAddress = getVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "ExtraInfo", "V");
                                                if (!string.IsNullOrEmpty(hyperLinkAddress))
                                                {
                                                    hyperlinkDesc = string.Format("{0}?{1}", hyperlinkDesc, hyperLinkAddress);

                                                }

                                                int t = numberOfSubstitutions;
                                                foreach (parameters p in _multipleParameters.Where(d => d.hyperlinks))
                                                {

                                                    hyperlinkDesc = applyRegExToText(hyperlinkDesc, p, false, false, false, false);

                                                }
                                                if (t != numberOfSubstitutions)
                                                {
                                                    // The result is split at the first "?": the part
                                                    // after it becomes ExtraInfo and the part before it
                                                    // the Address. Example: "a.htm?" has length 6 and
                                                    // "?" at 5, so ExtraInfo becomes empty.
                                                    if (hyperlinkDesc.Contains("?"))
                                                    {
                                                        if (hyperlinkDesc.Length - 1 > hyperlinkDesc.IndexOf("?"))
                                                            hyperLinkAddress = hyperlinkDesc.Substring(hyperlinkDesc.IndexOf("?") + 1);
                                                        else
                                                            hyperLinkAddress = "";


                                                        hyperlinkDesc = hyperlinkDesc.Substring(0, hyperlinkDesc.IndexOf("?"));
                                                    }
                                                    else
                                                    {
                                                        hyperLinkAddress = "";

                                                    }

                                                    updateVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "Address", "V", hyperlinkDesc);
                                                    updateVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "ExtraInfo", "V", hyperLinkAddress);
                                                    // The element is rewritten without new lines and
                                                    // parsed again so the Description step below works
                                                    // on the updated cells.
                                                    thisXml = getXElementWithoutNewLine(visiohyperlinkElement);
                                                    visiohyperlinkElement = XElement.Parse(thisXml);
                                                }
                                                // The Description cell gets its own pass of the
                                                // hyperlink parameters and is written back only if
                                                // the counter moved.
                                                string hyperLinkDescription = getVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "Description", "V");
                                                t = numberOfSubstitutions;
                                                foreach (parameters p in _multipleParameters.Where(d => d.hyperlinks))
                                                {
                                                    hyperLinkDescription = applyRegExToText(hyperLinkDescription, p, false, false, false, false);

                                                }
                                                if (t != numberOfSubstitutions)
                                                {
                                                    updateVisioCellAttributeStringByCellName(visiohyperlinkElement, "Hyperlink", "Description", "V", hyperLinkDescription);
                                                    thisXml = getXElementWithoutNewLine(visiohyperlinkElement);
                                                }


                                            }
                                            // A foreign-data shape is linked to an image through
                                            // its Rel id; only images marked changed, changedText
                                            // or RemoveImage are looked up.
                                            if (thisXml.Contains("Type=\"Foreign\"") && Util.Images.Count > 0)
                                            {

                                                XElement elements = XElement.Parse(thisXml);
                                                string imageId = getAttributeValueFromDescendants(elements, "Rel", "id");

                                                ImageRelatioshipXref irxf = Util.RelationXrefs.FirstOrDefault(p => p.ImageSource == _inputFile.path && p.OfficeId == imageId
                                                    && p.EntryName.Contains(EntryName));
                                                if (irxf != null)
                                                {
                                                    ImageClass thisImage = Util.Images.FirstOrDefault(p => p.ImageUniqueId == irxf.ImageUniqueId && (p.changed || p.changedText || p.RemoveImage));
                                                    if (thisImage != null)
                                                    {
                                                        // A removed image drops the whole shape: it has been
                                                        // read already and is not written.
                                                        if (thisImage.RemoveImage)
                                                        {
                                                            dispatchAgain = true;
                                                            break;
                                                        }

                                                        // Each value is read from the cell's V attribute by
                                                        // cell name.
                                                        decimal cnvPinXD = getVisioCellAttributeByCellName(elements, "PinX", "V");
                                                        decimal cnvPinYD = getVisioCellAttributeByCellName(elements, "PinY", "V");
                                                        decimal cnvWidthD = getVisioCellAttributeByCellName(elements, "Width", "V");
                                                        decimal cnvHeightD = getVisioCellAttributeByCellName(elements, "Height", "V");
                                                        decimal cnvLocPinXD = getVisioCellAttributeByCellName(elements, "LocPinX", "V");
                                                        decimal cnvLocPinYD = getVisioCellAttributeByCellName(elements, "LocPinY", "V");
                                                        decimal cnvImgWidthD = getVisioCellAttributeByCellName(elements, "ImgWidth", "V");
                                                        decimal cnvImgHeightD = getVisioCellAttributeByCellName(elements, "ImgHeight", "V");
                                                        decimal txtPinXD = getVisioCellAttributeByCellName(elements, "TxtPinX", "V");
                                                        decimal txtPinYD = getVisioCellAttributeByCellName(elements, "TxtPinY", "V");
                                                        decimal txtWidthD = getVisioCellAttributeByCellName(elements, "TxtWidth", "V");
                                                        decimal txtHeightD = getVisioCellAttributeByCellName(elements, "TxtHeight", "V");
                                                        decimal txtLocPinXD = getVisioCellAttributeByCellName(elements, "TxtLocPinX", "V");
                                                        decimal txtLocPinYD = getVisioCellAttributeByCellName(elements, "TxtLocPinY", "V");
                                                        // Each pair is rescaled width first, then height;
                                                        // the height call receives the already rescaled
                                                        // width as its partner value.
                                                        cnvPinXD = VisiocalculateImageDimension(cnvPinXD, cnvPinYD, "w", thisImage, 1);
                                                        cnvPinYD = VisiocalculateImageDimension(cnvPinYD, cnvPinXD, "h", thisImage, 1);
                                                        cnvWidthD = VisiocalculateImageDimension(cnvWidthD, cnvHeightD, "w", thisImage, 1);
                                                        cnvHeightD = VisiocalculateImageDimension(cnvHeightD, cnvWidthD, "h", thisImage, 1);
                                                        cnvLocPinXD = VisiocalculateImageDimension(cnvLocPinXD, cnvLocPinYD, "w", thisImage, 1);
                                                        cnvLocPinYD = VisiocalculateImageDimension(cnvLocPinYD, cnvLocPinXD, "h", thisImage, 1);
                                                        cnvImgWidthD = VisiocalculateImageDimension(cnvImgWidthD, cnvImgHeightD, "w", thisImage, 1);
                                                        cnvImgHeightD = VisiocalculateImageDimension(cnvImgHeightD, cnvImgWidthD, "h", thisImage, 1);
                                                        txtPinXD = VisiocalculateImageDimension(txtPinXD, txtPinYD, "w", thisImage, 1);
                                                        txtPinYD = VisiocalculateImageDimension(txtPinYD, txtPinXD, "h", thisImage, 1);
                                                        txtWidthD = VisiocalculateImageDimension(txtWidthD, txtHeightD, "w", thisImage, 1);
                                                        txtHeightD = VisiocalculateImageDimension(txtHeightD, txtWidthD, "h", thisImage, 1);
                                                        txtLocPinXD = VisiocalculateImageDimension(txtLocPinXD, txtLocPinYD, "w", thisImage, 1);
                                                        txtLocPinYD = VisiocalculateImageDimension(txtLocPinYD, txtLocPinXD, "h", thisImage, 1);

                                                        // Of the recalculated values, only Width, Height,
                                                        // ImgWidth and ImgHeight are written back to the
                                                        // shape.
                                                        updateVisioCellAttributeByCellName(elements, "Width", "V", cnvWidthD);
                                                        updateVisioCellAttributeByCellName(elements, "Height", "V", cnvHeightD);
                                                        updateVisioCellAttributeByCellName(elements, "ImgWidth", "V", cnvImgWidthD);
                                                        updateVisioCellAttributeByCellName(elements, "ImgHeight", "V", cnvImgHeightD);
                                                        // When the image file type changed, both compression
                                                        // attributes are removed and rebuilt for PNG or
                                                        // JPEG, EMF only sets ForeignType, and any other
                                                        // extension leaves the compression attributes
                                                        // removed.
                                                        if (thisImage.Extension != thisImage.newImageExtension)
                                                        {
                                                            removeAttribute(elements, "ForeignData", "CompressionType");
                                                            removeAttribute(elements, "ForeignData", "CompressionLevel");
                                                            switch (thisImage.newImageExtension)
                                                            {
                                                                case ".png":
                                                                    updatCellAttribute(elements, "ForeignData", "ForeignType", "Bitmap");
                                                                    insertAttribute(elements, "ForeignData", "CompressionType", "PNG");
                                                                    break;
                                                                case ".jpg":
                                                                case ".jpeg":
                                                                    updatCellAttribute(elements, "ForeignData", "ForeignType", "Bitmap");
                                                                    insertAttribute(elements, "ForeignData", "CompressionType", "JPEG");
                                                                    break;
                                                                case ".emf":
                                                                    updatCellAttribute(elements, "ForeignData", "ForeignType", "EnhMetaFile");
                                                                    break;

                                                            }
                                                        }
                                                    }
                                                }
                                                // The shape XML is taken from the parsed element
                                                // whenever this branch runs, even if no image
                                                // matched.
                                                thisXml = elements.ToString();
                                            }
                                            // The shape is written straight to the writer and is
                                            // not added to any paragraph buffer.
                                            writemyxml(xmlWriter, thisXml.Trim());
                                            dispatchAgain = true;
                                            break;
                                        }
                                    }

                                    // The loop handles images that follow one another: after one
                                    // image element, the next node is serialized by hand, and if
                                    // that node is itself an image start the loop runs again for
                                    // it.
                                    bool imageProcessed = false;
                                    while (true)
                                    {
                                        thisXml = string.Format("<{0}", reader.Name);
                                        // Image elements are read whole so that their markup can
                                        // be edited or replaced as one string; Visio images are
                                        // handled in the Shape branch above.
                                        if (!_isThisVisio && weHaveAnImage(thisXml) && Util.Images != null && Util.Images.Any())
                                        {
                                            thisXml = reader.ReadOuterXml();
                                            tempEntryName = EntryName;
                                            // Editing only happens when this input file has image
                                            // changes or OCR text is to be added or substituted;
                                            // otherwise the element is passed through as read.
                                            if (Util.Images != null && Util.Images.Count > 0
                                                && ((Util.OfficeDocsWithImageChanges.Contains(_inputFile.path) && weHaveAnImage(thisXml))
                                                    || _localSettings.OCRappendImageWithText || _localSettings.OCRreplaceImageWithText))
                                            {
                                                XElement imageElement = XElement.Parse(thisXml);
                                                bool isInlineImage = false;
                                                // An inline image is found by blip embed; otherwise
                                                // the id comes from VML imagedata, a Word fill, or
                                                // the Excel element's own id attribute, in that
                                                // order.
                                                string imageId = getAttributeValueFromDescendants(imageElement, "blip", "embed");
                                                if (!string.IsNullOrEmpty(imageId)) isInlineImage = true;
                                                else
                                                {
                                                    imageId = getAttributeValueFromDescendants(imageElement, "imagedata", "id");
                                                    if (string.IsNullOrEmpty(imageId)) imageId = getAttributeValueFromDescendants(imageElement, "imagedata", "relid");
                                                    if ((_isThisWord || _isThisPdf) && string.IsNullOrEmpty(imageId))
                                                    {
                                                        imageId = getAttributeValueFromDescendants(imageElement, "fill", "id");
                                                    }
                                                    if (_isThisExcel && string.IsNullOrEmpty(imageId))
                                                    {
                                                        imageId = getAttributeValueFromAttributes(imageElement, "id");
                                                        if (EntryName.ToLower().Contains("sheet")) tempEntryName = ExcelDrawingIdsToRemoveEntryName;
                                                    }
                                                }

                                                // The relationship must belong to this input file,
                                                // carry the id found, and list this entry in its
                                                // entry name.
                                                ImageRelatioshipXref irxf = Util.RelationXrefs.FirstOrDefault(p => p.ImageSource == _inputFile.path && p.OfficeId == imageId
                                                    && p.EntryName.Contains(tempEntryName));
                                                if (irxf != null)
                                                {
                                                    ImageClass thisImage = Util.Images.FirstOrDefault(p => p.ImageUniqueId == irxf.ImageUniqueId && (p.changed || p.changedText || p.RemoveImage));
                                                    if (thisImage != null)
                                                    {
                                                        // Both counters rise for every matched image,
                                                        // whether it is replaced, turned into text or
                                                        // removed.
                                                        numberOfImageSubstitutions++;
                                                        imageCounter++;
                                                        if (!thisImage.RemoveImage)
                                                        {
                                                            // Removing the crop deletes srcRect elements and the
                                                            // four crop attributes on VML imagedata.
                                                            if (thisImage.removeCrop)
                                                            {
                                                                imageElement.Descendants().Where(el => el.Name.LocalName == "srcRect").Remove();
                                                                foreach (XElement imageData in imageElement.Descendants().Where(el => el.Name.LocalName == "imagedata"))
                                                                {
                                                                    if (imageData.Attribute("cropright") != null) imageData.Attribute("cropright").Remove();
                                                                    if (imageData.Attribute("croptop") != null) imageData.Attribute("croptop").Remove();
                                                                    if (imageData.Attribute("cropbottom") != null) imageData.Attribute("cropbottom").Remove();
                                                                    if (imageData.Attribute("cropleft") != null) imageData.Attribute("cropleft").Remove();
                                                                }
                                                            }
                                                            // Changed images are rewritten by parseInlineImage
                                                            // for blip-based markup and by parseForReplacedImage
                                                            // for the others.
                                                            if (thisImage.changed)
                                                            {
                                                                if (!isInlineImage)
                                                                {
                                                                    thisXml = parseForReplacedImage(imageElement, irxf, thisImage, imageId);
                                                                }
                                                                else
                                                                {
                                                                    thisXml = parseInlineImage(imageElement, irxf, thisImage, imageId, EntryName);
                                                                }
                                                            }
                                                            // haveIremovedAnyImages is set here too, so
                                                            // PowerPoint timing is skipped after an image is
                                                            // turned into text as well.
                                                            if (thisImage.changedText)
                                                            {
                                                                haveIremovedAnyImages = true;
                                                                if (_isThisPowerPoint || _isThisExcel)
                                                                {
                                                                    imageOffsetX = getAttributeValueFromDescendants(imageElement, "off", "x");
                                                                    imageOffsetY = getAttributeValueFromDescendants(imageElement, "off", "y");
                                                                    imageExtentX = getAttributeValueFromDescendants(imageElement, "ext", "cx");
                                                                    imageExtentY = getAttributeValueFromDescendants(imageElement, "ext", "cy");
                                                                    // These fallback values are used when the image
                                                                    // markup has no off or ext element.
                                                                    if (string.IsNullOrEmpty(imageOffsetX)) imageOffsetX = "3155269";
                                                                    if (string.IsNullOrEmpty(imageOffsetY)) imageOffsetY = "4662263";
                                                                    if (string.IsNullOrEmpty(imageExtentX)) imageExtentX = "3335978";
                                                                    if (string.IsNullOrEmpty(imageExtentY)) imageExtentY = "769441";
                                                                }
                                                                // Word picture bullets and theme markup keep their
                                                                // image markup, as does an element starting with
                                                                // "<drawing ", rather than becoming a text run.
                                                                bool keepImageMarkup = ((_isThisWord || _isThisPdf) && thisXml.StartsWith("<w:numPicBullet")) || EntryFullName.Contains("theme");
                                                                if (!keepImageMarkup && !thisXml.StartsWith("<drawing "))
                                                                {
                                                                    thisXml = getOfficeTextRunImageReplaceWithText(thisImage.replaceWithText, thisImage.TargetFont, thisImage.TargetFontSize, imageCounter, imageOffsetX, imageOffsetY, imageExtentX, imageExtentY, hasDrawingNamespace, hasWordNamespace);
                                                                    // In Word, image text outside an open paragraph is
                                                                    // wrapped in its own paragraph, w:p when the Word
                                                                    // namespace was declared, else a:p.
                                                                    if ((_isThisWord || _isThisPdf) && currentParagraphcount < 1)
                                                                    {
                                                                        thisXml = hasWordNamespace ? string.Format("<w:p>{0}</w:p>", thisXml) : string.Format("<a:p>{0}</a:p>", thisXml);
                                                                    }
                                                                    // Inside w:del, the text run's w:t becomes
                                                                    // w:delText.
                                                                    if (IsTrackedChange) thisXml = thisXml.Replace("w:t", "w:delText");
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A removed Word picture bullet records its
                                                            // numPicBulletId so the list levels that use it can
                                                            // be dropped later.
                                                            if ((_isThisWord || _isThisPdf) && thisXml.Contains("w:numPicBullet"))
                                                            {
                                                                removedPictureBulletIds.Add(getAttributeValueFromAttributes(imageElement, "numPicBulletId"));
                                                            }
                                                            // Removed blipFill and xdr:pic markup is swapped for
                                                            // resource templates; any other removed image leaves
                                                            // nothing.
                                                            if (thisXml.StartsWith("<a:blipFill"))
                                                            {
                                                                thisXml = SollaTra.Properties.Resources.WordSoldFillForBlipFillRemoval;
                                                            }
                                                            else if (thisXml.StartsWith("<xdr:pic"))
                                                            {
                                                                thisXml = SollaTra.Properties.Resources.ExcelXdrPicRemoval;
                                                            }
                                                            else thisXml = "";
                                                            haveIremovedAnyImages = true;
                                                            // Excel drawing ids of removed images are collected
                                                            // in ExcelDrawingIdsToRemove, outside this method.
                                                            if (_isThisExcel && !string.IsNullOrEmpty(imageId))
                                                            {
                                                                ExcelDrawingIdsToRemove.Add(imageId);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Markup containing a:t is passed through
                                            // processTextBlock with the wrapper tags and visioText
                                            // before it is written.
                                            if (thisXml.Contains("a:t")) thisXml = processTextBlock(thisXml, vmlTextBoxXmlParagraphs, vmlTextBoxInnerXmlText, visioText);
                                            // The reader now sits on the node after the image;
                                            // that node is captured and serialized by hand, as the
                                            // outer Read would otherwise step past it.
                                            nodeType = reader.NodeType;
                                            nodeName = reader.Name;
                                            nodeValue = reader.Value;
                                            nodeIsEmpty = reader.IsEmptyElement;
                                            // A following image element is not written as a tag
                                            // here, since it is handled on the next pass of the
                                            // loop.
                                            if (!weHaveAnImage(string.Format("<{0}", nodeName)))
                                            {
                                                elementText = getReaderAttributes(reader, reader.Name);
                                            }
                                            else
                                            {
                                                elementText = reader.Name;
                                            }
                                            // A start tag is written with its attributes from
                                            // getReaderAttributes, an end tag with its name, a
                                            // nameless node such as text with its value, and an
                                            // empty element self-closed.
                                            if (!nodeIsEmpty || nodeType == XmlNodeType.EndElement)
                                            {
                                                if (!string.IsNullOrEmpty(nodeName))
                                                {
                                                    if (nodeType != XmlNodeType.EndElement)
                                                    {
                                                        if (!weHaveAnImage(string.Format("<{0}", nodeName))) thisXml = string.Format("{0}<{1}>", thisXml, elementText);
                                                    }
                                                    else
                                                    {
                                                        thisXml = string.Format("{0}</{1}>", thisXml, elementText);
                                                    }
                                                }
                                                else
                                                {
                                                    thisXml = string.Format("{0}{1}", thisXml, nodeValue);
                                                }
                                            }
                                            else if (!weHaveAnImage(string.Format("<{0}", elementText)))
                                            {
                                                thisXml = string.Format("{0}<{1} />", thisXml, elementText);
                                            }
                                            if (!string.IsNullOrEmpty(thisXml))
                                            {
                                                // The image markup and the hand-serialized node go
                                                // to the paragraph buffer when a paragraph is open,
                                                // otherwise to the writer.
                                                if (currentParagraphcount > 0)
                                                {
                                                    bodyOfPgraph = string.Format("{0}{1}", bodyOfPgraph, thisXml);
                                                }
                                                else
                                                {
                                                    writemyxml(xmlWriter, thisXml);
                                                }
                                            }
                                            // Another image start follows, so the loop goes round
                                            // again on it; anything else ends image handling for
                                            // this element.
                                            if (nodeType != XmlNodeType.EndElement && weHaveAnImage(string.Format("<{0}", nodeName)))
                                            {
                                                continue;
                                            }
                                            imageProcessed = true;
                                        }
                                        break;
                                    }
                                    // Once an image has been handled, the rest of element
                                    // processing is skipped and the outer Read moves on from the
                                    // node that was serialized by hand.
                                    if (imageProcessed) break;

                                    // These markers are only tracked while some global font name
                                    // or size is set.
                                    if (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor) || _localSettings.GlobalFontSize != 0)
                                    {
                                        if (_isThisExcel)
                                        {
                                            if (reader.Name == "font")
                                            {
                                                readingExcelFont = true;
                                            }
                                            // A cols element before sheetData means the sheet
                                            // already has column settings, so the override columns
                                            // are not added.
                                            if (reader.Name == "cols")
                                            {
                                                excelOverrideColsWritten = true;
                                            }
                                            // The override columns are written just before
                                            // sheetData starts, where cols sits in a worksheet.
                                            if (reader.Name == "sheetData" && !excelOverrideColsWritten)
                                            {
                                                writeExcelOverrideCols(xmlWriter);
                                                excelOverrideColsWritten = true;
                                            }
                                        }
                                        if (reader.Name == "a:majorFont") findFontHeadingMajor = true;
                                        if (reader.Name == "a:minorFont") findFontHeading = true;
                                        if (reader.Name == "w:docDefaults") findDocDefaults = true;
                                    }

                                    // From here the element is rebuilt from its name, attributes
                                    // and close, with changes applied to attribute values.
                                    lastElement = reader.Name;
                                    // reader.IsEmptyElement is read before the attribute loop
                                    // moves the reader onto attributes.
                                    if (reader.IsEmptyElement)
                                    {
                                        elementClose = "/>";
                                        currentElementIsEmpty = true;
                                    }
                                    else
                                    {
                                        elementClose = ">";
                                        currentElementIsEmpty = false;
                                    }
                                    if (reader.Name == "a:hlinkClick" || reader.Name == "w:hyperlink") runType = "hyperlink";

                                    // Only the root element sets documentPart; w:hdr, w:ftr,
                                    // w:footnotes, w:endnotes and p:notes have their own kinds,
                                    // and any other root counts as body.
                                    if (firstElement)
                                    {
                                        documentPartFound = true;
                                        switch (reader.Name)
                                        {
                                            case "w:ftr":
                                                documentPart = "ftr";
                                                break;
                                            case "w:hdr":
                                                documentPart = "hdr";
                                                break;
                                            case "w:footnotes":
                                                documentPart = "footnotes";
                                                break;
                                            case "w:endnotes":
                                                documentPart = "endnotes";
                                                break;
                                            case "p:notes":
                                                documentPart = "footnotes";
                                                break;
                                            default:
                                                documentPart = "body";
                                                break;
                                        }
                                    }

                                    // The per-element flags are reset before the attribute loop
                                    // fills them again.
                                    cellStyleAttributeFound = false;
                                    elementAttributeNames.Clear();
                                    // MoveToAttribute puts the reader on each attribute in turn,
                                    // so reader.Name and reader.Value inside the loop describe the
                                    // attribute, not the element.
                                    for (int attributeIndex = 0; attributeIndex < reader.AttributeCount; attributeIndex++)
                                    {
                                        reader.MoveToAttribute(attributeIndex);
                                        // When a global font name is set, defaultThemeVersion is
                                        // dropped from workbookPr.
                                        if (!string.IsNullOrEmpty(_localSettings.GlobalFontName) && lastElement == "workbookPr" && reader.Name == "defaultThemeVersion")
                                        {
                                            continue;
                                        }

                                        // Word list item display text and values get the
                                        // parameters for the current document part.
                                        if (lastElement == "w:listItem" && (_isThisWord || _isThisPdf) && (reader.Name == "w:displayText" || reader.Name == "w:value"))
                                        {
                                            string listItemValue = replaceValueForEachParameter(reader.Value, false, documentPart, _multipleParameters);
                                            thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, listItemValue));
                                        }
                                        else if (reader.Name == "href")
                                        {
                                            // href values are replaced with the "hyperlink" part
                                            // kind.
                                            string hrefValue = replaceValueForEachParameter(reader.Value, false, "hyperlink", _multipleParameters);
                                            thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, hrefValue));
                                        }
                                        else
                                        {
                                            // In custom.xml, a property whose name matches a
                                            // change is remembered along with its name, and the
                                            // highest pid is tracked for new properties.
                                            if (EntryName == "custom.xml")
                                            {
                                                if (reader.Name == "name" && !string.IsNullOrEmpty(reader.Value) && _documentPropertyChangesXref.Any(p => p.element == reader.Value))
                                                {
                                                    customPropertyFound = true;
                                                    customPropertyName = reader.Value;
                                                    XmlElementCollection.Add(reader.Value.ToLower());
                                                }
                                                if (reader.Name == "pid")
                                                {
                                                    if (int.TryParse(reader.Value, out tempPidForCustom))
                                                    {
                                                        if (tempPidForCustom > numberPidForCustom) numberPidForCustom = tempPidForCustom;
                                                    }
                                                }
                                            }
                                            // Example: w:style w:styleId="Heading1" makes Heading1
                                            // the style passed to font changes that follow.
                                            if (lastElement == "w:style" && !string.IsNullOrEmpty(reader.Name) && reader.Name == "w:styleId") currentStyleId = reader.Value;
                                            if (reader.Name == "xmlns:a") hasDrawingNamespace = true;
                                            if (reader.Name == "xmlns:w") hasWordNamespace = true;
                                            elementAttributeNames.Add(reader.Name);
                                            // Cell attributes feed the shared-string step: r gives
                                            // the reference stored with inserted strings, s the
                                            // style index, and t whether v holds a shared string.
                                            if (_isThisExcel && lastElement == "c")
                                            {
                                                if (reader.Name == "r") cellReference = reader.Value;
                                                if (reader.Name == "s")
                                                {
                                                    // An s value that does not parse sets the index to
                                                    // -1, which matches no font.
                                                    if (!int.TryParse(reader.Value, out currentExcelFormatIdinSheet))
                                                    {
                                                        currentExcelFormatIdinSheet = -1;
                                                    }
                                                }
                                                if (reader.Name.ToLower() == "t" && (reader.Value == "s" || reader.Value == "str")) isSharedStringCell = true;
                                            }

                                            // Attribute changes are looked up only when some
                                            // property, connection or font change exists; a match
                                            // inside the current container is preferred over one
                                            // with no container.
                                            xmlBySchemaCategory xmlSchema = null;
                                            if (_documentPropertyChanges.Count > 0 || _connectionsStringsChanges.Count > 0 || _fontChanges.Count > 0)
                                            {
                                                try
                                                {
                                                    xmlSchema = _documentPropertyChangesXref.FirstOrDefault(p => p.Attribute != null && p.xmlPartName != null && p.Attribute.ToLower() == reader.Name.ToLower() && p.element == lastElement
                                                        && (EntryName.EndsWith(p.xmlPartName, true, null) || EntryFullName.Contains("custom"))
                                                        && string.Compare(p.ContainerProperty, LastContainerElement, true, CultureInfo.InvariantCulture) == 0);
                                                    if (xmlSchema == null)
                                                    {
                                                        xmlSchema = _documentPropertyChangesXref.FirstOrDefault(p => p.Attribute != null && p.xmlPartName != null && p.Attribute.ToLower() == reader.Name.ToLower() && p.element == lastElement
                                                            && (EntryName.EndsWith(p.xmlPartName, true, null) || EntryFullName.Contains("custom"))
                                                            && string.IsNullOrEmpty(p.ContainerProperty));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }

                                            // Property changes also match entries with XmlSchemaId
                                            // 0, and need a find or a replace text; the value goes
                                            // through
                                            // UpdateDocumentPropertiesAttributesForElementByAttribute
                                            // in property mode.
                                            if (xmlSchema != null && _documentPropertyChanges.Any(p => (p.XmlSchemaId == xmlSchema.Id || p.XmlSchemaId == 0) && (!string.IsNullOrEmpty(p.TextToFind) || !string.IsNullOrEmpty(p.TextToReplace))))
                                            {
                                                string propertyValue = UpdateDocumentPropertiesAttributesForElementByAttribute(reader.Name, reader.Value, xmlSchema.Id, _documentPropertyChanges, true, false, xmlSchema.type, "");
                                                thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, propertyValue));
                                            }
                                            else if (xmlSchema != null && _connectionsStringsChanges.Any(p => p.XmlSchemaId == xmlSchema.Id && (!string.IsNullOrEmpty(p.TextToFind) || !string.IsNullOrEmpty(p.TextToReplace))))
                                            {
                                                string connectionValue = UpdateDocumentPropertiesAttributesForElementByAttribute(reader.Name, reader.Value, xmlSchema.Id, _connectionsStringsChanges, false, true, xmlSchema.type, "");
                                                thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, connectionValue));
                                            }
                                            else if (xmlSchema != null && _fontChanges.Any(p => p.XmlSchemaId == xmlSchema.Id && !string.IsNullOrEmpty(p.TextToFind) && !string.IsNullOrEmpty(p.TextToReplace)))
                                            {
                                                if (string.IsNullOrEmpty(currentStyleId)) currentStyleId = Util.setDefaultStyleName(EntryFullName);
                                                // A font change bound to another container keeps the
                                                // attribute as the reader returns it.
                                                if (string.IsNullOrEmpty(xmlSchema.ContainerProperty) || string.Compare(xmlSchema.ContainerProperty, LastContainerElement, true, CultureInfo.InvariantCulture) == 0)
                                                {
                                                    string fontValue = UpdateDocumentPropertiesAttributesForElementByAttribute(reader.Name, reader.Value, xmlSchema.Id, _fontChanges, false, false, xmlSchema.type, currentStyleId);
                                                    thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, fontValue));
                                                }
                                                else
                                                {
                                                    // On an attribute, ReadOuterXml returns the
                                                    // attribute's name and quoted value and leaves the
                                                    // reader on that attribute, so the loop goes on with
                                                    // the next one.
                                                    thisXml = string.Format("{0} {1}", thisXml, reader.ReadOuterXml());
                                                }
                                            }
                                            else
                                            {
                                                // Excel table column names and totals labels get the
                                                // parameters; when text formats are being searched
                                                // the value written is empty.
                                                if (_isThisExcel && lastElement == "tableColumn" && (reader.Name == "name" || reader.Name == "totalsRowLabel"))
                                                {
                                                    valueToAdd = replaceValueForEachParameter(reader.Value, false, documentPart, _multipleParameters);
                                                    if (_AreThereAnyTextFormatsToFind) valueToAdd = "";
                                                    thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, replaceXmlInvalidCharacters(valueToAdd, true)));
                                                }
                                                else if ((_isThisWord || _isThisPdf) && lastElement == "w:fldSimple" && reader.Name == "w:instr" && _localSettings.MergeFields && !string.IsNullOrEmpty(reader.Value))
                                                {
                                                    valueToAdd = reader.Value;
                                                    foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind)))
                                                    {
                                                        valueToAdd = applyRegExToText(valueToAdd, p, false, false, false, false);
                                                    }
                                                    thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", reader.Name, replaceXmlInvalidCharacters(valueToAdd, true)));
                                                }
                                                else
                                                {
                                                    // A w:lvlPicBulletId whose value names a removed
                                                    // picture bullet empties thisXml and leaves the
                                                    // attribute loop, so the element is written as
                                                    // nothing.
                                                    bool isRemovedPictureBullet = (_isThisWord || _isThisPdf) && lastElement == "w:lvlPicBulletId" && reader.Name == "w:val"
                                                        && removedPictureBulletIds.Any(p => p == reader.Value);
                                                    if (isRemovedPictureBullet)
                                                    {
                                                        thisXml = "";
                                                        break;
                                                    }
                                                    // Any other attribute is copied as read.
                                                    thisXml = string.Format("{0} {1}", thisXml, reader.ReadOuterXml());
                                                    // When property changes are made, filterPrivacy="1"
                                                    // is written as filterPrivacy="0".
                                                    if (thisXml.Contains("filterPrivacy") && _documentPropertyChanges.Count > 0)
                                                    {
                                                        thisXml = thisXml.Replace("filterPrivacy=\"1\"", "filterPrivacy=\"0\"");
                                                    }
                                                }
                                            }

                                            if (_isThisExcel)
                                            {
                                                // The font's rgb colour is stored on the font being
                                                // collected.
                                                if (excelFontFound && reader.Name == "rgb")
                                                {
                                                    _currentFont.colorId = reader.Value;
                                                }
                                                // Each cellXfs xf with a fontId bumps cellXfsIDCount
                                                // and stores it on that font, linking sheet style
                                                // indexes to font formatting; a font used by several
                                                // xf entries keeps the last count stored.
                                                if (lastElement == "xf" && reader.Name == "fontId" && styleCellXfs)
                                                {
                                                    if (int.TryParse(reader.Value, out tempFontId))
                                                    {
                                                        TextFormatting excelFormat = listOfExcelFormats.FirstOrDefault(p => p.id == tempFontId);
                                                        if (excelFormat != null)
                                                        {
                                                            cellXfsIDCount++;
                                                            excelFormat.excelXfId = cellXfsIDCount;
                                                        }
                                                    }
                                                }
                                                // One numFmtId is added per cellXfs xf, 0 when it
                                                // does not parse, so a cell's s value indexes this
                                                // list.
                                                if (lastElement == "xf" && reader.Name == "numFmtId" && styleCellXfs)
                                                {
                                                    int numFmtId = 0;
                                                    if (int.TryParse(reader.Value, out numFmtId))
                                                    {
                                                        listOfnumFmtIds.Add(numFmtId);
                                                    }
                                                    else
                                                    {
                                                        listOfnumFmtIds.Add(0);
                                                    }
                                                }
                                                // Each cellStyleXfs xf gets an entry whose id is its
                                                // position and whose excelXfId holds its fontId.
                                                if (lastElement == "xf" && reader.Name == "fontId" && styleCellStylesXfs)
                                                {
                                                    if (int.TryParse(reader.Value, out tempFontId))
                                                    {
                                                        TextFormatting cellStyleXf = new TextFormatting(listOfCellStyleXfs.Count());
                                                        listOfCellStyleXfs.Add(cellStyleXf);
                                                        cellStyleXf.excelXfId = tempFontId;
                                                    }
                                                }
                                                // A cellStyle's name attribute opens
                                                // _currentCellStyle, so name must come before xfId
                                                // on the element.
                                                if (lastElement == "cellStyle" && reader.Name == "name" && styleCellStyles)
                                                {
                                                    _currentCellStyle = new TextFormatting();
                                                    _currentCellStyle.id = listOfCellStyles.Count();
                                                    _currentCellStyle.name = reader.Value;
                                                    if (_currentCellStyle.name == "Hyperlink") _currentCellStyle.hyperlink = true;
                                                }
                                                // For the Hyperlink style, xfId leads to a
                                                // cellStyleXfs entry, whose fontId leads to the font
                                                // marked as hyperlink; the style is stored only when
                                                // xfId parses.
                                                if (lastElement == "cellStyle" && reader.Name == "xfId" && styleCellStyles)
                                                {
                                                    if (int.TryParse(reader.Value, out tempFontId))
                                                    {
                                                        _currentCellStyle.excelXfId = tempFontId;
                                                        if (_currentCellStyle.hyperlink)
                                                        {
                                                            TextFormatting tftemp = listOfCellStyleXfs.FirstOrDefault(p => p.id == tempFontId);
                                                            if (tftemp != null)
                                                            {
                                                                TextFormatting hyperlinkFormat = listOfExcelFormats.FirstOrDefault(p => p.id == tftemp.excelXfId);
                                                                if (hyperlinkFormat != null) hyperlinkFormat.hyperlink = true;
                                                            }
                                                        }
                                                        listOfCellStyles.Add(_currentCellStyle);
                                                    }
                                                }
                                                // Example: s="3" with numFmtIds [0, 0, 9, 10] gives
                                                // 10; s="7" points past the list and gives -1.
                                                if (lastElement == "c" && reader.Name == "s")
                                                {
                                                    if (int.TryParse(reader.Value, out cellStyleIndex))
                                                    {
                                                        if (listOfnumFmtIds.Count > cellStyleIndex)
                                                        {
                                                            currentNumFmtId = listOfnumFmtIds[cellStyleIndex];
                                                        }
                                                        else
                                                        {
                                                            currentNumFmtId = -1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        currentNumFmtId = -1;
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || _localSettings.GlobalFontSize != 0)
                                                {
                                                    // One font and one xf are appended at </fonts> and
                                                    // </cellXfs>, so each count attribute rises by one.
                                                    // Example: count="5" becomes count="6".
                                                    if ((lastElement == "fonts" || lastElement == "cellXfs") && reader.Name == "count")
                                                    {
                                                        if (int.TryParse(reader.Value, out cellXfsCount))
                                                        {
                                                            cellXfsCount++;
                                                            thisXml = thisXml.Replace(string.Format("count=\"{0}\"", reader.Value), string.Format("count=\"{0}\"", cellXfsCount));
                                                            // The override columns use the appended xf.
                                                            if (lastElement == "cellXfs") _excelStyleCount = cellXfsCount - 1;
                                                        }
                                                    }
                                                    // Cells that already name a style keep it; only the
                                                    // others get the appended style.
                                                    if (lastElement == "c" && reader.Name == "s")
                                                    {
                                                        cellStyleAttributeFound = true;
                                                    }
                                                }
                                            }

                                            // Theme fonts: inside a:minorFont the first a:latin
                                            // typeface becomes GlobalFontName, inside a:majorFont
                                            // GlobalFontNameHeadingMajor; both need GlobalFontName
                                            // set.
                                            if (isThemeEntry && !string.IsNullOrEmpty(_localSettings.GlobalFontName) && !string.IsNullOrEmpty(reader.Value))
                                            {
                                                if (findFontHeading)
                                                {
                                                    if (lastElement == "a:latin" && reader.Name == "typeface")
                                                    {
                                                        thisXml = replaceWithQuotes(thisXml, reader.Value, _localSettings.GlobalFontName);
                                                        numberOfSubstitutions++;
                                                        findFontHeading = false;
                                                    }
                                                }
                                                else if (findFontHeadingMajor && !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor))
                                                {
                                                    if (lastElement == "a:latin" && reader.Name == "typeface")
                                                    {
                                                        thisXml = replaceWithQuotes(thisXml, reader.Value, _localSettings.GlobalFontNameHeadingMajor);
                                                        numberOfSubstitutions++;
                                                        findFontHeadingMajor = false;
                                                    }
                                                }
                                            }

                                            // Inside docDefaults, w:sz and w:szCs values become
                                            // the global size, which is used as written, in the
                                            // half-point units these Word elements use.
                                            if (findDocDefaults && _localSettings.GlobalFontSize != 0)
                                            {
                                                if ((lastElement == "w:sz" || lastElement == "w:szCs") && reader.Name == "w:val")
                                                {
                                                    if (lastElement == "w:sz") szFound = true;
                                                    if (lastElement == "w:szCs") szCsFound = true;
                                                    thisXml = replaceWithQuotes(thisXml, reader.Value, _localSettings.GlobalFontSize.ToString());
                                                    numberOfSubstitutions++;
                                                }
                                            }

                                            // docDefaults w:ascii, w:eastAsia and w:hAnsi fonts
                                            // become GlobalFontName, or the heading font when no
                                            // body font is set; these changes are not counted.
                                            if (findDocDefaults && lastElement == "w:rFonts"
                                                && (reader.Name == "w:ascii" || reader.Name == "w:eastAsia" || reader.Name == "w:hAnsi")
                                                && !string.IsNullOrEmpty(reader.Value)
                                                && (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || !string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor)))
                                            {
                                                thisXml = replaceWithQuotes(thisXml, reader.Value, string.IsNullOrEmpty(_localSettings.GlobalFontName) ? _localSettings.GlobalFontNameHeadingMajor : _localSettings.GlobalFontName);
                                            }

                                            // The first collected name and size become the
                                            // defaults of the font appended at </fonts>.
                                            if (readingExcelFont)
                                            {
                                                if (lastElement == "name" && reader.Name == "val")
                                                {
                                                    _excelFontNames.Add(reader.Value);
                                                }
                                                if (lastElement == "scheme" && reader.Name == "val")
                                                {
                                                    _excelFontNamesMajorMinor.Add(reader.Value);
                                                }
                                                if (lastElement == "sz" && reader.Name == "val")
                                                {
                                                    _excelFontSizeList.Add(reader.Value);
                                                }
                                            }

                                            // A PowerPoint type of ftr or hdr marks the runs that
                                            // follow, through runType, as footer or header text.
                                            if (_isThisPowerPoint && reader.Name == "type")
                                            {
                                                switch (reader.Value)
                                                {
                                                    case "ftr":
                                                        runType = "ftr";
                                                        break;
                                                    case "hdr":
                                                        runType = "hdr";
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    // For this part, connection changes with no find text or a
                                    // match-all pattern (".*" as a regex, "*" as a wildcard) add
                                    // their attribute when the element lacks it.
                                    if (_documentPropertyChangesXref.Any(p => p.xmlPartName != null && p.xmlPartName.ToLower() == EntryName.ToLower()))
                                    {
                                        foreach (parameters connectionChange in _connectionsStringsChanges.Where(p => string.IsNullOrEmpty(p.TextToFind)
                                            || (p.TextToFind.Trim() == ".*" && p.RegExpFind)
                                            || (p.TextToFind.Trim() == "*" && p.WildCardsFind)))
                                        {
                                            xmlBySchemaCategory xmlSchema = _documentPropertyChangesXref.FirstOrDefault(p => p.Id == connectionChange.XmlSchemaId && p.xmlPartName == EntryName && p.element.ToLower() == lastElement.ToLower());
                                            if (xmlSchema != null && !elementAttributeNames.Any(p => p.ToLower() == xmlSchema.Attribute.ToLower()))
                                            {
                                                elementAttributeNames.Add(xmlSchema.Attribute);
                                                connectionStringChanges++;
                                                // For schema type "01" the replacement goes through
                                                // Util.get0or1fromvalue with "0" as its second
                                                // argument; other types take TextToReplace as is.
                                                string connectionValue = xmlSchema.type == "01" ? Util.get0or1fromvalue(connectionChange.TextToReplace, "0") : connectionChange.TextToReplace;
                                                thisXml = string.Format("{0} {1}", thisXml, string.Format("{0}=\"{1}\"", xmlSchema.Attribute, connectionValue));
                                            }
                                        }
                                    }

                                    // Worksheet cells without s get s pointing at the appended xf.
                                    // Example: cellXfs count 5 became 6, so such cells get s="5";
                                    // this needs the styles part to have been processed earlier,
                                    // otherwise cellXfsCount stays at zero here.
                                    if (_isThisExcel && !excelCalcChainEntry && (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || _localSettings.GlobalFontSize != 0))
                                    {
                                        if (lastElement == "c" && !cellStyleAttributeFound && cellXfsCount > 0)
                                        {
                                            thisXml = string.Format("{0} {1}", thisXml, string.Format("s=\"{0}\" ", cellXfsCount - 1));
                                        }
                                    }

                                    // In core.xml, cp:coreProperties gets any missing dc, dcterms,
                                    // dcmitype and xsi namespace declarations, so properties added
                                    // later can use those prefixes.
                                    if (_documentPropertyChanges.Count > 0 && EntryName == "core.xml" && lastElement == "cp:coreProperties")
                                    {
                                        if (!elementAttributeNames.Any(a => a == "xmlns:dc")) thisXml = string.Format("{0} {1}", thisXml, "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
                                        if (!elementAttributeNames.Any(a => a == "xmlns:dcterms")) thisXml = string.Format("{0} {1}", thisXml, "xmlns:dcterms=\"http://purl.org/dc/terms/\"");
                                        if (!elementAttributeNames.Any(a => a == "xmlns:dcmitype")) thisXml = string.Format("{0} {1}", thisXml, "xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" ");
                                        if (!elementAttributeNames.Any(a => a == "xmlns:xsi")) thisXml = string.Format("{0} {1}", thisXml, "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
                                    }

                                    // A dropped element (a removed picture bullet's reference) gets no close either.
                                    if (thisXml.Length > 0) thisXml = string.Format("{0}{1}", thisXml, elementClose);
                                    // The root's finished start tag, namespace declarations
                                    // included, becomes the wrapper used to parse buffered
                                    // paragraphs and shapes, with a matching end tag.
                                    if (firstElement)
                                    {
                                        vmlTextBoxXmlParagraphs = thisXml;
                                        firstElement = false;
                                        vmlTextBoxInnerXmlText = string.Format("</{0}>", lastElement);
                                    }

                                    // A non-empty w:p or a:p, or any Excel si, opens a paragraph;
                                    // since this runs before the check below, the paragraph's own
                                    // start tag is the first thing buffered.
                                    if ((!currentElementIsEmpty && (lastElement == "a:p" || lastElement == "w:p")) || (_isThisExcel && lastElement == "si"))
                                    {
                                        levelOfparagraphCount++;
                                        currentParagraphcount++;
                                    }

                                    if (currentParagraphcount > 0)
                                    {
                                        bodyOfPgraph = string.Format("{0}{1}", bodyOfPgraph, thisXml);
                                    }
                                    else
                                    {
                                        // An empty metadata element is written as a pair holding
                                        // the new value. Example: an empty dc:title with new value
                                        // "Report" becomes <dc:title>Report</dc:title>; with no
                                        // new value it stays as it was.
                                        if (thisIsMetaData && reader.IsEmptyElement)
                                        {
                                            thisIsMetaData = false;
                                            string valToReturn = UpdateDocumentPropertiesValue("", reader.Name, EntryName, EntryFullName);
                                            if (!string.IsNullOrEmpty(valToReturn))
                                            {
                                                valToReturn = string.Format("<{0}>{1}</{0}>", reader.Name, valToReturn);
                                                writemyxml(xmlWriter, valToReturn);
                                            }
                                            else
                                            {
                                                writemyxml(xmlWriter, thisXml);
                                            }
                                        }
                                        else
                                        {
                                            writemyxml(xmlWriter, thisXml);
                                            // The written markup of each element inside an Excel
                                            // font is added to fontXml, which later becomes run
                                            // properties for inserted shared strings.
                                            if (_isThisExcel && excelFontFound)
                                            {
                                                _currentFont.fontXml = string.Format("{0}{1}", _currentFont.fontXml, thisXml);
                                            }
                                        }
                                    }
                                    break;
                                }

                            case XmlNodeType.Text:
                                {
                                    // Text inside a skipped element is not written.
                                    if (skippingElement)
                                    {
                                        break;
                                    }

                                    if (currentParagraphcount == 0)
                                    {
                                        // Text outside paragraphs is processed by its parent
                                        // element; inside a paragraph it is buffered raw and left
                                        // to the paragraph helper.
                                        if (_isThisExcel)
                                        {
                                            if (lastElement == "v")
                                            {
                                                valueToAdd = reader.Value;
                                                // Numeric cell values only get parameters whose
                                                // replacement text is itself a number, so a cell
                                                // value stays numeric.
                                                if (!isSharedStringCell)
                                                {
                                                    decimal percentValue = 0;
                                                    int substitutionsBefore = numberOfSubstitutions;
                                                    // numFmtId 9 and 10 are the built-in percentage
                                                    // formats of SpreadsheetML, so the stored fraction
                                                    // is matched as the percentage shown. Example:
                                                    // "0.1234" becomes 1234 after truncation and then
                                                    // "12.34".
                                                    if (currentNumFmtId == 9 || currentNumFmtId == 10)
                                                    {
                                                        if (decimal.TryParse(valueToAdd, out percentValue))
                                                        {
                                                            percentValue = Math.Truncate(10000m * percentValue);
                                                            valueToAdd = string.Format("{0:0.00}", percentValue / 100m);
                                                        }
                                                    }
                                                    foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind)))
                                                    {
                                                        decimal replacementNumber = 0;
                                                        if (decimal.TryParse(p.TextToReplace, out replacementNumber))
                                                        {
                                                            valueToAdd = applyRegExToText(valueToAdd, p, false, false, false, false);
                                                        }
                                                    }
                                                    // After a change the result is divided by 100 again;
                                                    // without a change the original text is restored.
                                                    // Example: "12.34" replaced with "50" is stored as
                                                    // "0.5".
                                                    if (currentNumFmtId == 9 || currentNumFmtId == 10)
                                                    {
                                                        if (numberOfSubstitutions != substitutionsBefore)
                                                        {
                                                            if (decimal.TryParse(valueToAdd, out percentValue))
                                                            {
                                                                percentValue /= 100m;
                                                                valueToAdd = percentValue.ToString();
                                                            }
                                                        }
                                                        else valueToAdd = reader.Value;
                                                    }
                                                }
                                                else if (_localSettings.MergeUpdateMultipleFromSingleList)
                                                {
                                                    sharedStringId = 0;
                                                    if (int.TryParse(valueToAdd, out sharedStringId))
                                                    {
                                                        ExcelsharedStringsHelper newEntry = _excelSharedStringsHelperNewExcelEntries.FirstOrDefault(p => p.mergeStringId == sharedStringId);
                                                        if (newEntry != null)
                                                        {
                                                            valueToAdd = newEntry.positionInStrings.ToString();
                                                            numberOfSubstitutions++;
                                                            _excelSharedStringsHelperNewExcelEntries.Remove(newEntry);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Otherwise a string queued for insertion at this
                                                    // index is copied with the cell's font formatting
                                                    // added, and the cell points to the copy.
                                                    sharedStringId = 0;
                                                    if (int.TryParse(valueToAdd, out sharedStringId))
                                                    {
                                                        // The font comes from the cell's s value; with no
                                                        // match an empty format stands in, which has no
                                                        // fontXelement and so adds nothing.
                                                        TextFormatting cellFormat = listOfExcelFormats.FirstOrDefault(p => p.excelXfId == currentExcelFormatIdinSheet);
                                                        if (cellFormat == null)
                                                        {
                                                            cellFormat = new TextFormatting();
                                                        }
                                                        else if (cellFormat.fontXelement == null)
                                                        {
                                                            try
                                                            {
                                                                // fontXml is turned into run properties on first
                                                                // use. Example: <font><b/><sz val="11"/><name
                                                                // val="Calibri"/> becomes <rPr><b/><sz
                                                                // val="11"/><rFont val="Calibri"/></rPr>; markup
                                                                // that does not parse leaves fontXelement null.
                                                                string runProperties = string.Format("<rPr>{0}</rPr>", cellFormat.fontXml.Replace("<font>", "").Replace("name val=", "rFont val=").Replace("\">", "\"/>").Replace("<b>", "<b/>"));
                                                                cellFormat.fontXelement = XElement.Parse(runProperties);
                                                            }
                                                            catch
                                                            {
                                                                cellFormat.fontXelement = null;
                                                            }
                                                        }
                                                        ExcelsharedStringsToBeInerted stringToInsert = _excelStringsToBeInserted.FirstOrDefault(p => p.PositionFrom == sharedStringId);
                                                        if (stringToInsert != null)
                                                        {
                                                            if (cellFormat.fontXelement != null)
                                                            {
                                                                // The stored string is wrapped in si when it is not
                                                                // already one, so its rPr descendants can be found.
                                                                XElement sharedStringElement = stringToInsert.sharedString.Contains("<si>") ? XElement.Parse(stringToInsert.sharedString) : XElement.Parse(string.Format("<si>{0}</si>", stringToInsert.sharedString));
                                                                IEnumerable<XElement> runPropertyElements = sharedStringElement.Descendants().Where(f => f.Name.LocalName == "rPr");
                                                                foreach (XElement runPropertyElement in runPropertyElements)
                                                                {
                                                                    foreach (XElement fonts in cellFormat.fontXelement.DescendantNodes())
                                                                    {
                                                                        // Only font children listed in
                                                                        // _listOfExcelStyleElementsToaddBackIn are added,
                                                                        // and only when the run properties lack one with
                                                                        // that name; adding an element that already has a
                                                                        // parent adds a copy, so fontXelement stays
                                                                        // unchanged.
                                                                        if (_listOfExcelStyleElementsToaddBackIn.Any(p => p == fonts.Name.LocalName))
                                                                        {
                                                                            IEnumerable<XElement> existingElements = runPropertyElement.Descendants().Where(f => f.Name.LocalName == fonts.Name.LocalName);
                                                                            if (existingElements.Count() < 1)
                                                                            {
                                                                                runPropertyElement.Add(fonts);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                string newValue = stringToInsert.newValue;
                                                                // The copy gets the next newSharedStringCounter
                                                                // number, and the cell value becomes that number.
                                                                newSharedStringCounter++;
                                                                ExcelsharedStringsToBeInerted newString = new ExcelsharedStringsToBeInerted(newValue, newSharedStringCounter, sharedStringElement.ToString(), cellReference, SheetNumberString);
                                                                _excelStringsToBeInserted.Add(newString);
                                                                valueToAdd = newSharedStringCounter.ToString();
                                                            }
                                                        }
                                                        // The style index is spent after one shared-string
                                                        // value, so the next value must come from a cell
                                                        // with its own s.
                                                        currentExcelFormatIdinSheet = -1;
                                                    }
                                                }
                                            }
                                            else if (lastElement == "f" || lastElement == "calculatedColumnFormula")
                                            {
                                                valueToAdd = reader.Value;
                                                excelIsFormula = true;
                                                // Quoted strings in a formula get the formula
                                                // parameters, bracketed names get every parameter
                                                // with a find text, and a formula with neither gets
                                                // the formula parameters by regex.
                                                if (reader.Value.Contains('"') || reader.Value.Contains("["))
                                                {
                                                    if (reader.Value.Contains('"'))
                                                    {
                                                        foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind) && px.ExcelFormula))
                                                        {
                                                            valueToAdd = breakUpQuoatedStrings(valueToAdd, p, false, false, '"');
                                                        }
                                                    }
                                                    if (reader.Value.Contains("[") && reader.Value.Contains("]"))
                                                    {
                                                        foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind)))
                                                        {
                                                            valueToAdd = breakUpBracketedStringsAndThenCompare(valueToAdd, p, false, false);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind) && px.ExcelFormula))
                                                    {
                                                        valueToAdd = applyRegExToText(valueToAdd, p, false, false, false, false);
                                                    }
                                                }
                                            }
                                            else if (lastElement == "definedName" && reader.Value.Contains("[") && !reader.Value.Contains("[#"))
                                            {
                                                valueToAdd = reader.Value;
                                                foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind)))
                                                {
                                                    valueToAdd = breakUpBracketedStringsAndThenCompare(valueToAdd, p, false, false);
                                                }
                                            }
                                            else if (lastElement == "oddHeader")
                                            {
                                                // Header and footer text is replaced with the "hdr"
                                                // and "ftr" part kinds after listOfXmlTrace is
                                                // cleared.
                                                listOfXmlTrace = new List<UpdateXMLtrace>();
                                                valueToAdd = replaceValueForEachParameter(reader.Value, false, "hdr", _multipleParameters);
                                            }
                                            else if (lastElement == "oddFooter")
                                            {
                                                listOfXmlTrace = new List<UpdateXMLtrace>();
                                                valueToAdd = replaceValueForEachParameter(reader.Value, false, "ftr", _multipleParameters);
                                            }
                                            else if (lastElement == "t")
                                            {
                                                listOfXmlTrace = new List<UpdateXMLtrace>();
                                                valueToAdd = replaceValueForEachParameter(reader.Value, false, documentPart, _multipleParameters);
                                            }
                                            else
                                            {
                                                valueToAdd = reader.Value;
                                            }
                                        }
                                        else
                                        {
                                            valueToAdd = reader.Value;
                                        }
                                    }
                                    else
                                    {
                                        valueToAdd = reader.Value;
                                    }

                                    if (_isThisWord || _isThisPdf)
                                    {
                                        // With merge fields on, a Word field instruction is
                                        // trimmed, replaced, then padded with one space on each
                                        // side. Example: "MERGEFIELD Name" becomes " MERGEFIELD
                                        // Name " when nothing matches.
                                        if (lastElement == "w:instrText" && _localSettings.MergeFields && !string.IsNullOrEmpty(valueToAdd))
                                        {
                                            valueToAdd = valueToAdd.Trim();
                                            foreach (parameters p in _multipleParameters.Where(px => !string.IsNullOrEmpty(px.TextToFind)))
                                            {
                                                valueToAdd = applyRegExToText(valueToAdd, p, false, false, false, false);
                                            }
                                            valueToAdd = string.Format(" {0} ", valueToAdd);
                                        }
                                    }

                                    // Ordinary text has runs of new lines reduced by
                                    // ReplaceRepeatingNewlines before escaping; formula text is
                                    // only escaped, with the flag set to false.
                                    if (!excelIsFormula)
                                    {
                                        valueToAdd = ReplaceRepeatingNewlines(valueToAdd);
                                        valueToAdd = replaceXmlInvalidCharacters(valueToAdd, true);
                                    }
                                    else
                                    {
                                        valueToAdd = replaceXmlInvalidCharacters(valueToAdd, false);
                                    }

                                    if (currentParagraphcount != 0)
                                    {
                                        bodyOfPgraph = string.Format("{0}{1}", bodyOfPgraph, valueToAdd);
                                    }
                                    else
                                    {
                                        // A metadata element's text is swapped for the new
                                        // property value, once, after which the flag clears.
                                        if (thisIsMetaData)
                                        {
                                            valueToAdd = UpdateDocumentPropertiesValue(valueToAdd, lastElement, EntryName, EntryFullName);
                                            thisIsMetaData = false;
                                        }
                                        // A custom property's value text is replaced under the
                                        // property name found in its name attribute.
                                        if (EntryName == "custom.xml" && customPropertyFound && lastElement.StartsWith("vt:"))
                                        {
                                            valueToAdd = UpdateDocumentPropertiesValue(reader.Value, customPropertyName, "custom.xml", EntryFullName);
                                            customPropertyFound = false;
                                            customPropertyName = "";
                                        }
                                        writemyxml(xmlWriter, valueToAdd);
                                    }
                                    break;
                                }

                            // Processing instructions and the XML declaration are written again
                            // from name and value; node types with no case here write nothing.
                            case XmlNodeType.ProcessingInstruction:
                                {
                                    writemyxml(xmlWriter, string.Format("<?{0} {1}?>", reader.Name, reader.Value));
                                    break;
                                }

                            case XmlNodeType.XmlDeclaration:
                                {
                                    writemyxml(xmlWriter, string.Format("<?xml {0}?>", reader.Value));
                                    break;
                                }

                            case XmlNodeType.Whitespace:
                                {
                                    // Whitespace is dropped inside a skipped element and inside a
                                    // metadata element whose value is being replaced.
                                    if (skippingElement || thisIsMetaData)
                                    {
                                        break;
                                    }
                                    if (currentParagraphcount != 0)
                                    {
                                        bodyOfPgraph = string.Format("{0}{1}", bodyOfPgraph, reader.Value);
                                    }
                                    else
                                    {
                                        writemyxml(xmlWriter, reader.Value);
                                    }
                                    break;
                                }

                            case XmlNodeType.SignificantWhitespace:
                                {
                                    if (skippingElement)
                                    {
                                        break;
                                    }
                                    if (currentParagraphcount != 0)
                                    {
                                        bodyOfPgraph = string.Format("{0}{1}", bodyOfPgraph, reader.Value);
                                    }
                                    else
                                    {
                                        writemyxml(xmlWriter, reader.Value);
                                    }
                                    break;
                                }

                            case XmlNodeType.EndElement:
                                {
                                    // Only a:p and w:p close a nesting level; a level of zero lets
                                    // the top of the loop flush the batch.
                                    if (reader.Name == "a:p" || reader.Name == "w:p")
                                    {
                                        levelOfparagraphCount--;
                                    }

                                    if (_isThisExcel)
                                    {
                                        if (excelFontFound && reader.Name == "font")
                                        {
                                            excelFontFound = false;
                                        }
                                        if (styleCellStyles && reader.Name == "cellStyles")
                                        {
                                            styleCellStyles = false;
                                        }
                                        if (styleCellStylesXfs && reader.Name == "cellStyleXfs")
                                        {
                                            styleCellStylesXfs = false;
                                        }
                                        // Ending a cell clears its style index and reference so
                                        // the next cell starts from nothing.
                                        if (reader.Name == "c")
                                        {
                                            currentExcelFormatIdinSheet = -2;
                                            cellReference = "";
                                        }
                                    }

                                    // At the end of sharedStrings, each parameter whose find text
                                    // equals an existing shared string gets a new si with its
                                    // replacement text, numbered on from sharedStringCounter and
                                    // remembered for the sheets, which are matched only once this
                                    // part has been processed.
                                    if (_isThisSharedStrings && _localSettings.MergeUpdateMultipleFromSingleList && reader.Name == "sst")
                                    {
                                        foreach (parameters p in _multipleParameters)
                                        {
                                            ExcelsharedStringsHelper sstring = _excelSharedStringsHelper.FirstOrDefault(j => j.sharedString == p.TextToFind);
                                            if (sstring != null)
                                            {
                                                sharedStringCounter++;

                                                ExcelsharedStringsHelper newSsTRING = new ExcelsharedStringsHelper();
                                                newSsTRING.sharedString = p.TextToReplace;
                                                newSsTRING.mergeStringId = sstring.mergeStringId;
                                                newSsTRING.positionInStrings = sharedStringCounter;
                                                _excelSharedStringsHelperNewExcelEntries.Add(newSsTRING);
                                                writemyxml(xmlWriter, string.Format("<si><t>{0}</t></si>", replaceXmlInvalidCharacters(p.TextToReplace, true)));
                                            }
                                        }

                                    }

                                    // The tracked-deletion flag clears at the end of w:del, before
                                    // the skip checks, so it also clears inside skipped content.
                                    if (reader.Name.ToLower() == "w:del") IsTrackedChange = false;
                                    if (skippingElement && reader.Name != skippedElementName)
                                    {
                                        break;
                                    }
                                    // The end tag of the skipped element ends skipping and is
                                    // itself left out.
                                    if (skippingElement && reader.Name == skippedElementName)
                                    {
                                        skippingElement = false;
                                        break;
                                    }
                                    if (reader.Name == "a:majorFont") findFontHeadingMajor = false;
                                    if (reader.Name == "a:minorFont") findFontHeading = false;
                                    if (reader.Name == "w:docDefaults") findDocDefaults = false;
                                    // At the end of docDefaults run properties, whichever of w:sz
                                    // and w:szCs was missing is written from its template with the
                                    // global size.
                                    if (reader.Name == "w:rPr" && findDocDefaults && _localSettings.GlobalFontSize != 0)
                                    {
                                        if (!szFound)
                                        {
                                            styleXml = SollaTra.Properties.Resources.WordDocDefaultSZ.Replace("[X]", _localSettings.GlobalFontSize.ToString());
                                            writemyxml(xmlWriter, styleXml);
                                            numberOfSubstitutions++;

                                        }
                                        if (!szCsFound)
                                        {
                                            styleXml = SollaTra.Properties.Resources.WordDocDefaultSZCZ.Replace("[X]", _localSettings.GlobalFontSize.ToString());
                                            writemyxml(xmlWriter, styleXml);
                                            numberOfSubstitutions++;

                                        }
                                    }

                                    if (_isThisExcel)
                                    {
                                        // This second chance writes the override columns at the
                                        // end of sheetData when they were not written before it.
                                        if (reader.Name == "sheetData" && !string.IsNullOrEmpty(_localSettings.GlobalFontName) && !excelOverrideColsWritten)
                                        {
                                            writeExcelOverrideCols(xmlWriter);
                                            excelOverrideColsWritten = true;
                                        }

                                        if (reader.Name == "fonts")
                                        {
                                            if (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || _localSettings.GlobalFontSize != 0)
                                            {
                                                // The appended font uses half the global size, as
                                                // Excel sz is in points. Example: 24 gives 12;
                                                // without a global size the first collected size is
                                                // used, or 11 when it does not parse.
                                                int fontSizeValue = _localSettings.GlobalFontSize != 0 ? _localSettings.GlobalFontSize.Value / 2 : 11;
                                                int fontSizeValueExcel = 0;
                                                if (_excelFontNames.Count == 0) _excelFontNames.Add("Calibri");
                                                if (_excelFontSizeList.Count == 0) _excelFontSizeList.Add(fontSizeValue.ToString());
                                                if (!int.TryParse(_excelFontSizeList[0], out fontSizeValueExcel)) fontSizeValueExcel = 11;

                                                string FontNameUsedValue = string.IsNullOrEmpty(_localSettings.GlobalFontName) ? _excelFontNames[0] : _localSettings.GlobalFontName;
                                                fontSizeValueExcel = _localSettings.GlobalFontSize == 0 ? fontSizeValueExcel : _localSettings.GlobalFontSize.Value / 2;

                                                writemyxml(xmlWriter, $"<font> <sz val=\"{fontSizeValueExcel.ToString()}\" /><color theme=\"1\" /><name val=\"{FontNameUsedValue}\" /></font>");
                                            }
                                        }

                                        if (reader.Name == "cellXfs")
                                        {
                                            if (!string.IsNullOrEmpty(_localSettings.GlobalFontName) || _localSettings.GlobalFontSize != 0)
                                            {
                                                // fontId is the number of font names collected,
                                                // which is the zero-based index of the font just
                                                // appended when each existing font had one name.
                                                // Example: three fonts give fontId="3".
                                                writemyxml(xmlWriter, $"<xf numFmtId=\"0\" fontId=\"{_excelFontNames.Count}\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/>");
                                            }
                                            styleCellXfs = false;
                                        }
                                    }

                                    if (reader.Name == "font")
                                    {
                                        readingExcelFont = false;
                                    }
                                    // In Excel an si or a:p end closes the buffer and passes it to
                                    // the paragraph helper right away, not at the top of the loop.
                                    if (_isThisExcel && (reader.Name == "si" || reader.Name == "a:p"))
                                    {
                                        bodyOfPgraph = string.Format("{0}</{1}>", bodyOfPgraph, reader.Name);
                                        processParagraphWordPowerPoint_ExcelDrawingTextBoxesWithParagraphs2(reader, xmlWriter, ref currentParagraphcount, ref bodyOfPgraph, ref runType, vmlTextBoxXmlParagraphs
                                            , vmlTextBoxInnerXmlText, false, documentPart, EntryName, EntryFullName, _multipleParameters);
                                    }
                                    else
                                    {
                                        if (reader.Name == "p:sp" && !documentPartFound) documentPart = "";

                                        if (currentParagraphcount != 0)
                                        {
                                            bodyOfPgraph = string.Format("{0}</{1}>", bodyOfPgraph, reader.Name);
                                        }
                                        else
                                        {

                                            // At the end of a property container, each whole-value
                                            // change for an element not met inside the container
                                            // is added before the end tag.
                                            if (_documentPropertyChangesXref.Any(p => !string.IsNullOrEmpty(p.ContainerProperty) && p.ContainerProperty.ToLower() == reader.Name.ToLower() && p.xmlPartName.ToLower() == EntryName.ToLower()))
                                            {

                                                foreach (parameters p in _documentPropertyChanges.Where(d => (string.IsNullOrEmpty(d.TextToFind) || d.TextToFind == ".*") && !string.IsNullOrEmpty(d.TextToReplace)))
                                                {
                                                    xmlBySchemaCategory xmlSchema = _documentPropertyChangesXref.FirstOrDefault(o => o.Id == p.XmlSchemaId && !string.IsNullOrEmpty(o.ContainerProperty) && string.IsNullOrEmpty(o.Attribute) && o.xmlPartName.ToLower() == EntryName.ToLower());
                                                    if (xmlSchema != null && xmlSchema.ContainerProperty.ToLower() == reader.Name.ToLower())
                                                    {
                                                        if (!XmlElementCollection.Contains(xmlSchema.element.ToLower()))
                                                        {
                                                            XmlElementCollection.Add(xmlSchema.element.ToLower());
                                                            numberOfSubstitutions++;
                                                            // custom.xml properties are built from the
                                                            // CustomXmlProperty template with the next pid, the
                                                            // element name and the escaped value.
                                                            if (EntryName == "custom.xml")
                                                            {
                                                                numberPidForCustom++;
                                                                string customDocProperty = SollaTra.Properties.Resources.CustomXmlProperty.Replace("{0}", numberPidForCustom.ToString()).Replace("{1}", xmlSchema.element).Replace("{2}", replaceXmlInvalidCharacters(p.TextToReplace, true));
                                                                writemyxml(xmlWriter, customDocProperty);

                                                            }

                                                            else
                                                            {
                                                                // An element name with no prefix borrows the
                                                                // container's prefix. Example: container
                                                                // cp:coreProperties gives "cp:", so keywords is
                                                                // written as cp:keywords with the schema's nameSpace
                                                                // text in its start tag.
                                                                string prefix = "";
                                                                if (!xmlSchema.element.Contains(':') && reader.Name.Contains(":"))
                                                                {
                                                                    prefix = reader.Name.Substring(0, reader.Name.IndexOf(':') + 1);
                                                                }
                                                                string xmlTemp = string.Format("<{2}{0} {3}>{1}</{2}{0}>", xmlSchema.element, replaceXmlInvalidCharacters(p.TextToReplace, true),
                                                                    prefix, xmlSchema.nameSpace);
                                                                writemyxml(xmlWriter, xmlTemp);
                                                            }

                                                        }

                                                    }

                                                }

                                            }
                                            // A metadata element that had no text gets the new
                                            // value written just before its end tag.
                                            if (thisIsMetaData)
                                            {
                                                thisIsMetaData = false;

                                                string valToReturn = UpdateDocumentPropertiesValue("", lastElement, EntryName, EntryFullName);
                                                if (!string.IsNullOrEmpty(valToReturn))
                                                {
                                                    writemyxml(xmlWriter, valToReturn);
                                                }

                                            }
                                            writemyxml(xmlWriter, string.Format("</{0}>", reader.Name));
                                        }
                                    }

                                    // Leaving the container element ends container-bound matching.
                                    if (reader.Name != null && !string.IsNullOrEmpty(LastContainerElement) && LastContainerElement == reader.Name) LastContainerElement = "";

                                    // Formula mode ends with the formula element, so later text is
                                    // escaped as ordinary text again.
                                    if (_isThisExcel && (reader.Name == "calculatedColumnFormula" || reader.Name == "f"))
                                    {
                                        excelIsFormula = false;
                                    }
                                    break;
                                }
                        }
                    }
                    while (dispatchAgain);

                }
            }
        }

    }
}

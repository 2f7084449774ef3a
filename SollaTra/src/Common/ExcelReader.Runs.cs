/*
 * Pulls the visible text out of document XML so find-and-replace can work on plain strings, then
 * writes the results back. The retrieve methods walk Word, PDF or Excel runs, or Visio text, and
 * append each text piece to the shared listOfXmlTrace with its formatting and its offsets in the
 * returned string. They then overwrite the piece in the XML with its index in that list, or, on
 * the string-based Visio path, with a [[((n))]] placeholder. The update methods must run later on
 * the same tree or string: they read those indexes back, put each entry's value in place, and
 * remove emptied elements and paragraphs when the settings allow. The replacement methods choose,
 * per parameter and per document section, between entire-cell, whole-word and regex matching,
 * optionally limited to quoted or bracketed parts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Presentation;
using SollaTra.Common;

using LorsaNex;


namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        /// <summary>
        /// Returns the concatenated text of the selected runs and records one listOfXmlTrace entry
        /// per text piece. Each recorded t, instrText or noBreakHyphen element has its content
        /// replaced by that entry's index, which updateRunsByUsingXmlTrace2 later parses. When tf
        /// is not null, that same object is modified and shared by every run and entry, so
        /// formatting flags accumulate across runs instead of starting fresh.
        /// </summary>
        string retrieveRunsAndReplacetWithNumberCreateFormat2(XElement element, bool hyperlinks, TextFormatting tf )
        {
            // Accumulates the plain text; each entry's StartingPoint and EndingPoint are offsets
            // into this string.
            var resultNum = "";
            var retVal = "";
            var thisIsAHyperlink = false;
            TextFormatting mainTextFormat = null;
            var styleOfMainFormat = "Normal";
            // The run element name is chosen from the serialized element, while paragraphs are
            // always matched by the local name p.
            var localRunName = getLocalRunName(element.ToString());
            
            // DescendantsAndSelf yields nodes in document order, so paragraph markers fall between
            // the runs they separate and entries follow reading order.
            foreach (var run in element.DescendantsAndSelf().Where(p => p.Name.LocalName == localRunName || p.Name.LocalName == "p"))
            {
                
                if (run.Name.LocalName == "p")
                {
                    // A new paragraph flags the last existing entry as ending a line.
                    // listOfXmlTrace is not cleared here, so that entry can come from an earlier
                    // call.
                    if (listOfXmlTrace.Count > 0) listOfXmlTrace[listOfXmlTrace.Count-1].LineBreakPosition = true;
                }
                else if (run.Name.LocalName == localRunName)
                {
                    // Only innermost runs are handled, so text inside nested runs is not counted
                    // twice.
                    if (run.Descendants().Where(p => p.Name.LocalName == localRunName).Any()) continue;
                    thisIsAHyperlink = isMyParentaHyperlink(run);
                    // The hyperlinks flag selects one kind only: true keeps runs under a
                    // hyperlink, false keeps the rest, so covering a whole part takes two calls.
                    if (thisIsAHyperlink && !hyperlinks) continue;
                    if (!thisIsAHyperlink & hyperlinks) continue;

                    mainTextFormat = (tf == null) ? new TextFormatting() : tf;
                    styleOfMainFormat = "Normal";
                    // For Word and PDF, the style comes from the first pStyle under the run's
                    // parent; if it has several val attributes, the last one wins. Without a
                    // pStyle the style stays Normal.
                    if (_isThisWord || _isThisPdf)
                    {
                        var pStyle = run.Parent.Descendants().Where(p => p.Name.LocalName == "pStyle").FirstOrDefault();
                        if (pStyle != null)
                        {
                            foreach (var pAttr in pStyle.Attributes())
                            {
                                if (pAttr.Name.LocalName == "val")
                                {
                                    styleOfMainFormat = pAttr.Value;
                                }
                            }
                        }
                    }
                    foreach (var xElement in run.Descendants())
                    {
                        
                        
                        // Formatting comes from rPr in two forms: child elements such as b or u,
                        // and attributes on rPr itself such as b="1".
                        if (xElement.Name.LocalName == "rPr")
                        {
                            foreach (var d in xElement.Descendants())
                            {
                                // A val of 0, false, off or none switches the format off.
                                string onOff = (string)d.Attributes().FirstOrDefault(a => a.Name.LocalName == "val");
                                // For example, an empty b element sets Bold, while b with val "0"
                                // leaves Bold as it was. Flags are only switched on here, never
                                // cleared, apart from VerticalAlign below.
                                if (d.Value != null && onOff != "0" && onOff != "false" && onOff != "off" && onOff != "none")
                                {
                                    if (d.Name.LocalName == "u") mainTextFormat.Underlined = true;
                                    if (d.Name.LocalName == "strike") mainTextFormat.Strike = true;
                                    if (d.Name.LocalName == "b") mainTextFormat.Bold = true;
                                    if (d.Name.LocalName == "i") mainTextFormat.Italics = true;
                                    if (d.Name.LocalName == "vertAlign") mainTextFormat.VerticalAlign = true;
                                }

                                var ParentOfd = d.Parent == null ? "" : d.Parent.Name.LocalName;
                                foreach (var attr in d.Attributes())
                                {
                                    if (attr.Value != null && attr.Name.LocalName == "srgbClr" && d.Name.LocalName == "color")
                                    {
                                        if (attr.Name.LocalName == "val") mainTextFormat.colorId = attr.Value;
                                    }
                                    else if (attr.Value != null && attr.Name.LocalName == "val" && d.Name.LocalName == "color")
                                    {
                                        mainTextFormat.colorId = attr.Value;
                                    }
                                    else if (attr.Value != null && attr.Name.LocalName == "val" && d.Name.LocalName == "highlight")
                                    {
                                        mainTextFormat.highlightId = attr.Value;
                                    }
                                    // These checks run independently of the color and highlight
                                    // chain above, so a val under a solidFill or highlight parent
                                    // can also set the colour or highlight id.
                                    if (attr.Value != null && attr.Name.LocalName == "val" && ParentOfd == "solidFill")
                                    {
                                        mainTextFormat.colorId = attr.Value;
                                    }
                                    else if (attr.Value != null && attr.Name.LocalName == "val" && ParentOfd == "highlight")
                                    {
                                        mainTextFormat.highlightId = attr.Value;
                                    }
                                    // A vertAlign val other than "superscript" clears VerticalAlign
                                    // again, so only a superscript val keeps the flag.
                                    if (d.Value != null && attr.Value != null && attr.Name.LocalName == "val" && attr.Value != "superscript" && d.Name.LocalName == "vertAlign")
                                    {
                                        mainTextFormat.VerticalAlign = false;
                                    }
                                }
                            }
                            // Only the exact values sng, sngStrike and 1 switch a flag on; other
                            // attribute values leave the flags unchanged.
                            foreach (var attribute in xElement.Attributes())
                            {
                                if (attribute.Value != null)
                                {
                                    if (attribute.Name.LocalName == "u" && attribute.Value == "sng") mainTextFormat.Underlined = true;
                                    if (attribute.Name.LocalName == "strike" && attribute.Value == "sngStrike") mainTextFormat.Strike = true;
                                    if (attribute.Name.LocalName == "b" && attribute.Value == "1") mainTextFormat.Bold = true;
                                    if (attribute.Name.LocalName == "i" && attribute.Value == "1") mainTextFormat.Italics = true;
                                }
                            }

                        }
                        // A line break inside the run flags the most recent entry, just as a new
                        // paragraph does.
                        if (xElement.Name.LocalName == "br")
                        {
                            if (listOfXmlTrace.Count > 0) listOfXmlTrace[listOfXmlTrace.Count - 1].LineBreakPosition = true;
                        }
                        // instrText counts as text only when MergeFields is set; otherwise field
                        // codes keep their original content.
                        if (xElement.Name.LocalName == "t" || xElement.Name.LocalName == "tab" || (xElement.Name.LocalName == "instrText" && _localSettings.MergeFields) || xElement.Name.LocalName == "noBreakHyphen")
                        {
                            var updateTraceXmlRuns = new UpdateXMLtrace();
                            // A non-breaking hyphen contributes "-" to the text and is flagged so
                            // the update pass can tell it apart.
                            if (xElement.Name.LocalName == "noBreakHyphen")
                            {
                                retVal = "-";
                                updateTraceXmlRuns.noBreakHyphen = true;
                            }
                            else
                            {
                                updateTraceXmlRuns.noBreakHyphen = false;
                            }
                            if (xElement.Name.LocalName == "t" || xElement.Name.LocalName == "instrText")
                            {
                                retVal = xElement.Value;
                            }
                            else if (xElement.Name.LocalName == "tab")
                            {
                                retVal = "\t";
                            }

                            updateTraceXmlRuns.textFormat = (mainTextFormat == null) ? new TextFormatting() : mainTextFormat;
                            updateTraceXmlRuns.preserveSpace = false;
                            // The range is inclusive: with resultNum "Hello" and retVal " world",
                            // StartingPoint is 5 and EndingPoint is 10. Empty text gives
                            // EndingPoint = StartingPoint - 1.
                            updateTraceXmlRuns.StartingPoint = resultNum.Length;
                            updateTraceXmlRuns.EndingPoint = updateTraceXmlRuns.StartingPoint + retVal.Length - 1;
                            updateTraceXmlRuns.LineBreakPosition = false;
                            updateTraceXmlRuns.value = retVal;
                            resultNum = string.Format("{0}{1}", resultNum, retVal);
                            listOfXmlTrace.Add(updateTraceXmlRuns);
                            // StyleId is written onto the format object itself, so when that
                            // object is shared, every entry that references it gets this run's
                            // style.
                            updateTraceXmlRuns.textFormat.StyleId = styleOfMainFormat;
                            // Tabs keep their content and so carry no index. Every other recorded
                            // element now holds its index as text, for example "2" for the third
                            // entry.
                            if (xElement.Name.LocalName != "tab")
                            {
                                xElement.Value = string.Format("{0}", listOfXmlTrace.Count - 1);

                            }

                        }
                    }
                   
                }
            }
            return resultNum;
        }
       

      

        /// <summary>
        /// Returns the italics open or close marker when the format is italic, and an empty string
        /// for any other format.
        /// </summary>
        string getHooks(TextFormatting t, bool starting)
        {
            var retVal = "";
            if (t.Italics)
            {
                if (starting)
                {
                    retVal = string.Format("{0}{1}", retVal, "[[[italics]]]");
                }
                else
                {
                    retVal = string.Format("{0}{1}", retVal, "[[[\\italics]]]");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Strips both italics markers wherever they occur; other text is left untouched.
        /// </summary>
        string removeAllHooks(string instring)
        {
            var retVal = instring;
            retVal= retVal.Replace("[[[\\italics]]]", "");
           return retVal.Replace("[[[italics]]]", "");
        }

        /// <summary>
        /// Writes the values of listOfXmlTrace entries back into elements that the retrieve pass
        /// numbered, choosing runs with the same hyperlink filter. The filter must match the
        /// retrieve call, because int.Parse throws on any element that does not hold an index.
        /// Emptied hyphen elements are removed afterwards. When RemoveEmptyParagraph is set,
        /// paragraphs left without text are removed too.
        /// </summary>
        void updateRunsByUsingXmlTrace2(XElement element, bool hyperlinks)
        {
            var emptyParagraph=new List<XElement>();
            var emptyRunsToRemove = new List<XElement>();
            var thisIsAHyperlink = false;
            var localRunName = "r";
            // For Excel, shared-string items (si) are treated as runs unless the XML contains
            // DrawingML runs (a:r).
            if (_isThisExcel && !element.ToString().Contains("a:r")) localRunName = "si";
            // The descendant list is captured before any element changes, so the removals later
            // cannot affect which runs are visited.
            var listOfElements = element.DescendantsAndSelf().Select(p => p).ToList();
            foreach (var run in listOfElements.Where(p => p.Name.LocalName == localRunName))
            {
                if (run.Descendants().Where(p => p.Name.LocalName == localRunName).Any()) continue;
                thisIsAHyperlink = isMyParentaHyperlink(run);
                if (thisIsAHyperlink && !hyperlinks) continue;
                if (!thisIsAHyperlink & hyperlinks) continue;
                foreach (var xElement in run.Descendants())
                {
                    // Tabs were never numbered, so any text inside them is cleared and no entry is
                    // read for them.
                    if (xElement.Name.LocalName == "tab" && !String.IsNullOrEmpty(xElement.Value.ToString()))
                    {
                        xElement.Value = "";
                    }
                    // An entry value that is still "-" means the hyphen survived, so the element
                    // is emptied back to a bare hyphen. An empty value queues the run for the
                    // paragraph check and the hyphen element for removal.
                    if (xElement.Name.LocalName == "noBreakHyphen")
                    {
                        var index = int.Parse(xElement.Value);
                        if (listOfXmlTrace[index].value == "-")
                        {
                            xElement.Value = "";
                        }
                        else if (String.IsNullOrEmpty(listOfXmlTrace[index].value))
                        {
                            emptyParagraph.Add(xElement.Parent);
                            emptyRunsToRemove.Add(xElement);
                        }

                    }

                    // Because of operator precedence, this matches t, or instrText only when
                    // MergeFields is set, and only when the element is not empty.
                    if ((xElement.Name.LocalName == "t" || xElement.Name.LocalName == "instrText" && _localSettings.MergeFields) && !String.IsNullOrEmpty(xElement.Value.ToString()))
                    {
                        var index = int.Parse(xElement.Value);
                      xElement.Value = listOfXmlTrace[index].value;
                      xElement.Value = listOfXmlTrace[index].value;
                        // In Word and PDF, a run whose text became empty is queued so its
                        // paragraph can be checked for removal.
                        if ((_isThisWord || _isThisPdf) && String.IsNullOrEmpty(listOfXmlTrace[index].value))
                        {
                            emptyParagraph.Add(xElement.Parent);
                        }
                        // In Excel, an emptied text becomes a single space and is marked
                        // preserveSpace, so it gets the marker attribute below.
                        if (_isThisExcel && String.IsNullOrEmpty(listOfXmlTrace[index].value))
                        {
                        xElement.Value = " ";
                        emptyParagraph.Add(xElement.Parent);
                        listOfXmlTrace[index].preserveSpace = true;   
                        }
                        if (listOfXmlTrace[index].preserveSpace)
                        {
                            // The marker attribute is added only when the serialized element does
                            // not already contain xml:space, compared case-insensitively.
                            if (!xElement.ToString().ToLower().Contains("xml:space"))
                            {
                                if (_isThisWord || _isThisExcel || _isThisPdf)
                                {
                                    var xa = new XAttribute("temporaryspaceattribute", "preserve");
                                    xElement.Add(xa);
                                }
                            }
                            
                        }
                    }
                }

            }
            // Removal happens after the loop so the descendant enumeration above is not disturbed.
            foreach (var xElement in emptyRunsToRemove)
            {
                xElement.Remove();
            }
            if (emptyParagraph.Count > 0 && _localSettings.RemoveEmptyParagraph)
            {
                // all runs with in a paragraph need to be empty before the paragraph is deleted

                foreach (var xElement in emptyParagraph)
                {
                    // Each queued item is a run, so its parent is the paragraph. A paragraph is
                    // removed only when none of its t descendants has text.
                    var parentParagraph = xElement.Parent;
                    if (parentParagraph != null)
                    {
                        if (!parentParagraph.Descendants().Where(p => p.Name.LocalName == "t" && !String.IsNullOrEmpty(p.Value)).Any())
                        {
                            // The same paragraph can be queued through several runs. Once it has
                            // been removed it has no parent, and XNode.Remove then throws
                            // InvalidOperationException, which this catch absorbs.
                            try
                            {
                                parentParagraph.Remove();
                            }
                            catch (Exception)
                            {
                                
                              
                            }
                            
                        }
                    }

                }
            }
        }

        

        /// <summary>
        /// Recursively collects character formats from Visio Row elements, one TextFormatting per
        /// IX value. Rows with the same IX merge into one entry whatever their section. The list is
        /// created lazily, so the method returns null when no usable Row exists and result was
        /// null.
        /// </summary>
        List<TextFormatting> getVisioTextFormatting(XElement element, List<TextFormatting> result)
        {

            if (element.Name.LocalName == "Row"
                && element.NodeType == XmlNodeType.Element)
            {
                int tempIx = -1;
                foreach (XAttribute attribute in element.Attributes())
                {
                    if (attribute.Name.LocalName == "IX")
                    {
                        // A missing or non-numeric IX leaves tempIx at -1, and such a Row is
                        // skipped without looking at its children.
                        if (!int.TryParse(attribute.Value, out tempIx))
                        {
                            tempIx = -1;
                        }
                    }
                }
                if (tempIx > -1)
                {
                    foreach (var el in element.Elements())
                    {
                        if (el.Name.LocalName == "Cell")
                        {

                            if (result == null) result = new List<TextFormatting>();
                            var t = result.FirstOrDefault(p => p.id == tempIx);
                            if (t == null)
                            {
                                t = new TextFormatting(tempIx);
                                result.Add(t);
                            }
                            var txt = "";
                            // N must come before V in the attribute order, because the switch
                            // reads the name captured from N. Cells without a recognised N change
                            // nothing.
                            foreach (XAttribute attribute in el.Attributes())
                            {
                                if (attribute.Name.LocalName == "N") txt = attribute.Value;   
                                if (attribute.Name.LocalName == "V" && attribute.Value != null)
                                {
                                   
                                    switch (txt)
                                    {
                                        case "Strikethru":
                                            if (attribute.Value != null)
                                            {
                                                if (attribute.Value == "1") t.Strike = true;
                                            }
                                            break;
                                        case "Style":
                                            var num = 0;
                                            var worked = int.TryParse(attribute.Value, out num);
                                            // A non-numeric Style value moves on to the next
                                            // attribute; numbers not listed below leave the flags
                                            // unchanged.
                                            if (!worked) continue;
                                            switch (num)
                                            {
                                                case 4:
                                                    t.Underlined = true;
                                                    break;
                                                case 17:
                                                    t.Bold = true;
                                                    break;
                                                case 21:
                                                    t.Underlined = true;
                                                    t.Bold = true;
                                                    break;
                                                case 34:
                                                    t.Italics = true;
                                                    break;
                                                case 38:
                                                    t.Underlined = true;
                                                    t.Italics = true;
                                                    break;
                                                case 51:
                                                    t.Italics = true;
                                                    t.Bold = true;
                                                    break;
                                                case 55:
                                                    t.Underlined = true;
                                                    t.Italics = true;
                                                    t.Bold = true;
                                                   break;

                                            }

                                            break;
                                    }


                                }
                            }
                        }
                    }
                }


            }
            else
            {
                // Elements other than Row are searched recursively; Row elements are not searched
                // below their cells.
                foreach (var el in element.Elements())
                {
                    result = getVisioTextFormatting(el, result);
                }
            }

            return result;
        }
             
        
        
        /// <summary>
        /// Recursively numbers Visio tp, cp and pp markers. A Row sets the current format id from
        /// its IX, or 0 when IX is unparseable. A Text element passes its serialized XML down as
        /// textElementValue. Each leaf marker gets a trace entry whose value is the text that
        /// follows that marker in textElementValue, and its own content is replaced by the entry's
        /// index.
        /// </summary>
        string retrieveVisioRunsAndReplaceWithNumber3(XElement element, string result,List<TextFormatting> listOfFormats, TextFormatting textFormat, string textElementValue = "")
        {
            if ((element.Name.LocalName == "Row"))
            {
                textFormat = new TextFormatting();
                foreach (var attribute in element.Attributes())
                {
                    if (attribute.Name.LocalName == "IX")
                    {
                        var theNumber = 0;
                        if (!int.TryParse(attribute.Value, out theNumber)) theNumber = 0;
                        textFormat.id = theNumber;
                    }
                }
            }
            if (element.Name.LocalName == "Text")
            {
                textElementValue = element.ToString();
            }
            if (!element.HasElements)
            {
                if (( element.Name.LocalName == "tp" ||
                     element.Name.LocalName == "cp" ||
                     element.Name.LocalName == "pp") && element.Value != null)
                
                {
                    var xa = element.Attribute("IX");
                    if (xa != null)
                    {
                        var IXid = 0;
                        if (int.TryParse(xa.Value, out IXid))
                        {
                            // The format is looked up by the marker's IX; when nothing matches,
                            // the null becomes a new TextFormatting below.
                            textFormat = listOfFormats.FirstOrDefault(p => p.id == IXid);
                        }
                    }
                    // work out previous and next valus correctly
                    var elvalue = element.StripNamespaces().ToString();
                   
                    // Identical markers before this one are skipped, so each resolves to the text
                    // after its own occurrence.
                    var beginPOS = -1;
                    // n counts earlier siblings with the same name and IX, and the loop searches
                    // n+1 times, so it lands on this marker's own occurrence. For the third cp
                    // with IX="0", n is 2 and the third match is used. textElementValue is a
                    // string snapshot, so indexes written into earlier markers do not shift the
                    // search.
                    for (int n = element.ElementsBeforeSelf().Count(e => e.Name == element.Name && (string)e.Attribute("IX") == (string)xa); n >= 0; n--) beginPOS = textElementValue.IndexOf(elvalue, beginPOS + 1);
                    // Moves past the marker so the value starts at the text that follows it; the
                    // value ends at the next tag.
                    beginPOS += elvalue.Length;
                    var endPos = textElementValue.IndexOf("<", beginPOS + 1);
                    UpdateXMLtrace updateTraceXmlRuns = new UpdateXMLtrace();
                    updateTraceXmlRuns.textFormat = (textFormat == null) ? new TextFormatting() : textFormat;
                    updateTraceXmlRuns.preserveSpace = false;
                    updateTraceXmlRuns.LineBreakPosition = false;
                    updateTraceXmlRuns.StartingPoint = result.Length;
                    // The offsets and the returned text use the marker's own content, while the
                    // stored value is the text found after the marker.
                    updateTraceXmlRuns.EndingPoint = updateTraceXmlRuns.StartingPoint + element.Value.Length - 1;
                    updateTraceXmlRuns.value = textElementValue.Substring(beginPOS, endPos - beginPOS);
                    result = string.Format("{0}{1}", result, element.Value);
                    listOfXmlTrace.Add(updateTraceXmlRuns);
                    element.Value = string.Format("{0}", listOfXmlTrace.Count - 1);
                }
                   
            }
            else
            {
                foreach (var el in element.Elements())
                {
                    result = retrieveVisioRunsAndReplaceWithNumber3(el, result, listOfFormats, textFormat, textElementValue);
                }
            }
            return result;
        }


        /// <summary>
        /// String-based Visio pass. Text outside the current Text element is copied unchanged into
        /// completeelementwithtrace. Inside it, each non-empty stretch between a '&gt;' and the
        /// next '&lt;' becomes a trace entry and is replaced by [[((n))]], where n is that entry's
        /// index. The return value is the concatenated text.
        /// </summary>
        string retrieveVisioRunsAndReplaceWithNumber2(string element, List<TextFormatting> listOfFormats, out string completeelementwithtrace)
        {
            int formatIndex;
            completeelementwithtrace = "";
            if (string.IsNullOrEmpty(element)) return "";
            var result = "";
            var runValue = "";
            var insideHook = false;
            // added as an update for topics  - finds first pair of <Text></Text> tags
            var startAt = element.IndexOf("<Text");
            // endAt points just past the closing '>' of the first /Text>. Characters from startAt
            // to endAt go through the scanner; all others are copied as they are.
            var endAt = element.IndexOf("/Text>") + 6;
            var elementHeader = "";
            formatIndex = 0;
            var iix = 0;
            TextFormatting textFormatForThisRun= null;
            for (int i = 0; i < element.Length; i++)
            {
                if (i < startAt || i > endAt)
                {
                    completeelementwithtrace = string.Format("{0}{1}", completeelementwithtrace, element[i]);
                    continue;
                }
                // A '>' starts a text stretch; the character itself is kept in the output.
                if (element[i] == '>')
                {
                    insideHook = true;
                    completeelementwithtrace = string.Format("{0}{1}", completeelementwithtrace, element[i]);
                    continue;
                }
                if (element[i] == '<' & insideHook)
                {
                    // Empty stretches between adjacent tags produce no entry.
                    if (!string.IsNullOrEmpty(runValue))
                    {
                        // Only &gt; and &lt; are decoded. Other entities stay in the run text.
                        runValue = runValue.Replace("&gt;", ">").Replace("&lt;", "<");
                        // elementHeader holds the text of the tag just before this stretch without
                        // its '>', for example <cp IX="1"/, so the format comes from the nearest
                        // preceding marker. When that tag has no IX, the previous run's format is
                        // kept.
                        iix = elementHeader.IndexOf("IX=\"");
                        if (iix > -1)
                        {
                            var closingQuote = elementHeader.IndexOf("\"", iix + 4);
                            var theIX = closingQuote > -1 ? elementHeader.Substring(iix + 4, closingQuote - iix - 4) : "";
                            // An unparseable IX uses a fresh default format; a parsed IX with no
                            // matching format also falls back to a default.
                            if(! int.TryParse(theIX, out formatIndex))
                            {
                                formatIndex = -1;
                                textFormatForThisRun = new TextFormatting();
                            }
                            else
                            {
                                textFormatForThisRun = listOfFormats.FirstOrDefault(p => p.id == formatIndex);
                                if (textFormatForThisRun == null) textFormatForThisRun = new TextFormatting();
                            }
                                
                        }

                        var updateTraceXmlRuns = new UpdateXMLtrace();
                        updateTraceXmlRuns.preserveSpace = false;
                        updateTraceXmlRuns.StartingPoint = result.Length;
                        updateTraceXmlRuns.EndingPoint = result.Length + runValue.Length - 1;
                        updateTraceXmlRuns.value = runValue;
                        updateTraceXmlRuns.textFormat = textFormatForThisRun;
                        result = string.Format("{0}{1}", result, runValue);

                        listOfXmlTrace.Add(updateTraceXmlRuns);
                        runValue = "";
                        // The placeholder's closing brackets keep [[((1))]] from matching inside
                        // [[((11))]] when updateVisioRunsUsingXMLtrace replaces them.
                        completeelementwithtrace = string.Format("{0}[[(({1}))]]", completeelementwithtrace, listOfXmlTrace.Count - 1);
                        // get the next text node once this one closes
                        if (string.CompareOrdinal(element, i, "</Text>", 0, 7) == 0) startAt = element.IndexOf("<Text", startAt + 5);
                        endAt = element.IndexOf("/Text>", startAt + 5) + 6;

                    }
                    insideHook = false;
                    elementHeader = "";
                }
                if (insideHook)
                {
                    runValue = string.Format("{0}{1}", runValue, element[i]);
                }
                else
                {
                    completeelementwithtrace = string.Format("{0}{1}", completeelementwithtrace, element[i]);
                    elementHeader = string.Format("{0}{1}", elementHeader, element[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces each [[((n))]] placeholder with the value of entry n, so it must receive the
        /// completeelementwithtrace string built from the same listOfXmlTrace. For Visio the value
        /// goes through replaceXmlInvalidCharacters; otherwise only &gt; and &lt; are escaped.
        /// </summary>
        string updateVisioRunsUsingXMLtrace(string element)
        {
            string tmpStr;
            if (string.IsNullOrEmpty(element)) return "";
            string matchValue;
        
            var segment = 0;
            tmpStr = element;
            foreach (var match in listOfXmlTrace)
            {
                
                matchValue = string.Format("[[(({0}))]]", segment);
                if (_isThisVisio)
                {
                    tmpStr = tmpStr.Replace(matchValue, replaceXmlInvalidCharacters(match.value,false));    
                }
                else
                {
                    tmpStr = tmpStr.Replace(matchValue, match.value.Replace(">","&gt;").Replace("<","&lt;"));
                }
                segment++;
            }
            return tmpStr;
        }

        /// <summary>
        /// Applies one parameter to text from a Word-style part, but only when the parameter
        /// enables the given section. Any section name not listed counts as body. Whole-word
        /// matching uses breakUpIntoWordsAndThenCompare and anything else uses applyRegExToText,
        /// with the hyperlink flag true only for hyperlinks. The input comes back unchanged when
        /// TextToFind is empty or the section is disabled.
        /// </summary>
        string replaceValueInTextDocs(string inVal, LorsaNex.parameters parm, string thisHdrFooterBodyHyperlink)
        {
            var retVal = inVal;
            if (String.IsNullOrEmpty(parm.TextToFind)) return retVal;
            if (parm.wholeWordMustMatch)
            {
                switch (thisHdrFooterBodyHyperlink)
                {
                    case "ftr":

                        if (parm.footer) retVal = breakUpIntoWordsAndThenCompare(inVal, parm,  false, false);
                       
                        break;
                    case "hdr":  
                        if (parm.Header) retVal = breakUpIntoWordsAndThenCompare(inVal, parm,  false,  false);
                        break;
                    case "hyperlink":
                        if (parm.hyperlinks) retVal = breakUpIntoWordsAndThenCompare(inVal, parm,  true,  false);
                        break;
                    case "footnotes":
                        if (parm.footNotes) retVal = breakUpIntoWordsAndThenCompare(inVal, parm,  false,  false);
                        break;
                    case "endnotes":
                        if (parm.endNotes) retVal = breakUpIntoWordsAndThenCompare(inVal, parm, false, false);
                        break;
                    default:
                        if (parm.Body) retVal = breakUpIntoWordsAndThenCompare(inVal, parm,  false, false);
                        break;
                }
            }
            else
            {

                switch (thisHdrFooterBodyHyperlink)
                {
                    case "ftr":                        
                        if (parm.footer) retVal = applyRegExToText(inVal, parm, false,false,false,false);
                        break;
                    case "hdr":  
                        if (parm.Header) retVal = applyRegExToText(inVal,  parm,  false,  false, false, false);
                        break;
                    case "hyperlink":
                        if (parm.hyperlinks) retVal = applyRegExToText(inVal,  parm, true, false, false, false);
                        break;
                    case "footnotes":
                        if (parm.footNotes) retVal = applyRegExToText(inVal, parm, false, false, false, false);
                        break;
                    case "endnotes":
                         if (parm.endNotes) retVal = applyRegExToText(inVal,parm, false, false, false, false);
                        break;
                    default:
                        if (parm.Body) retVal = applyRegExToText(inVal, parm, false, false, false, false);
                        break;
                }
            }

            return retVal;
        }
          
        /// <summary>
        /// Excel matching tries entire-cell first, then whole-word, then regex. Section flags are
        /// not checked here, because replaceValueForEachParameter has already checked them.
        /// </summary>
        string replaceValueInXLS(string inVal, LorsaNex.parameters parm, string thisHdrFooterBodyHyperlink)
        {
            var retVal = inVal;
            var isvalid = false;
            if (String.IsNullOrEmpty(parm.TextToFind)) return retVal;
                   
            if (parm.entireCellMustMatch)
            {
                retVal = checkEntireValue(inVal, parm.TextToFind, parm.caseInsensitive, parm.TextToReplace, ref isvalid, thisHdrFooterBodyHyperlink=="hyperlink", false, parm.FollowCase);
            }
            else if (parm.wholeWordMustMatch)   
            {
                retVal = breakUpIntoWordsAndThenCompare(inVal, parm, thisHdrFooterBodyHyperlink=="hyperlink", false);
            }
            else
            {
                   retVal = applyRegExToText(inVal, parm,  thisHdrFooterBodyHyperlink=="hyperlink", false, false, false);
            }      
            return retVal;
        }
            
        /// <summary>
        /// Applies every parameter that has a search text, in list order, each working on the
        /// previous output, so an earlier replacement can create or remove a match for a later one.
        /// inVal must not be null, because its Length is read. An empty string is returned as it
        /// is.
        /// </summary>
        string replaceValueForEachParameter(string inVal, bool excelFormula, string thisHdrFooterBodyHyperlink, List<LorsaNex.parameters> theseParamaters)
        {
                var retVal = inVal;
                if (retVal.Length == 0) return retVal;
                   
                if (_isThisExcel)
                {
                    // Excel has a different structure of XML - if there are more than one parameter the XML will be cached by the first entry
                    foreach (var parm in theseParamaters.Where(p => !String.IsNullOrEmpty(p.TextToFind)))
                    {
                            // Only the hyperlink, body, hdr and ftr sections are recognised for
                            // Excel; any other section name applies no parameter.
                            if ((thisHdrFooterBodyHyperlink == "hyperlink" && parm.hyperlinks) ||
                            (thisHdrFooterBodyHyperlink == "body" && parm.Body) ||
                            (thisHdrFooterBodyHyperlink == "hdr" && parm.Header) ||
                            (thisHdrFooterBodyHyperlink == "ftr" && parm.footer))
                            {
                                retVal = replaceValueInXLS(retVal, parm, thisHdrFooterBodyHyperlink);
                            }
                    }
                }
                else
            {
                // Word has the same structure of XML for all parameters
                foreach (var parm in theseParamaters.Where(p => !String.IsNullOrEmpty(p.TextToFind)))
                {
                    retVal = replaceValueInTextDocs(retVal, parm, thisHdrFooterBodyHyperlink);
                }
            }
               return retVal;
        }

        /// <summary>
        /// Runs matching only on the parts of inVal enclosed in quoteString and copies everything
        /// outside them unchanged. A quote that follows an odd count of quotes is content, and one
        /// after an even count is dropped. The closing quote is only written once a non-quote
        /// character or the end of the input shows the section is over. Traced on 1"ab""c"2 with no
        /// match: the section text is ab"c, its quote is doubled back, and the output is again
        /// 1"ab""c"2.
        /// </summary>
        string breakUpQuoatedStrings(string inVal, LorsaNex.parameters parm, bool isThisAHyperlink, bool documentProperty, char quoteString = '\"')
        {
            var sb = new StringBuilder();
             var sbquotes = new StringBuilder();
            string myText;
            var quoteCount = 0;
            var retVal = inVal;

            foreach (var c in retVal)
            {
                if (c == quoteString)
                {
                    quoteCount++;
                    if (quoteCount == 1)
                        sbquotes.Append(c);
                    else if (quoteCount % 2 != 0) // append anything else even numbers because line (1^c^c"abc^c^cndef"1) should be split into (1^c^c "abc^c^c",  "def" 1) but not into (1^c^c " abc " ^c^c,  " def " 1) note . spaces added for clarity
                        sb.Append(c);
                }
                else
                {
                    // An even count followed by a non-quote character means the section has
                    // closed; its text is matched, quotes inside it are doubled, the closing quote
                    // is written and the count resets.
                    if (quoteCount > 0 && quoteCount % 2 == 0)
                    {
                        // we have a quoted string
                        // evaluate it for matches
                        if (parm.wholeWordMustMatch)
                        {
                            myText = breakUpIntoWordsAndThenCompare(sb.ToString(), parm, isThisAHyperlink, documentProperty);
                        }
                        else
                        {
                            myText = applyRegExToText(sb.ToString(), parm, isThisAHyperlink, documentProperty,false,false);
                        }

                        // create another string builder
                        sb = new StringBuilder();
                        // append the exisiting / replaced value to the main string builder
                        // append the quotes back into the replaced value - NB it checks the current value before appending
                        sbquotes.Append(myText.Replace("\"", "\"\""));
                        sbquotes.Append("\"");
                        quoteCount = 0;
                    }
                    // add the value if were not in a quoted string
                    if (quoteCount == 0)
                        sbquotes.Append(c);
                    else sb.Append(c);
                }
            }
            // The input ended right after a closing quote, so the last section is still pending
            // and is processed here.
            if (quoteCount > 0 && quoteCount % 2 == 0)
            {
                // the following deals with there being 1 or more quoted strings in the input parameter.
                // there are 2 cases - the first is where the input is 1 sentence long with 1 quoted string in it.
                // the second is where the input is more than 1 sentence long with more than 1 quoted string
                //  e.g.  1^c^c"abc^c^cndef"1 should be split into (1^c^c "abc^c^c",  "def" 1) - not into (1^c^c " abc " ^c^c,  " def " 1) note . spaces added for clarity
                // but      1^c^c"abc^c^cndef"1^c^c"ghi"1 should be split into (1^c^c "abc^c^c",  "def",  1^c^c " ghi" 1)        
                if (parm.wholeWordMustMatch)
                {
                    myText = breakUpIntoWordsAndThenCompare(sb.ToString(), parm, isThisAHyperlink, documentProperty);
                }
                else
                {
                    myText = applyRegExToText(sb.ToString(), parm, isThisAHyperlink, documentProperty,false,false);
                }
                // Quotes inside the section are doubled again, as in the loop.
                sbquotes.Append(myText.Replace("\"", "\"\""));
                sbquotes.Append("\"");
            }
            // A quote that is never closed keeps the text after it as it was.
            if (quoteCount % 2 != 0)
                sbquotes.Append(sb.ToString());
            return sbquotes.ToString();
        }

        /// <summary>
        /// Runs matching only on text between '[' and ']' and copies all other text unchanged; the
        /// brackets themselves are kept around the matched result.
        /// </summary>
        string breakUpBracketedStringsAndThenCompare(string inVal, LorsaNex.parameters parm, bool isThisAHyperlink, bool documentProperty)
        {
            var sb = new StringBuilder();
            var sbBracketed = new StringBuilder();
            string myText;
            var withinBrackets = false;

            foreach (var c in inVal)
            {
                if (c == '[')
                {
                    withinBrackets = true;
                    sbBracketed.Append(c);
                }
                else
                {
                        // On ']' the collected text is matched and written before the ']' itself,
                        // so the bracket still closes after the replaced value.
                        if (c == ']')
                        {
                          
                            withinBrackets = false;
                            // we have a quoted string
                            // evaluate it for matches
                            if (parm.wholeWordMustMatch)
                            {
                                myText = breakUpIntoWordsAndThenCompare(sb.ToString(), parm, isThisAHyperlink, documentProperty);
                            }
                            else
                            {
                                myText = applyRegExToText(sb.ToString(), parm, isThisAHyperlink, documentProperty, false, false);
                            }
                            sb = new StringBuilder();
                            sbBracketed.Append(myText);
                        }
                        if (!withinBrackets)
                            sbBracketed.Append(c);
                        else sb.Append(c);
                    }

                   
                
            }
            // A bracket that is never closed keeps the text after it as it was.
            if (withinBrackets)
                sbBracketed.Append(sb.ToString());
                return sbBracketed.ToString();

        }
        /// <summary>
        /// Upper-cases only the first character using the current culture; null or empty input is
        /// returned unchanged.
        /// </summary>
        string capitalizeFirstLetterOfString(string instr)
        {
            if (! string.IsNullOrEmpty(instr))
            { 
                var charArray = instr.ToCharArray();
                charArray[0] = char.ToUpper(charArray[0]);
                return new string(charArray);
            }
            return instr;
        }

        bool preProcessUncHyperlink(string inVal, out string outVal)
        {
            var unc = false;
            outVal = inVal;
            if (!inVal.ToLower().Trim().Contains("http"))
            {
                Uri inUri;
                if (Uri.TryCreate(inVal, UriKind.RelativeOrAbsolute, out inUri))
                {
                    if (inUri.IsAbsoluteUri)
                    {
                        unc = true;
                        outVal = inUri.LocalPath;
                    }
                    else
                    {
                        if (Uri.IsWellFormedUriString(inVal, UriKind.RelativeOrAbsolute))
                        {
                            unc = true;
                            outVal = Uri.UnescapeDataString(inVal).Replace("/", "\\");
                        }
                    }
                }
            }
            return unc;
        }
        string postProcessUncHyperlink(string outVal)
        {
            Uri inUri;
            if (Uri.TryCreate(outVal, UriKind.RelativeOrAbsolute, out inUri))
            {
                if (inUri.IsAbsoluteUri)
                {
                    outVal = string.Format("{0}:///{1}", inUri.Scheme, inUri.LocalPath.Replace(" ", "%20"));
                }
                else
                {
                    if (Uri.IsWellFormedUriString(outVal, UriKind.RelativeOrAbsolute))
                    {
                        outVal = outVal.Replace(" ", "%20");
                    }
                    else
                    {
                        outVal = outVal.Replace(" ", "%20");
                    }
                }
            }
            return outVal;
        }

        
    }
}

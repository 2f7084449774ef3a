/*
 * Finds and replaces text in document content and converts legacy binary documents to the XML
 * format before they are processed. applyRegExToText is the entry point for replacement. It
 * handles plain, wildcard and regex searches, builds each replacement and, where listOfXmlTrace
 * holds runs, writes every change into those runs through removeFromXmlTraceAndInsertNewValue.
 * Each run carries StartingPoint and EndingPoint positions within the concatenated run text.
 * recalcXmlTrace must run after every run edit so the next search's positions line up with the
 * edited runs. TextToFindformattingPasses filters runs by the parameter's "Pre" format conditions,
 * breakUpIntoWordsAndThenCompare and checkEntireValue replace whole tokens only, and copyOldMSdoc
 * converts a temporary copy of a legacy file either by running the compatibility pack executable
 * or through ConvertToPdf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.VisualBasic;
using LorsaNex;
using System.Xml.XPath;
using System.Xml.Schema;
using LorsaNex.Common;
using System.Security.Permissions;
using Microsoft.Win32;

namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        #region metradata matters and XPath
        /// <summary>
        /// Returns the text after replacement and moves one of three counters:
        /// documentPropertyChanges, connectionStringChanges or numberOfSubstitutions, chosen by the
        /// flags. The run list is edited only when listOfXmlTrace has runs and documentProperty,
        /// connectionString and fileNameChange are all false. Otherwise only the returned string
        /// changes.
        /// </summary>
        private string applyRegExToText(string inVal, parameters parm, bool hyperlink, bool documentProperty, bool connectionString, bool fileNameChange)
        {
            // True only for the identity regex pair "(.*)" and "$1". In that case the runs are
            // still visited, so formatting can be applied, but their text and the returned string
            // are left as they are.
            bool ignoreTextChanges = ignoretextchanges(parm);
            // Kept untouched so that a hyperlink that gets no substitution is returned exactly as
            // it was passed in.
            string startingStringVal = inVal;
            // In merge mode each parameter row applies once per document. After a row has made a
            // change (MarkAsUsedForDocument is set below), further calls return the input unchanged.
            if (parm.MarkAsUsedForDocument)
            {
                return inVal;
            }
            // beforeReplacement is the working copy that every branch edits and that is returned
            // at the end. For a hyperlink it is overwritten by the out value of
            // preProcessUncHyperlink.
            string beforeReplacement = inVal;
            // Replacing char 160 with a space keeps the string length, so an index found in a
            // space-normalised copy is also valid in the copy that was not normalised.
            inVal = inVal.Replace((char)160, ' '); //correct non-breaking space!
            // Snapshot of the shared counter. It is compared at the end to decide whether this
            // call changed anything, which drives the hyperlink post-processing and the merge-mode
            // marking.
            int thisStartingNumberOfSubstitutions = numberOfSubstitutions;
            bool isThisAHyperLink = false;
            if (hyperlink)
            {
                // preProcessUncHyperlink reports whether the value is a hyperlink form it handles
                // and hands back its de-escaped text, which becomes the string searched below.
                isThisAHyperLink = preProcessUncHyperlink(inVal, out beforeReplacement);
                // This changes parm.TextToFind itself, so the de-escaped search text stays on the
                // parameter for every later call that uses the same parm.
                if (isThisAHyperLink)
                    parm.TextToFind = parm.TextToFind.Replace("%20", " ");
            }


            string result = "";

            bool regExpMatchesFormat = false;
            // Literal search branch, used when the parameter asks for neither regex nor wildcards.
            // Matches are found with culture-aware IndexOf, case-insensitive when
            // parm.caseInsensitive is set.
            if (!parm.RegExpFind && !parm.WildCardsFind)
            {
                // First occurrence, searched in a space-normalised copy so a non-breaking space in
                // the text matches a plain space in TextToFind.
                int thisLocation = beforeReplacement.Replace((char)160, ' ').IndexOf(parm.TextToFind, (parm.caseInsensitive) ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
                // thisLocation is the index of the current occurrence in beforeReplacement. The
                // loop ends when it becomes -1, either because IndexOf finds nothing more or
                // because the end of the text has been reached.
                while (thisLocation >= 0)
                {
                    //for non-regex searches
                    if (!((parm.TextToFind.Length == parm.TextToReplace.Length)
                    && (string.Compare((beforeReplacement.Substring(thisLocation, parm.TextToReplace.Length)), parm.TextToReplace, StringComparison.Ordinal) == 0)
                    && (!_AreThereAnyTextFormatsToFind)) || (_AreThereAnyTextFormatsToReplace)
                    )
                    {
                        // FollowCase is never applied to hyperlinks; a hyperlink always gets
                        // TextToReplace exactly as written.
                        if (!hyperlink)
                        {
                            //Here we also handle the FOLLOW CASE checkbox function
                            if (parm.FollowCase)
                            {
                                // FollowCase receives the whole working text together with the
                                // occurrence's position and the find length, so it can read the
                                // case of the matched span and shape the replacement to it.
                                result = FollowCase(beforeReplacement, thisLocation, parm.TextToFind.Length, parm.TextToReplace);
                            }
                            else
                            { result = parm.TextToReplace; }
                        }
                        else
                            result = parm.TextToReplace;

                        // Variables and constants are expanded after the case handling, so the
                        // text they produce is not case-adjusted.
                        if (_localSettings.UseConstants)
                        {
                            result = CalculateVariablesAndConstants(result);
                        }
                        // Defaults to true so that the string-only path counts as a removal for
                        // the empty-result step further down.
                        bool textRemoved = true;
                        if (listOfXmlTrace != null && listOfXmlTrace.Count > 0 && !documentProperty && !connectionString && !fileNameChange)
                        {
                            //Xml doesn't support every single character so for finds it is important to remove them all from the Xml, but then put what is desired on insert (case insensitive).

                            textRemoved = removeFromXmlTraceAndInsertNewValue(thisLocation, (thisLocation + parm.TextToFind.Length - 1), result, parm);
                            if (textRemoved)
                            {
                                // Run positions are rebuilt before the string is edited and
                                // searched again, so the next occurrence maps onto the runs as
                                // they are after this edit.
                                recalcXmlTrace();
                                //modify what has been replaced.

                                if (thisLocation + parm.TextToFind.Length > beforeReplacement.Length)
                                {
                                    beforeReplacement.Remove(thisLocation);
                                }
                                else
                                {
                                    // Example: in "the cat", with "cat" found at 4 and replaced by
                                    // "dog", Remove(4, 3) leaves "the " and Insert(4, "dog") gives
                                    // "the dog".
                                    beforeReplacement = beforeReplacement.Remove(thisLocation, parm.TextToFind.Length);
                                }
                                beforeReplacement = beforeReplacement.Insert(thisLocation, result);
                                // On the run path, a change is counted only when
                                // removeFromXmlTraceAndInsertNewValue reports that a run was
                                // changed. An occurrence whose runs all fail the format filter is
                                // left in the string and not counted.
                                numberOfSubstitutions++;
                            }
                        }
                        else
                        {
                            // The counter is chosen by the flags. A file name change, like
                            // ordinary text, goes to numberOfSubstitutions.
                            if (documentProperty) documentPropertyChanges++;
                            else if (connectionString) connectionStringChanges++;
                            else numberOfSubstitutions++;

                            //modify what has been replaced.
                            if (thisLocation + parm.TextToFind.Length > beforeReplacement.Length)
                            {
                                beforeReplacement.Remove(thisLocation);
                            }
                            else
                            {
                                beforeReplacement = beforeReplacement.Remove(thisLocation, parm.TextToFind.Length);
                            }
                            beforeReplacement = beforeReplacement.Insert(thisLocation, result);
                        }

                        if (regExpMatchesFormat)
                        {
                            char[] outVal = beforeReplacement.ToArray<char>();
                            outVal[thisLocation] = char.ToUpper(outVal[thisLocation]);
                            beforeReplacement = new string(outVal);
                        }
                        // This moves past the inserted text, so the replacement is not matched
                        // again. For example, replacing "a" with "aa" would otherwise loop
                        // forever. With an empty result the next search starts at the removal point;
                        // an occurrence the format filter passed over stays, and the search moves past it.
                        if (!String.IsNullOrEmpty(result) && result.Length > 0)
                            thisLocation = thisLocation + result.Length - 1;
                        else if (textRemoved)
                            thisLocation--;
                        inVal = beforeReplacement;
                    }
                    // Stops when no character remains after the current position. Otherwise the
                    // search resumes one past it. Example: replacing "a" with "aa" in "a" sets
                    // thisLocation to 0 + 2 - 1 = 1, and since 2 > 1 the loop ends with "aa".
                    if (thisLocation + 1 > beforeReplacement.Length - 1)
                    {
                        thisLocation = -1;
                    }
                    else
                    {
                        // The next search uses the same culture and case option as the first one,
                        // on the freshly edited and normalised text.
                        thisLocation = beforeReplacement.Replace((char)160, ' ').IndexOf(parm.TextToFind, thisLocation + 1, (parm.caseInsensitive) ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
                    }
                }
            }


            /*  Begin Regex !  */
            /*Regex has multiple permutations so the document has to be found and replaced individually through the following possibilities:
            Document has formatting to match and replace,
            Document has formatting to match but no format to be replaced*/
            else
            {

                // Running difference between the edited text's length and the original's. It
                // shifts the indexes of the original matches onto the edited text.
                int thisChange = 0;
                // Wildcard patterns are converted to a regex. Both forms are trimmed, so leading
                // and trailing spaces in TextToFind are not searched for.
                string regExFind = parm.WildCardsFind ? LorsaNexUtil.WildcardToRegex(parm.TextToFind.Trim()) : parm.TextToFind.Trim();
                // Stays empty unless the replacement is a regex or wildcard. An empty value means
                // TextToReplace is used as written.
                string regExReplace = "";
                if (parm.RegExpReplace || parm.WildCardsReplace)
                {
                    regExReplace = parm.WildCardsReplace ? LorsaNexUtil.WildcardToRegex(parm.TextToReplace.Trim()) : parm.TextToReplace.Trim();
                }
                // Format-aware branch. It matches against the run values themselves rather than
                // inVal, and only runs that pass TextToFindformattingPasses take part.
                if (parm.anyFormatsToFind && !documentProperty && !connectionString && !fileNameChange)/*true if the Regex has a format to check*/
                {/*true as soon as one text node matches the formatting*/
                    bool substitutionsMade = false;

                    // When set, neighbouring runs that pass the filter are joined into one block
                    // before matching, so a match can span run boundaries.
                    if (replceregexandformattingcombineparagraphs)
                    {
                        Regex rgx = new Regex(regExFind, (parm.caseInsensitive) ? RegexOptions.IgnoreCase : RegexOptions.None);
                        string newValue = "";
                        int updateXMLcounter = 0;
                        int thisStartingPoint = -1; //helps to substitute letters only for original location
                        int prevIndex = -1;
                        //loop through all Xml items that contain a value and pass the text Formatting test
                        foreach (var pair in listOfXmlTrace.Where(p => (!String.IsNullOrEmpty(p.value) && TextToFindformattingPasses(parm, p.textFormat))))
                        {
                            // A run joins the current block when it is the first passing run or
                            // sits directly after the previous passing run in listOfXmlTrace.
                            // Example: if runs 0, 1 and 3 pass, 0 and 1 form one block; run 3 (3 -
                            // 1 = 2) closes that block and starts a new one.
                            if (updateXMLcounter == 0 || ((listOfXmlTrace.IndexOf(pair) - prevIndex) == 1))
                            {
                                newValue = string.Format("{0}{1}", newValue, pair.value);
                                if (updateXMLcounter == 0)
                                    thisStartingPoint = pair.StartingPoint;
                                updateXMLcounter++;
                                prevIndex = listOfXmlTrace.IndexOf(pair);
                                int currentIndex = listOfXmlTrace.IndexOf(pair);
                                // Looks for any later run that also passes. If none exists, the
                                // loop ends with the current run still in the block.
                                bool hasMoreItems = listOfXmlTrace.Any(p => ((listOfXmlTrace.IndexOf(p) > currentIndex) && !String.IsNullOrEmpty(p.value) && TextToFindformattingPasses(parm, p.textFormat)));
                                if (hasMoreItems)
                                    continue;
                                // The last run is in the block, which the flush after the loop replaces.
                                break;
                            }
                            // Regex.Replace interprets $ sequences in the replacement string,
                            // including those in a plain TextToReplace when regExReplace is empty.
                            string afterReplacement = rgx.Replace(newValue, (String.IsNullOrEmpty(regExReplace) ? parm.TextToReplace : regExReplace));
                            // Only a block whose text actually changed is written back and
                            // counted, one count per block however many matches it held.
                            if (String.Compare(afterReplacement, newValue) != 0)
                            {
                                if (removeFromXmlTraceAndInsertNewValue(thisStartingPoint, (thisStartingPoint + newValue.Length - 1), afterReplacement, parm))
                                {
                                    recalcXmlTrace();
                                    numberOfSubstitutions++;
                                    substitutionsMade = true;
                                }
                            }
                            // The run that closed the previous block becomes the first member of
                            // the new one.
                            updateXMLcounter = 1;
                            thisStartingPoint = pair.StartingPoint;
                            prevIndex = listOfXmlTrace.IndexOf(pair);
                            newValue = pair.value;
                        }
                        // Flushes the final block, which the loop never replaces itself.
                        if (updateXMLcounter > 0)
                        {
                            string afterReplacement = rgx.Replace(newValue, (String.IsNullOrEmpty(regExReplace) ? parm.TextToReplace : regExReplace));
                            if (String.Compare(afterReplacement, newValue) != 0)
                            {
                                if (removeFromXmlTraceAndInsertNewValue(thisStartingPoint, (thisStartingPoint + newValue.Length - 1), afterReplacement, parm))
                                {
                                    recalcXmlTrace();
                                    numberOfSubstitutions++;
                                    substitutionsMade = true;
                                }
                            }

                        }
                    }
                    else
                    {
                        // Each passing run is matched on its own here, so a match cannot cross a
                        // run boundary.
                        Regex rgx = new Regex(regExFind, (parm.caseInsensitive) ? RegexOptions.IgnoreCase : RegexOptions.None);
                        //loop through all Xml items that contain a value and pass the text Formatting test
                        foreach (var pair in listOfXmlTrace.Where(p => (!String.IsNullOrEmpty(p.value) && TextToFindformattingPasses(parm, p.textFormat))))
                        {
                            string afterReplacement = rgx.Replace(pair.value, (String.IsNullOrEmpty(regExReplace) ? parm.TextToReplace : regExReplace));
                            // When formats are to be replaced, a run is rewritten even if its text
                            // is unchanged, so that formatting changes are queued for it.
                            if ((String.Compare(afterReplacement, pair.value) != 0) || (parm.anyFormatsToReplace))
                            {
                                // The range is the run's own span, so the whole run value is
                                // swapped for afterReplacement.
                                if (removeFromXmlTraceAndInsertNewValue(pair.StartingPoint, (pair.StartingPoint + pair.value.Length - 1), afterReplacement, parm))
                                {
                                    recalcXmlTrace();
                                    numberOfSubstitutions++;
                                    substitutionsMade = true;
                                }
                            }
                        }
                    }
                    // The returned text is rebuilt from every run, including those that failed the
                    // filter, so it equals the concatenated run text. Without a substitution,
                    // beforeReplacement keeps its earlier value.
                    if (substitutionsMade)
                    {
                        beforeReplacement = "";
                        foreach (var pair in listOfXmlTrace)
                        {
                            beforeReplacement = beforeReplacement + pair.value;
                        }
                    }
                }
                else
                {
                    // Count argument for Regex.Replace below, limiting each match's rewrite to a
                    // single occurrence.
                    int replaceNumber = 1;
                    // The matches are taken from the text before any replacement: inVal, or for a
                    // hyperlink its de-escaped form, which the edits below are made in. Positions
                    // are adjusted with thisChange on each edit.
                    foreach (Match match in Regex.Matches(hyperlink ? beforeReplacement.Replace((char)160, ' ') : inVal, regExFind, (parm.caseInsensitive) ? RegexOptions.IgnoreCase : RegexOptions.None))
                    {
                        // Patterns that can match nothing, such as "x*", produce empty matches at
                        // many positions. These are skipped, so nothing is inserted at them.
                        if (string.IsNullOrEmpty(match.Value)) continue;
                        if (String.IsNullOrEmpty(regExReplace))
                        {
                            if (!hyperlink)
                            {
                                //Here we also handle the FOLLOW CASE checkbox function
                                if (parm.FollowCase)
                                {
                                    // Position 0 and the match length are passed because
                                    // FollowCase is given only the matched text here, not the
                                    // whole string.
                                    result = FollowCase(match.Value, 0, match.Value.Length, parm.TextToReplace);
                                }
                                else
                                {
                                    result = parm.TextToReplace;
                                }
                            }
                            else
                                result = parm.TextToReplace;
                        }
                        else
                        {
                            Regex finalRegEx = new Regex(regExFind, (parm.caseInsensitive) ? RegexOptions.IgnoreCase : RegexOptions.None);
                            // The match is searched again with the pattern, replacing only its
                            // first occurrence (replaceNumber is 1), so group references in
                            // regExReplace resolve against the match, with the search's case
                            // option.
                            result = finalRegEx.Replace(match.Value, regExReplace, replaceNumber);
                        }
                        if (_localSettings.UseConstants)
                        {
                            result = CalculateVariablesAndConstants(result);
                        }
                        // Run path. The original match index plus thisChange gives the position in
                        // the runs as they stand after the earlier replacements.
                        if (listOfXmlTrace != null && listOfXmlTrace.Count > 0 && !documentProperty && !connectionString && !fileNameChange)
                        {
                            //Xml doesn't support every single character so for finds it is important to remove them all from the Xml, but then put what is desired on insert (case insensitive).
                            if (removeFromXmlTraceAndInsertNewValue(match.Index + thisChange, (match.Index + match.Length - 1 + thisChange), result, parm))
                            {
                                recalcXmlTrace();
                                numberOfSubstitutions++;
                                if (!ignoreTextChanges)
                                {
                                    // The string is edited only after the runs accept the change,
                                    // keeping both aligned. With the identity pattern it is left
                                    // as it is.
                                    beforeReplacement = performremoveinsert(beforeReplacement, match.Index + thisChange, match.Length, result);
                                }
                                if (regExpMatchesFormat && String.IsNullOrEmpty(regExReplace))
                                {
                                    char[] outVal = beforeReplacement.ToArray<char>();
                                    outVal[match.Index + thisChange] = char.ToUpper(outVal[match.Index + thisChange]);
                                    beforeReplacement = new string(outVal);
                                }
                            }
                        }
                        else
                        {
                            // String-only path. A plain text value with none of the flags set and
                            // parm.hyperlinks false changes here without any counter moving.
                            if (parm.hyperlinks) numberOfSubstitutions++;
                            if (documentProperty) documentPropertyChanges++;
                            else if (connectionString) connectionStringChanges++;
                            else if (fileNameChange) numberOfSubstitutions++;
                            // performremoveinsert returns the text unchanged if the shifted range
                            // falls outside it.
                            if (!ignoreTextChanges)
                            {
                                beforeReplacement = performremoveinsert(beforeReplacement, match.Index + thisChange, match.Length, result);
                            }
                            if (regExpMatchesFormat && String.IsNullOrEmpty(regExReplace))
                            {
                                char[] outVal = beforeReplacement.ToArray<char>();
                                outVal[match.Index + thisChange] = char.ToUpper(outVal[match.Index + thisChange]);
                                beforeReplacement = new string(outVal);
                            }
                        }
                        // Each match shifts later ones by the difference in length. Example:
                        // replacing "ab" with "xyz" adds 1 to thisChange.
                        thisChange = thisChange - match.Length + result.Length;
                    }
                }
            }
            /* End */
            /*handle hyperlinks wrapping them up*/
            if (hyperlink)
            {
                // A hyperlink is re-escaped only when this call counted a change. Otherwise the
                // original value is returned as it was.
                if (thisStartingNumberOfSubstitutions != numberOfSubstitutions)

                {
                    if (isThisAHyperLink)
                    {
                        beforeReplacement = postProcessUncHyperlink(beforeReplacement);
                    }
                }
                else
                    beforeReplacement = startingStringVal; // because hyperlinks with escape text alters the value in preprocess
            }
            // In merge mode, a parameter that changed anything is marked so that further calls for
            // the same document return their input unchanged.
            if (_localSettings.MergeUpdateMultipleFromSingleList && thisStartingNumberOfSubstitutions != numberOfSubstitutions)
            {
                parm.MarkAsUsedForDocument = true;
            }
            return beforeReplacement;
        }

        /// <summary>
        /// Replaces length characters at start with replaceText. If Remove or Insert throws (for
        /// example, start 5 and length 3 on a 6-character string), the input is returned unchanged
        /// rather than the exception being raised.
        /// </summary>
        private string performremoveinsert(string outVal, int start, int length, string replaceText)
        {

            string toReturn = outVal;
            try
            {
                toReturn = outVal.Remove(start, length);
                toReturn = toReturn.Insert(start, replaceText);
            }
            catch
            {
                return outVal;
            }
            return toReturn;
        }

        /// <summary>
        /// Matches only the exact identity pair; any other spelling of an identity pattern returns
        /// false.
        /// </summary>
        public bool ignoretextchanges(parameters parameter)
        {
            if (parameter.RegExpFind && parameter.RegExpReplace && parameter.TextToFind == "(.*)" && parameter.TextToReplace == "$1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lays the runs end to end from 0, using each run's current value length. Example: values
        /// "ab", "" and "cde" get 0–1, 2–1 and 2–4. An empty run ends one before its start, and the
        /// next run starts at that same point.
        /// </summary>
        public void recalcXmlTrace()
        {
            int startingPoint = 0;
            foreach (UpdateXMLtrace run in listOfXmlTrace)
            {
                run.StartingPoint = startingPoint;
                run.EndingPoint = run.StartingPoint + run.value.Length - 1;
                startingPoint = run.EndingPoint + 1;
            }
        }

        //startPosition and endPosition are from the context of the XML trace list.
        private bool removeFromXmlTraceAndInsertNewValue(int startPosition, int endPosition, string newValue, parameters parameter)
        {
            bool ignoreTextChanges = ignoretextchanges(parameter);
            bool nodeValueChanged = false;
            int updatestartPositionXML = 0;
            int updateendPositionXML = 0;
            // Total number of characters the match covers across all runs.
            int numberOfCharactersToChange = endPosition - startPosition + 1;
            bool hasSpaceAtBeginningOrEndOfNode = false;
            int lengthCounter = 0;
            int count = 0;
            UpdateXMLtraceFormatting formatXMLtrace;
            // Picks each run where the start lies inside it, the end lies inside it, or the range
            // covers it completely. The Where is evaluated against the positions set by the last
            // recalcXmlTrace.
            foreach (UpdateXMLtrace run in listOfXmlTrace.Where(p => ((startPosition >= p.StartingPoint && startPosition <= p.EndingPoint) || (endPosition >= p.StartingPoint && endPosition <= p.EndingPoint) || (startPosition < p.StartingPoint && endPosition > p.EndingPoint))))
            {
                hasSpaceAtBeginningOrEndOfNode = false;
                // Offset inside this run where removal begins. It is 0 when the range started in
                // an earlier run.
                updatestartPositionXML = ((startPosition > run.StartingPoint) ? startPosition : run.StartingPoint) - run.StartingPoint;
                // Number of characters to remove from this run. Example: run 5–9 "hello" with
                // range 7–12 gives offset 2 and length 9 - 7 + 1 = 3, removing "llo".
                updateendPositionXML = ((endPosition > run.EndingPoint) ? run.EndingPoint : endPosition) - ((startPosition < run.StartingPoint) ? run.StartingPoint : startPosition) + 1;
                // Accumulates the characters removed across consecutive runs, so the code can tell
                // when the match length has been used up.
                lengthCounter += updateendPositionXML;
                // A run that fails the format filter is left untouched and resets the counters, so
                // the next passing run is treated as the first of a new span.
                if (!TextToFindformattingPasses(parameter, run.textFormat))
                {
                    lengthCounter = 0;
                    count = 0;
                }
                else
                {
                    try
                    {
                        if (!ignoreTextChanges)
                        {
                            run.value = run.value.Remove(updatestartPositionXML, updateendPositionXML);
                        }
                        // This records whether the run already starts or ends with a space after
                        // the removal, before the insert. The flag stops the preserveSpace check below from acting on
                        // spaces that were not introduced by the insert.
                        if (run.value.Length > 0 && (run.value[0] == ' ' || run.value[run.value.Length - 1] == ' ')) hasSpaceAtBeginningOrEndOfNode = true; //check for respace
                    }
                    catch (Exception e)
                    {
                        // A failed removal is logged, and the run is still handled by the insert
                        // and space checks below.
                        writeError(string.Format("RemovefromXmlTraceAndInsertNewValueRemove {0}", e.Message), (e.InnerException == null) ? e.Message : e.InnerException.Message);
                    }
                    // Runs are processed while the accumulated removal stays within the match
                    // length.
                    if (lengthCounter <= numberOfCharactersToChange)
                    {
                        count = count + 1;
                        // The new text is inserted only into the first run of the span; the later
                        // runs just lose their part of the match. Example: "lo wo" spanning "hello
                        // " and "world" puts the replacement in the first run and leaves "rld" in
                        // the second.
                        if (count == 1 || ignoreTextChanges)
                        {
                            if (!ignoreTextChanges)
                            {
                                run.value = run.value.Insert(updatestartPositionXML, newValue); //add to the first
                            }
                            // A formatting record is created only when at least one "Post" setting
                            // differs from "A". Each setting that is not "A" covers the inserted
                            // text's offsets in this run: "Y" adds that format and any other value
                            // removes it.
                            if (!(parameter.ItalicsPost == "A" && parameter.BoldPost == "A" && parameter.UnderlinePost == "A" && parameter.StrikePost == "A" && parameter.FontColorPost == "A" && parameter.HighlightColorPost == "A" && parameter.VerticalAlignSuperscriptPost == "A"))
                            {
                                formatXMLtrace = new UpdateXMLtraceFormatting();
                                if (parameter.ItalicsPost != "A")
                                {
                                    formatXMLtrace.italicsStart = updatestartPositionXML;
                                    formatXMLtrace.italicsEnd = updatestartPositionXML + newValue.Length - 1;
                                    if (parameter.ItalicsPost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "i", formatValue = "" });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "i", formatValue = "" });
                                }
                                if (parameter.BoldPost != "A")
                                {
                                    formatXMLtrace.boldStart = updatestartPositionXML;
                                    formatXMLtrace.boldEnd = updatestartPositionXML + newValue.Length - 1;
                                    if (parameter.BoldPost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "b", formatValue = "" });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "b", formatValue = "" });
                                }
                                if (parameter.UnderlinePost != "A")
                                {
                                    formatXMLtrace.underlineStart = updatestartPositionXML;
                                    formatXMLtrace.underlineEnd = updatestartPositionXML + newValue.Length - 1;
                                    if (parameter.UnderlinePost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "u", formatValue = "" });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "u", formatValue = "" });
                                }
                                if (parameter.StrikePost != "A")
                                {
                                    formatXMLtrace.strikeStart = updatestartPositionXML;
                                    formatXMLtrace.strikeEnd = updatestartPositionXML + newValue.Length - 1;
                                    if (parameter.StrikePost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "s", formatValue = "" });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "s", formatValue = "" });
                                }
                                if (parameter.FontColorPost != "A")
                                {
                                    formatXMLtrace.fontColorStart = updatestartPositionXML;
                                    formatXMLtrace.fontColorEnd = updatestartPositionXML + newValue.Length - 1;
                                    if (parameter.FontColorPost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "c", formatValue = parameter.FontColorIdPost });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "c", formatValue = "" });
                                }
                                if (parameter.HighlightColorPost != "A")
                                {
                                    formatXMLtrace.HighlightColorStart = updatestartPositionXML;
                                    formatXMLtrace.HighlightColorEnd = updatestartPositionXML + newValue.Length - 1;
                                    // Word and PDF highlight values go through
                                    // Util.fromColorPickerTranslater. Other formats store the
                                    // picker id unchanged. The same split is used when matching in
                                    // TextToFindformattingPasses.
                                    if (_isThisWord || _isThisPdf)
                                    {
                                        if (parameter.HighlightColorPost == "Y")
                                            formatXMLtrace.AddFormat.Add(new Format { format = "h", formatValue = Util.fromColorPickerTranslater(parameter.HighlightColorIdPost) });
                                        else
                                            formatXMLtrace.RemoveFormat.Add(new Format { format = "h", formatValue = "" });
                                    }
                                    else
                                    {
                                        if (parameter.HighlightColorPost == "Y")
                                            formatXMLtrace.AddFormat.Add(new Format { format = "h", formatValue = parameter.HighlightColorIdPost });
                                        else
                                            formatXMLtrace.RemoveFormat.Add(new Format { format = "h", formatValue = "" });
                                    }
                                }
                                if (parameter.VerticalAlignSuperscriptPost != "A")
                                {
                                    formatXMLtrace.VerticalAlignSubscriptStart = updatestartPositionXML;
                                    formatXMLtrace.VerticalAlignSubscriptEnd = updatestartPositionXML + newValue.Length - 1;
                                    // Adding and removing both carry the value "vertical".
                                    if (parameter.VerticalAlignSuperscriptPost == "Y")
                                        formatXMLtrace.AddFormat.Add(new Format { format = "v", formatValue = "vertical" });
                                    else
                                        formatXMLtrace.RemoveFormat.Add(new Format { format = "v", formatValue = "vertical" });
                                }
                                // The change is queued on the run's formatToUpdate list rather
                                // than applied to any XML here.
                                run.formatToUpdate.Add(formatXMLtrace);
                            }
                        }
                        //update formatting adding or subtracting
                    }
                    else
                    {
                        // Once the accumulated length passes the match length, the counters are
                        // reset and nothing further is inserted into this run.
                        lengthCounter = 0;
                        count = 0;
                    }
                    // Set for every run that passes the filter, including one whose removal threw
                    // and was logged.
                    nodeValueChanged = true;
                    // A run that gains a leading or trailing space through this edit is flagged
                    // with preserveSpace.
                    if (!hasSpaceAtBeginningOrEndOfNode && run.value.Length > 0 && (run.value[0] == ' ' || run.value[run.value.Length - 1] == ' ')) run.preserveSpace = true;
                }
            }
            return nodeValueChanged;
        }

        /// <summary>
        /// A run with no formatting information always passes. For each "Pre" setting, "Y" requires
        /// the format, "N" excludes it and any other value ignores it. The checks stop at the first
        /// failure.
        /// </summary>
        private bool TextToFindformattingPasses(parameters parameter, TextFormatting textFormat)
        {
            bool testFormattingOfThisNode = true;
            if (textFormat == null) return testFormattingOfThisNode;
            else
            {
                if (parameter.ItalicsPre == "Y" && (!textFormat.Italics)) return false;
                else if (parameter.ItalicsPre == "N" && (textFormat.Italics)) return false;
                else if (parameter.BoldPre == "Y" && (!textFormat.Bold)) return false;
                else if (parameter.BoldPre == "N" && (textFormat.Bold)) return false;
                else if (parameter.UnderlinePre == "Y" && (!textFormat.Underlined)) return false;
                else if (parameter.UnderlinePre == "N" && (textFormat.Underlined)) return false;
                else if (parameter.StrikePre == "Y" && (!textFormat.Strike)) return false;
                else if (parameter.StrikePre == "N" && (textFormat.Strike)) return false;
                else if (parameter.VerticalAlignSuperscriptPre == "Y" && (!textFormat.VerticalAlign)) return false;
                else if (parameter.VerticalAlignSuperscriptPre == "N" && (textFormat.VerticalAlign)) return false;
                else if (parameter.StylePre == "Y" && (textFormat.StyleId != parameter.StylePreId)) return false;
                else if (parameter.StylePre == "N" && (textFormat.StyleId == parameter.StylePreId)) return false;
                else if (parameter.FontColorPre == "Y" && textFormat.colorId != null && (!(parameter.FontColorIdPre.EndsWith(textFormat.colorId)))) return false;
                else if (parameter.FontColorPre == "Y" && (String.IsNullOrEmpty(textFormat.colorId))) return false;
                else if (parameter.FontColorPre == "N" && !String.IsNullOrEmpty(textFormat.colorId) && (parameter.FontColorIdPre.EndsWith(textFormat.colorId))) return false;
                else
                {
                    // Highlight ids for formats other than Word and PDF are compared by suffix
                    // like font colours. For Word and PDF, the picker id is first translated by
                    // Util.fromColorPickerTranslater: "Y" passes when the translated value
                    // contains the run's id, and "N" fails only on exact equality.
                    if (!_isThisWord && !_isThisPdf)
                    {
                        if (parameter.HighlightColorPre == "Y" && textFormat.highlightId != null && (!(parameter.HighlightColorIdPre.EndsWith(textFormat.highlightId)))) return false;
                        if (parameter.HighlightColorPre == "Y" && (String.IsNullOrEmpty(textFormat.highlightId))) return false;
                        if (parameter.HighlightColorPre == "N" && !String.IsNullOrEmpty(textFormat.highlightId) && ((parameter.HighlightColorIdPre.EndsWith(textFormat.highlightId)))) return false;
                    }
                    else
                    {
                        if (parameter.HighlightColorPre == "Y" && (!(Util.fromColorPickerTranslater(parameter.HighlightColorIdPre).Contains(textFormat.highlightId)))) return false;
                        if (parameter.HighlightColorPre == "Y" && (String.IsNullOrEmpty(textFormat.highlightId))) return false;
                        if (parameter.HighlightColorPre == "N" && ((Util.fromColorPickerTranslater(parameter.HighlightColorIdPre)) == textFormat.highlightId)) return false;
                    }
                    return testFormattingOfThisNode;
                }
            }
        }

        /// <summary>
        /// Splits inVal into tokens at delimiter characters and at positions that end a run marked
        /// LineBreakPosition. Each token is compared as a whole with TextToFind, and the delimiters
        /// are copied back between the tokens. It returns the reassembled text and edits the runs
        /// for each token that is replaced.
        /// </summary>
        private string breakUpIntoWordsAndThenCompare(string inVal, parameters parm, bool isThisAHyperlink, bool documentProperties)
        {
            int startPosition = 0;
            int pos = 0;
            bool calculateUpdatedXmlTrace = false;
            bool doesItCompare = false;
            string result = "";
            StringBuilder sb = new StringBuilder();
            StringBuilder sbReAssemble = new StringBuilder();
            List<int> lineBreaks = new List<int>();

            // Run end positions are taken from the runs, so they match positions in inVal only
            // while inVal and the runs are aligned.
            foreach (var eachpoint in listOfXmlTrace.Where(p => (p.LineBreakPosition)))
            {
                lineBreaks.Add(eachpoint.EndingPoint);
            }

            foreach (char c in inVal)
            {
                //append to string until space detected
                if (lineBreaks.Contains(pos) || delimiters.Contains(c))
                {
                    if (!delimiters.Contains(c))
                    {
                        sb.Append(c);
                    }
                    if (sb.Length != 0)
                    {
                        // The token's position is its offset in the output built so far. Because
                        // the runs are edited after each replacement, this offset matches the runs
                        // as they stand at that point.
                        startPosition = sbReAssemble.Length;
                        result = checkEntireValue(sb.ToString(), parm.TextToFind, parm.caseInsensitive, parm.TextToReplace, ref doesItCompare, isThisAHyperlink, documentProperties, parm.FollowCase);
                        sbReAssemble.Append(result);
                        if (!documentProperties & doesItCompare && listOfXmlTrace != null)
                        {
                            // The length removed from the runs is the TextToFind length, which
                            // covers the token because it compared equal to TextToFind.
                            removeFromXmlTraceAndInsertNewValue(startPosition, (startPosition + parm.TextToFind.Length - 1), result, parm);
                            recalcXmlTrace();
                        }
                        sb = new StringBuilder();
                    }
                    if (delimiters.Contains(c)) sbReAssemble.Append(c);
                }
                else
                {
                    sb.Append(c);
                }
                pos++;
            }
            // The last token has no delimiter after it and is handled here.
            if (sb.Length > 0)
            {
                startPosition = sbReAssemble.Length;
                result = checkEntireValue(sb.ToString(), parm.TextToFind, parm.caseInsensitive, parm.TextToReplace, ref doesItCompare, isThisAHyperlink, documentProperties, parm.FollowCase);
                sbReAssemble.Append(result);
                if (!documentProperties & doesItCompare && listOfXmlTrace != null)
                {
                    removeFromXmlTraceAndInsertNewValue(startPosition, (startPosition + parm.TextToFind.Length - 1), result, parm);
                    recalcXmlTrace();
                }
            }
            string toReturn = sbReAssemble.ToString();
            return toReturn;
        }

        //parm.caseInsensitive and thisCaseInsensitive are the same in this case.
        private string checkEntireValue(string inVal, string thisTextToFind, bool thisCaseInsentitive, string thisTextToReplace, ref bool valueChanged, bool isThisAhyperlink, bool documentProperty, bool FollowCase)
        {
            bool isThisAHyperlink = false;
            string beforeReplacement = inVal;
            // Holds the original, still-escaped value, which is returned unchanged when there is
            // no match.
            string forBeforeReplacement = inVal;
            if (isThisAhyperlink)
            {
                isThisAHyperlink = preProcessUncHyperlink(inVal, out beforeReplacement);
                if (isThisAHyperlink)
                    inVal = beforeReplacement; //because preProcessUncHyperlink de-escapes file names!
            }
            string result = "";
            if ((string.Compare(inVal, thisTextToFind, (thisCaseInsentitive) ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) == 0) && (string.Compare(inVal, thisTextToReplace, StringComparison.Ordinal) != 0))
            {
                // With FollowCase, only the first letter is handled: a value starting with a
                // capital gets a capitalised replacement. Example: "Apple" matched
                // case-insensitively by "apple" with replacement "pear" becomes "Pear".
                if ((!String.IsNullOrEmpty(inVal) && char.IsUpper(inVal[0])) && FollowCase) //handle case ! Only check lowercase
                {
                    result = capitalizeFirstLetterOfString(thisTextToReplace);
                }
                else
                {
                    result = thisTextToReplace;
                }
                if (_localSettings.UseConstants)
                {
                    result = CalculateVariablesAndConstants(result);
                }
                if (documentProperty)
                {
                    documentPropertyChanges++;
                }
                else
                {
                    numberOfSubstitutions++;
                }
                valueChanged = true;
                beforeReplacement = result;
            }
            else
            {
                valueChanged = false;
                beforeReplacement = forBeforeReplacement;
            }

            // Only a changed hyperlink is re-escaped; an unchanged one was already restored from
            // forBeforeReplacement.
            if (isThisAHyperlink && valueChanged) //because preProcessUncHyperlink de-escapes file names!
            {
                beforeReplacement = postProcessUncHyperlink(beforeReplacement);
            }
            return beforeReplacement;
        }

        /// <summary>
        /// Collects the text enclosed in double quotes, without the quotes. Example: a"bc"d gives
        /// ["bc"]. Text after the last quote that is never closed is not added.
        /// </summary>
        private IEnumerable<string> extractStrings(string p)
        {
            List<string> ListOfString = new List<string>();
            bool startline = false;
            string temp = "";
            bool prevdoublequote = false;
            foreach (char ch in p)
            {
                if (ch == '\"' && !prevdoublequote)
                {
                    // prevdoublequote marks that the previous character was a quote. A quote
                    // directly after another quote is not treated as opening or closing a string;
                    // it is appended to temp instead.
                    prevdoublequote = true;
                    if (!startline)
                    {
                        temp = "";
                        startline = true;
                        continue;
                    }
                    else
                    {
                        startline = false;
                        ListOfString.Add(temp);
                        temp = "";
                    }
                }
                // After a closing quote, characters may collect in temp, but the next opening
                // quote resets it, so they are never returned.
                if (startline | prevdoublequote)
                {
                    temp = string.Format("{0}{1}", temp, ch);
                    if (ch != '\"') prevdoublequote = false;
                }
            }
            return ListOfString;
        }
        #endregion
        /// <summary>
        /// The message and technical detail are joined with a comma and logged with an empty output
        /// file name.
        /// </summary>
        public void writeError(string error, string technicalErrorMessage)
        {
            writeMessageToLogFile(string.Format("{0},{1}", error, technicalErrorMessage), "");
        }
        /// <summary>
        /// Appends one CSV-style line holding the quoted input path, the quoted output name (or a
        /// fixed marker when the original is overwritten), then the message unquoted. A write
        /// failure is stored in errorMessage instead of being thrown.
        /// </summary>
        public void writeMessageToLogFile(string thisMessage, string thisOutputFileName)
        {

            try
            {
                if (!_overwriteOriginalFile)
                {

                    Util.WriteTextNoAsync(_logFile, string.Format("\"{0}\",\"{1}\",{2}\n", _inputFile.path, thisOutputFileName, thisMessage));
                }
                else
                {
                    Util.WriteTextNoAsync(_logFile, string.Format("\"{0}\",\"{1}\",{2}\n", _inputFile.path, "ORIGINAL OVERWRITTEN", thisMessage));
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }
        /*Two methods converting pre 2007 Microsoft Office documents to 2007 XML formatted documents.  The locally installed Microsoft compatibility pack is the first method and then the native Microsoft conversion using the same API as SaveAs.*/
        public string copyOldMSdoc(string fromFile, string toFile, ref OldDocumentConversionMethod oldDocumentConversionMethod, Boolean originalFileWasInBinaryFormat)
        {
            string thisFromFile = fromFile;
            bool deleteTemporaryFile = false;
            if (String.IsNullOrEmpty(toFile) || String.IsNullOrEmpty(fromFile))
                throw new ApplicationException(string.Format("Incorrectly formatted files {0} {1}", fromFile, toFile));
            // The temporary copy is always removed; the finally block below also covers every
            // return path inside the try.
            deleteTemporaryFile = true;

            //this is important as the new versions of Office may not understand a 2003 office file.
            //Microsoft says so in this document: https://support.office.com/en-US/article/you-need-a-converter-to-open-files-in-this-excel-release-a4ef5945-5357-4414-b87b-aad7db555485
            string fromfileExtension = Path.GetExtension(thisFromFile).ToLower();
            // The copy keeps the source extension, so the converters receive a file of the same
            // type.
            thisFromFile = Util.getTempFileName(fromfileExtension, false);
            try
            {
                GofrIo.Copy(fromFile, thisFromFile);
            }
            catch (Exception e)
            {
                // A failed copy is returned as a message rather than thrown.
                return string.Format("Could not copy file to local drive: {0} to {1} because: {2}", fromFile, thisFromFile, e.Message);
            }
            string error = "MS Office Compatibility pack is not installed.  To read 2003 Office files please download and install MS Office Compatibility Pack: https://www.vendor-downloads.example/Home/Downloads";
            string thisCommand = "";
            string parameters = "";
            try
            {
                // Interop conversion is used when IgnoreCompatibilityPack is set, when the file is
                // a ".dot", or when the pack is not installed and one of the old-document flags is
                // set. Example: pack installed, ".doc", flag set and no override goes to the pack
                // below.
                if (!((Util.WordCompatibilityPackInstalled || (!(_oldWordDoc || _oldPptDoc || _oldExcelDoc))) && !(fromfileExtension == ".dot")) || _localSettings.IgnoreCompatibilityPack)
                {
                    ConvertToPdf cm = new ConvertToPdf();
                    oldDocumentConversionMethod = OldDocumentConversionMethod.interop;
                    string toReturn = cm.convertBinaryToXml(thisFromFile, toFile, _lockObject, true, originalFileWasInBinaryFormat, false, null, null, null);
                    if (deleteTemporaryFile)
                        removeTempFileName(thisFromFile);
                    return toReturn;
                }
                // This default is reported unless the ".vsd" case or a fallback switches it to
                // interop.
                oldDocumentConversionMethod = OldDocumentConversionMethod.compatibilityPack;
                switch (fromfileExtension)
                {
                    // ".vsd" files always go through the interop converter, whatever the pack's
                    // status.
                    case ".vsd":
                        ConvertToPdf cm = new ConvertToPdf();
                        oldDocumentConversionMethod = OldDocumentConversionMethod.interop;
                        string toReturn = cm.convertBinaryToXml(thisFromFile, toFile, _lockObject, true, originalFileWasInBinaryFormat, false, null, null, null);

                        if (deleteTemporaryFile)
                            removeTempFileName(thisFromFile);
                        return toReturn;
                    case ".xls":
                        // Both Excel extensions use the pack's Excel converter with the same -oice
                        // arguments; the Word cases add -nme.
                        thisCommand = Util.MSOCexcel;
                        parameters = string.Format(" -oice \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                    case ".xlsx":
                        thisCommand = Util.MSOCexcel;
                        parameters = string.Format(" -oice \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                    case ".doc":
                        thisCommand = Util.MSOCword;
                        parameters = string.Format(" -oice -nme \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                    case ".dot":
                        thisCommand = Util.MSOCword;
                        parameters = string.Format(" -oice -nme \"{0}\" \"{1}\"", thisFromFile, toFile);
                        parameters = "";
                        break;
                    case ".docx":
                    case ".dotx":
                        thisCommand = Util.MSOCword;
                        parameters = string.Format(" -oice -nme \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                    case ".ppt":
                        thisCommand = Util.MSOCpowerPoint;
                        parameters = string.Format(" -oice \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                    case ".pptx":
                        thisCommand = Util.MSOCpowerPoint;
                        parameters = string.Format(" -oice \"{0}\" \"{1}\"", thisFromFile, toFile);
                        break;
                }
                // An extension the switch does not list, or a Util path that is empty, leaves
                // thisCommand empty and ends with this message.
                if (string.IsNullOrEmpty(thisCommand))
                {
                    return string.Format("Could not locate the executable for the compatibility pack: {0}", thisCommand);
                }
                Process thisProcess = new Process();
                lock (thisProcess)
                {
                    // The converter runs hidden, without the shell, with both output streams
                    // redirected so they can be captured in the failure message.
                    var start = new ProcessStartInfo();
                    start.WindowStyle = ProcessWindowStyle.Hidden;
                    start.FileName = string.Format("\"{0}\"", thisCommand);
                    start.Arguments = parameters;
                    thisProcess.StartInfo = start;
                    thisProcess.StartInfo.CreateNoWindow = true;
                    thisProcess.StartInfo.UseShellExecute = false;
                    thisProcess.StartInfo.RedirectStandardError = true;
                    thisProcess.StartInfo.RedirectStandardOutput = true;
                    bool dealwith = false;
                    string output = "";
                    string errorOutput = "";
                    try
                    {
                        thisProcess.Start();
                        // Both output streams are read while the process runs, so it never
                        // waits on a full pipe; it is then polled until it exits.
                        System.Threading.Tasks.Task<string> errorRead = thisProcess.StandardError.ReadToEndAsync();
                        output = thisProcess.StandardOutput.ReadToEnd();
                        while (!thisProcess.HasExited)
                        { Thread.Sleep(10); }
                        errorOutput = errorRead.Result;
                        thisProcess.WaitForExit();
                    }
                    catch (Exception z)
                    {
                        // A start failure is reported through OFDRerrors and recorded in dealwith,
                        // which the exit-code check reads.
                        OFDRerrors.error_handler(string.Format("Error starting process: {0}", z.Message), z, new System.Diagnostics.StackTrace(true));
                        dealwith = true;
                    }
                    // Any exit code other than 0 and the one other code listed counts as failure,
                    // as does a start exception, which leaves no exit code to read.
                    int exitCode = dealwith ? -1 : thisProcess.ExitCode;
                    if ((exitCode != 0 && exitCode != -1073741819) | dealwith)
                    {
                        // For old-format documents a failed pack conversion falls back to the
                        // interop converter, and the method returns that converter's result.
                        if (_oldWordDoc || _oldPptDoc || _oldExcelDoc)
                        {
                            OFDRerrors.error_handler(string.Format("Warning: compatibility pack failed: {0} {1} {2} {3} out={4} err={5}", thisCommand, parameters, exitCode, fromFile, output, errorOutput), null, null);

                            ConvertToPdf cm = new ConvertToPdf();
                            oldDocumentConversionMethod = OldDocumentConversionMethod.interop;
                            string toReturn = cm.convertBinaryToXml(thisFromFile, toFile, _lockObject, true, originalFileWasInBinaryFormat, false, null, null, null);
                            if (deleteTemporaryFile)
                                removeTempFileName(thisFromFile);
                            return toReturn;
                        }
                        else
                        {
                            // Other files get a message holding the exit code, the captured
                            // streams and the command line.
                            error = string.Format("Failedtoconvert: {1}, Cor: {0} Out: {2} Executable: {3} {4}", exitCode, errorOutput, output, thisCommand, parameters);

                            try { thisProcess.Close(); } catch { }
                            try { thisProcess.Dispose(); } catch { }
                            start = null;
                            return error;
                        }
                    }
                    else
                    {
                        // On success the process is released and control falls through to the
                        // empty-string return.
                        thisProcess.Close();
                        thisProcess.Dispose();
                        start = null;
                    }
                }
            }
            catch (Exception a)
            {
                // Any other exception ends the conversion with its message as the result.
                error = a.Message;
                if (deleteTemporaryFile)
                    removeTempFileName(thisFromFile);
                return a.Message;
            }
            finally
            {
                if (deleteTemporaryFile)
                    removeTempFileName(thisFromFile);
            }
            // The success result is the empty string.
            return "";
        }

        /// <summary>
        /// Deletes the file if it exists and swallows any error, so the repeated calls on the
        /// return paths and in finally have no further effect.
        /// </summary>
        private void removeTempFileName(string tempFromFile)
        {
            try
            {
                if (File.Exists(tempFromFile)) File.Delete(tempFromFile); //remove temp file
            }
            catch (Exception) { }
        }
    }
}

/*
 * Edits Office files in two ways: a hidden Excel instance driven through COM rewrites the text of
 * a workbook's VBA modules with a caller-supplied regex delegate, and the Open XML SDK copies or
 * removes the VBA project part of spreadsheets and replaces, deletes or splits content in Word
 * documents. CopyVBACode calls RemoveVBACode on the target before copying the source's VBA part.
 * ReplaceHeaders and ReplaceFooters open both files and hand them to CreateOrUpdateHeaders or
 * CreateOrUpdateFooters, which pick a source part with getNonEmptyHeader or getNonEmptyFooter and
 * bring its related parts across with CopyHeaderContentParts or CopyFooterContentParts. The public
 * string methods return an empty string on success and the exception message on failure. No state
 * is kept between calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;
using Vbide = Microsoft.Vbe.Interop;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using System.Diagnostics;
using LorsaNex;

namespace SollaTra.Common
{
    /// <summary>
    /// Has no fields; each method works only on its arguments and the files they name.
    /// </summary>
    class OpenXmlBased
    {
        #region VBAandMacros

        /// <summary>
        /// Reads the whole text of each standard, document and class module, passes it through
        /// ApplyRegExToText once per entry of parms, writes it back, and saves only when the change
        /// counter has moved. Returns an empty string, or the message of the first exception
        /// caught. Module edits that are not saved are dropped when the workbook is closed without
        /// saving.
        /// </summary>
        public string ChangeVBscriptText(string inputfilepath, List<parameters> parms, ApplyRegExToTextDelegate ApplyRegExToText, getNumberOfChangesDelegate getNumberOfChanges, int currentNumberOfSubstitutions)
        {
            string input = inputfilepath;

            // Stays empty unless an exception is caught, so an empty return means the run
            // completed.
            string msg = "";

            bool changed = false;
            Process winXL = null;
            // Baseline for the change counter; it is never updated, so the test below asks whether
            // anything changed since the call began. Example: with a baseline of 5, a delegate
            // count of 6 after the first module sets changed, and it stays set for the rest of the
            // run.
            int currentNumber = currentNumberOfSubstitutions;
            // The Excel instance is created hidden through COM; the finally block must quit and
            // release it, or the process stays running in the background.
            // Where the system has no COM class for Excel, Excel's own type is created.
            Excel.Application excelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")) ?? typeof(Excel.Application));
            excelApp.Visible = false;
            Excel.Workbook wb = null;

            try
            {
                // Opened read-write with update-links off and without adding to the recently used
                // list; a workbook that cannot be opened still reaches the finally block.
                wb = excelApp.Workbooks.Open(input, 0, false, Type.Missing, "", "", true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false, Type.Missing, Type.Missing);
                // Any exception from here on, including one raised by reading the VB project, is
                // caught below and returned as the message.
                Vbide.VBProject project = wb.VBProject;
                if (wb.HasVBProject && wb.VBProject.VBComponents.Count > 0)
                {
                    foreach (Vbide.VBComponent codeModuleOfVBC in project.VBComponents)
                    {
                        // User forms and other component kinds are skipped.
                        if (codeModuleOfVBC.Type == Vbide.vbext_ComponentType.vbext_ct_StdModule || codeModuleOfVBC.Type == Vbide.vbext_ComponentType.vbext_ct_Document || codeModuleOfVBC.Type == Vbide.vbext_ComponentType.vbext_ct_ClassModule)

                        {
                            Vbide.CodeModule codeMod = codeModuleOfVBC.CodeModule;
                            if (codeMod != null)
                            {
                                if (codeMod.CountOfLines > 0)
                                {
                                    // VBE line numbers are 1-based, so this reads every line of
                                    // the module as one string.
                                    string allCodeInWS = codeMod.get_Lines(1, codeMod.CountOfLines);
                                    // Each entry works on the output of the previous one, so later
                                    // substitutions see the results of earlier ones.
                                    foreach (parameters current in parms)
                                    {
                                        //check to see if changes are necessary 
                                        bool hyperlink = false;
                                        bool documentProperty = false;
                                        bool connectionString = false;
                                        //we never want to apply wildcard special changes because there is a yes/no to do this fix in the VBCode, hence setting true
                                        bool fileNameChange = true;

                                        allCodeInWS = ApplyRegExToText(allCodeInWS, current, hyperlink, documentProperty, connectionString, fileNameChange);
                                        // The delegate's counter is compared with the baseline,
                                        // not with its value before this call.
                                        if (getNumberOfChanges() != currentNumber) { changed = true; }

                                    }
                                    // The module text is replaced whether or not anything matched,
                                    // but the workbook is only saved when changed is set.
                                    codeMod.DeleteLines(1, codeMod.CountOfLines);
                                    codeMod.AddFromString(allCodeInWS);


                                }
                            }

                        }
                    }
                }
                // Without this save, Close(false) in the finally block discards every module edit.
                if (changed) { wb.Save(); }

            }
            catch (Exception ex)
            {
                // Only the message is kept; the finally block still closes Excel.
                msg = ex.Message;
            }
            finally
            {
                // Each cleanup step has its own try block, so a failure closing the workbook does
                // not stop Excel from being quit.
                try
                {


                    try
                    {
                        // The false argument closes without saving. If Open failed, wb is null,
                        // and the exception this raises is swallowed.
                        wb.Close(false, Type.Missing, Type.Missing);
                        releaseComObject(wb);
                    }
                    catch (Exception ex)
                    {
                    }

                    try
                    {
                        // Visible windows are closed before Quit.
                        foreach (Excel.Window window in excelApp.Windows)
                        {

                            try
                            {
                                if (window.Visible == true)
                                {
                                    window.Close(Type.Missing, Type.Missing, Type.Missing);
                                }
                            }
                            catch(Exception ex)
                            {

                            }
                           
                        }


                        // Quit comes before the release of the application object, while it is
                        // still usable.
                        excelApp.Quit();
                        releaseComObject(excelApp);

                    }
                    catch
                    {

                    }


                }
                catch (Exception ex)
                {
                }
                // Collecting repeats until the runtime reports no COM objects waiting for cleanup,
                // so their wrappers are finalized.
                do
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                while (Marshal.AreComObjectsAvailableForCleanup());

            }

            return msg;

        }
        /// <summary>
        /// Drops the runtime wrapper's references to a COM object so the underlying object can be
        /// freed. A null argument is ignored, and any exception is swallowed.
        /// </summary>
        private void releaseComObject(object o)
        {
            if (o != null)
            {
                try
                {

                    // ReleaseComObject returns the remaining reference count, so the loop runs
                    // until it reaches zero.
                    while (Marshal.ReleaseComObject(o) > 0)
                    {
                    }

                    while (Marshal.FinalReleaseComObject(o) > 0)
                    {
                    }

                    o = null;

                }
                catch (Exception ex) { }
            }

        }

        /// <summary>
        /// Checks that the source has a VBA project part, removes the target's part in a separate
        /// open-and-save cycle, then reopens both files and copies the source part's bytes into a
        /// new part in the target. Returns an empty string on success, otherwise a message.
        /// </summary>
        public string CopyVBACode(string sourceFilePath, string targetFilePath)
        {
            try
            {
                // A source without VBA code leaves the target's macros as they are.
                using (SpreadsheetDocument sourceDoc = SpreadsheetDocument.Open(sourceFilePath, false))
                    if (sourceDoc.WorkbookPart.VbaProjectPart == null) return "No VBA code found in source xlsm file";
                // First, remove any existing VBA code from the target file
                string removeResult = RemoveVBACode(targetFilePath);
                if (!string.IsNullOrEmpty(removeResult))
                {
                    return removeResult;
                }

                // The source is read-only; the target is opened editable, so the new part is
                // written when it is disposed.
                using (SpreadsheetDocument sourceDoc = SpreadsheetDocument.Open(sourceFilePath, false))
                using (SpreadsheetDocument targetDoc = SpreadsheetDocument.Open(targetFilePath, true))
                {
                    WorkbookPart sourceWorkbookPart = sourceDoc.WorkbookPart;
                    WorkbookPart targetWorkbookPart = targetDoc.WorkbookPart;

                    if (sourceWorkbookPart.VbaProjectPart != null)
                    {
                        // Copy the VBA project part from source to target
                        VbaProjectPart sourceVbaPart = sourceWorkbookPart.VbaProjectPart;
                        VbaProjectPart targetVbaPart = targetWorkbookPart.AddNewPart<VbaProjectPart>();

                        // The binary project stream is copied byte for byte; FileMode.Create gives
                        // an empty stream on the new part.
                        using (Stream sourceStream = sourceVbaPart.GetStream(FileMode.Open, FileAccess.Read))
                        using (Stream targetStream = targetVbaPart.GetStream(FileMode.Create, FileAccess.Write))
                        {
                            sourceStream.CopyTo(targetStream);
                        }

                      
                    }
                    else
                    {
                        return "No VBA code found in source xlsm file";                       
                    }
                }

            }
            catch (Exception ex)
            {
                return (ex.Message); 
            }

            return "";
        }

        /// <summary>
        /// Opens the spreadsheet editable and deletes its VBA project part. The change is written
        /// when the document is disposed, and a status line goes to the console. Returns an empty
        /// string, or the exception message.
        /// </summary>
        private string RemoveVBACode(string filePath)
        {
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(filePath, true))
                {
                    WorkbookPart workbookPart = document.WorkbookPart;

                    if (workbookPart.VbaProjectPart != null)
                    {
                        // Delete the VBA project part
                        workbookPart.DeletePart(workbookPart.VbaProjectPart);

                        Console.WriteLine("Existing VBA code removed.");
                    }
                    else
                    {
                        Console.WriteLine("No VBA code found to remove.");
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "";
        }
#endregion

        #region HeaderandFooters

        /// <summary>
        /// Signature of the text transform used by ChangeVBscriptText: it receives the text and one
        /// parameters entry and returns the rewritten text.
        /// </summary>
        public delegate string ApplyRegExToTextDelegate(string inVal, parameters parm, bool hyperlink, bool documentProperty, bool connectionString, bool fileNameChange);
        /// <summary>
        /// Returns the running substitution count, which ChangeVBscriptText compares with its
        /// baseline.
        /// </summary>
        public delegate int getNumberOfChangesDelegate();

        /// <summary>
        /// Opens the source read-only and the target editable, rebuilds the target's headers from
        /// the source and saves. Any exception, including the one raised when the source has no
        /// header, is returned as its message.
        /// </summary>
        public string ReplaceHeaders(string sourceFilePath, string targetFilePath)
        {
            try
            {
                using (WordprocessingDocument sourceDocument = WordprocessingDocument.Open(sourceFilePath, false))
                using (WordprocessingDocument targetDocument = WordprocessingDocument.Open(targetFilePath, true))
                {
                    MainDocumentPart mainPart = targetDocument.MainDocumentPart;

                    // Copy header from source document
                    CreateOrUpdateHeaders(sourceDocument, targetDocument);
                    targetDocument.Save();
                    return "";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Footer counterpart of ReplaceHeaders. It returns an empty string on success or the
        /// exception message.
        /// </summary>
        public string ReplaceFooters(string sourceFilePath, string targetFilePath)
        {
            try
            {
                using (WordprocessingDocument sourceDocument = WordprocessingDocument.Open(sourceFilePath, false))
                using (WordprocessingDocument targetDocument = WordprocessingDocument.Open(targetFilePath, true))
                {
                    MainDocumentPart mainPart = targetDocument.MainDocumentPart;

                    // Copy footer from source document
                    CreateOrUpdateFooters(sourceDocument, targetDocument);
                    targetDocument.Save();
                    return "";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }



        /// <summary>
        /// Removes every footer part and every footer reference in the body, including those in
        /// section properties held inside paragraphs, then saves. The caller owns the document and
        /// must have opened it editable.
        /// </summary>
        public void DeleteFooters(WordprocessingDocument document)
        {
            // Get the MainDocumentPart (body)
            MainDocumentPart mainPart = document.MainDocumentPart;

            // Remove all footer parts
            mainPart.DeleteParts(mainPart.FooterParts);

            // Remove references to footers in section properties, those inside paragraphs too
            IEnumerable<SectionProperties> sectionProperties = mainPart.Document.Body.Descendants<SectionProperties>().ToList();
            foreach (SectionProperties sectionProperty in sectionProperties)
            {
                sectionProperty.RemoveAllChildren<FooterReference>();
            }

            // Save the document
            document.Save();
        }
        /// <summary>
        /// Header counterpart of DeleteFooters; the caller must pass a document opened editable.
        /// </summary>
        public void DeleteHeaders(WordprocessingDocument document)
        {
            // Get the MainDocumentPart (body)
            MainDocumentPart mainPart = document.MainDocumentPart;

            // Remove all header parts
            mainPart.DeleteParts(mainPart.HeaderParts);

            // Remove references to headers in section properties, those inside paragraphs too
            IEnumerable<SectionProperties> sectionProperties = mainPart.Document.Body.Descendants<SectionProperties>().ToList();
            foreach (SectionProperties sectionProperty in sectionProperties)
            {
                sectionProperty.RemoveAllChildren<HeaderReference>();
            }

            // Save the document
            document.Save();
        }

        /// <summary>
        /// Splits top-level body paragraphs at each case-insensitive occurrence of the marker. Each
        /// piece becomes a new paragraph that carries a copy of the original paragraph properties.
        /// Paragraphs nested in tables are not visited. Changes are written when the document is
        /// disposed. Returns an empty string, or the exception message.
        /// </summary>
        internal string ReplaceParagraphSymbolWithParagraph(string filePath, string paragraphmarker)
        {
            string paraStr = paragraphmarker;
            string err = "";
            try
            {
                using (WordprocessingDocument document = WordprocessingDocument.Open(filePath, true))
                {

                    Body body = document.MainDocumentPart.Document.Body;

                    // Copied to a list because the body is changed during the loop by insertion
                    // and removal.
                    List<Paragraph> paragraphs = body.Elements<Paragraph>().ToList();

                    foreach (Paragraph paragraph in paragraphs)
                    {

                        //run proper text is encapsulated in runs.
                        bool splitted = false;
                        // Holds the finished paragraphs in document order until they are inserted.
                        List<Paragraph> splittedParagraphs = new List<Paragraph>();

                        //Just copy properties to a new paragraph to replace the current
                        Paragraph splittedPara = new Paragraph();
                        if (paragraph.GetFirstChild<ParagraphProperties>() != null)
                        {
                            splittedPara = new Paragraph(new ParagraphProperties(paragraph.GetFirstChild<ParagraphProperties>().CloneNode(true)));
                        }

                        // Every child but the paragraph properties is read, so hyperlinks,
                        // bookmarks and other content stay in the rebuilt paragraphs.
                        foreach (OpenXmlElement run in paragraph.ChildElements.Where(c => !(c is ParagraphProperties)).ToList())
                        {

                            // Any other child containing the marker, not only a Run, is split by
                            // its inner text.
                            bool isLink = run is Hyperlink;

                            // The marker is matched as plain text, here and in the escaped
                            // expressions below.
                            if (run.InnerText.IndexOf(paraStr, StringComparison.OrdinalIgnoreCase) > -1)
                            {

                                if (isLink)
                                {
                                    // A hyperlink keeps its place: the marker is only removed from
                                    // its text, never split, so the link stays intact.
                                    foreach (Text text in run.Descendants<Text>()) text.Text = Regex.Replace(text.Text, Regex.Escape(paraStr), "", RegexOptions.IgnoreCase);
                                    splittedPara.AppendChild(run.CloneNode(true));
                                }
                                else
                                {
                                    splitted = true;
                                    // Example: with marker "##", a run reading "one##two" gives
                                    // ["one", "two"]. "one" ends the current paragraph and "two"
                                    // starts the next one, and later children follow it. Only the
                                    // text survives; each piece is a plain Text run that gets a
                                    // copy of the first run properties.
                                    string[] paras = Regex.Split(run.InnerText, Regex.Escape(paraStr), RegexOptions.IgnoreCase);
                                    RunProperties rpr = run.GetFirstChild<RunProperties>();

                                    for (int i = 0; i < paras.Length; i++)
                                    {
                                        // Empty pieces, as when the marker is at the start or end
                                        // of the run, add no run, but the paragraph break still
                                        // happens.
                                        if (!string.IsNullOrEmpty(paras[i]))
                                        {
                                            Run splittedRun = new Run(new Text(paras[i]));

                                            if (rpr != null)
                                            {
                                                splittedRun.PrependChild(rpr.CloneNode(true));
                                            }
                                            splittedPara.AppendChild(splittedRun);
                                        }

                                        // A paragraph is closed after every piece but the last, so
                                        // n markers give n breaks.
                                        if (i < paras.Length - 1)
                                        {
                                            //Create a new paragraph
                                            splittedParagraphs.Add(splittedPara);
                                            //Just copy properties to a new paragraph to replace the current
                                            if (paragraph.GetFirstChild<ParagraphProperties>() != null)
                                            {
                                                splittedPara = new Paragraph(new ParagraphProperties(paragraph.GetFirstChild<ParagraphProperties>().CloneNode(true)));
                                            }
                                            else
                                            { splittedPara = new Paragraph(); }
                                        }


                                    }
                                }
                            }
                            else
                            {
                                splittedPara.AppendChild(run.CloneNode(true));
                            }

                        }
                        // A paragraph with no split is left untouched; split paragraphs are
                        // rebuilt from its children.
                        if (splitted)
                        {
                            // Adds the paragraph still being built, which holds the content after
                            // the last marker.
                            splittedParagraphs.Add(splittedPara);
                            //Add new paragraphs to the body

                            foreach (Paragraph para in splittedParagraphs)
                            {
                                // Each paragraph goes directly before the original and so after
                                // those already inserted, which keeps their order.
                                body.InsertBefore(para, paragraph);
                            }

                            // Delete the original paragraph
                            paragraph.Remove();
                        }
                    }

                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        // Method to copy header from one Word document to another
        public void CreateOrUpdateHeaders(WordprocessingDocument sourceDocument, WordprocessingDocument targetDocument)
        {
            MainDocumentPart targetMainPart = targetDocument.MainDocumentPart;
            MainDocumentPart sourceMainPart = sourceDocument.MainDocumentPart;

            MainDocumentPart newMainPart = targetDocument.MainDocumentPart;


            // Set when a removed reference was of first-page or even type.
            bool remainingHeaderPresent = false;

            // Get the header part from the source document
            HeaderPart sourceHeaderPart =getNonEmptyHeader(sourceDocument.MainDocumentPart.HeaderParts);

            if (sourceHeaderPart == null)
            {
                // A source with no header parts at all ends here, before the target's headers are
                // deleted; ReplaceHeaders turns this into a returned message.
                throw new ApplicationException("No header to copy");
            }

            // Parts and references are removed only when the target has header parts; otherwise
            // existing references are left in place.
            if (newMainPart.HeaderParts.Count() > 0)
            {
                newMainPart.DeleteParts(newMainPart.HeaderParts);                 
                    Document document = newMainPart.Document;
                    // Copied to a list because references are removed while iterating; Descendants
                    // also finds those in section properties inside paragraphs.
                    List<HeaderReference> headerReferences = document.Descendants<HeaderReference>().ToList();
                    foreach(HeaderReference headeref in headerReferences)
                    {
                        if (headeref.Type != HeaderFooterValues.Default) remainingHeaderPresent = true;
                        headeref.Remove();
                     }
                
            }

            // Create a new header part in the target document
            HeaderPart newHeaderPart = targetDocument.MainDocumentPart.AddNewPart<HeaderPart>();

            // Copy header content
            newHeaderPart.FeedData(sourceHeaderPart.GetStream());

            // Get relationship ID of the new header part
            string newHeaderPartId = targetDocument.MainDocumentPart.GetIdOfPart(newHeaderPart);

            // Must follow the feed so the new part exists and the ids in its XML can be matched.
            CopyHeaderContentParts(sourceHeaderPart, newHeaderPart);

            // Update section properties to link default header
            foreach (var sectionProperties in targetDocument.MainDocumentPart.Document.Body.Elements<SectionProperties>())
            {
                foreach (var headerReference in sectionProperties.Elements<HeaderReference>())
                {
                    if (headerReference != null)
                    {
                        headerReference.Id = newHeaderPartId;
                    }
                }
            }

            if (remainingHeaderPresent)
            {
                // Only section properties that are direct children of the body get these
                // references. All three point at the same part; prepending even, then default,
                // then first leaves the order first, default, even.
                foreach (var sectionProperties in targetDocument.MainDocumentPart.Document.Body.Elements<SectionProperties>())
                {
                    //Even
                    sectionProperties.PrependChild<HeaderReference>(new HeaderReference() { Id = newHeaderPartId, Type = HeaderFooterValues.Even });
                    //Default
                    sectionProperties.PrependChild<HeaderReference>(new HeaderReference() { Id = newHeaderPartId, Type = HeaderFooterValues.Default });
                    //First
                    sectionProperties.PrependChild<HeaderReference>(new HeaderReference() { Id = newHeaderPartId, Type = HeaderFooterValues.First });

                }
            }
            else
            {
                // Find the section properties and link the new header
                SectionProperties sectionProperties = targetDocument.MainDocumentPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
                if (sectionProperties != null)
                {
                    // The references removed were default ones, or there were none: the new one is
                    // the default. Only the first section properties found receives it; other
                    // sections get no header.
                    var header = new HeaderReference() { Id = newHeaderPartId, Type = HeaderFooterValues.Default };                   
                    // References come first in the section properties.
                    sectionProperties.PrependChild(header);
                }
            }
        }

        // can have images etcs without Text or not even the text element food for thought
        private HeaderPart getNonEmptyHeader(IEnumerable<HeaderPart> headerParts)
        {
            foreach (HeaderPart h in headerParts)
            {
                // Each loop only tests for an element and returns on the first one found.
                foreach(Text t in h.RootElement.Descendants<Text>())
                {
                    return h;
                }

                foreach (ImagePart i in h.ImageParts)
                {
                    return h;
                }

                foreach ( HyperlinkRelationship r in h.HyperlinkRelationships)
                {
                    return h;
                }


               

            }
            //default to first one
           return headerParts.FirstOrDefault();
        }

        /// <summary>
        /// Footer counterpart of getNonEmptyHeader, with the same order of tests and the same
        /// fallback.
        /// </summary>
        private FooterPart getNonEmptyFooter(IEnumerable<FooterPart> footerParts)
        {
            foreach (FooterPart f in footerParts)
            {
                foreach (Text t in f.RootElement.Descendants<Text>())
                {
                    return f;
                }

                foreach (ImagePart i in f.ImageParts)
                {
                    return f;
                }

                foreach (HyperlinkRelationship r in f.HyperlinkRelationships)
                {
                    return f;
                }




            }
            //default to first one
            return footerParts.FirstOrDefault();
        }

        // Method to copy footer from one Word document to another
        public void CreateOrUpdateFooters(WordprocessingDocument sourceDocument, WordprocessingDocument targetDocument)
        {
            MainDocumentPart targetMainPart = targetDocument.MainDocumentPart;
            MainDocumentPart sourceMainPart = sourceDocument.MainDocumentPart;

            // Set when a removed reference was of first-page or even type.
            bool remainingFooterPresent = false; 

            MainDocumentPart newMainPart = targetDocument.MainDocumentPart;

            // Get the footer part from the source document
            FooterPart sourceFooterPart =getNonEmptyFooter( sourceDocument.MainDocumentPart.FooterParts);

            if (sourceFooterPart == null)
            {
                // A source with no footer parts at all ends here, before the target's footers are
                // deleted; ReplaceFooters turns this into a returned message.
                throw new ApplicationException("No Footer to copy");
            }

            if (newMainPart.FooterParts.Count() > 0)
            {
                newMainPart.DeleteParts(newMainPart.FooterParts);
                Document document = newMainPart.Document;
                List<FooterReference> footerReferences = document.Descendants<FooterReference>().ToList();
                foreach (FooterReference footerRef in footerReferences)
                    {
                    if (footerRef.Type != HeaderFooterValues.Default) remainingFooterPresent = true;
                    footerRef.Remove();
                }
            }

            // Create a new footer part in the target document
            FooterPart newFooterPart = targetDocument.MainDocumentPart.AddNewPart<FooterPart>();

            // Copy footer content
            newFooterPart.FeedData(sourceFooterPart.GetStream());

            // Get relationship ID of the new footer part
            string newFooterPartId = targetDocument.MainDocumentPart.GetIdOfPart(newFooterPart);
            CopyFooterContentParts(sourceFooterPart, newFooterPart);


            // All three references point at the same part and only the body's direct section
            // properties receive them; the resulting order is first, default, even.
            if (remainingFooterPresent)
            {
                foreach (var sectionProperties in targetDocument.MainDocumentPart.Document.Body.Elements<SectionProperties>())
                {
                    //Even
                    sectionProperties.PrependChild<FooterReference>(new FooterReference() { Id = newFooterPartId, Type = HeaderFooterValues.Even });
                    //Default
                    sectionProperties.PrependChild<FooterReference>(new FooterReference() { Id = newFooterPartId, Type = HeaderFooterValues.Default });
                    //First
                    sectionProperties.PrependChild<FooterReference>(new FooterReference() { Id = newFooterPartId, Type = HeaderFooterValues.First });

                }
            }
            else
            {
                // Find the section properties and link the new footer
                SectionProperties sectionProperties = targetDocument.MainDocumentPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
                if (sectionProperties != null)
                {
                    // The references removed were default ones, or there were none: the new one is
                    // the default. Only the first section properties found receives it; other
                    // sections get no footer.
                    var footer = new FooterReference() { Id = newFooterPartId, Type = HeaderFooterValues.Default };                    
                    // References come first in the section properties.
                    sectionProperties.PrependChild(footer);
                }
            }
        }

   
        /// <summary>
        /// Recreates the footer's hyperlink relationships, image parts and diagram parts in the
        /// target under the source's relationship ids, so the copied XML's ids resolve. The first
        /// pass creates empty parts and queues each source stream in creation order. The second
        /// pass feeds the target's parts by position, so it relies on the new footer part listing
        /// exactly these parts in that order. Example: image rId1 and diagram data rId2 give queue
        /// [ImagePart, DiagramDataPart], fed at indexes 0 and 1. Part kinds not listed are not
        /// copied.
        /// </summary>
        public void CopyFooterContentParts(FooterPart sourceFooterPart, FooterPart targetFooterPart)
        {
            List<KeyValuePair<Type, Stream>> imageParts = new List<KeyValuePair<Type, Stream>>();

            foreach (HyperlinkRelationship hpr in sourceFooterPart.HyperlinkRelationships)
            {
                string relId = hpr.Id;
                var relationshipUri = hpr.Uri;

                // The link is added as external with the same id; a relative link target makes
                // this constructor throw, and ReplaceFooters returns that message.
                targetFooterPart.AddHyperlinkRelationship(new Uri(hpr.Uri.ToString(), UriKind.Absolute), true, relId);
            }

            foreach (IdPartPair idPair in sourceFooterPart.Parts)
            {
                OpenXmlPart sourcePart = sourceFooterPart.GetPartById(idPair.RelationshipId);

                if (sourcePart is ImagePart)
                {
                    // The image keeps the source's content type.
                    targetFooterPart.AddNewPart<ImagePart>(idPair.OpenXmlPart.ContentType, idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(ImagePart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramStylePart)
                {
                    targetFooterPart.AddNewPart<DiagramStylePart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramStylePart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramColorsPart)
                {
                    targetFooterPart.AddNewPart<DiagramColorsPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramColorsPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramDataPart)
                {
                    targetFooterPart.AddNewPart<DiagramDataPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramDataPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramLayoutDefinitionPart)
                {
                    targetFooterPart.AddNewPart<DiagramLayoutDefinitionPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramLayoutDefinitionPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramPersistLayoutPart)
                {
                    targetFooterPart.AddNewPart<DiagramPersistLayoutPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramPersistLayoutPart), sourcePart.GetStream()));
                }
            }
            // Index into the queue, advanced for every target part so positions line up.
            int i = 0;
            foreach (IdPartPair idPair in targetFooterPart.Parts)
            {
                OpenXmlPart newPart = targetFooterPart.GetPartById(idPair.RelationshipId);
                // The exact runtime type must match the queued key before data is fed.
                if (newPart.GetType() == imageParts[i].Key)
                {
                    newPart.FeedData(imageParts[i].Value);
                }
                i++;

            }
        }


        /// <summary>
        /// Header counterpart of CopyFooterContentParts: the same two passes, so its order rule is
        /// the same. Example: image rId1 and diagram style rId2 are created as ImagePart and
        /// DiagramStylePart, then fed at queue positions 0 and 1.
        /// </summary>
        public void CopyHeaderContentParts(HeaderPart sourceHeaderPart, HeaderPart targetHeaderPart)
        {
            List<KeyValuePair<Type, Stream>> imageParts = new List<KeyValuePair<Type, Stream>>();

            foreach (HyperlinkRelationship hpr in sourceHeaderPart.HyperlinkRelationships)
            {
                string relId = hpr.Id;
                var relationshipUri = hpr.Uri;

                // A relative link target makes this constructor throw, and ReplaceHeaders returns
                // that message.
                targetHeaderPart.AddHyperlinkRelationship(new Uri(hpr.Uri.ToString(), UriKind.Absolute), true, relId);
            }

            foreach (IdPartPair idPair in sourceHeaderPart.Parts)
            {
                OpenXmlPart sourcePart = sourceHeaderPart.GetPartById(idPair.RelationshipId);

                if (sourcePart is ImagePart)
                {
                    targetHeaderPart.AddNewPart<ImagePart>(idPair.OpenXmlPart.ContentType, idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(ImagePart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramStylePart)
                {
                    targetHeaderPart.AddNewPart<DiagramStylePart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramStylePart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramColorsPart)
                {
                    targetHeaderPart.AddNewPart<DiagramColorsPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramColorsPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramDataPart)
                {
                    targetHeaderPart.AddNewPart<DiagramDataPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramDataPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramLayoutDefinitionPart)
                {
                    targetHeaderPart.AddNewPart<DiagramLayoutDefinitionPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramLayoutDefinitionPart), sourcePart.GetStream()));
                }
                else if (sourcePart is DiagramPersistLayoutPart)
                {
                    targetHeaderPart.AddNewPart<DiagramPersistLayoutPart>(idPair.RelationshipId);
                    imageParts.Add(new KeyValuePair<Type, Stream>(typeof(DiagramPersistLayoutPart), sourcePart.GetStream()));
                }
            }
            // Index into the queue, advanced for every target part so positions line up with
            // creation order.
            int i = 0;
            foreach (IdPartPair idPair in targetHeaderPart.Parts)
            {
                OpenXmlPart newPart = targetHeaderPart.GetPartById(idPair.RelationshipId);
                if (newPart.GetType() == imageParts[i].Key)
                {
                    newPart.FeedData(imageParts[i].Value);
                }
                i++;

            }
        }
    }
        #endregion




}

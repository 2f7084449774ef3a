/*
 * Turns one input document into a processed copy in a temporary output file, applying the
 * configured text, hyperlink, image, document property and header or footer changes. Plain text
 * and custom files are rewritten line by line. Every other input is read as a zip package; old
 * Office formats, PDF and RTF are first converted into a new-format temporary package. Package
 * entries are read in sorted order and each is routed by its name to an image, shared-strings,
 * connections, content-types, relationships or general XML handler, or copied unchanged, while a
 * new package is built in memory. State gathered along the way (duplicate-image records, the Excel
 * table list, the queue of empty entries) carries across entries and into final passes that edit
 * the written file. Failures are reported through writeError and numberOfErrors rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SollaTra;
using SollaTra.Common;
using Validation = DocumentFormat.OpenXml.Validation;

namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        /// <summary>
        /// Returns early after any reported failure, so callers tell success from failure by
        /// numberOfErrors and errorMessage rather than by an exception.
        /// </summary>
        async public Task readExcelFile()
        {
            st.Start();
            try
            {
                // A protected file is counted as an error and skipped before any temp file is
                // made. An exception from the check itself is swallowed, and processing carries on
                // with whatever value the flag already held.
                _isThisDocumentPasswordProtected = MsOfficeHelper.IsPasswordProtected(this._inputFile.path);
                if (_isThisDocumentPasswordProtected)
                {
                    numberOfErrors++;
                    writeError("This document is password protected: it will be skipped.", "");
                    return;
                }
            }
            catch (Exception)
            {
            }

            // The cancellation flag is read only here, after the protection check; nothing later
            // in the method looks at it again.
            if (Util._cancelAllThreads) { return; }

            // Per-document results are reset before processing, so counts, traces and font lists
            // from an earlier call on this reader do not carry into this one.
            _outputFileName = "";

            int count = 0;
            errorMessage = "";
            numberOfSubstitutions = 0;
            numberOfImageSubstitutions = 0;
            documentPropertyChanges = 0;
            connectionStringChanges = 0;
            listOfXmlTrace = new List<UpdateXMLtrace>();
            _excelFontNames = new List<string>();
            _excelFontSizeList = new List<string>();
            _excelFontNamesMajorMinor = new List<string>();

            halfWayPointReached = false;
            // Old binary Office types are matched on the lower-cased extension. These flags are
            // only ever set here, never cleared, so they describe this call only if they start out
            // false.
            if (Util._oldOfficeDocs.Contains
                  (_docType.ToLower()))
            {
                _oldOfficeDocument = true;

                if (Util._oldWordDocs.Contains(_docType.ToLower()))
                    _oldWordDoc = true;
                if (Util._oldExcelDocs.Contains(_docType.ToLower()))
                    _oldExcelDoc = true;
                if (Util._oldpptDocs.Contains(_docType.ToLower()))
                    _oldPptDoc = true;
                if (Util._oldvisioDocs.Contains(_docType.ToLower()))
                    _oldVisio = true;
            }


            // Modern packages are read in place and only need an output file. Old Office files,
            // PDF and RTF first go through a conversion into a new-format temporary file, and that
            // file becomes the package that is read.
            if (!_oldOfficeDocument && !_isThisPdf && !_isThisRtf)
            {
                try
                {
                    // The lock makes name generation, file creation and registration in
                    // Util.tempFileList a single step for every reader using the same lock object.
                    lock (_lockObject)
                    {
                        _outputFileName = Util.getTempFileName(_docType);
                        _outputFileStream = File.Create(_outputFileName, 128, FileOptions.Asynchronous);
                        // The name is registered only after File.Create has succeeded.
                        Util.tempFileList.Add(_outputFileName);
                    }
                }
                catch (Exception dbg)
                {
                    // The reason is kept in errorMessage and the file is skipped; no temp name was
                    // registered if creation failed.
                    errorMessage = dbg.Message;
                    numberOfErrors++;
                    writeError("Failed to write output file.", string.Format("Please check your settings. Error: {0}", dbg.Message));
                    return;
                }

            }
            else
            {
                try
                {
                    lock (_lockObject)
                    {
                        // Chooses the converted extension. ".xls" becomes ".xlsm" when
                        // IgnoreCompatibilityPack is set and ".xlsx" otherwise; any other old type
                        // gets an "x" appended, so ".doc" becomes ".docx".
                        String _lowerDocType = _docType.ToLower() == ".xls" ? _localSettings.IgnoreCompatibilityPack ? ".xlsm" : ".xlsx" : String.Format("{0}x", _docType.ToLower());
                        // PDF and RTF are converted into a Word package, so they always get a
                        // ".docx" temp name.
                        _NewOfficeFileName = ((_isThisPdf) || (_isThisRtf)) ? Util.getTempFileName(".docx") : Util.getTempFileName(_lowerDocType);
                        String errorstring = "";
                        if ((!_isThisPdf) && (!_isThisRtf))
                        {
                            // copyOldMSdoc reports failure through its returned string and may
                            // update _conversionMethod through the ref argument. An empty string
                            // means the converted file is ready.
                            errorstring = copyOldMSdoc(_inputFile.path, _NewOfficeFileName, ref _conversionMethod, _oldOfficeDocument); 
                            
                            }
                        else
                        {
                            ConvertToPdf cvpdf = new ConvertToPdf();
                            // The PDF conversion runs while _lockObject is held, so other code
                            // waiting on that lock waits for the whole conversion.
                            errorstring = cvpdf.convertFromPdfToWord(_NewOfficeFileName, _inputFile.path, _lockObject);
                            cvpdf = null;
                        }

                       
                        // A non-empty error string is raised as an exception, so the catch below
                        // reports it and stops processing. On success the converted file joins the
                        // temp list.
                        if ( string.IsNullOrEmpty(errorstring))
                            Util.tempFileList.Add(_NewOfficeFileName);
                        else 
                        {
                            throw new ApplicationException(errorstring);
                        }

                       
                        // The output gets the same extension as the converted file, so an old
                        // ".ppt" input is written as a ".pptx" package.
                        _outputFileName = (_isThisPdf) || (_isThisRtf) ? Util.getTempFileName(".docx") : Util.getTempFileName(_lowerDocType);
                        Util.tempFileList.Add(_outputFileName);
                        _outputFileStream = File.Create(_outputFileName, 128, FileOptions.Asynchronous);
                    }
                }
                catch (Exception dbo)
                {
                    // Conversion or creation failures end processing of this file here. The
                    // converted temp name may already be in the temp list at this point.
                    errorMessage = dbo.Message;
                    numberOfErrors++;
                    writeError("Failed to write temporary office file.", string.Format("Please check your settings. Error: {0}", dbo.Message));
                    return;
                }
            }

            // Text and custom files never reach the zip handling; this branch returns whether or
            // not it succeeds. Their output stream was opened by the first branch above and named
            // after the original extension.
            if (_isThisText || _isThisCustom)
            {
                try
                {
                   
                    // Reading honours a byte order mark if one is present and falls back to UTF-8;
                    // the whole file is held in memory.
                    StreamReader sr = new StreamReader(_inputFile.path, Encoding.UTF8, true);
                    string str = sr.ReadToEnd();
                    sr.Close();
                    sr = null;
                    // Lines are split only on the platform newline sequence. On Windows that is CR
                    // LF, so a file that uses bare LF is passed to the replacement as one single
                    // line.
                    string[] split = str.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                   
                    foreach (string s in split)
                    {
                      
                          // Each line goes through replaceValueForEachParameter in the "body"
                          // context and is written back as UTF-8 without a BOM. A newline is added
                          // after every line, including the last.
                          Byte[] info = new UTF8Encoding(false).GetBytes(String.Format("{0}{1}", replaceValueForEachParameter(s, false, "body", _multipleParameters),Environment.NewLine ));
                          _outputFileStream.Write(info, 0, info.Length);
                          info = null;
                    }
                     split = null;
                    _outputFileStream.Close();
                    // finalizeFileOperations is called only after the output stream has been
                    // closed, here as in the package paths.
                    finalizeFileOperations();
                    sr = null;
                    str = null;
                    split = null;
                   
                   
                }
                catch (Exception dbq)
                {
                   writeError(String.Format("Error processing this text doc.  Please contact Seltevan if you receive this error."), dbq.Message);
                   numberOfErrors++;
                }
                return;
            }

            Stream filestreamentry;
            ZipArchive _zip;
            try
            {
                // The package to read is the input itself for modern files, or the converted temp
                // file otherwise.
                string openfilename = (!_oldOfficeDocument && (!_isThisPdf) && (!_isThisRtf)) ? _inputFile.path : _NewOfficeFileName;
                // A zero-length file is reported and skipped before ZipArchive is asked to open
                // it.
                if (new System.IO.FileInfo(openfilename).Length == 0)
                {
                    writeError("This file is empty - no processing will be done!", "");
                    numberOfErrors++;
                   return;
                }
                // Shared read-write access lets the file be opened while other handles to it are
                // still open.
                filestreamentry = new FileStream(openfilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Opening in read mode parses the zip directory, so a file that is not a valid
                // package fails here and is reported as an open error.
                _zip = new ZipArchive(filestreamentry, ZipArchiveMode.Read);
            }
            catch (Exception dbt)
            {
                errorMessage = dbt.Message;
                writeError("Error opening input file:", dbt.Message);
                numberOfErrors++;
                return;
            }

            // In debug mode the input and output paths are written as one comma-separated line to
            // a temp file.
            if (DEBUG_FLAG2)
            {
                lock (_lockObject)
                {
                    tempFileNameForTesting = Util.getTempFileName("debugme");
                    using (StreamWriter sw = new StreamWriter(tempFileNameForTesting))
                    {
                        sw.WriteLine(string.Format("{0},{1}", this._inputFile.path, _outputFileName));
                        sw.Flush(); sw.Close();
                    }
                }
            }

            try
            {
                // Files flagged by _isThisAVB are copied byte for byte. The zip is released and
                // the output stream closed first so that File.Copy can overwrite the output path.
                // The input still had to open as a zip above.
                if (_isThisAVB)
                {
                    _zip.Dispose();
                    _outputFileStream.Close();
                    File.Copy(_inputFile.path, _outputFileStream.Name, true);

                    finalizeFileOperations();
                    return;
                }
                // The whole new package is built in this memory stream. It is written to the
                // output file only after the archive has been disposed, because disposing the
                // archive is what writes the zip central directory.
                using (MemoryStream output = new MemoryStream())
                {
                using (ZipArchive archive = new ZipArchive(output, System.IO.Compression.ZipArchiveMode.Create))
                {


                    // Entries are processed in order of full name. This keeps entries that share a
                    // folder prefix together, which the docProps check below relies on. It also
                    // puts xl/tables before xl/worksheets, so table data is collected before sheet
                    // relationships look it up.
                    foreach (ZipArchiveEntry entry in _zip.Entries.OrderBy(p => p.FullName))
                    {
                       
                        // For Word or PDF-derived documents, header and footer parts are left out
                        // of the new package and counted as substitutions. Their content-type
                        // overrides and relationships are removed in the branches below.
                        if (((_isThisWord) || (_isThisPdf)) && ((_localSettings.RemoveFooter)
                            && (entry.Name.Contains("footer"))))
                        {
                            numberOfSubstitutions++;
                            continue;
                        }
                        else if (((_isThisWord) || (_isThisPdf)) && ((_localSettings.RemoveHeader)
                             && (entry.Name.Contains("header"))))
                        {
                            numberOfSubstitutions++;
                            continue;
                        }

                            count += 1;
                        // Cleared for every entry, so it is true only while sharedStrings.xml
                        // itself is being processed.
                        _isThisSharedStrings = false;

                        // Entries with "[trash]" anywhere in their path are dropped from the new
                        // package.
                        if (entry.FullName.Contains("[trash]"))
                        {
                            continue;
                        }

                        // Records whether the package already has the custom properties part,
                        // which decides below whether one must be created.
                        if (entry.FullName.Contains(_customDocPropertiesXmlName))
                            _customXmlExists = true;

                        // _docPropsFound is set when a docProps entry is rewritten. The first
                        // later entry outside docProps runs this block once, and a missing custom
                        // properties part is added to the new package at that point.
                        if ((this._docPropsFound) && (!entry.FullName.ToLower().Contains("docprops")))
                        {
                            this._docPropsFound = false;
                            if ((!this._customXmlExists) && (this._documentPropertyChanges.Any()))
                            {
                                int counter = 0;

                                // The filter keeps changes that replace a whole value (TextToFind
                                // empty or ".*") and have a non-empty replacement.
                                foreach (LorsaNex.parameters p in
                                    this._documentPropertyChanges.Where(p => (string.IsNullOrEmpty(p.TextToFind) || (p.TextToFind == ".*")) && (!string.IsNullOrEmpty(p.TextToReplace))))
                                {
                                    // Only a change of a custom property creates custom.xml: the
                                    // cross-reference entry it points at names the property.
                                    LorsaNex.xmlBySchemaCategory dx = this._documentPropertyChangesXref.FirstOrDefault(z => z.Id == p.XmlSchemaId && z.type == "custom.xml" && (p.TextToFind.ToLower().Contains(z.elementValue.ToLower()) || string.IsNullOrEmpty(p.TextToFind) || (p.TextToFind == ".*")));
                                    // counter can only reach 1, because the loop stops at the
                                    // first match. It only records whether at least one such
                                    // change exists.
                                    if (dx != null)
                                    {
                                        counter++;
                                        break;
                                    }
                                }

                                if (counter > 0)
                                {
                                    {
                                        // The new entry is named with _customDocPropertiesXmlName,
                                        // the same value used above to detect an existing part.
                                        ZipArchiveEntry newxmlentry = archive.CreateEntry(
                                             string.Format("{0}", _customDocPropertiesXmlName));
                                        using (StreamWriter writer = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))

                                        {
                                            // Property numbers start at 2. The XML header and the
                                            // properties header are written only before the first
                                            // property, so each appears once. Because counter was
                                            // positive and the same filter and lookup are
                                            // repeated, at least one property is written.
                                            int propertyNumber = 2;

                                            foreach (LorsaNex.parameters p in
                                            this._documentPropertyChanges.Where(p => (string.IsNullOrEmpty(p.TextToFind) || (p.TextToFind == ".*")) && (!string.IsNullOrEmpty(p.TextToReplace))))
                                            {

                                                LorsaNex.xmlBySchemaCategory dx = this._documentPropertyChangesXref.FirstOrDefault(z => z.Id == p.XmlSchemaId && z.type == "custom.xml" && (p.TextToFind.ToLower().Contains(z.elementValue.ToLower()) || string.IsNullOrEmpty(p.TextToFind) || (p.TextToFind == ".*")));

                                                if (dx != null)
                                                {
                                                    if (propertyNumber == 2)
                                                    {
                                                        writer.Write(SollaTra.Properties.Resources.XmlHeader);
                                                        writer.Write(SollaTra.Properties.Resources.customXmlPropertyHeader);
                                                    }
                                                    // The resource template is filled by plain string
                                                    // replacement: {0} gets the running number, {1} the
                                                    // element name from the cross-reference, and {2} the
                                                    // replacement text after
                                                    // replaceXmlInvalidCharacters. The second property
                                                    // written gets 3, the third gets 4.
                                                    string prop1 = SollaTra.Properties.Resources.CustomXmlProperty.Replace("{0}", propertyNumber.ToString()).Replace("{1}", dx.element).Replace("{2}", replaceXmlInvalidCharacters(p.TextToReplace, true));
                                                    // Line breaks from the template are removed, so each
                                                    // property is written as one unbroken fragment.
                                                    prop1 = prop1.Replace("\n", "").Replace("\r","");
                                                    writer.Write(prop1);
                                                    propertyNumber++;
                                                    numberOfSubstitutions++;
                                                    prop1 = null;
                                                }
                                                dx = null;
                                            }
                                            // The closing tag is written unconditionally, matching
                                            // the header written with the first property.
                                            writer.Write("</Properties>");
                                            writer.Flush();
                                        }
                                        newxmlentry = null;

                                    }

                                }
                            }
                        }

                        // Each entry goes to exactly one of the branches below, chosen in this
                        // order: image name match, sharedStrings.xml, connections, content types,
                        // .rels, other XML, and otherwise a plain copy.
                        using (Stream inputentryStream = entry.Open())
                        {

                            /************* PROCESS IMAGES **********************/

                            if (Regex.IsMatch(entry.Name, ImageRegularExpression, RegexOptions.IgnoreCase))
                            {
                                // The search takes the first changed image whose source list pairs
                                // this input path with this exact entry path. The inner break ends
                                // the scan of one image's sources, and the outer break ends the
                                // scan of images.
                                ImageClass imagereplacement2 = null;

                                if (Util.Images != null)
                                {
                                    //allow for same image in more than one document
                                    foreach (ImageClass ic in
                                              Util.Images.Where(p => (p.changed)))
                                    {
                                        for (int v = 0; v < ic.ImageSource.Count; v++)
                                        {


                                            if ((ic.ImageSource[v] == this._inputFile.path) && (ic.ImageFileNameInSource[v] == entry.FullName))
                                            {

                                                imagereplacement2 = ic;
                                                break;

                                            }
                                        }

                                        if (imagereplacement2 != null)
                                        {
                                            break;
                                        }

                                    }


                                }


                                if (imagereplacement2 != null)
                                {
                                    // Util.Images is shared between documents, so the image object
                                    // is locked while its stream position is reset and read.
                                    lock (imagereplacement2)
                                    {
                                        // The count also rises for images that are removed.
                                        numberOfImageSubstitutions++;

                                        // For a removed image nothing is written, so the media
                                        // part disappears from the package; its relationship is
                                        // dropped in the .rels branch.
                                        if (!imagereplacement2.RemoveImage)
                                        {
                                            //get any subfolders
                                            string imageName = Path.GetFileNameWithoutExtension(entry.FullName);
                                            // Builds the new part name from the entry's folder,
                                            // its base name and the new extension. For example,
                                            // "xl/media/image2.png" with ".jpg" gives
                                            // "xl/media/image2.jpg".
                                            string fileNameReplacement = string.Format("{0}{1}{2}", entry.FullName.Substring(0, entry.FullName.IndexOf(entry.Name)), imageName, imagereplacement2.newImageExtension);

                                            // If a duplicate record matches, only the base name of
                                            // its newImage is taken; the folder and the extension
                                            // stay as computed above.
                                            DuplicateImageChecker dupImageItem = this.dupImageChecker.FirstOrDefault(p => p.imageNameInRelDocument == fileNameReplacement && p.source == entry.FullName);

                                            if (dupImageItem != null)
                                            {
                                                imageName = Path.GetFileNameWithoutExtension(dupImageItem.newImage);
                                                fileNameReplacement = string.Format("{0}{1}{2}", entry.FullName.Substring(0, entry.FullName.IndexOf(entry.Name)), imageName, imagereplacement2.newImageExtension);
                                            }


                                            // The replacement is stored under the new name, and
                                            // the original image part is not copied.
                                            ZipArchiveEntry newxmlentry = archive.CreateEntry(fileNameReplacement);

                                            using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                            {

                                                // Rewinds the stored replacement so each use starts
                                                // reading from its beginning.
                                                imagereplacement2.newImageMemoryStream.Position = 0;

                                                // When Registration._PGregistrationid is below 1,
                                                // the replacement is loaded from NewImageFileName on
                                                // disk, marked with the text "Trial Version" and
                                                // re-encoded. Otherwise the stored bytes are copied
                                                // as they are.
                                                if (Registration._PGregistrationid < 1)
                                                {
                                                    System.Drawing.Bitmap bmp1;
                                                    System.Drawing.Bitmap bitmap;

                                                    bmp1 = new System.Drawing.Bitmap(imagereplacement2.NewImageFileName);

                                                    // Bitmaps with the pixel format compared here are
                                                    // cloned into 24 bits per pixel RGB before a
                                                    // Graphics is made from them.
                                                    if (bmp1.PixelFormat == (System.Drawing.Imaging.PixelFormat)8207)
                                                    {

                                                        bitmap = bmp1.Clone(new System.Drawing.Rectangle(0, 0, bmp1.Width, bmp1.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                                                        bmp1 = bitmap;
                                                        bitmap = null;

                                                    }

                                                    int fontsize = 0;
                                                    System.Drawing.Font font1 = default(System.Drawing.Font);
                                                    using (System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(bmp1))
                                                    {
                                                    System.Drawing.SizeF strsiz = default(System.Drawing.SizeF);

                                                    string strTrial = "Trial Version";
                                                    
                                                    // Sizes 2 to 196 are tried in steps of 2 with a bold
                                                    // font, and the size just before the first one whose
                                                    // measured text is wider than the image is kept. If
                                                    // 40 is the first size that is too wide, 38 is used.
                                                    for (int c = 2; c <= 196; c += 2)
                                                    {
                                                        
                                                        font1 = new System.Drawing.Font("Arial", c, System.Drawing.FontStyle.Bold);
                                                        strsiz = new System.Drawing.SizeF();
                                                        strsiz =  g1.MeasureString(strTrial, font1);

                                                        if (strsiz.Width > bmp1.Width)
                                                        {
                                                            fontsize = c - 2;
                                                            if (fontsize < 0) fontsize = 2;
                                                            break;
                                                        }
                                                    }
                                                    
                                                    // A zero here means either that size 2 was already
                                                    // too wide or that no size up to 196 was too wide;
                                                    // both cases fall back to size 1.
                                                    if (fontsize == 0) fontsize = 1;
                                                    System.Drawing.Font font = new System.Drawing.Font
                                                        ("Ariel", fontsize, System.Drawing.FontStyle.Bold);

                                                    System.Drawing.StringFormat format = new System.Drawing.StringFormat();
                                                    format.Alignment = System.Drawing.StringAlignment.Center;

                                                    // The text is drawn from the left edge at half the
                                                    // image height, in the system window-text colour.
                                                    g1.DrawString("Trial Version", font, System.Drawing.SystemBrushes.WindowText,
                                                                  new System.Drawing.Point(0, bmp1.Height / 2));

                                                    strTrial = null;
                                                    font = null;
                                                    format = null;
                                                    }

                                                    System.IO.MemoryStream tempOutputMemoryStream = new System.IO.MemoryStream();
                                                    string ext = imagereplacement2.newImageExtension.ToLower();
                                                    // The encoding format follows the lower-cased new
                                                    // extension. ".jpg" and ".jpeg" both give JPEG, and
                                                    // any extension not listed falls back to PNG.
                                                    switch (ext)
                                                    {
                                                        case ".png": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Png); break;
                                                        case ".jpg": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                                                        case ".jpeg": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                                                        case ".gif": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Gif); break;
                                                        case ".bmp": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Bmp); break;
                                                        case ".emf": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Emf); break;
                                                        case ".exif": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Exif); break;
                                                        case ".icon": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Icon); break;
                                                        case ".tiff": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Tiff); break;
                                                        case ".wmf": bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Wmf); break;
                                                        default: bmp1.Save(tempOutputMemoryStream, System.Drawing.Imaging.ImageFormat.Png); break;
                                                    }
                                                    ext = null;

                                                  
                                                    tempOutputMemoryStream.Position = 0;
                                                    // The bytes go straight to the entry's base stream,
                                                    // bypassing the writer's text encoding so the image
                                                    // data is left unaltered.
                                                    tempOutputMemoryStream.CopyTo(sw.BaseStream);

                                                    //reset image stream
                                                    imagereplacement2.newImageMemoryStream.Position = 0;
                                                    bmp1 = null;
                                                    bmp1 = null;
                                                    tempOutputMemoryStream = null;
                                                }
                                                else
                                                {

                                                    // Registered runs copy the stored replacement bytes
                                                    // unchanged, starting from the beginning of the
                                                    // stream.
                                                    imagereplacement2.newImageMemoryStream.Position = 0;
                                                    imagereplacement2.newImageMemoryStream.CopyTo(sw.BaseStream);
                                                }

                                            }
                                            imageName = null;
                                            fileNameReplacement = null;
                                            dupImageItem = null;
                                            newxmlentry = null;
                                        }



                                    }

                                    imagereplacement2 = null;
                                }
                                else
                                {

                                    // Images with no matching change are copied unchanged under
                                    // their original name.
                                    ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);
                                    using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))

                                    {

                                        inputentryStream.CopyTo(sw.BaseStream);
                                    }
                                    newxmlentry = null;
                                }
                                imagereplacement2 = null;
                            }

                            /*********** PROCESS SHARED STRINGS *************/

                            else if (entry.Name == "sharedStrings.xml")
                            {
                                // The match is on the exact file name and is case-sensitive. The
                                // flag set here is cleared again at the top of the next entry.
                                _isThisSharedStrings = true;

                                ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);
                                // Without text parameters the strings are copied unchanged, and
                                // the counter snapshot below is not taken.
                                if (_multipleParameters.Any())
                                {
                                    using (StreamWriter writer1 = new StreamWriter(
                                    newxmlentry.Open(), new UTF8Encoding(false)))

                                    {
                                        processXml(inputentryStream, writer1, entry.Name, entry.FullName);
                                    }

                                    // Captures the shared string counter right after this part has
                                    // been written. Worksheet entries sort after it, so if
                                    // processing them changes sharedStringCounter, the two values
                                    // differ and the post-write pass appends the queued strings.
                                    newSharedStringCounter = sharedStringCounter;
                                }
                                else
                                {

                                    using (StreamWriter writer2 = new StreamWriter(
                                    newxmlentry.Open(), new UTF8Encoding(false)))

                                    {
                                        inputentryStream.CopyTo(writer2.BaseStream);
                                    }

                                }
                                newxmlentry = null;


                            }

                            /************ PROCESS CONNECTIONS **********/

                            else if (entry.Name.ToLower().Contains("connections"))
                            {
                                // Any entry whose name contains "connections", in any letter case,
                                // goes to processXml when connection string changes exist, and is
                                // copied unchanged otherwise.
                                ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);
                                if (_connectionsStringsChanges.Any())
                                {
                                    using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                    {
                                        processXml(inputentryStream, sw, entry.Name, entry.FullName);
                                    }

                                }
                                else
                                {
                                    using (StreamWriter sr = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                    {
                                        inputentryStream.CopyTo(sr.BaseStream);
                                    }
                                }
                                newxmlentry = null;
                            }

                            /***************** PROCESS content types ***************/
                            else if ((entry.Name.Contains("Content")) && (entry.Name.Contains("Types")))
                            {

                                // Content types are parsed as a whole XDocument so that Default
                                // and Override elements can be added or removed before it is
                                // serialized again.
                                XNamespace DEFAULT_NS = "http://schemas.openxmlformats.org/package/2006/content-types";

                              
                                ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);
                                // Holds the header and footer part names found below, for the
                                // removal pass that follows.
                                List<string> updatedListOfPartNames = new List<string>();
                                using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                {
                                    XDocument xmldoc = XDocument.Load(inputentryStream);

                                    if (Util.Images != null)
                                    {


                                        // imageTypes collects the extensions already declared for
                                        // images. addedImageTypes collects the extensions that
                                        // changed images from this input will use, without the
                                        // leading dot.
                                        List<string> imageTypes = new List<string>();
                                        List<string> addedImageTypes = new List<string>();
                                        IEnumerable<XElement> defaultElements = xmldoc.Root.Elements(DEFAULT_NS + "Default");

                                        foreach (ImageClass ic in
                                                  Util.Images.Where(p => (p.changed && p.ImageSource.Contains(_inputFile.path))))
                                        {
                                            addedImageTypes.Add(ic.newImageExtension.Substring(1));
                                        }

                                        foreach (XElement el in defaultElements)
                                        {
                                            // An existing Default counts as an image type when its
                                            // serialized text contains "image".
                                            if (el.ToString().Contains("image"))
                                            {
                                                string partname = el.Attribute("Extension").Value;
                                                string contentType = el.Attribute("ContentType").Value;
                                                imageTypes.Add(partname);
                                            }

                                        }
                                        // Each new extension missing from the declared set gets a
                                        // Default entry whose content type is "image/" plus the
                                        // extension, so "jpg" gives "image/jpg". Adding it to
                                        // imageTypes stops a second image with the same extension
                                        // from adding it again.
                                        foreach (string imageType in

                                        addedImageTypes.Where(p => (!imageTypes.Contains(p))))
                                        {
                                            XElement contentype = new XElement(
                                            DEFAULT_NS + "Default");

                                            XAttribute _Extension = new XAttribute("Extension",
                                                imageType);
                                            XAttribute _ContentType = new XAttribute("ContentType",
                                                string.Format("{0}/{1}", "image", imageType));

                                            contentype.Add(_Extension);
                                            contentype.Add(_ContentType);

                                            xmldoc.Root.Add(contentype);

                                            imageTypes.Add(imageType);
                                        }
                                    }

                                     // With header or footer removal on, Override entries for
                                     // those parts are taken out, so the package does not declare
                                     // parts that were left out above.
                                     if (((this._isThisWord) || (this._isThisPdf)) &&
                                         ((_localSettings.RemoveHeader) ||
                                          (_localSettings.RemoveFooter))

                                       )
                                         {
                                            foreach (XElement el in xmldoc.Elements())
                                            {

                                                foreach (XElement element in el.Elements())
                                                {

                                                    // Only elements with a PartName are considered. Each
                                                    // matching part is counted as a substitution, so a
                                                    // removed header is counted both here and when its
                                                    // entry was skipped.
                                                    if (element.Attributes("PartName").Count() > 0)
                                                    {
                                                    if ((((_localSettings.RemoveHeader)) && (element.Attribute("PartName").Value.Contains("header"))
                                                            || ((_localSettings.RemoveFooter)) && (element.Attribute("PartName").Value.Contains("footer"))
                                                       ))
                                                        {
                                                            updatedListOfPartNames.Add(element.Attribute("PartName").Value);
                                                            numberOfSubstitutions++;
                                                        }
                                                    }
                                                }

                                            }
                                         //[remove header]
                                        foreach (XElement el in xmldoc.Elements())
                                         {
                                              
                                            // Removal matches by substring, so a collected name
                                            // removes every Override whose PartName contains it.
                                            // Distinct avoids repeating a pass for the same name.
                                            foreach (string s in updatedListOfPartNames.Distinct())
                                            {
                                             el.Elements().Where(p => p.Name.LocalName.Contains("Override") &&
                                                            (p.Attributes("PartName").Count() > 0) &&
                                                            (p.Attribute("PartName").Value.Contains(s))).Remove();
                                            }

                                         }
                                     }
                                    //the custom.xml PartName seems to be inexplicably missing for some docs - override type
                                    if (DoesCustomXmlDocumentPropertyEntryNeedToBeCreated())
                                    {
                                        // Adds an Override for /docProps/custom.xml only if no
                                        // element's PartName already mentions custom.xml, so an
                                        // existing declaration is not duplicated.
                                        bool doesCustomExists = false;
                                        foreach (XElement el in xmldoc.Elements())
                                        {

                                            foreach (XElement element in el.Elements())
                                            {

                                                if (element.Attributes("PartName").Count() > 0)
                                                {
                                                    if (element.Attribute("PartName").Value.Contains("custom.xml")) doesCustomExists = true;
                                                   
                                                }
                                            }

                                        }

                                        if (!doesCustomExists)
                                        {
                                            XElement newcontentelement = new XElement(DEFAULT_NS + "Override");

                                            // The part name and content type here go with the
                                            // docProps/custom.xml relationship that the package
                                            // .rels branch adds under the same condition.
                                            XAttribute contentPartName = new XAttribute("PartName", "/docProps/custom.xml");
                                            XAttribute contentType = new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.custom-properties+xml");

                                            newcontentelement.Add(contentPartName);
                                            newcontentelement.Add(contentType);

                                            xmldoc.Root.Add(newcontentelement);

                                        }
                                    }

                                    // XDocument.ToString leaves out the declaration, so it is
                                    // written first by hand, followed by a newline.
                                    if (xmldoc.Declaration != null)
                                        sw.Write(xmldoc.Declaration.ToString() + "\n");

                                    if (xmldoc != null)
                                        sw.Write(xmldoc.ToString());

                                }
                                newxmlentry = null;
                            }
                            //rels file entries
                            else if (entry.Name.Contains(".rels"))
                            {
                               
                                // Relationship files are parsed and each Relationship is inspected
                                // by its type. Ids to delete are gathered in removeIdList and
                                // deleted after the scan, so the sequence being enumerated is not
                                // changed during the scan.
                                ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);

                                using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                {



                                    string res = "";
                                    string rid = "";





                                   XNamespace DEFAULT_NS = "http://schemas.openxmlformats.org/package/2006/relationships";

                                    // Relationship types are compared as exact strings against
                                    // these URIs.
                                    string imageRelStr = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
                                    string hyperLinkRelStr = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
                                    string externalLinkPath = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath";
                                    string attachedTemplateRelStr = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate";
                                    string tablesRelStr = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table";
                                    string customPropertiesRelStr = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
                                   

                                        XDocument xmldoc = XDocument.Load(inputentryStream);

                                        ExcelTable exceltable;

                                        List<string> removeIdList = new List<string>();

                                        IEnumerable<XElement> defaultElements = xmldoc.Root.Elements(DEFAULT_NS + "Relationship");


                                     // Set when this .rels file already has a custom-properties
                                     // relationship; in that case none is added below.
                                     bool doesCustomXmlDocumentPropertyExists = false;

                                        if (defaultElements != null)
                                        {
                                            foreach (XElement el in defaultElements)
                                            {
                                                if ((el.Attribute("Type").Value != null) && (!string.IsNullOrEmpty(el.Attribute("Type").Value)))
                                                {
                                                    if (el.Attribute("Type").Value == customPropertiesRelStr)
                                                        doesCustomXmlDocumentPropertyExists = true;

                                                    // For Excel with text formats to find, a table
                                                    // relationship links a table collected earlier to
                                                    // this sheet. The sheet number is the first run of
                                                    // digits in this .rels path, so
                                                    // "xl/worksheets/_rels/sheet3.xml.rels" gives "3";
                                                    // rId is the relationship id.
                                                    if ((_isThisExcel) && (_AreThereAnyTextFormatsToFind) && (el.Attribute("Type").Value == tablesRelStr))
                                                    {
                                                        res = el.Attribute("Target").Value;
                                                        // A target of "../tables/table1.xml" becomes
                                                        // "tables/table1.xml", which is then searched for
                                                        // inside each table's full entry name.
                                                        res = res.Replace("../", "");
                                                        rid = el.Attribute("Id").Value;

                                                        exceltable = this._listOfExcelTables.FirstOrDefault(p => p.entryName.Contains(res));
                                                        if (exceltable != null)
                                                        {
                                                            exceltable.sheetNumber = Regex.Match(entry.FullName, @"\d+").Value;
                                                            exceltable.rId = rid;
                                                        }
                                                        exceltable = null;
                                                    }
                                                    // With RemoveHyperlinkLeaveText on, external link
                                                    // targets are emptied rather than removed, which
                                                    // keeps the relationship and its id.
                                                    if ((el.Attribute("Type").Value == externalLinkPath) && (_localSettings.RemoveHyperlinkLeaveText))
                                                    {
                                                        el.Attribute("Target").Value = "";
                                                        numberOfSubstitutions++;
                                                    }
                                                    // Template and external link targets go through the
                                                    // hyperlink replacements only when
                                                    // updatetemplatenamewhenhyperlink is on and link
                                                    // removal is off.
                                                    if ((((el.Attribute("Type").Value == attachedTemplateRelStr) ||
                                                        (el.Attribute("Type").Value == externalLinkPath)) &&
                                                        (_localSettings.updatetemplatenamewhenhyperlink) &&
                                                        (!_localSettings.RemoveHyperlinkLeaveText)))
                                                    {

                                                        res = el.Attribute("Target").Value;
                                                        if (res != null)
                                                        {
                                                            res = replaceValueForEachParameter(res, false, "hyperlink", _multipleParameters);
                                                            el.Attribute("Target").Value = res;
                                                        }

                                                    }
                                                    // Image relationships are matched on the part of the
                                                    // path from "media" onward, with backslashes turned
                                                    // into forward slashes, so "../media/image2.png"
                                                    // gives "media/image2.png". That value must equal
                                                    // the image's contentTypeTarget for this input and
                                                    // appear within its ImageFileNameInSource.
                                                    if ((el.Attribute("Type").Value == imageRelStr) && (Util.Images != null) &&
                                                        (el.Attribute("Target").Value.Contains("media")))
                                                    {
                                                        string target = el.Attribute("Target").Value;
                                                        string targetxl = target.Substring(target.IndexOf("media"));
                                                        targetxl = targetxl.Replace(@"\", "/");

                                                        ImageClass imagereplacement;
                                                        imagereplacement = null;
                                                        foreach (ImageClass ic in
                                                            Util.Images.Where(p => ((p.changed))))
                                                        {
                                                            for (int v = 0; v < ic.ImageSource.Count; v++) 
                                                            {
                                                                if ((ic.ImageSource[v] == this._inputFile.path) && (ic.contentTypeTarget[v] == targetxl) && (ic.ImageFileNameInSource[v].Contains(targetxl)))
                                                                {

                                                                    imagereplacement = ic;
                                                                    break;

                                                                }

                                                            }
                                                            if (imagereplacement != null) { 

                                                                break;

                                                            }

                                                        }


                                                        if (imagereplacement != null)
                                                        {
                                                                if (!imagereplacement.RemoveImage)
                                                                {
                                                                    // The target keeps its own prefix and base name and
                                                                    // takes the new extension, so "../media/image2.png"
                                                                    // with ".jpg" becomes "../media/image2.jpg". This
                                                                    // matches the part name the image branch writes.
                                                                    string replacementTargetEntryName = targetxl;

                                                                    string imageName = Path.GetFileNameWithoutExtension(target);
                                                                    string beginPath = target.Substring(0, target.IndexOf(imageName));
                                                                    string newImageName = string.Format("{0}{1}{2}", beginPath, imageName, imagereplacement.newImageExtension);

                                                                    //check if there are any duplicates - if the image has been acted upon
                                                                    DuplicateImageChecker dupImageItem = this.dupImageChecker.FirstOrDefault(p => p.imageNameInRelDocument == replacementTargetEntryName && p.source == entry.FullName);

                                                                    // The first time a target is seen in this .rels
                                                                    // file, it keeps its base name with the new
                                                                    // extension. A repeat is recorded with a running
                                                                    // number but points at the first one's entry, the
                                                                    // only one the image pass writes.
                                                                    if (dupImageItem == null)
                                                                    {
                                                                        this.dupImageChecker.Add(new DuplicateImageChecker()
                                                                        {
                                                                            imageNameInRelDocument = target.Replace("../", ""),
                                                                            newImage = newImageName,
                                                                            source = entry.FullName
                                                                        });
                                                                    }
                                                                    else
                                                                    {
                                                                        // The running number goes between the base name and
                                                                        // the extension, so a repeat of image2 with
                                                                        // _dupImageNumber 1 is recorded as
                                                                        // "../media/image21.jpg".
                                                                        string checkNewImageName = string.Format("{0}{1}{2}{3}", beginPath, imageName, this._dupImageNumber, imagereplacement.newImageExtension);
                                                                        this._dupImageNumber++;
                                                                        this.dupImageChecker.Add(new DuplicateImageChecker()
                                                                        {
                                                                            imageNameInRelDocument = target.Replace("../", ""),
                                                                            newImage = checkNewImageName,
                                                                            source = entry.FullName
                                                                        });

                                                                        newImageName = dupImageItem.newImage;
                                                                        checkNewImageName = null;
                                                                    }

                                                                    el.Attribute("Target").Value = newImageName;
                                                                    imageName = null;
                                                                    beginPath = null;
                                                                    newImageName = null;
                                                                }
                                                                else
                                                                {
                                                                    // The .rels file name is kept for the drawing lookup;
                                                                    // the list of ids to remove is local to this entry,
                                                                    // so the ids it already holds stay.
                                                                    if (ExcelDrawingIdsToRemoveEntryName != entry.Name)
                                                                    {
                                                                        ExcelDrawingIdsToRemoveEntryName = entry.Name;
                                                                    }

                                                                    // The relationship of a removed image is queued for
                                                                    // deletion, matching the image branch, which writes
                                                                    // no part for it.
                                                                    removeIdList.Add(el.Attribute("Id").Value);
                                                                }
                                                        }
                                                        imagereplacement = null;
                                                    }
                                                        else if (el.Attribute("Type").Value == hyperLinkRelStr)
                                                        {
                                                            // Every hyperlink relationship is recorded in
                                                            // _GofrMessageList with its id, the input path and
                                                            // its original target before any change is made.
                                                            this._GofrMessageList.Add(new LorsaNex.Common.GofrMessages()
                                                            {
                                                                Id = el.Attribute("Id").Value,
                                                                fileName = this._inputFile.path,
                                                                target = el.Attribute("Target").Value
                                                            });
                                                            // Link removal blanks the target but keeps the
                                                            // relationship and its id.
                                                            if (_localSettings.RemoveHyperlinkLeaveText)
                                                            {
                                                                el.Attribute("Target").Value = "";
                                                                numberOfSubstitutions++;
                                                            }
                                                            else if (!string.IsNullOrEmpty(el.Attribute("Target").Value))
                                                            {

                                                                string stringvalue = el.Attribute("Target").Value;
                                                                // A "mailto:" prefix is taken off before the
                                                                // replacements run and put back afterwards, so the
                                                                // parameters see only the address part.
                                                                if (stringvalue.StartsWith("mailto:"))
                                                                {
                                                                    stringvalue = stringvalue.Substring("mailto:".Length);
                                                                    stringvalue = replaceValueForEachParameter(stringvalue, false, "hyperlink", _multipleParameters);
                                                                    stringvalue = String.Format("mailto:{0}", stringvalue);
                                                                }
                                                                else
                                                                {
                                                                    stringvalue = replaceValueForEachParameter(stringvalue, false, "hyperlink", _multipleParameters);
                                                                }
                                                                el.Attribute("Target").Value = stringvalue;
                                                                stringvalue = null;
                                                            }
                                                        }
                                                        // For Word or PDF-derived documents, relationships
                                                        // to removed headers and footers are queued by id
                                                        // and counted. This test runs for every relationship
                                                        // type, not only for hyperlinks.
                                                        if (((_isThisWord) || (_isThisPdf)))
                                                        {

                                                            if ((!string.IsNullOrEmpty(el.Attribute("Target").Value)) &&
                                                                (!string.IsNullOrEmpty(el.Attribute("Target").Value))
                                                                )
                                                            {
                                                                if ((((_localSettings.RemoveHeader)) &&
                                                                  (el.Attribute("Target").Value.Contains("header")))
                                                                          ||
                                                                      ((_localSettings.RemoveFooter)) &&
                                                                       (el.Attribute("Target").Value.Contains("footer"))
                                                                   )
                                                                {
                                                                    removeIdList.Add(el.Attribute("Id").Value);
                                                                    numberOfSubstitutions++;
                                                                }
                                                            }
                                                        }

                                                }
                                            }

                                            GC.Collect();
                                        }

                                        //any loose ends?
                                        if ((xmldoc != null) && (removeIdList.Count > 0))
                                        {

                                            // Each queued id is removed once, whichever branch
                                            // queued it.
                                            foreach (string s in removeIdList.Distinct())
                                            {
                                                xmldoc.Root.Elements(DEFAULT_NS + "Relationship").Where(p => (p.Attributes("Id").Count() > 0) && p.Attribute("Id").Value == s).Remove();
                                            }
                                        }

                                        // Re-read after removal, so the count below covers only
                                        // the relationships that remain.
                                        defaultElements = xmldoc.Root.Elements(DEFAULT_NS + "Relationship");

                                       // The new custom-properties id is the remaining count plus
                                       // one, or the next number that no relationship uses. For
                                       // example, 3 relationships give "rId4".
                                       int counterRels = defaultElements.Count();

                                        // A .rels file left with no relationships is not written.
                                        // Its entry exists but stays empty, and its name is queued
                                        // so the post-write pass deletes it from the output file.
                                        if (defaultElements.Count() > 0)
                                           
                                        {
                                           
                                            if ((!doesCustomXmlDocumentPropertyExists))
                                             {
                                                // Only the package's own relationships point at the document properties.
                                                if (entry.FullName == "_rels/.rels" && DoesCustomXmlDocumentPropertyEntryNeedToBeCreated())
                                                {
                                                    XElement relationshipcustomprops = new XElement(DEFAULT_NS + "Relationship");
                                                    while (defaultElements.Any(p => (string)p.Attribute("Id") == string.Format("rId{0}", counterRels + 1))) counterRels++;
                                                    XAttribute attribrcp1 = new XAttribute("Id", string.Format("rId{0}", ++counterRels));

                                                    XAttribute attribrcp2 = new XAttribute("Type", customPropertiesRelStr);
                                                    // The target is relative to the package root and
                                                    // matches the /docProps/custom.xml override declared
                                                    // in the content types.
                                                    XAttribute attribrcp3 = new XAttribute("Target", "docProps/custom.xml");
                                                    relationshipcustomprops.Add(attribrcp1);
                                                    relationshipcustomprops.Add(attribrcp2);
                                                    relationshipcustomprops.Add(attribrcp3);
                                                    xmldoc.Root.Add(relationshipcustomprops);
                                                }
                                            }
                                            // Unlike the content types, no newline is written
                                            // after the declaration here.
                                            if (xmldoc.Declaration != null)
                                                sw.Write(xmldoc.Declaration.ToString());

                                            if (xmldoc != null)
                                                sw.Write(xmldoc.ToString());
                                        }
                                        else
                                        {
                                            removeEmptyArchiveEntries.Add(entry.FullName);
                                        }
                                    

                                }
                                newxmlentry = null;
                            }

                            /******* ALL OTHER XML FILES GO TO HERE !!!!! ********/

                            else if (
                               (entry.Name.Contains(".xml")) &&
                               ((entry.FullName.Contains("word/")) || (entry.FullName.Contains("ppt/")) || (entry.FullName.Contains("visio/")) || (entry.FullName.Contains("xl/")) ||
                                (entry.FullName.Contains("custom")) || (entry.FullName.Contains("docProps"))) &&
                               ((_multipleParameters.Any()) || (_documentPropertyChanges.Any()) || _fontChanges.Any() ||

                                (Util.Images != null) && (Util.Images.Any()) ||

                                ((_localSettings.RemoveFooter) || (_localSettings.RemoveHeader) || (_localSettings.RemoveHighlight) ||
                                (_localSettings.RemoveHyperlinkLeaveText) || !(string.IsNullOrEmpty(_localSettings.GlobalFontName)))

                                || !(string.IsNullOrEmpty(_localSettings.GlobalFontNameHeadingMajor))
                                ))
                            {

                        
                                // Other XML parts are rewritten only when they sit under a known
                                // package folder or their path contains custom or docProps, and at
                                // least one kind of change is configured. All other entries fall
                                // through to the plain copy.
                                ZipArchiveEntry newxmlentry = archive.CreateEntry(entry.FullName);

                                // Marks docProps as seen, so the custom properties check at the
                                // top of the loop runs on the next entry outside docProps.
                                if (entry.FullName.Contains("docProps")) this._docPropsFound = true;

                                // Excel table parts are not changed now. Their XML is kept in
                                // _listOfExcelTables and copied as it is, so the post-write pass
                                // can rewrite the column names once the new shared strings are
                                // known.
                                if ((_AreThereAnyTextFormatsToFind) && (_isThisExcel) && entry.FullName.Contains("xl/tables/table"))
                                {
                                    ExcelTable et = new ExcelTable();
                                    et.entryName = entry.FullName;



                                    using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                    {
                                        StreamReader sr = new StreamReader(inputentryStream);

                                        et.xml = sr.ReadToEnd();

                                        this._listOfExcelTables.Add(et);
                                        sw.Write(et.xml);

                                        et = null;
                                    }
                                }
                                else
                                {
                                    using (StreamWriter sw = new StreamWriter(newxmlentry.Open(), new UTF8Encoding(false)))
                                    {
                                        // Every other qualifying XML part is passed to processXml,
                                        // which reads the original entry and writes into the new
                                        // one.
                                        processXml(inputentryStream, sw, entry.Name, entry.FullName);
                                    }

                                }
                                newxmlentry = null;

                            }
                            else
                            {
                                //copy file if no changes are needed

                                writeZipArchiveEntry(entry.FullName, archive, inputentryStream);

                            }
                        }


                    }

                    //close the files

                    _zip.Dispose();
                  
                             }

                // ToArray runs after the archive's using block has ended, once the zip is complete
                // in the stream. MemoryStream.ToArray still works after the archive has closed the
                // stream.
                byte[] pageInformation = output.ToArray();
                
            
                        //write zip file

                        try
                        {
                            // The output stream is closed after the bytes are written; the later
                            // passes reopen the file by name in update mode.
                            _outputFileStream.Write(pageInformation, 0, pageInformation.Length);
                            _outputFileStream.Close();
                            // Each queued empty entry is deleted if it is present; names that are
                            // not found are ignored.
                            if (removeEmptyArchiveEntries.Count > 0)
                            {
                                using (FileStream file = new FileStream(_outputFileStream.Name, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                                using (var archive = new ZipArchive(file, ZipArchiveMode.Update))
                                {
                                    foreach (string s in removeEmptyArchiveEntries)
                                    {
                                        var entry = archive.GetEntry(s);

                                        if (entry != null)
                                        {
                                            entry.Delete();

                                        }
                                        entry = null;

                                    }

                                }
                            }

                            // Runs only for Excel, and only when the shared string counter changed
                            // after sharedStrings.xml was written. Queued strings are appended to
                            // that part and table column names are rewritten.
                            if ((_isThisExcel) && (sharedStringCounter != newSharedStringCounter))
                            {

                                using (FileStream file = new FileStream(_outputFileStream.Name, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))

                                using (var archive = new ZipArchive(file, ZipArchiveMode.Update))
                                {
                                    var entry = archive.GetEntry("xl/sharedStrings.xml");

                                    using (StreamWriter sw = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                                    {
                                        // Moves back six bytes, over the closing "</sst>", so new
                                        // strings are written before the closing tag, which is
                                        // written again below. This requires the part to end with
                                        // exactly that tag.
                                        sw.BaseStream.Seek(-6, SeekOrigin.End);
                                        // Only queued strings whose PositionFrom is above the
                                        // current sharedStringCounter are appended, in list order,
                                        // each written as its newValue.
                                        foreach (ExcelsharedStringsToBeInerted excelString in this._excelStringsToBeInserted.Where(p => p.PositionFrom > this.sharedStringCounter))
                                        {
                                            sw.Write(excelString.newValue);
                                        }
                                        sw.Write("</sst>");
                                    }

                                    // For each collected table, the first cell of its ref gives
                                    // the header row and starting column. Each tableColumn name is
                                    // replaced by the queued string for its header cell, if there
                                    // is one.
                                    foreach (ExcelTable et in this._listOfExcelTables)
                                    {
                                        //Need to replace: <table id="2" name="Table2" displayName="Table2" ref="A10:C12" totalsRowShown="0"><autoFilter ref="A10:C12">

                                        using (StringReader sr = new StringReader(et.xml))
                                        {
                                            try
                                            {
                                                // Whitespace is preserved, so the rewritten table
                                                // keeps its original layout apart from the changed
                                                // attributes.
                                                XElement xmlstream = XElement.Load(sr, LoadOptions.PreserveWhitespace);
                                                string setRefValue = getAttributeValueFromDescendants(xmlstream, "table", "ref");

                                                // Keeps the top-left cell of the range: "A10:C12"
                                                // gives "A10", which then yields row "10" and column
                                                // letters "A".
                                                setRefValue = setRefValue.Substring(0, setRefValue.IndexOf(":"));

                                                string row = Regex.Match(setRefValue, @"\d+").Value;
                                                int res = -1;
                                                string alpharefnumber = setRefValue.Substring(0, setRefValue.IndexOf(row));

                                                // countercolumn starts at the number
                                                // ExcelColumnNameToNumber returns for those letters.
                                                int countercolumn = this.ExcelColumnNameToNumber(alpharefnumber);

                                                // If the row does not parse as a number, no names
                                                // are changed, but the table XML is still written
                                                // back.
                                                if (Int32.TryParse(row, out res))
                                                {
                                                    foreach (XElement tableparentelements in xmlstream.Elements())
                                                    {
                                                        if (tableparentelements.Name.LocalName == "tableColumns")
                                                        {

                                                            foreach (XElement tableColumnDescendants in tableparentelements.Descendants())
                                                            {
                                                                int intidname = 0;


                                                                // Attributes are read in document order, so a
                                                                // column's id must come before its name for
                                                                // intidname to hold that column's id when the name
                                                                // is checked. Column id 1 keeps the starting
                                                                // letters; each later id advances countercolumn by
                                                                // one and takes its letters from GenerateSequence.
                                                                foreach (XAttribute xattr in tableColumnDescendants.Attributes())
                                                                {
                                                                    if (xattr.Name == "id") Int32.TryParse(xattr.Value, out intidname);
                                                                    else if (xattr.Name == "name")
                                                                    {
                                                                        if (intidname > 1)
                                                                        {
                                                                            alpharefnumber = this.GenerateSequence(++countercolumn - 1);

                                                                        }
                                                                        // The header cell is the column letters plus the
                                                                        // header row, such as "A10". A queued string whose
                                                                        // cellReference contains it supplies the new name.
                                                                        string lookupColumn = string.Format("{0}{1}", alpharefnumber, row);

                                                                        ExcelsharedStringsToBeInerted esstbi = this._excelStringsToBeInserted.FirstOrDefault(p => p.cellReference.Contains(lookupColumn));

                                                                        if (esstbi != null)
                                                                        {
                                                                            xattr.Value = esstbi.newValue;

                                                                        }

                                                                        esstbi = null;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                    }
                                                }

                                                // The stored table entry is cut to zero length
                                                // before writing, so no bytes of a longer old XML
                                                // remain after the new text.
                                                var tableEntry = archive.GetEntry(et.entryName);

                                                //Open the file with 'Update' permissions
                                                using (Stream tableWriteStream = tableEntry.Open())
                                                {
                                                    //Set its length to zero, erasing its contents. 
                                                    tableWriteStream.SetLength(0);

                                                    using (StreamWriter writer2 = new StreamWriter(tableWriteStream, new UTF8Encoding(false)))
                                                    {
                                                        //set the start position for write
                                                        writer2.BaseStream.Seek(0, SeekOrigin.Begin);
                                                        //write to it
                                                        writer2.Write(xmlstream.ToString());
                                                    }


                                                }

                                                xmlstream = null;
                                                setRefValue = null;
                                                row = null;
                                                alpharefnumber = null;
                                            }
                                            catch (Exception dea)
                                            {
                                                // A table that fails is reported with its entry name
                                                // and skipped, and the remaining tables are still
                                                // processed. Only the inner exception's message is
                                                // included; without one, an empty message is passed.
                                                writeError(string.Format("Error processing table {0}", et.entryName), dea.InnerException == null ? "" : dea.InnerException.Message);
                                                numberOfErrors++;
                                            }
                                        }
                                    }

                                    entry = null;


                                }

                        }
                            // finalizeFileOperations runs only when the write and any update
                            // passes have succeeded.
                            finalizeFileOperations();
                    }
                        catch (Exception dee)
                        {
                            // Errors while writing or updating the output are reported together
                            // with the output folder setting. As above, only an inner exception's
                            // message is passed on.
                            writeError(string.Format("Error writing output file {0}", _localSettings.OutputFolder), dee.InnerException == null ? "" : dee.InnerException.Message);
                            numberOfErrors++;
                        }

                }
                

            }
            catch (Exception dei)
            {
                // Any other failure while building the package is logged with the input path and a
                // stack trace. The input zip and the output stream are then released and the error
                // is counted.
                errorMessage = dei.Message;
                string errormessage = OFDRerrors.error_handler_long(
                    (string.Format("{0} {1}", this._inputFile.path, dei.Message)), dei, new System.Diagnostics.StackTrace(true));

                writeError(string.Format("Error processing this office doc.  Please contact Seltevan if you receive this error.", new object[] { }), errormessage);
                _zip.Dispose();
                _outputFileStream.Close();
                numberOfErrors++;
            }
            // The debug file is deleted here, which is reached only when no earlier return was
            // taken.
            if (DEBUG_FLAG2)
            {
                File.Delete(tempFileNameForTesting);
            }
        }
    }
}

#define GLOBALOFFICEFINDREPLACETOGO
#define GLOBALOFFICEFINDREPLACE
#define VBSCRIPTCLASSISAVAILABLE
#define DETECTENCODING
#define REMOVEOLDJOURNALENTRY
#define USENEWWRITEMESSAGETOLOGFILE
#define NEWPDFCONVERTER 
#define TABLEPROCESSINGAVAILABLE

using System;
using System.Text;
using System.IO;
#if TABLEPROCESSINGAVAILABLE
#endif
#if OFFICIALBETA || PRODUCTION
using System.Management;
#endif
using System.Linq;

using System.IO.Compression;

using LorsaNex;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
namespace SollaTra.Common
{
    public partial class ExcelReader
    {
        bool createBackup()
        {
            if (!_localSettings.DontPerformBackup)
            {
                try
                {
                    string sourceDirectory = GofrIo.GetDirectoryName(_inputFile.path);
                    if (_inputFile.FolderId != 0)
                    {
                        var relatedFolder = _listOfFolders.FirstOrDefault(p => p.Id == _inputFile.FolderId);
                        if (relatedFolder != null)
                            sourceDirectory = relatedFolder.folder;
                    }
                    string destinationFilename = _inputFile.path.Substring(sourceDirectory.Length);
                    if (!(destinationFilename[0] == '\\'))
                        destinationFilename = String.Format("\\{0}", destinationFilename);
                    if (_backupDirectoryForThisRun.Length > 0 && destinationFilename.Length > 0 && _backupDirectoryForThisRun.EndsWith(@"\") && destinationFilename.StartsWith(@"\"))
                    {
                        destinationFilename = string.Format("{0}{1}", _backupDirectoryForThisRun, destinationFilename.Substring(1));
                    }
                    else
                        destinationFilename = string.Format("{0}{1}", _backupDirectoryForThisRun, destinationFilename);
                    string directory = GofrIo.GetDirectoryName(destinationFilename);

                    // Determine whether the directory exists.
                    if (!Directory.Exists(directory))
                    {
                        // Try to create the directory.
                        DirectoryInfo di = Directory.CreateDirectory(directory);
                    }

                    if (string.Compare(_inputFile.path, _inputFile.path) != 0)
                    {
                        GofrIo.Move(_inputFile.path, destinationFilename);
                    }
                    else
                    {
                        GofrIo.Copy(_inputFile.path, destinationFilename);
                    }
                }
                catch (Exception e)
                {
                    writeError(
                        String.Format("Can't create backup: {0}", e.Message),
                         "Please verify that you can write to the backup directory");
                    numberOfErrors++;
                    return false;
                }
            }

            if (_localSettings.BackupInTheSameFolder)
            {
                try
                {
                    string outputDir = GofrIo.GetDirectoryName(_inputFile.path);
                    string newFilenamePrefix = System.IO.Path.GetFileNameWithoutExtension(_inputFile.path);
                    string extension = System.IO.Path.GetExtension(_inputFile.path);
                    string backupfilename = Util.getBackupFileName(outputDir, newFilenamePrefix, extension);
                    if (!String.IsNullOrEmpty(backupfilename))
                    {
                        GofrIo.Copy(_inputFile.path, backupfilename);
                    }
                }
                catch (Exception e)
                {
                    writeError(
                        String.Format("Can't create backup in the same folder: {0}", e.Message),
                         "Please verify that you can write to the backup directory");
                    numberOfErrors++;
                    return false;
                }
            }
            return true;
        }

        private string CalculateVariablesAndConstants(string inputString)
        {
            string outputString = inputString;

            if (inputString.Contains("[[$THISDIRFILENAME]]"))
            {
                outputString = outputString.Replace("[[$THISDIRFILENAME]]", _inputFile.path);
            }

            if (inputString.Contains("[[$THISFILENAME]]"))
            {
                outputString = outputString.Replace("[[$THISFILENAME]]", _inputFile.displayName);
            }
            if (inputString.Contains("[[$THISDIR]]"))
            {
                try
                {
                    outputString = outputString.Replace("[[$THISDIR]]", System.IO.Path.GetDirectoryName(_inputFile.path));
                }
                catch
                {
                    outputString = inputString;
                }
            }
            if (inputString.Contains("[[$UTCDATETIME]]"))
            {
                outputString = outputString.Replace("[[$UTCDATETIME]]", DateTime.UtcNow.ToString());
            }
            if (inputString.Contains("[[$MONTHNAME]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$MONTHNAME]]", currentDate.ToString("MMMM"));
            }
            if (inputString.Contains("[[$MONTHNAMEABBR]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$MONTHNAMEABBR]]", currentDate.ToString("MMM"));
            }
            if (inputString.Contains("[[$CURRENTYEAR]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$CURRENTYEAR]]", currentDate.Year.ToString());
            }
            if (inputString.Contains("[[$CURRENTDAY]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$CURRENTDAY]]", currentDate.Day.ToString());
            }
            if (inputString.Contains("[[$CURRENTMONTH]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$CURRENTMONTH]]", currentDate.Month.ToString());
            }
            if (inputString.Contains("[[$CURRENTDAYOFWEEK]]"))
            {
                DateTime currentDate = DateTime.Now;
                outputString = outputString.Replace("[[$CURRENTDAYOFWEEK]]", currentDate.DayOfWeek.ToString());
            }
            return outputString;

        }

        private bool DoesCustomXmlDocumentPropertyEntryNeedToBeCreated()
        {
            var result = from d in _documentPropertyChangesXref
                         join c in _documentPropertyChanges on d.Id equals c.XmlSchemaId
                         select new
                         {
                             Id = c.XmlSchemaId,
                             xmlPartName = d.xmlPartName,
                             Attribute = d.Attribute,
                             element = d.element,
                             schema = d.schema,
                             type = d.type,
                             TextToFind = c.TextToFind,
                             TextToReplace = c.TextToReplace,
                         };
            if (result.Any(p => p.type == "custom.xml" && (String.IsNullOrEmpty(p.TextToFind) || p.TextToFind == ".*") && !String.IsNullOrEmpty(p.TextToReplace)))
            {
                return true;
            }
            return false;
        }

        int getCurrentNumberOfChanges()
        {
            return numberOfSubstitutions;
        }
        private void finalizeFileOperations()
        {
            ConvertToPdf convertPdf = null;
            bool shouldWrite = false;
            string status = "";
            string outputdir = "";
            // are we moving output to a different directory?
            string newFilenamePrefix = System.IO.Path.GetFileNameWithoutExtension(_inputFile.path);
            string newFilenameWithExtension = System.IO.Path.GetFileName(_inputFile.path);
            string newinputFilePath = _inputFile.path;
            int numberOfSubstitutionsAfterFilenameSearch = numberOfSubstitutions;
            string sourceFilenameToUse = "";
            if (_isThisWord && ((_localSettings.ReplaceHeader && !String.IsNullOrEmpty(_localSettings.ReplaceHeaderSourceFile) && System.IO.File.Exists(_localSettings.ReplaceHeaderSourceFile))
                || (_localSettings.ReplaceFooter && !String.IsNullOrEmpty(_localSettings.ReplaceFooterSourceFile) && System.IO.File.Exists(_localSettings.ReplaceFooterSourceFile))
                || (doesParagraphStringPatternExist)))
            {
                OpenXmlBased openXml = new OpenXmlBased();
                if ((_localSettings.ReplaceHeader && !String.IsNullOrEmpty(_localSettings.ReplaceHeaderSourceFile) && System.IO.File.Exists(_localSettings.ReplaceHeaderSourceFile))
                     && _localSettings.ReplaceHeaderSourceFile != _inputFile.path)
                {
                    string result = openXml.ReplaceHeaders(_localSettings.ReplaceHeaderSourceFile, _outputFileStream.Name);
                    if (!String.IsNullOrEmpty(result))
                    {
                        writeError(
                            String.Format("Can't replace header: {0}", result),
                             "Please make sure that header source file is available for reading (not open in word)");
                        errorMessage = result;
                        numberOfErrors++;
                    }
                    else
                    {
                        numberOfSubstitutions++;
                    }
                }
                if (_localSettings.ReplaceFooter && !String.IsNullOrEmpty(_localSettings.ReplaceFooterSourceFile) && System.IO.File.Exists(_localSettings.ReplaceFooterSourceFile)
                    && _localSettings.ReplaceFooterSourceFile != _inputFile.path)
                {
                    string result = openXml.ReplaceFooters(_localSettings.ReplaceFooterSourceFile, _outputFileStream.Name);
                    if (!String.IsNullOrEmpty(result))
                    {
                        writeError(
                            String.Format("Can't replace footer: {0}", result),
                             "Please make sure that footer source file is available for reading (not open in word)");
                        errorMessage = result;
                        numberOfErrors++;
                    }
                    else
                    {
                        numberOfSubstitutions++;
                    }
                }
                if (doesParagraphStringPatternExist)
                {
                    string openXmlStatus = openXml.ReplaceParagraphSymbolWithParagraph(_outputFileStream.Name, paragraphStringPattern);
                    if (!String.IsNullOrEmpty(openXmlStatus))
                    {
                        writeError(String.Format("Can't replace paragraph symbol: {0}", openXmlStatus), "");
                        errorMessage = openXmlStatus;
                        numberOfErrors++;
                    }
                    else
                    {
                    }
                }

            }
            if (_isThisAVB && _localSettings.ReplaceVB && string.IsNullOrEmpty(_localSettings.ReplaceVBsourceFile))
            {
                OpenXmlBased openXml = new OpenXmlBased();
                int oldnumberOfSubstitutions = numberOfSubstitutions;
                string replaceStatus = openXml.ChangeVBscriptText(_outputFileStream.Name, _multipleParameters, applyRegExToText, getCurrentNumberOfChanges, numberOfSubstitutions);
                if (!String.IsNullOrEmpty(replaceStatus))
                {
                    writeError(String.Format("Can't update text in a VB script: {0}", replaceStatus), "Please make sure that VB source file is available for reading (not open in excel)");
                    errorMessage = replaceStatus;
                    numberOfErrors++;
                }
            }
            else if (_isThisExcel && _localSettings.ReplaceVB && !String.IsNullOrEmpty(_localSettings.ReplaceVBsourceFile) && System.IO.File.Exists(_localSettings.ReplaceVBsourceFile) &&
                _localSettings.ReplaceVBsourceFile.EndsWith(".xlsm", true, CultureInfo.CurrentCulture) &&
                _outputFileStream.Name.EndsWith(".xlsm", true, CultureInfo.CurrentCulture) &&
                _localSettings.ReplaceVBsourceFile != _inputFile.path)
            {
                OpenXmlBased openXml = new OpenXmlBased();
                string result = openXml.CopyVBACode(_localSettings.ReplaceVBsourceFile, _outputFileStream.Name);
                if (!String.IsNullOrEmpty(result))
                {
                    writeError(String.Format("Can't replace VB script: {0}", result), "Please make sure that VB source file is available for reading (not open in excel)");
                    errorMessage = result;
                    numberOfErrors++;
                }
                else
                {
                    numberOfSubstitutions++;
                }

            }
            foreach (parameters param in _multipleParameters.Where(px => !String.IsNullOrEmpty(px.TextToFind) && px.FileName))
            {
                newFilenamePrefix = applyRegExToText(newFilenamePrefix, param, false, false, false, true);
            }
            if (numberOfSubstitutions != numberOfSubstitutionsAfterFilenameSearch)
            {
                newinputFilePath = String.Format("{0}\\{1}{2}", GofrIo.GetDirectoryName(_inputFile.path), newFilenamePrefix, System.IO.Path.GetExtension(_inputFile.path));
                newFilenameWithExtension = String.Format("{0}{1}", newFilenamePrefix, System.IO.Path.GetExtension(_inputFile.path));
            }
            int subst = numberOfSubstitutions + documentPropertyChanges + connectionStringChanges + numberOfImageSubstitutions;
            // Are we writing output at all?  What is this batch concerned with?
            if (numberOfSubstitutions > 0 || numberOfImageSubstitutions > 0 || documentPropertyChanges > 0 || connectionStringChanges > 0) //23461 document properties should be considered
            {
                shouldWrite = true;
                sourceFilenameToUse = createOutputFolderStructureDirectory(_oldOfficeDocument ? _localSettings.PreserveBinaryExtension : false, newFilenamePrefix, newFilenameWithExtension, newinputFilePath);
                outputdir = sourceFilenameToUse;
            }
            // let's just do the copy now
            if (shouldWrite)
            {
                if (!_isThisPdf && !_isThisRtf)
                {
                    string writtenFileName = sourceFilenameToUse;
                    if (_overwriteOriginalFile)
                    {
                        try
                        {
                            bool status_backup = false;
                            string outputExcelFileNotConvertedToPdf = String.Format("{0}\\{1}{2}", GofrIo.GetDirectoryName(_inputFile.path), newFilenamePrefix, System.IO.Path.GetExtension(_outputFileStream.Name));
                            writtenFileName = _oldOfficeDocument && !_localSettings.PreserveBinaryExtension ? outputExcelFileNotConvertedToPdf : newinputFilePath;
                            status_backup = createBackup();
                            if (status_backup)
                            {
                                if (!_oldOfficeDocument)
                                {
                                    GofrIo.Copy(_outputFileStream.Name, newinputFilePath, true,
                                        _localSettings.PreserveOldFileDates,
                                        OriginalFileCreationDateTime,
                                        OriginalFileAccessedDateTime,
                                        OriginalFileWriteDateTime);
                                }
                                else // this is an old office and we were asked to preserve the extension
                                {
                                    if (!_localSettings.PreserveBinaryExtension)
                                    {
                                        // again the newinputFileName is known.
                                        GofrIo.Copy(_outputFileStream.Name, newinputFilePath, true,
                                             _localSettings.PreserveOldFileDates,
                                             OriginalFileCreationDateTime,
                                             OriginalFileAccessedDateTime,
                                             OriginalFileWriteDateTime);
                                        GofrIo.Move(newinputFilePath, outputExcelFileNotConvertedToPdf); // we will convert it from this name
                                    }
                                    else // since they want to preserve the extension we need to recreate it in office word
                                    {
                                        convertPdf = new ConvertToPdf();
                                        convertPdf.convertBinaryToXml(
                                            _outputFileName,
                                            newinputFilePath,
                                            _lockObject,
                                            false, _oldOfficeDocument, _localSettings.PreserveOldFileDates,
                                            OriginalFileCreationDateTime,
                                             OriginalFileAccessedDateTime,
                                             OriginalFileWriteDateTime);
                                    }
                                }
                            }
                        }
                        catch (Exception exx)
                        {
                            errorMessage = exx.Message;
                            numberOfErrors++;
                            writeError(String.Format("Error writing output file {0}", newinputFilePath),
                                exx.InnerException == null ? exx.Message : exx.InnerException.Message);
                        }


                    }
                    else
                    {

                        try
                        {
                            if (String.IsNullOrEmpty(sourceFilenameToUse))
                                throw (new ApplicationException("Error creating output file"));
                            // we should keep the old extensio
                            if (_oldOfficeDocument && _localSettings.PreserveBinaryExtension)
                            {
                                convertPdf = new ConvertToPdf();
                                errorMessage = convertPdf.convertBinaryToXml(_outputFileName,
                                sourceFilenameToUse, _lockObject, false, _oldOfficeDocument, _localSettings.PreserveOldFileDates,
                           OriginalFileCreationDateTime,
                            OriginalFileAccessedDateTime,
                            OriginalFileWriteDateTime);
                                if (!String.IsNullOrEmpty(errorMessage))
                                {
                                    numberOfErrors++;
                                    writeError(String.Format("Error writing output file {0}", _inputFile.path),
                                        errorMessage);
                                }
                            }
                            else
                            {
                                GofrIo.Copy(_outputFileName,
                                   sourceFilenameToUse, true,
                                   _localSettings.PreserveOldFileDates,
                                   OriginalFileCreationDateTime,
                                   OriginalFileAccessedDateTime,
                                   OriginalFileWriteDateTime);
                            }

                        }
                        catch (Exception e)
                        {
                            errorMessage = e.Message;
                            numberOfErrors++;
                            writeError(String.Format("Error writing output file {0}", _inputFile.path),
                                e.Message);
                        }

                    }
                    // enable changing file access/write/create date at least in this branch
                    foreach (parameters parameter in _documentPropertyChanges.Where(p => p.entireCellMustMatch))
                    {
                        try
                        {
                            DateTime dt;
                            if (DateTime.TryParse(parameter.TextToReplace, out dt))
                            {
                                if (parameter.XmlSchemaId == (int)globalOfficeApp.DocumentPropertyFile.CreateDate)
                                {
                                    File.SetCreationTime(GofrIo.localPath(writtenFileName), dt);
                                }
                                else if (parameter.XmlSchemaId == (int)globalOfficeApp.DocumentPropertyFile.ModifiedDate)
                                {
                                    File.SetLastAccessTime(GofrIo.localPath(writtenFileName), dt);
                                    File.SetLastWriteTime(GofrIo.localPath(writtenFileName), dt);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            numberOfErrors++;
                            writeError(String.Format("Could not set the file date of {0}", writtenFileName), e.Message);
                        }
                    }


                }
                else
                {
                    bool status_backup = false;
                    if (_overwriteOriginalFile)
                    {
                        status_backup = createBackup();
                    }
                    else
                        status_backup = true;
                    if (status_backup)
                    {
                        string outputPdfFilename;
                        string outputRtfFilename;
                        if (_overwriteOriginalFile)
                        {
                            outputPdfFilename = String.Format("{0}\\{1}.pdf", GofrIo.GetDirectoryName(_inputFile.path), newFilenamePrefix);
                            outputRtfFilename = String.Format("{0}\\{1}.rtf", GofrIo.GetDirectoryName(_inputFile.path), newFilenamePrefix);
                        }
                        else
                        {
                            outputPdfFilename = String.Format("{0}\\{1}.pdf", GofrIo.GetDirectoryName(sourceFilenameToUse), newFilenamePrefix);
                            outputRtfFilename = String.Format("{0}\\{1}.rtf", GofrIo.GetDirectoryName(sourceFilenameToUse), newFilenamePrefix);
                        }
                        if (convertPdf == null)
                            convertPdf = new ConvertToPdf();
                        if (_isThisPdf)
                        {
                            string statusPdf = convertPdf.convertToPdf(_outputFileName,
                                outputPdfFilename, _lockObject, false, null, null, null);
                            if (String.IsNullOrEmpty(statusPdf))
                            {
                                status = "Converted to pdf";
                            }
                            else
                            {
                                status = statusPdf;
                            }
                        }
                        if (_isThisRtf)
                        {
                            string statuspdf = convertPdf.convertToRtf(_outputFileName,
                                outputRtfFilename, _lockObject);
                            if (!String.IsNullOrEmpty(statuspdf))
                                status = statuspdf;
                        }
                    }
                }
            }
            else
            {
                if (!_overwriteOriginalFile && _localSettings.WriteUnchangedFilesToOutput)
                {
                    try
                    {
                        sourceFilenameToUse = createOutputFolderStructureDirectory(true, newFilenamePrefix, newFilenameWithExtension, newinputFilePath);
                        if (String.IsNullOrEmpty(sourceFilenameToUse))
                            throw (new ApplicationException("Error creating output file"));

                        //we may need to create a directory here as well!
                        if (!(GofrIo.Exists(sourceFilenameToUse)))
                        {
                            GofrIo.Copy(_inputFile.path, sourceFilenameToUse, true,
                                _localSettings.PreserveOldFileDates,
                                OriginalFileCreationDateTime,
                                OriginalFileAccessedDateTime,
                                OriginalFileWriteDateTime);
                        }
                    }
                    catch (Exception e)
                    {
                        errorMessage = e.Message;
                        numberOfErrors++;
                        writeError(String.Format("Error writing output file {0}", _inputFile.path),
                               e.Message);
                    }
                }
            }
            string outputfilename;
            if (_localSettings.ConvertToPdf && !_isThisPdf)
            {
                if (String.IsNullOrEmpty(sourceFilenameToUse))
                {
                    sourceFilenameToUse = createOutputFolderStructureDirectory(true, newFilenamePrefix, newFilenameWithExtension, newinputFilePath);
                    outputfilename = _inputFile.path;
                }
                else
                {
                    outputfilename = sourceFilenameToUse;
                }
                string outputpdfFilename = "";
                if (_overwriteOriginalFile)
                {
                    outputpdfFilename = String.Format("{0}\\{1}.pdf", GofrIo.GetDirectoryName(_inputFile.path), newFilenamePrefix);
                }
                else
                {
                    outputpdfFilename = String.Format("{0}\\{1}.pdf", GofrIo.GetDirectoryName(sourceFilenameToUse), newFilenamePrefix);
                }
                // An RTF input was written as the .rtf beside the PDF, not at the .docx stage.
                if (_isThisRtf && shouldWrite)
                    outputfilename = Path.ChangeExtension(outputpdfFilename, ".rtf");
                convertPdf = new ConvertToPdf(_localSettings);
                string statusPdf = "";
                statusPdf = convertPdf.convertToPdf(outputfilename, outputpdfFilename, _lockObject, false, null, null, null);
                if (String.IsNullOrEmpty(statusPdf))
                {
                    status = "Converted to pdf";
                }
                else
                {
                    status = statusPdf;
                }
            }
            if (!String.IsNullOrEmpty(_localSettings.ExcelGraphsImageDirectory) && _isThisExcel)
            {

                try
                {
                    if (convertPdf == null)
                        convertPdf = new ConvertToPdf();
                    bool exportStatus = convertPdf.exportGraphsFromExcel(_outputFileName, _localSettings.ExcelGraphsImageDirectory,
                        _localSettings.ExcelGrpahImageType, _lockObject, newFilenamePrefix);
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    numberOfErrors++;
                    writeError(String.Format("Error extracting graphs {0}", newinputFilePath),
                            e.Message);
                }
            }
            st.Stop();
            datetimeended = DateTime.Now;
            string fileLength = "";
            try
            {
                FileInfo fileInfo = new FileInfo(_inputFile.path);
                fileLength = fileInfo.Length.ToString();
            }
            catch (Exception)
            {
                fileLength = "";
            }
            if (!DEBUG_FLAG)
            {
                if (numberOfErrors == 0)
                {
                    if (shouldWrite)
                    {
                        writeMessageToLogFile(
                         String.Format("{8}, {6}, {7}, Completed successfully in {4}!,{0},{1},{2}, {3}, {5}",
                             numberOfSubstitutions, numberOfImageSubstitutions, documentPropertyChanges, connectionStringChanges,
                             st.Elapsed, status, datetimestarted, datetimeended, fileLength),
                             sourceFilenameToUse);
                    }
                    else
                    {
                        writeMessageToLogFile(
                             String.Format("{8}, {6}, {7}, No changes were found in {4},{0},{1}, {2}, {3}, {5}",
                                 numberOfSubstitutions, numberOfImageSubstitutions, documentPropertyChanges, connectionStringChanges, st.Elapsed, status,
                                 datetimestarted, datetimeended, fileLength),
                              sourceFilenameToUse);
                    }


                }
            }
            else
            {
                if (numberOfErrors == 0)
                {
                    if (shouldWrite)
                    {
                        if (convertPdf == null)
                            convertPdf = new ConvertToPdf();
                        string validateStatus = convertPdf.Validate(sourceFilenameToUse, _lockObject);
                        writeMessageToLogFile(
                            String.Format("{9},{7},{8},Completed successfully in {6}!,{0},{1},{2}, {3}, {4}, {5}",
                                         numberOfSubstitutions, numberOfImageSubstitutions, documentPropertyChanges, connectionStringChanges,
                                         status, validateStatus, st.Elapsed, datetimestarted, datetimeended, fileLength),
                                sourceFilenameToUse);
                    }
                    else
                    {
                        writeMessageToLogFile(
                             String.Format("{7},{8},{6},No changes were found in {5},{0},{1}, {2}, {3}, {4}",
                                      numberOfSubstitutions, numberOfImageSubstitutions, documentPropertyChanges, connectionStringChanges,
                                           status, st.Elapsed, datetimeended, fileLength, datetimestarted),
                                sourceFilenameToUse);
                    }

                }
            }
            if (GofrIo.Exists(_outputFileName) && System.IO.Path.GetFullPath(_outputFileName).ToLower().Contains("zalradex"))
            {

                try
                {
                    File.Delete(_outputFileName);
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    numberOfErrors++;
                    writeError(String.Format("Error removing temp file {0}", _outputFileName),
                            e.InnerException == null ? "" : e.InnerException.Message);
                }
            }

            convertPdf = null;
            return;
        }

        private string createOutputFolderStructureDirectory(bool withOriginalExtension, string newFileNameWithoutExtension,
            string newFileNameWithExtension,
            string newinputFilePath)
        {
            string outputfilename = "";
            string directoryname = "";
            string relativeOfficePath = "";
            if (!_overwriteOriginalFile)
            {
                try
                {
                    if (_localSettings.includeParentFolder)
                    {
                        if (!withOriginalExtension)
                        {
                                newinputFilePath = String.Format("{0}\\{1}{2}", GofrIo.GetDirectoryName(newinputFilePath), newFileNameWithoutExtension,
                                   System.IO.Path.GetExtension(_outputFileName));
                        }
                        relativeOfficePath = newinputFilePath.Substring(Util.GetDriveOrShare(newinputFilePath).Length);
                        if (!(relativeOfficePath[0]=='\\'))
                            relativeOfficePath = String.Format("\\{0}", relativeOfficePath);
                        outputfilename = String.Format("{0}{1}",
                            _localSettings.OutputFolder
                              , relativeOfficePath);
                    }
                    else
                    if (_localSettings.PreserveInputSubfolders && _inputFile.FolderId != 0)
                    {
                        if (!withOriginalExtension)
                        {

                            newinputFilePath = String.Format("{0}\\{1}{2}", GofrIo.GetDirectoryName(newinputFilePath), newFileNameWithoutExtension,
                               System.IO.Path.GetExtension(_outputFileName));
                        }
                        var relatedFolder = _listOfFolders.FirstOrDefault(p => p.Id == _inputFile.FolderId);
                        if (relatedFolder != null)
                        {
                            relativeOfficePath = newinputFilePath.Substring(relatedFolder.folder.Length);
                        }
                        if (!(relativeOfficePath[0] == '\\'))
                            relativeOfficePath = String.Format("\\{0}", relativeOfficePath);
                        outputfilename = String.Format("{0}{1}",
                            _localSettings.OutputFolder
                          , relativeOfficePath);
                    }
                    else
                    {
                        if (!withOriginalExtension)
                        {
                            outputfilename = String.Format("{0}/{1}{2}", _localSettings.OutputFolder, newFileNameWithoutExtension, System.IO.Path.GetExtension(_outputFileName));
                        }
                        else
                        {
                            outputfilename = String.Format("{0}/{1}", _localSettings.OutputFolder, newFileNameWithExtension);
                        }
                    }
                    directoryname = GofrIo.GetDirectoryName(outputfilename);

                    // Determine whether the directory exists.
                    if (!GofrIo.DirectoryExists(directoryname))
                    {
                        if (directoryname.Length > 260)
                            throw (new ApplicationException(String.Format("Path longer than windows max of 260: {0}", directoryname)));
                        GofrIo.CreateDirectory(directoryname);
                    }
                    return outputfilename;
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    numberOfErrors++;
                    // well, there's nothing to be done at this point
                    writeError("Failed to write output file.", String.Format("Please check your settings. Error: {0}", e.Message));
                    return "";
                }
            }
            else
            {
                return outputfilename;
            }
        }

        static string FollowCase(String originalString, int startingIndex, int length, string newString)
        {
            if (String.IsNullOrEmpty(originalString)
                || String.IsNullOrEmpty(newString))
                return newString;
            if (startingIndex + length > originalString.Length)
            {
                originalString = originalString.Substring(startingIndex);
            }
            else
            {
                originalString = originalString.Substring(startingIndex, length);
            }

            if (originalString == originalString.ToUpper(CultureInfo.CurrentCulture))
                return newString.ToUpper(CultureInfo.CurrentCulture);
            if (originalString == originalString.ToLower(CultureInfo.CurrentCulture))
                return newString.ToLower(CultureInfo.CurrentCulture);
            bool isOriginalAllUpper = false;
            bool firstWordShouldBeUpper = false;
            bool everyFirstLetterShouldBeLower = false;
            bool letterProcessedAlready = false;
            string[] arry = originalString.Split(' ');
            short k = 0;
            short numOfUpper = 0;
            short numOfLower = 0;
            foreach (string item in arry)
            {
                k++;
                bool isUpperFound = false;
                bool isLowerFound = false;
                for (int cc = 0; cc < item.Length; cc++)
                {
                    char c = item[cc];
                    if (char.IsLetter(c))
                    {
                        if (char.IsUpper(c))
                        {
                            isUpperFound = true;
                            break;
                        }
                        else
                        {
                            isLowerFound = true;
                            break;
                        }
                    }
                }
                if (isUpperFound && k == 1)
                {
                    firstWordShouldBeUpper = true;
                }
                if (isUpperFound) numOfUpper++;
                else numOfLower++;
            }
            if (numOfUpper == arry.Count())
                isOriginalAllUpper = true;
            if (numOfLower == arry.Count())
                everyFirstLetterShouldBeLower = true;
            k = 0;
            arry = newString.Split(' ');
            StringBuilder sb = new StringBuilder();
            foreach (var item in arry)
            {
                k++;
                if (k > 1)
                    sb.Append(' ');
                letterProcessedAlready = false;
                for (int cc = 0; cc < item.Length; cc++)
                {
                    char c = item[cc];
                    if (char.IsLetter(c) && !letterProcessedAlready)
                    {
                        letterProcessedAlready = true;
                        if ((k == 1 && firstWordShouldBeUpper) || isOriginalAllUpper)
                        {
                            sb.Append(char.ToUpper(c));
                        }
                        else if (everyFirstLetterShouldBeLower)
                        {
                            sb.Append(char.ToLower(c));
                        }
                        else sb.Append(c);
                    }
                    else
                        sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}

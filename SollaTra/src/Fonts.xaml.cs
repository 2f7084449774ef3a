/*
 * Loads the distinct font names and sizes found in the selected documents and lets the user set
 * replacement values, either one row at a time or for every row at once. On load,
 * displayFileNamesWithButtons reads each selected file in its own background task, unless changes
 * for this category already exist. It then matches each document change to a stored parameter and
 * builds the unique-property list that the grid shows. Picker windows return values through
 * callbacks, which write to the document changes, the unique rows and the matching parameter,
 * creating and storing a parameter when none matches, and which mark the window dirty. Closing
 * while dirty is cancelled, the parameters are saved on a background task, and the window then
 * closes itself.
 */
using LorsaNex;
using LorsaNex.Common;
using LorsaNex.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SollaTra;
using SollaTra.Common;


namespace SollaTra
{
    public partial class Fonts : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the three bound properties below; DataContext is this window, so the XAML
        /// bindings listen here.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing field for enableDisable; writing the field directly skips the change
        /// notification the bound controls depend on.
        /// </summary>
        public bool _enableDisable = true;
        public string _messageText = "";
        public bool _progressBarIndeterminate = false;
        public Grid _fileSelectorGrid = new Grid();
        public Grid _documentPropertiesGrid = new Grid();
        public FontPicker _fontPicker;
        private SizePicker _fontSizePicker;
        /// <summary>
        /// Id of the unique row whose update button was clicked last; fontPicker_returnValue reads
        /// it when a picker returns, not when the picker opens.
        /// </summary>
        public int _updateFontTagId = 0;
        private MainPage _mainPage;
        public Grid _documentListForPropertyGrid = new Grid();
        public string _inputCategory;
        /// <summary>
        /// Set after any edit or reset; while true, the Closing handler cancels the close and saves
        /// first.
        /// </summary>
        public bool _amIdirty = false;
        /// <summary>
        /// Parameter being edited, shared between the row click handler and fontPicker_returnValue;
        /// the bulk callbacks also overwrite it as they loop.
        /// </summary>
        public parameters _currentFontParameter = null;
        /// <summary>
        /// Clears the main page's SpecificFileWasChanged flag when the window opens, and binds the
        /// window to itself so enableDisable, messageText and progressBarIndeterminate resolve.
        /// </summary>
        public Fonts(MainPage mainPage, string inputCategory)
        {
            InitializeComponent();

            _mainPage = mainPage;
            _inputCategory = inputCategory;
            _mainPage.localSettings.SpecificFileWasChanged = false;
            this.DataContext = this;
        }
        /// <summary>
        /// displayFileNamesWithButtons is started but not awaited, so the lines after it run as
        /// soon as it first yields at its Task.Delay. The Closing handler is attached only here,
        /// after the load has been started.
        /// </summary>
        public void PageLoaded(object sender, RoutedEventArgs e)
        {
            enableDisable = false;
            Util._cancelAllThreads = false;

            BTreturnToUniquePropertyList.Visibility = Visibility.Collapsed;
            TBpropertyInfo.Visibility = Visibility.Collapsed;
            DGuniquepropertylist.ItemsSource = _localUniquePropertyList;

            displayFileNamesWithButtons();
            enableDisable = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(multipleParameterEntry_Closing);
        }
        /// <summary>
        /// Bound to control enablement; the setter raises PropertyChanged under this exact name,
        /// which the bindings must match.
        /// </summary>
        public bool enableDisable
        {
            get
            {
                return _enableDisable;
            }
            set
            {
                _enableDisable = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("enableDisable"));
            }
        }
        public string messageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                _messageText = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("messageText"));
            }
        }
        public bool progressBarIndeterminate
        {
            get
            {
                return _progressBarIndeterminate;
            }
            set
            {
                _progressBarIndeterminate = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("progressBarIndeterminate"));
            }
        }
        /// <summary>
        /// Returns the main page's list itself, not a copy, so lookups here see its current
        /// contents.
        /// </summary>
        public List<xmlBySchemaCategory> _xmlPropertyChangeList
        {
            get { return _mainPage._xmlPropertyChangeList; }
        }
        public ObservableCollection<LorsaNex.parameters> _docSettings { get { return _mainPage._connectionStringsParameters; } set { _docSettings = value; } }

        /// <summary>
        /// Also the grid's ItemsSource, so rows cleared or built here are the main page's rows and
        /// remain there after this window closes.
        /// </summary>
        public SollaTra.Common.AsyncObservableCollection<UniquePropertyList> _localUniquePropertyList
        {
            get { return _mainPage._uniqueFonts; }
        }

        /// <summary>
        /// Closes any open font picker before creating a new one, so only one picker's callback is
        /// wired at a time. The one-millisecond delay makes the handler yield to the dispatcher
        /// first; errors go to the main page's error handler.
        /// </summary>
        public async void BTupdateAllFonts(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);

            try
            {
                if (_fontPicker != null)
                {
                    _fontPicker.Close();
                    _fontPicker = null;
                }

                _fontPicker = new FontPicker("");
                _fontPicker.returnValue += new Action<string>(fontPicker_returnValueForAll);
                _fontPicker.Show();
            }

            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }

        /// <summary>
        /// Runs on a background task. It sets the returned font on every document change and unique
        /// row whose label lacks "size", and on the matching parameter, creating one when missing.
        /// Example: with rows labelled "Font Name" and "Font Size", only the first gets the value.
        /// The continuation runs whether or not the task faulted, so the window is marked dirty and
        /// re-enabled either way.
        /// </summary>
        public void fontPicker_returnValueForAll(string returnVal)
        {
            Task.Factory.StartNew(() =>
            {
                messageText = "Updating.. ";
                enableDisable = false;
                progressBarIndeterminate = true;

                foreach (DocumentPropertyChanges dpc in _mainPage._DocumentPropertyFontChanges)
                {
                    // A change whose schema id has no category in the list is left untouched.
                    xmlBySchemaCategory xsc = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);

                    if (xsc != null)
                    {
                        if (!xsc.DisplayLabel.ToLower().Contains("size"))
                        {
                            dpc.NewValue = returnVal;
                        }
                    }
                }

                foreach (var upl in _mainPage._uniqueFonts)
                {
                    if (!upl.displayLabel.ToLower().Contains("size"))
                    {
                        upl.newValue = returnVal;

                        // A parameter matches a row on the triple old value, schema id and
                        // container element; every lookup in this window uses the same triple.
                        _currentFontParameter = _mainPage._fontParameters.FirstOrDefault(
                                    p => p.TextToFind == upl.OldValue &&
                                    p.XmlSchemaId == upl.XmlSchemaId &&
                                    p.ContainerElement == upl.ContainerElement);

                        if (_currentFontParameter == null)
                        {
                            // getNewParm also writes the parameter to the database and adds it to
                            // _fontParameters, so later lookups for this row find it.
                            _currentFontParameter = getNewParm(upl.XmlSchemaId, upl.OldValue, upl.ContainerElement);
                        }

                        if (_currentFontParameter != null) _currentFontParameter.TextToReplace = returnVal;
                    }
                }
            }).ContinueWith(ret =>
            {
                _amIdirty = true;
                messageText = "";
                enableDisable = true;
                progressBarIndeterminate = false;
            });
        }

        /// <summary>
        /// Mirrors fontPicker_returnValueForAll for the opposite set: only entries whose lowercased
        /// label contains "size", such as "Font Size", receive the value.
        /// </summary>
        public void sizePicker_returnValueForAll(string returnVal)
        {
            Task.Factory.StartNew(() =>
            {
                messageText = "Updating.. ";
                enableDisable = false;
                progressBarIndeterminate = true;

                foreach (DocumentPropertyChanges dpc in _mainPage._DocumentPropertyFontChanges)
                {
                    xmlBySchemaCategory ret = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);
                    if (ret != null)
                    {
                        if (ret.DisplayLabel.ToLower().Contains("size"))
                        {
                            dpc.NewValue = returnVal;
                        }
                    }
                }

                foreach (var upl in _mainPage._uniqueFonts)
                {
                    if (upl.displayLabel.ToLower().Contains("size"))
                    {
                        upl.newValue = returnVal;

                        _currentFontParameter = _mainPage._fontParameters.FirstOrDefault(
                            p => p.TextToFind == upl.OldValue &&
                            p.XmlSchemaId == upl.XmlSchemaId &&
                            p.ContainerElement == upl.ContainerElement);

                        if (_currentFontParameter == null)
                        {
                            _currentFontParameter = getNewParm(upl.XmlSchemaId, upl.OldValue, upl.ContainerElement);
                        }

                        if (_currentFontParameter != null) _currentFontParameter.TextToReplace = returnVal;
                    }
                }
            }).ContinueWith(ret =>
            {
                _amIdirty = true;
                messageText = "";
                enableDisable = true;
                progressBarIndeterminate = false;
            });
        }

        /// <summary>
        /// Same pattern as BTupdateAllFonts, but opens a size picker wired to
        /// sizePicker_returnValueForAll.
        /// </summary>
        private async void BTupdateAllSizes(object sender, RoutedEventArgs e)
        {

            await Task.Delay(1);

            try
            {
                if (_fontSizePicker != null)
                {
                    _fontSizePicker.Close();
                    _fontSizePicker = null;
                }

                _fontSizePicker = new SizePicker("");
                _fontSizePicker.returnValue += new Action<string>(sizePicker_returnValueForAll);
                _fontSizePicker.Show();
            }

            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }

        /// <summary>
        /// The button's Tag holds a unique row id; a non-numeric tag makes Convert.ToInt32 throw,
        /// which the catch below reports. The row's parameter is found or created and stored with
        /// the id in fields the callback reads later. Both pickers are then closed, and the one
        /// matching the row's kind opens with the current replacement as its starting value.
        /// </summary>
        public async void updatefindreplace_for_unique_property_Click(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);

            try
            {
                Button thisUpdateButton = (Button)sender;

                _updateFontTagId = Convert.ToInt32(thisUpdateButton.Tag.ToString());

                UniquePropertyList upl = _mainPage._uniqueFonts.FirstOrDefault(p => p.id == _updateFontTagId);

                if (upl != null)
                {
                        _currentFontParameter = _mainPage._fontParameters.FirstOrDefault(
                                p => p.TextToFind == upl.OldValue &&
                                p.XmlSchemaId == upl.XmlSchemaId &&
                                p.ContainerElement == upl.ContainerElement
                                );

                    if (_currentFontParameter == null)
                    {
                        _currentFontParameter = getNewParm(upl.XmlSchemaId, upl.OldValue, upl.ContainerElement);
                    }

                    if (_currentFontParameter != null)
                    {
                        if ( _fontPicker != null)
                        {
                            _fontPicker.Close();
                            _fontPicker = null;

                        }
                        if (_fontSizePicker != null)
                        {
                            _fontSizePicker.Close();
                            _fontSizePicker = null;
                        }

                        // Lowercasing makes the size test case-insensitive, the same rule the bulk
                        // callbacks use.
                        if ( !upl.displayLabel.ToLower().Contains("size"))
                        {
                            _fontPicker = new FontPicker( _currentFontParameter.TextToReplace);
                            _fontPicker.returnValue += new Action<string>(fontPicker_returnValue);
                            _fontPicker.Show();
                        }
                        else
                        {
                            _fontSizePicker = new SizePicker(_currentFontParameter.TextToReplace);
                            // Size rows reuse the font callback. That callback reads
                            // _currentFontParameter and _updateFontTagId when it fires; a picker
                            // still open for another row is closed above.
                            _fontSizePicker.returnValue += new Action<string>(fontPicker_returnValue);
                            _fontSizePicker.Show();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }
        /// <summary>
        /// Applies a picker's result to _currentFontParameter and to the row with id
        /// _updateFontTagId. When no parameter is set, nothing changes and the dirty flag stays as
        /// it was.
        /// </summary>
        public async void fontPicker_returnValue(string returnVal)
        {
            await Task.Delay(1);

            if ( _currentFontParameter != null)
            {
                _currentFontParameter.TextToReplace = returnVal;

                UniquePropertyList upl = _localUniquePropertyList.FirstOrDefault(p => p.id == _updateFontTagId);

                if (upl != null)
                {
                    upl.newValue = returnVal;

                    // Every document value of this row (schema id, old value and style) gets the
                    // new value.
                    foreach (DocumentPropertyChanges dpc in _mainPage._DocumentPropertyFontChanges.Where(p => p.XmlSchemaId == upl.XmlSchemaId && p.OldValue == upl.OldValue && p.ContainerElement == upl.ContainerElement))
                    {
                        dpc.NewValue = returnVal;
                    }
                }

                _amIdirty = true;
            }
        }
        /// <summary>
        /// Hides the tabs while loading. When this category has no changes yet, each used file gets
        /// its own task that calls readOfficeFonts and blocks on it. A loop then polls every 200 ms
        /// until all tasks complete or the cancel flag is set. Afterwards each change picks up any
        /// stored replacement and feeds the unique list. When changes already exist, reading is
        /// skipped and the current list is kept.
        /// </summary>
        public async Task displayFileNamesWithButtons()
        {
            await Task.Delay(1);


            TabItems.Visibility = Visibility.Hidden;
            try
            {
                int batchDone = 0;
                int threadsRunning = 0;
                progressBarIndeterminate = false;

                PBprogress.Minimum = 0;
                // Maximum counts only files with useFile set; for example, five listed files with
                // three in use gives a maximum of 3.
                PBprogress.Maximum = _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile).Count();
                PBprogress.Value = 0;

                messageText = "Loading by document...";
                int i = 0;

                _fileSelectorGrid.Name = "GfileSelectorGrid";
                // RegisterControl drops any earlier registration of this name, so running the load
                // again does not fail on a duplicate name.
                RegisterControl(_fileSelectorGrid.Name, _fileSelectorGrid);
                CustomVisualControls.addColumnsToGrid(_fileSelectorGrid, 2, new List<GridLength> { new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto) });
                CustomVisualControls.addRowsToGrid(_fileSelectorGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });
                CustomVisualControls.addTextBlockToGrid("File Name", _fileSelectorGrid, 0, 13, 0, 0, 1, i, HorizontalAlignment.Left, VerticalAlignment.Center);
                i++;

                if (_mainPage._DocumentPropertyFontChanges.Where(x => x.category == _inputCategory).Count() == 0)
                {
                    _localUniquePropertyList.Clear();
                    List<Task> processDocumentsTask = new List<Task>();
                    DateTime begin = DateTime.Now;
                    Util._cancelAllThreads = false;


                    foreach (specificFilesSelected sfs in _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true))
                    {
                        // Yields to the dispatcher between task starts so the progress bar can
                        // repaint.
                        await Task.Delay(1);

                        // Each iteration of a C# foreach has its own sfs, so every task reads its
                        // own file.
                        Task task = Task.Factory.StartNew(() =>
                        {
                            global::SollaTra.Common.Util.readOfficeFonts(sfs,
                                    _mainPage._DocumentPropertyFontChanges,
                                    _inputCategory,
                                    _mainPage._xmlPropertyChangeList,
                                    _localUniquePropertyList,
                                    _mainPage._mydb,
                                    _mainPage.localSettings.IgnoreCompatibilityPack).Wait();
                        });
                        processDocumentsTask.Add(task);
                        // Counts started tasks; the polling loop below overwrites this with the
                        // count of completed tasks.
                        PBprogress.Value = PBprogress.Value + 1;
                    }

                    if (!Util._cancelAllThreads)
                    {

                        // Faulted and cancelled tasks count as completed, so one failing file does
                        // not keep the loop running.
                        while ((processDocumentsTask.Any(p => p.IsCompleted != true)) && (!Util._cancelAllThreads))
                        {
                            batchDone = processDocumentsTask.Where(p => p.IsCompleted == true).Count();
                            threadsRunning = processDocumentsTask.Where(p => p.Status == TaskStatus.Running).Count();
                            PBprogress.Value = batchDone;

                            if (!Util._cancelAllThreads)
                            {
                                // Elapsed time is shown as its minutes and seconds parts; for
                                // example, 75 seconds shows Min: 1 Sec: 15. The total is
                                // _mainPage._filesSelected, not the used-file count.
                                messageText = string.Format("Processed {0} of {1} elapsed Min: {2} Sec: {3} Threads: {4}", PBprogress.Value, _mainPage._filesSelected, (DateTime.Now - begin).Minutes, (DateTime.Now - begin).Seconds, threadsRunning);
                            }

                            await Task.Delay(200);
                        }

                        if (!Util._cancelAllThreads)
                        {

                            // Only changes whose category is the literal "fonts" are processed
                            // here, whatever _inputCategory holds. Copying a stored replacement
                            // into NewValue makes earlier choices show again in the rebuilt rows.
                            foreach (DocumentPropertyChanges dpc in _mainPage._DocumentPropertyFontChanges.Where(p => p.category == "fonts"))
                            {
                                parameters change = _mainPage._fontParameters.FirstOrDefault(p => p.XmlSchemaId == dpc.XmlSchemaId
                                        && p.TextToFind == dpc.OldValue
                                        && p.ContainerElement == dpc.ContainerElement);

                                if (change != null) dpc.NewValue = change.TextToReplace;

                                LorsaNex.xmlBySchemaCategory xsc = _xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);
                                if (xsc != null)
                                {
                                    global::SollaTra.Common.Util.createUniquePropertyForObservableCollection(dpc.OldValue, xsc, _localUniquePropertyList, dpc.fileName, dpc.NewValue, dpc.ContainerElement);
                                }
                            }

                        }
                    }
                }

                PBprogress.Minimum = 0;
                // The progress bar is rescaled to the number of unique rows in this category and
                // zeroed.
                PBprogress.Maximum = _localUniquePropertyList.Where(p => p.category == _inputCategory).Count();
                PBprogress.Value = 0;

                messageText = "Loading by document property...";
                updateMessageToUser(false);
            }
            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
                // The error replaces the status text; the lines after the catch still run, so the
                // tabs become visible again.
                messageText = ex.Message;
            }
            progressBarIndeterminate = false;
            PBprogress.Value = 0;
            TabItems.Visibility = Visibility.Visible;
        }
        private async void updatefindreplace_Click(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);

            try
            {
                Button thisUpdateButton = (Button)sender;

                DocumentPropertyChanges fp = _mainPage._DocumentPropertyFontChanges.FirstOrDefault(p => p.Id == Convert.ToInt32(thisUpdateButton.Tag.ToString()));
            }
            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }
        /// <summary>
        /// Opens the help page named by this file name through Util.showhelp.
        /// </summary>
        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                Util.showhelp("Fonts And Sizes.htm");
            }
            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }
        public void TabItemFindReplaceGodFocus(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Switches the view back from a row's file list to the unique-property grid and empties
        /// the file list.
        /// </summary>
        public void ReturnToUniquePropertyList(object sender, RoutedEventArgs e)
        {
            BTreturnToUniquePropertyList.Visibility = Visibility.Collapsed;
            DGuniquepropertylist.Visibility = Visibility.Visible;
            SVfileList.Content = null;
            SVfileList.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Clears the global font settings, every font document change (not only this category's),
        /// the unique list and this category's parameters. With the change list now empty,
        /// displayFileNamesWithButtons rereads every used file. The window is marked dirty so
        /// closing saves the removals.
        /// </summary>
        public async void resetFiles(object sender, RoutedEventArgs e)
        {

            try
            {

                enableDisable = false;
                _amIdirty = true;

                _mainPage.localSettings.GlobalFontName = "";
                _mainPage.localSettings.GlobalFontNameHeadingMajor = "";
                _mainPage.localSettings.GlobalFontSize = 0;

                _mainPage._DocumentPropertyFontChanges.Clear();
                _localUniquePropertyList.Clear();
                _mainPage._fontParameters.Remove(p => p.type == _inputCategory);

                await displayFileNamesWithButtons();

                enableDisable = true;

                _mainPage.setFontChangesMessage();
                await _mainPage.setStep4visibility();
            }

            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }
        /// <summary>
        /// The button's Tag gives the unique row id. A one-column grid is built with a 50-pixel row
        /// per file name, shading even-indexed rows starting with the first, and the grid is shown
        /// in the scroll viewer in place of the unique list.
        /// </summary>
        public void bt2_ShowFilesForPropertyClick(object sender, RoutedEventArgs e)
        {
            DGuniquepropertylist.Visibility = Visibility.Collapsed;
            BTreturnToUniquePropertyList.Visibility = Visibility.Visible;

            _documentListForPropertyGrid = new Grid();
            _documentListForPropertyGrid.Name = "GVdocumentPropertyGrid";
            RegisterControl(_documentListForPropertyGrid.Name, _documentPropertiesGrid);

            Button thisUpdateButton = (Button)sender;
            int idForUniqueProperty = Convert.ToInt32(thisUpdateButton.Tag.ToString());

            UniquePropertyList upl = _localUniquePropertyList.FirstOrDefault(p => p.id == idForUniqueProperty);
            CustomVisualControls.addColumnsToGrid(_documentListForPropertyGrid, 1, new List<GridLength> { new GridLength(1, GridUnitType.Auto) });
            int i = 0;

            // The suffix pluralises the count: one file reads "1 file", two read "2 files".
            TBpropertyInfo.Text = string.Format("Property: {0},  Value: {1} is contained in {2} file{3}:", upl.displayLabel, upl.OldValue, upl.fileNames.Count, upl.fileNames.Count == 1 ? "" : "s");
            foreach (string fileName in upl.fileNames)
            {
                CustomVisualControls.addRowsToGrid(_documentListForPropertyGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });

                if (i % 2 == 0)
                {
                    CustomVisualControls.addAlternativeRowShading(_documentListForPropertyGrid, _documentListForPropertyGrid.RowDefinitions.Count - 1, 1, 50);
                }

                CustomVisualControls.addTextBlockToGrid(string.Format("{0}", fileName), _documentListForPropertyGrid, 0, 13, 0, 0, 0, i, HorizontalAlignment.Left, VerticalAlignment.Center);

                i++;
            }

            SVfileList.Content = _documentListForPropertyGrid;
            SVfileList.Visibility = Visibility.Visible;
            SVfileList.CanContentScroll = true;
            SVfileList.Height = 410;
        }
        /// <summary>
        /// Starts from the category's default parameter and sets the match triple, with whole-word
        /// matching off. It is written to the database and added to _fontParameters before being
        /// returned. On an exception the error is reported and null is returned; each caller checks
        /// for null.
        /// </summary>
        public parameters getNewParm(int XmlschemaID, string findreplacestring, string containerElement)
        {
            try
            {
                parameters parm = LorsaNexUtil.createDefaultParameter(_inputCategory, true);   
        
                parm.type = _inputCategory;
                parm.XmlSchemaId = XmlschemaID;
                parm.TextToFind = findreplacestring;
                parm.ContainerElement = containerElement;
                parm.wholeWordMustMatch = false;

                _mainPage._mydb.writeMultipleParameter(parm);
                _mainPage._fontParameters.Add(parm);

                return parm;
            }
            catch (Exception ex)
            {
                _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
                return null;
            }
        }
        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The close is cancelled and saveWorkBEforeExisting closes the window when the save
        /// finishes. By then _amIdirty is false, so that second Closing passes through.
        /// </summary>
        private void multipleParameterEntry_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //make sure all changes saved 
            if (_amIdirty)
            {
                e.Cancel = true;
                saveWorkBEforeExisting();
            }
        }
        /// <summary>
        /// The dirty flag is checked again inside the task. The continuation posts
        /// updateMessageToUser(true) to the dispatcher because it closes the window, and a WPF
        /// window may only be closed on its own thread.
        /// </summary>
        public void saveWorkBEforeExisting()
        {
            Task.Factory.StartNew(() =>
            {
                enableDisable = false;
                progressBarIndeterminate = true;
                messageText = "Please wait, saving work...";

                try
                {
                    if (_amIdirty)
                    {
                        trimFontParameters();
                        _mainPage._mydb.upsertMultipleParameters(_mainPage._fontParameters.ToList(),_inputCategory);
                        _mainPage._mydb.saveSettings();
                        _amIdirty = false;
                    }
                }

                catch (Exception ex)
                {
                    _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
                    // A failed save is reported and the window still closes, rather than saving
                    // again on every close.
                    _amIdirty = false;
                }

            }).ContinueWith(ret =>
            {
                messageText = "";

                Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() => { updateMessageToUser(true); }));

                enableDisable = true;
                progressBarIndeterminate = false;
            });
        }
        /// <summary>
        /// Removes at most one parameter: the first one with both find and replace text empty.
        /// </summary>
        public void trimFontParameters()
        {
            if (_mainPage._fontParameters.Count > 0)
            {
                parameters trimRow = _mainPage._fontParameters.FirstOrDefault(p => string.IsNullOrEmpty(p.TextToFind) && string.IsNullOrEmpty(p.TextToReplace));
                _mainPage._fontParameters.Remove(trimRow);
            }
        }
        /// <summary>
        /// Counts only files with useFile set, and reports the total number of stored font
        /// parameters, not just those changed in this session. When closeMe is true, the window
        /// closes after the main page's message and step-4 state are refreshed.
        /// </summary>
        public async void updateMessageToUser(bool closeMe)
        {
            int numberOfFileSelected = 0;
            if ( _mainPage._listOfSpecificFilesSelected != null) numberOfFileSelected = _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile).Count();
            messageText = string.Format("Completed. Total {0} files loaded. Number of font changes entered: {1}.", numberOfFileSelected, _mainPage._fontParameters.Count);

            _mainPage.setFontChangesMessage();
            await _mainPage.setStep4visibility();
            if (closeMe) this.Close();

        }
        /// <summary>
        /// WPF's RegisterName throws when a name is already registered in the namescope, so any
        /// existing registration is removed first.
        /// </summary>
        public void RegisterControl<T>(string textBoxName, T textBox)
        {
            if ((T)this.FindName(textBoxName) != null) this.UnregisterName(textBoxName);
            this.RegisterName(textBoxName, textBox);
        }
        /// <summary>
        /// Opens the global font and size window without blocking this one.
        /// </summary>
        public void setGlobalFontAndSize(object sender, RoutedEventArgs e)
        {
            FontAndSize fts = new FontAndSize(_mainPage);
            fts.Show();        
        }
    }
}

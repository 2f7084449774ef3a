/*
 * The window lets the user tick individual files and whole folders, and it works directly on the
 * file and folder collections held by the main page rather than on copies. PageLoaded derives each
 * folder's tick from its files before binding. A file click writes that one file to the database
 * and recomputes the select-all and folder ticks. Folder and select-all clicks set useFile on a
 * background task, then reload the list through _mydb. The _initialize flag is shared by all
 * handlers and makes them do nothing while bindings are being set up.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static SollaTra.Common.Util;

#endregion

namespace SollaTra;

public partial class SelectSpecificFiles2 : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Only stores the main page; no data is read until PageLoaded, because every list this window
    /// shows belongs to that page.
    /// </summary>
    public SelectSpecificFiles2(MainPage inpage)
    {
        InitializeComponent();
        _mainPage = inpage;
    }
        
    #region Property Changed Notification
        
    public event PropertyChangedEventHandler PropertyChanged;
        
    /// <summary>
    /// Raises PropertyChanged only when a handler is attached; messageText uses it, while the other
    /// properties raise the event inline.
    /// </summary>
    protected void UpdateProperty(string name)
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
        
    #endregion
        
    #region Binding Source

    #region Report Parameters

    /// <summary>
    /// Status line bound in the window; it is also written from background tasks in the click
    /// handlers.
    /// </summary>
    public string messageText
    {
        get => _messageText;
        set
        {
            _messageText = value;
            UpdateProperty("messageText");
        }
    }
        
    #endregion
        
    #region enable save

    /// <summary>
    /// False while a background update runs, and set back to true in each ContinueWith, whether or
    /// not the update failed.
    /// </summary>
    public bool enableDisable
    {
        get => _enableDisable;
        set
        {
            _enableDisable = value;

            // Call Notify Property Changed
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs("enableDisable"));
        }
    }
        
    #endregion
        
    #region progress bar control

    public bool progressBarIndeterminate
    {
        get => _progressBarIndeterminate;
        set
        {
            _progressBarIndeterminate = value;

            // Call Notify Property Changed
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs("progressBarIndeterminate"));
        }
    }
        
    #endregion
        
    #endregion
        
    #region Main Window Code
        
    private readonly MainPage _mainPage;

    /// <summary>
    /// Not a copy: both accessors go straight to the main page's field, so assigning here replaces
    /// the main page's list.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<LorsaNex.specificFilesSelected> _specificFilesSelected
    {
        get => _mainPage._listOfSpecificFilesSelected;
        set => _mainPage._listOfSpecificFilesSelected = value;
    }
        
    /// <summary>
    /// Same pass-through as the files property, for the main page's folder list.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<LorsaNex.Folders> _specificFoldersSelected
    {
        get => _mainPage._listOfFolders;
        set => _mainPage._listOfFolders = value;
    }
        
    /// <summary>
    /// Stays true until PageLoaded has bound the window, and is true again while fileClicked sets
    /// SelectAll. While true, the select-all getters compute
    /// their value from the data and the click handlers do nothing.
    /// </summary>
    private bool _initialize = true;
    /// <summary>
    /// Backing value for SelectAll, returned as is once _initialize is false.
    /// </summary>
    public bool _selectAll = true;
    public bool _selectAllFolders = true;

    /// <summary>
    /// While _initialize is true, the value is computed and also stored, so reads after
    /// initialization return the same result. With three files and one unticked it is false; with
    /// an empty list Any finds nothing, so it is true.
    /// </summary>
    public bool SelectAll
    {
        get
        {
            if (_initialize)
            {
                var unSelected = _specificFilesSelected.Any(p => p.useFile == false);
                _selectAll = !unSelected;
                return !unSelected;
            }

            return _selectAll;
        }

        set
        {
            _selectAll = value;
                                
            // Call Notify Property Changed
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs("SelectAll"));
        }
    }
    /// <summary>
    /// Same rule as SelectAll, over the folders' useFolder flags instead of the files' useFile
    /// flags.
    /// </summary>
    public bool SelectAllFolders
    {
        get
        {
            if (_initialize)
            {
                var unSelected = _specificFoldersSelected.Any(p => p.useFolder == false);
                _selectAllFolders = !unSelected;
                return !unSelected;
            }

            return _selectAllFolders;
        }

        set
        {
            _selectAllFolders = value;
                                
            // Call Notify Property Changed
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs("SelectAllFolders"));
        }
    }

    public bool _enableDisable = true;
    public string _messageText = "";
    public bool _progressBarIndeterminate = false;
        
    /// <summary>
    /// Folder ticks are derived first, then DataContext is set while _initialize is still true, so
    /// the first binding reads compute from data and any Checked events raised by binding are
    /// ignored. Only then are the handlers enabled.
    /// </summary>
    public void PageLoaded(object sender, RoutedEventArgs e)
    {
        setFolderSelectedLogic();
        DataContext = this;
        _initialize = false;
    }
        
    /// <summary>
    /// A folder is ticked only when none of the files with its Id as FolderId is unticked, so a
    /// folder with no files counts as ticked. Example: folder 7 with file A ticked and file B
    /// unticked gives folder 7 false and SelectAllFolders false. An exception leaves the ticks set
    /// before it.
    /// </summary>
    public void setFolderSelectedLogic()
    {
        try
        {
            SelectAllFolders = true;

            foreach (var f in _mainPage._listOfFolders)
            {
                var unSelected = _mainPage._listOfSpecificFilesSelected.Any(x=> x.FolderId == f.Id && x.useFile == false);
                if (unSelected)
                {
                    f.useFolder = false;
                    SelectAllFolders = false;
                }
                else
                {
                    f.useFolder = true;
                }
            }
        }
        catch (Exception)
        {
            //ignore
        }
    }

    public void resetFiles(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Only closes; selections have already reached the database as each click was handled.
    /// </summary>
    public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
    /// <summary>
    /// The checkbox Tag holds the file path, and the first file with that path is written by its Id
    /// and useFile. A failed write is ignored, including when no file matches and sfs is null.
    /// </summary>
    public async void fileClicked(object sender, RoutedEventArgs e)
    {
        await Task.Delay(0);
        var cb = (CheckBox)sender;
        var it = cb.Tag.ToString();
                
        var sfs = _mainPage._listOfSpecificFilesSelected.FirstOrDefault(p => p.path == it);
        
        try
        {
            await _mainPage._mydb.writeSelectedFile(sfs.Id, sfs.useFile);
        }
        catch (Exception)
        {
            //ignore
        }

        // The files box follows the files. _initialize is true while it is set, so the Checked or
        // Unchecked event its binding raises is ignored instead of overwriting every file.
        _initialize = true;
        // Because _initialize is true here, the getter also recomputes from the data when the
        // binding reads it back.
        SelectAll = !_specificFilesSelected.Any(p => p.useFile == false);
        _initialize = false;
        // The message is refreshed before the folder ticks are recomputed, so the folder boxes
        // follow the new file state.
        updateMessageToUser();
        setFolderSelectedLogic();
    }
        
    /// <summary>
    /// The count falls back to 0 when the list is null. Example: 10 files loaded with 4 ticked
    /// gives "Total 10 files loaded. Total files selected for action 4". It then has the main page
    /// refresh its own display, and it clears InputFolder once no folders remain.
    /// </summary>
    public async void updateMessageToUser()
    {
        await Task.Delay(0);
        var numberOfFileSelected = 0;
        if (_mainPage._listOfSpecificFilesSelected != null)
            numberOfFileSelected = _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile).Count();

        messageText = $"Completed. Total {_mainPage._listOfSpecificFilesSelected.Count()} files loaded. Total files selected for action {numberOfFileSelected}";
        _mainPage.displayFileCountMessage();
        _mainPage.resetImages();
        if (_mainPage._listOfFolders.Count == 0)
        {
            _mainPage.localSettings.InputFolder = "";
        }
        _mainPage.setUIVisibility();
    }
        
    public void BThelpButtonClicked(object sender, RoutedEventArgs e)
    {
        try
        {
            // showhelp comes from Util; any failure to show help is ignored.
            showhelp("SepcificFilesSelected.htm");
        }
        catch (Exception)
        {
            //ignore
        }
    }

    /// <summary>
    /// The Tag holds the folder id as an int. IsChecked is read on the UI thread before the task
    /// starts, and every file in that folder gets that value, after which the list is reloaded
    /// through _mydb. _initialize is checked again inside the task because it can change before the
    /// task runs.
    /// </summary>
    private async void folderClicked(object sender, RoutedEventArgs e)
    {
        var cb = (CheckBox)sender;
        var it = (int)cb.Tag;

        messageText = "";
        var error = false;
        var isChecked = cb.IsChecked.Value;
        if (!_initialize)
        {
            await Task.Factory.StartNew(() =>
            {
                if (!_initialize)
                {
                    enableDisable = false;
                    progressBarIndeterminate = true;
                    messageText = "Please wait, updating...";

                    try
                    {
                        _specificFilesSelected.Where(x=> x.FolderId == it).ToList().ForEach(p => p.useFile = isChecked);
                        
                        _mainPage._mydb.reloadSelectedFilesList(_mainPage._listOfSpecificFilesSelected);
                    }
                    catch (Exception ex)
                    {
                        _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
                        messageText = "Error: there was an error updating your selection";
                        error = true;
                    }
                }
            }).ContinueWith(ret =>
            {
                enableDisable = true;
                progressBarIndeterminate = false;
            });
        }
        // The await covers the ContinueWith task, which starts only after the update finishes, so
        // error is already set by the time it is read here.
        if (!error)
        {
            messageText = "";
            
            updateMessageToUser();
            setFolderSelectedLogic();
        }
    }

    private void SelectAllFoldersChecked(object sender, RoutedEventArgs e)
    {
    }
        
    private void TabItemFindReplaceGotFocus(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The task is not awaited, so this handler returns at once. Every file gets the box's value,
    /// and the folder ticks are recomputed inside the task even after an error. The message refresh
    /// is posted to the dispatcher because it calls into the main page's UI.
    /// </summary>
    public void SelectAllFilesChecked(object sender, RoutedEventArgs e)
    {
        messageText = "";
        var error = false;
                
        var c = (CheckBox)sender;
        var isChecked = c.IsChecked.Value;
        if (!_initialize)
        {
            Task.Factory.StartNew(() =>
            {
                if (!_initialize)
                {
                    enableDisable = false;
                    progressBarIndeterminate = true;
                    messageText = "Please wait, updating...";

                    try
                    {
                        foreach (var f in _mainPage._listOfSpecificFilesSelected)
                        {
                            f.useFile = isChecked;
                        }

                        _mainPage._mydb.reloadSelectedFilesList(_mainPage._listOfSpecificFilesSelected);
                    }
                    catch (Exception ex)
                    {
                        _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));

                        messageText = "Error: there was an error updating your selection";
                        error = true;
                    }

                    setFolderSelectedLogic();
                }
            }).ContinueWith(ret =>
            {
                enableDisable = true;
                progressBarIndeterminate = false;
                if (!error)
                {
                    messageText = "";
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        updateMessageToUser();
                    }));
                }
            });
        }
    }

    /// <summary>
    /// The Tag holds the folder id. The whole update runs inside the task but is marshalled to the
    /// dispatcher, because it changes collections bound to the grids.
    /// </summary>
    private async void DeleteButtonPressedInGrid_Click(object sender, RoutedEventArgs e)
    {
        var cb = (Button)sender;
        var it = (int)cb.Tag;
                
        messageText = "";
        var error = false;

        if (!_initialize)
        {
            await Task.Factory.StartNew(() =>
            {
                if (!_initialize)
                {
                    enableDisable = false;
                    progressBarIndeterminate = true;
                    messageText = "Please wait, updating...";

                    try
                    {

                        // Removing items from collections bound to the grids runs on the
                        // dispatcher, whose errors come back here. Files go before their folder,
                        // and the table is written last from what remains.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            //remove files
                            _mainPage._listOfSpecificFilesSelected.RemoveAll(x => x.FolderId == it);
                            // The folder's database row is deleted after its files leave the list
                            // and before the folder leaves the folder list.
                            _mainPage._mydb.deleteFolderById(it);

                            //remove folders
                            _mainPage._listOfFolders.RemoveAll(x => x.Id == it);

                            //update table
                            _mainPage._mydb.writeSelectedFilesList(_mainPage._listOfSpecificFilesSelected);

                        }), System.Windows.Threading.DispatcherPriority.Normal);
                        
                    }
                    catch (Exception ex)
                    {
                        _mainPage._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
                        messageText = "Error: there was an error updating your selection";
                        error = true;
                    }
                }
            }).ContinueWith(ret =>
            {
                enableDisable = true;
                progressBarIndeterminate = false;
            });
            // Reached only after the awaited task and its continuation finish, so a failure inside
            // the dispatcher call has already set error.
            if (!error)
            {
                messageText = "";

                updateMessageToUser();
            }
        }
    }
    #endregion
}

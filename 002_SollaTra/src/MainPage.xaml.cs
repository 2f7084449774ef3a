using LorsaNex;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SollaTra
{
    /// <summary>
    /// The main window: it opens the settings database, holds what the dialogs read and write,
    /// and is the owner every dialog is given.
    /// </summary>
    public partial class MainPage : Window
    {
        // parameters.type of each list of changes
        public const string TextCategory = "text";
        public const string DocumentPropertiesCategory = "documentproperties";
        public const string FontsCategory = "fonts";
        public const string ConnectionStringsCategory = "connectionstrings";

        public errorHandler _errorHandler = new errorHandler(OFDRerrors.error_handler);
        public SettingsDataAccess _mydb;

        public localSettings localSettings { get; set; }
        /// <summary>
        /// The same settings as localSettings.
        /// </summary>
        public localSettings _localSettings { get { return localSettings; } set { localSettings = value; } }

        public ObservableCollection<parameters> _textParameters = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _documentSettings = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _fontParameters = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _connectionStringsParameters = new ObservableCollection<parameters>();
        public ObservableCollection<Folders> _listOfFolders { get; set; } = new ObservableCollection<Folders>();
        public ObservableCollection<specificFilesSelected> _listOfSpecificFilesSelected { get; set; } = new ObservableCollection<specificFilesSelected>();
        public List<xmlBySchemaCategory> _xmlPropertyChangeList = new List<xmlBySchemaCategory>();

        public MainPage()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mydb = SettingsDataAccess.open(AppDomain.CurrentDomain.BaseDirectory, _errorHandler);
            if (_mydb == null)
            {
                TBmessage.Text = "The settings database could not be opened.";
                return;
            }
            localSettings = _mydb.loadSettings();
            List<parameters> parameters = _mydb.loadParameters();
            _textParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == TextCategory));
            _documentSettings = new ObservableCollection<parameters>(parameters.Where(p => p.type == DocumentPropertiesCategory));
            _fontParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == FontsCategory));
            _connectionStringsParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == ConnectionStringsCategory));
            _listOfFolders = new ObservableCollection<Folders>(_mydb.loadFolders());
            _listOfSpecificFilesSelected = new ObservableCollection<specificFilesSelected>(_mydb.loadSelectedFiles());
            _xmlPropertyChangeList = _mydb.getXmlBySchemaCategory();
            DataContext = this;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_mydb != null)
            {
                _mydb.saveSettings();
            }
        }
    }
}

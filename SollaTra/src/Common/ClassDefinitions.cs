using System;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using LorsaNex;

namespace SollaTra.Common
{
    /// <summary>
    /// Holds one image's source, its name in the relationship document and its replacement name.
    /// </summary>
    public class DuplicateImageChecker
    {
        private String _source;
        private String _imageNameInRelDocument;
        private String _newImage;

        public String source
        {
            get { return _source; }
            set { _source = value; }
        }

        public String imageNameInRelDocument
        {
            get { return _imageNameInRelDocument; }
            set { _imageNameInRelDocument = value; }
        }

        public String newImage
        {
            get { return _newImage; }
            set { _newImage = value; }
        }
    }


    /// <summary>
    /// Holds a shared string, its index in the shared string table and a merge group id.
    /// </summary>
    public class ExcelsharedStringsHelper
    {
        public String sharedString;
        public int positionInStrings;
        public int mergeStringId;
    }

    /// <summary>
    /// A pending shared-string change for one cell. PositionTo is not set by the constructor and
    /// stays 0 until assigned.
    /// </summary>
    public class ExcelsharedStringsToBeInerted
    {
        public String sharedString;
        public int PositionFrom;
        public int PositionTo;
        public String newValue;
        public String cellReference;
        public String sheetNumber;

        public ExcelsharedStringsToBeInerted(String inputString, int inpositionFrom,
            String updateValue,
            String incellReference, String inSheetNumber)
        {
            sharedString = inputString;
            PositionFrom = inpositionFrom;
            newValue = updateValue;
            cellReference = incellReference;
            sheetNumber = inSheetNumber;
        }
    }

    public class templateHeader
    {
        public int columnNumber { get; set; }
        public String columnID { get; set; }
        public templateHeader()
        {
        }
    }

    /// <summary>
    /// Holds a binary payload both as string and byte array, with a uuid and count.
    /// </summary>
    public class xmlBinaryData
    {
        public String uuid;
        public String binaryData;
        public byte[] byteArray;
        public int count;

        public xmlBinaryData()
        {
        }
    }

    public class ImageRelationship
    {
        public String ImageFileNameInSource { set; get; }
        public String OfficeId { set; get; }
        public String ImageSource { set; get; }
        public String EntryName { set; get; }
    }

    /// <summary>
    /// Same as ImageRelationship plus ImageUniqueId.
    /// </summary>
    public class ImageRelatioshipXref
    {
        public String ImageFileNameInSource { set; get; }
        public String OfficeId { set; get; }
        public String ImageSource { set; get; }
        public String ImageUniqueId { set; get; }
        public String EntryName { set; get; }
    }

    /// <summary>
    ///     Basic ICommand implementation offering a CanExecute and Execute delegate.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        private readonly Func<bool> _canExecute;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RelayCommand" /> class.
        ///     The execute method can execute all the time.
        /// </summary>
        /// <param name="execute">An action to be called when the command is executed.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     The <paramref name="execute" /> is <c>null</c>.
        /// </exception>
        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RelayCommand" /> class.
        /// </summary>
        /// <param name="execute">An action to be called when the command is executed.</param>
        /// <param name="canExecute">A method deciding whether the command can be executed.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     The <paramref name="execute" /> is <c>null</c>.
        /// </exception>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        ///     Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        ///     Defines the method that determines whether the command can execute in it's current state.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command. If the command does not require data to be passed, this object may
        ///     be set to null.
        /// </param>
        /// <returns>
        ///     True if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // With no predicate supplied the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        ///     Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command. If the command does not require data to be passed, this object may
        ///     be set to null.
        /// </param>
        public void Execute(object parameter)
        {
            _execute();
        }

        /// <summary>
        ///     Raises the <see cref="CanExecuteChanged" /> event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null invocation.
            var handler = CanExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}

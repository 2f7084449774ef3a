/*
 * Holds the quick-update values of the Document Properties window, ten text fields, two optional
 * dates and two flags, for data binding. Every property setter goes through `set`, which stores
 * the value and then raises `PropertyChanged` with that property's name, so bound controls refresh
 * after each assignment.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SollaTra
{
    /// <summary>
    /// The quick-update fields of the Document Properties window.
    /// </summary>
    public class DocumentPropertiesQuickUpdate : INotifyPropertyChanged
    {
        private string _company, _author, _lastmodifiedby, _manager, _title, _tags, _categories, _status, _subject, _hyperlinkbase;
        /// <summary>
        /// Nullable so that "no date entered" stays distinct from any real date.
        /// </summary>
        private DateTime? _datecreated, _datemodified;
        private bool _setDateCreatedAsFileDate, _setDateModifiedAsFileDate;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Company { get { return _company; } set { set(ref _company, value); } }
        public string Author { get { return _author; } set { set(ref _author, value); } }
        public string Lastmodifiedby { get { return _lastmodifiedby; } set { set(ref _lastmodifiedby, value); } }
        public string Manager { get { return _manager; } set { set(ref _manager, value); } }
        public string Title { get { return _title; } set { set(ref _title, value); } }
        public string Tags { get { return _tags; } set { set(ref _tags, value); } }
        public string Categories { get { return _categories; } set { set(ref _categories, value); } }
        public string Status { get { return _status; } set { set(ref _status, value); } }
        public string Subject { get { return _subject; } set { set(ref _subject, value); } }
        public string Hyperlinkbase { get { return _hyperlinkbase; } set { set(ref _hyperlinkbase, value); } }
        public DateTime? Datecreated { get { return _datecreated; } set { set(ref _datecreated, value); } }
        public DateTime? Datemodified { get { return _datemodified; } set { set(ref _datemodified, value); } }
        public bool SetDateCreatedAsFileDate { get { return _setDateCreatedAsFileDate; } set { set(ref _setDateCreatedAsFileDate, value); } }
        public bool SetDateModifiedAsFileDate { get { return _setDateModifiedAsFileDate; } set { set(ref _setDateModifiedAsFileDate, value); } }

        /// <summary>
        /// `CallerMemberName` fills `name` with the calling property. For example, assigning
        /// `Author = "x"` stores "x" in `_author` and raises the event with "Author". There is no
        /// equality check, so assigning the same value again still raises the event.
        /// </summary>
        private void set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            // The `?.` means nothing happens when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

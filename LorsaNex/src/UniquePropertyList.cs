using System.Collections.Generic;
using System.ComponentModel;

namespace LorsaNex.Common
{
    /// <summary>
    /// One distinct value of a property across the selected files, with the files that hold it
    /// and the new value chosen for it.
    /// </summary>
    public class UniquePropertyList : INotifyPropertyChanged
    {
        private string _newValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public int id { get; set; }
        public string category { get; set; }
        public string displayLabel { get; set; }
        public int XmlSchemaId { get; set; }
        public string ContainerElement { get; set; }
        public string OldValue { get; set; }
        public string newValue
        {
            get { return _newValue; }
            set
            {
                _newValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("newValue"));
            }
        }
        public List<string> fileNames { get; set; } = new List<string>();
    }
}

/*
 * Holds the state of one processing task for a file: its task id, file name, completion flag, an
 * optional start time and a reader object.
 */
using System;

namespace LorsaNex
{
    public class FileProcessStatus
    {
        private int _taskid;
        public int taskid { get { return _taskid; } set { _taskid = value; } }
        private string _filename;
        public string filename { get { return _filename; } set { _filename = value; } }
        private bool _completed;
        public bool completed { get { return _completed; } set { _completed = value; } }
        private DateTime? _datetimestarted;
        public DateTime? datetiemestarted { get { return _datetimestarted; } set { _datetimestarted = value; } }
        /// <summary>
        /// Typed as object, so callers must cast it back to whatever reader they stored.
        /// </summary>
        private object _excelThreadReader;
        public object excelThreadReader { get { return _excelThreadReader; } set { _excelThreadReader = value; } }
    }
}

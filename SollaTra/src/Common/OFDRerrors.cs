using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SollaTra.Common
{
    /// <summary>
    /// The program's error sink: every message is kept in errorlist, which ErrorWindow shows, and
    /// written to the trace.
    /// </summary>
    public static class OFDRerrors
    {
        public static List<string> errorlist = new List<string>();
        public static List<string> fileReadingErrorList = new List<string>();
        public static int errorCount = 0;
        private static readonly object _lock = new object();

        public static void clear_errors()
        {
            lock (_lock)
            {
                errorlist.Clear();
                fileReadingErrorList.Clear();
                errorCount = 0;
            }
        }

        /// <summary>
        /// Matches LorsaNex.errorHandler, so it is handed to the settings database as its logger.
        /// </summary>
        public static void error_handler(string errormessage, Exception thisException = null, StackTrace thisStackTrace = null)
        {
            error_handler_long(errormessage, thisException, thisStackTrace);
        }

        /// <summary>
        /// Logs like error_handler and returns the message as logged.
        /// </summary>
        public static string error_handler_long(string errormessage, Exception thisException, StackTrace thisStackTrace = null)
        {
            string message = thisException == null ? errormessage : string.Format("{0} ({1})", errormessage, thisException.Message);
            lock (_lock)
            {
                errorlist.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, message));
            }
            Trace.WriteLine(message);
            if (thisStackTrace != null)
            {
                Trace.WriteLine(thisStackTrace.ToString());
            }
            return message;
        }
    }
}

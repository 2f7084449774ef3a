/*
 * Holds four string values for one workbook entry; it has no behavior.
 */
using System;
namespace SollaTra.Common {
    public class ExcelTable {
        public String entryName { get; set; }
        public String xml { get; set; }
        public String rId { get; set; }
        public String sheetNumber { get; set; }
    }
}

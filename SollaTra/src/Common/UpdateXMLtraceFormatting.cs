/*
 * Defines a format entry whose value can be read as a fixed six- or eight-character slice, and a
 * holder of start/end position pairs for each kind of formatting plus lists of formats to add and
 * remove. The holder starts with every position at -1, empty lists and keys, and counter 0.
 */
using DocumentFormat.OpenXml;
using System;
using System.Collections.Generic;

namespace SollaTra.Common
{
    /// <summary>
    /// Must stay serializable, because UpdateXMLtraceFormatting holds lists of it and is itself
    /// marked serializable.
    /// </summary>
    [Serializable()]
    public class Format
    {
        public string format { get; set; }
        public string formatValue { get; set; }
        /// <summary>
        /// Needs formatValue non-null and at least 9 characters to slice; for example "#FF112233"
        /// gives "112233" (from index 3), while shorter values give "000000".
        /// </summary>
        public string formatValue6chars { get
            {
                if (formatValue.Length > 8)
                {
                    return formatValue.Substring(3, 6);
                }
                else return "000000";
            }
        }
        /// <summary>
        /// Same length rule: "#FF112233" gives "FF112233" (from index 1), while shorter values give
        /// "FF000000".
        /// </summary>
        public string formatValue8chars
        {
            get
            {
                if (formatValue.Length > 8)
                {
                    return formatValue.Substring(1, 8);
                }
                else return "FF000000";
            }
        }

      
    }
    [Serializable()]
    public class UpdateXMLtraceFormatting
    {
        public int italicsStart { get; set; }
        public int italicsEnd { get; set; }
        public int boldStart { get; set; }
        public int boldEnd { get; set; }
        public int strikeStart { get; set; }
        public int strikeEnd { get; set; }
        public int underlineStart { get; set; }
        public int underlineEnd { get; set; }
        public List<Format> AddFormat { get; set; }
        public List<Format> RemoveFormat { get; set; }
        public string keyadd { get; set; }
        public string keyremove { get; set; }
        public int counter { get; set; }
        public int fontColorStart { get; set; }
        public int fontColorEnd { get; set; }
        public int HighlightColorStart { get; set; }
        public int HighlightColorEnd { get; set; }
        public int VerticalAlignSubscriptStart { get; set; }
        public int VerticalAlignSubscriptEnd { get; set; }
        /// <summary>
        /// Every start/end pair begins at -1 and both format lists begin empty, so callers can add
        /// to them without creating them first.
        /// </summary>
        public UpdateXMLtraceFormatting()
        {
            this.italicsStart = -1;
            this.italicsEnd = -1;
            this.boldStart = -1;
            this.boldEnd = -1;
            this.underlineStart = -1;
            this.underlineEnd = -1;
            this.strikeStart = -1;
            this.strikeEnd = -1;
            this.fontColorStart = -1;
            this.fontColorEnd = -1;
            this.HighlightColorEnd = -1;
            this.HighlightColorStart = -1;
            this.VerticalAlignSubscriptStart = -1;
            this.VerticalAlignSubscriptEnd = -1;
            this.AddFormat = new List<Format>();
            this.RemoveFormat = new List<Format>();
            keyadd = "";
            keyremove = "";
            counter = 0;

        }
       
    }
}

/*
 * Mutable record of character formatting flags, style, color and highlight ids, font markup and
 * numeric ids, whose two constructors set different defaults.
 */
using DocumentFormat.OpenXml;
using System;
using System.Xml.Linq;

namespace SollaTra.Common
{
    public class TextFormatting
    {
        public Boolean Underlined { get; set; }
        public Boolean Bold { get; set; }
        public Boolean Strike { get; set; }
        public Boolean VerticalAlign { get; set; }
        public Boolean Italics { get; set; }
        public String StyleId { get; set; }
        public String colorId { get; set; }
        public String highlightId { get; set; }
        public int id { get; set; }
        public int excelXfId { get; set;}
        public bool hyperlink { get; set; }
        public string fontXml { get; set; }
        public XElement fontXelement { get; set; }

        public string name { get; set; }
        /// <summary>
        /// Sets every flag false, every string empty, id to 0 and excelXfId to -1, so no string
        /// member starts null.
        /// </summary>
        public TextFormatting()
        {
            Underlined = false;
            Bold = false;
            Strike = false;
            Italics = false;
            hyperlink = false;
            VerticalAlign = false; 
            fontXml = "";
            id = 0;
            excelXfId = -1;
            name = "";
            fontXelement = null;
            StyleId = "";
            colorId = "";
            highlightId = "";
        }

        /// <summary>
        /// Sets only the flags, id, name and excelXfId; StyleId, colorId, highlightId and fontXml
        /// stay null here, unlike the parameterless constructor.
        /// </summary>
        public TextFormatting(int inId)
        {
            Underlined = false;
            Bold = false;
            Strike = false;
            Italics = false;
            hyperlink = false;
            id = inId;
            name = "";
            excelXfId = -1;

        }

    }
}

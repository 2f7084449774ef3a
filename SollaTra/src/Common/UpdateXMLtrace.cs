using System.Collections.Generic;

namespace SollaTra.Common
{
    /// <summary>
    /// One text run of a paragraph in the flattened paragraph text: its text, where it starts
    /// and ends (inclusive), its formatting and the format changes to apply to it.
    /// </summary>
    public class UpdateXMLtrace
    {
        public int StartingPoint { get; set; }
        public int EndingPoint { get; set; }
        public bool LineBreakPosition { get; set; }
        public bool preserveSpace { get; set; }
        public bool noBreakHyphen { get; set; }
        public string value { get; set; }
        public TextFormatting textFormat { get; set; }
        public List<UpdateXMLtraceFormatting> formatToUpdate { get; set; } = new List<UpdateXMLtraceFormatting>();
    }
}

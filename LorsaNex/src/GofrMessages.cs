namespace LorsaNex.Common
{
    /// <summary>
    /// A hyperlink relationship seen while a document was processed: its id, the document and
    /// the original target.
    /// </summary>
    public class GofrMessages
    {
        public string Id { get; set; }
        public string fileName { get; set; }
        public string target { get; set; }
    }
}

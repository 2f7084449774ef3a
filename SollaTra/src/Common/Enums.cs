namespace SollaTra.Common
{
    /// <summary>
    /// How an old binary document was converted before processing.
    /// </summary>
    public enum OldDocumentConversionMethod
    {
        none,
        interop,
        compatibilityPack
    }

    public class globalOfficeApp
    {
        /// <summary>
        /// The xmlBySchemaCategory ids of the file's own dates, which set the output file's
        /// created and modified times.
        /// </summary>
        public enum DocumentPropertyFile
        {
            CreateDate = 6,
            ModifiedDate = 7
        }
    }
}

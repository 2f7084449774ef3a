using System.Collections.Generic;
using System.IO;

namespace SollaTra.Common
{
    /// <summary>
    /// One distinct image of the selected files and what is to be done with it.
    /// </summary>
    public class ImageClass
    {
        public string ImageUniqueId { get; set; }
        // One entry per place the image is used: the document, the package entry
        // ("word/media/image1.png") and the relationship target ("media/image1.png").
        public List<string> ImageSource { get; set; } = new List<string>();
        public List<string> ImageFileNameInSource { get; set; } = new List<string>();
        public List<string> contentTypeTarget { get; set; } = new List<string>();
        public bool changed { get; set; }
        public bool changedText { get; set; }
        public bool RemoveImage { get; set; }
        public bool removeCrop { get; set; }
        public string Extension { get; set; }
        public string newImageExtension { get; set; }
        public MemoryStream newImageMemoryStream { get; set; }
        public string NewImageFileName { get; set; }
        /// <summary>
        /// "A" keeps the size, "W" the width, "H" the height, "R" takes the real size of the new
        /// image from its pixels and resolution.
        /// </summary>
        public string ImageConvertionOption { get; set; } = "A";
        public int ScalePercentage { get; set; }
        public int NewImagePixelWidth { get; set; }
        public int NewImagePixelHeight { get; set; }
        public float NewImageDpiX { get; set; }
        public float NewImageDpiY { get; set; }
        public string replaceWithText { get; set; }
        public string TargetFont { get; set; }
        public string TargetFontSize { get; set; }
    }
}

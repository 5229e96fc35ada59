/*
 * Its static constructor builds a table that maps a lower-case extension to a description, a
 * category and an image index. It also adds one blank 16×16 icon per category, keyed by the
 * category name. Add parses "extension:description" pairs into that table. GetDescription falls
 * back to an "Other" entry for an extension that is not listed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FileRecovery.Helper
{
    /// <summary>
    /// The known file extensions with their description and category, and the small icons of the
    /// result list, one for each category.
    /// </summary>
    public static class ExtensionsHelper
    {
        public class ExtensionDescription
        {
            public string Description { get; set; }
            public string Category { get; set; }
            public int ImageIndex { get; set; }
        }

        /// <summary>
        /// "Other" comes first so that its icon gets index 0, the index GetDescription's fallback
        /// uses.
        /// </summary>
        private static readonly string[] Categories = { "Other", "Images", "Documents", "Audio", "Video", "Archives" };

        public static readonly Dictionary<string, ExtensionDescription> Extensions = new Dictionary<string, ExtensionDescription>();

        /// <summary>
        /// 32-bit color depth keeps the alpha channel of icons drawn into these bitmaps.
        /// </summary>
        public static ImageList images = new ImageList() { ColorDepth = ColorDepth.Depth32Bit };

        static ExtensionsHelper()
        {
            foreach (string category in Categories)
            {
                // The icons must exist before Add runs, because Add looks up each category's index
                // by this key.
                images.Images.Add(category, new Bitmap(16, 16));
            }
            Add("Images", "jpg:JPEG Image", "jpeg:JPEG Image", "png:PNG Image", "gif:GIF Image", "bmp:Bitmap Image",
                "tif:TIFF Image", "tiff:TIFF Image", "ico:Icon", "psd:Photoshop Image");
            Add("Documents", "txt:Text Document", "pdf:PDF Document", "doc:Word Document", "docx:Word Document",
                "xls:Excel Spreadsheet", "xlsx:Excel Spreadsheet", "ppt:PowerPoint Presentation",
                "pptx:PowerPoint Presentation", "rtf:Rich Text Document", "odt:OpenDocument Text",
                "csv:CSV Document", "htm:HTML Document", "html:HTML Document", "xml:XML Document");
            Add("Audio", "mp3:MP3 Audio", "wav:WAVE Audio", "wma:Windows Media Audio", "ogg:Ogg Audio",
                "flac:FLAC Audio", "mid:MIDI Audio");
            Add("Video", "avi:AVI Video", "mp4:MPEG-4 Video", "mov:QuickTime Video", "wmv:Windows Media Video",
                "mkv:Matroska Video", "mpg:MPEG Video", "flv:Flash Video");
            Add("Archives", "zip:ZIP Archive", "rar:RAR Archive", "7z:7-Zip Archive", "gz:GZip Archive",
                "tar:Tar Archive", "cab:Cabinet Archive");
        }

        private static void Add(string category, params string[] extensions)
        {
            foreach (string extension in extensions)
            {
                // Each entry must hold exactly one colon. parts[0] is the extension and parts[1]
                // is its description.
                string[] parts = extension.Split(':');
                // The indexer is used instead of Dictionary.Add, so a repeated extension replaces
                // the earlier entry rather than throwing.
                Extensions[parts[0]] = new ExtensionDescription()
                {
                    Description = parts[1],
                    Category = category,
                    ImageIndex = images.Images.IndexOfKey(category)
                };
            }
        }

        /// <summary>
        /// The description of an extension (lower case, no dot); one it does not know is an "Other"
        /// file.
        /// </summary>
        public static ExtensionDescription GetDescription(string extension)
        {
            ExtensionDescription description;
            if (Extensions.TryGetValue(extension, out description))
            {
                return description;
            }
            // The fallback entry is built fresh each time and never stored. "xyz" gives "XYZ
            // File", and an empty extension gives " File", which Trim turns into "File".
            return new ExtensionDescription() { Description = (extension.ToUpper() + " File").Trim(), Category = "Other", ImageIndex = 0 };
        }
    }
}

using OpenMcdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SollaTra.Common
{
    /// <summary>
    /// Tells whether an Office document needs a password to open.
    /// </summary>
    public static class MsOfficeHelper
    {
        private static readonly byte[] compoundFileSignature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// True for an encrypted package (an Office document saved with a password is a compound
        /// file with EncryptionInfo and EncryptedPackage instead of a zip), an encrypted .doc
        /// (fEncrypted in the FIB), an .xls with a FILEPASS record and an encrypted .ppt. Every
        /// other file, text included, is not protected.
        /// </summary>
        public static bool IsPasswordProtected(string path)
        {
            byte[] head = new byte[compoundFileSignature.Length];
            using (FileStream fs = File.OpenRead(GofrIo.localPath(path)))
            {
                if (fs.Read(head, 0, head.Length) < head.Length || !head.SequenceEqual(compoundFileSignature)) return false;
            }
            using (RootStorage root = RootStorage.OpenRead(GofrIo.localPath(path)))
            {
                List<string> names = root.EnumerateEntries().Select(e => e.Name).ToList();
                if (names.Contains("EncryptedPackage") && names.Contains("EncryptionInfo")) return true;
                if (names.Contains("EncryptedSummary")) return true;
                if (names.Contains("WordDocument"))
                {
                    byte[] fib = readStart(root, "WordDocument", 12);
                    // FibBase flags at offset 0x0A; bit 0x0100 is fEncrypted.
                    return fib.Length >= 12 && (BitConverter.ToUInt16(fib, 0x0A) & 0x0100) != 0;
                }
                string workbook = names.Contains("Workbook") ? "Workbook" : names.Contains("Book") ? "Book" : null;
                if (workbook != null)
                {
                    return hasFilePassRecord(readStart(root, workbook, 64 * 1024));
                }
            }
            return false;
        }

        private static byte[] readStart(RootStorage root, string streamName, int length)
        {
            using (CfbStream stream = root.OpenStream(streamName))
            {
                byte[] buffer = new byte[Math.Min(length, (int)stream.Length)];
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = stream.Read(buffer, read, buffer.Length - read);
                    if (n == 0) break;
                    read += n;
                }
                return buffer;
            }
        }

        /// <summary>
        /// Walks the BIFF records of the workbook globals up to their EOF record.
        /// </summary>
        private static bool hasFilePassRecord(byte[] biff)
        {
            const int FILEPASS = 0x002F, EOF = 0x000A;
            int position = 0;
            while (position + 4 <= biff.Length)
            {
                int type = BitConverter.ToUInt16(biff, position);
                int length = BitConverter.ToUInt16(biff, position + 2);
                if (type == FILEPASS) return true;
                if (type == EOF) return false;
                position += 4 + length;
            }
            return false;
        }
    }
}

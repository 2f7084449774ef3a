// Stand-in for Microsoft Office, which no registry serves: the Office object model (Word, Excel,
// PowerPoint, Visio, VBA) with only the members SollaTra calls. Opening and saving hands the file to
// LibreOffice run headless (soffice --convert-to), which does the same conversions; what it cannot
// do (Visio packages, VBA modules, charts as images) is a plain stand-in that lets the code run.
using Microsoft.Office.Core;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Microsoft.Office.Interop
{
    internal static class LibreOffice
    {
        /// <summary>
        /// The PDF export filter of a LibreOffice module that draws a WordArt watermark on every
        /// page; null (the plain export) without one.
        /// </summary>
        public static string PdfExport(string filterName, Shape watermark)
        {
            if (watermark == null) return null;
            return string.Format(CultureInfo.InvariantCulture,
                "pdf:{0}:{{\"Watermark\":{{\"type\":\"string\",\"value\":\"{1}\"}},\"WatermarkFontName\":{{\"type\":\"string\",\"value\":\"{2}\"}},\"WatermarkFontHeight\":{{\"type\":\"long\",\"value\":\"{3}\"}},\"WatermarkRotateAngle\":{{\"type\":\"long\",\"value\":\"{4}\"}}}}",
                filterName, watermark.Text.Replace("\\", "\\\\").Replace("\"", "\\\""), watermark.FontName, (int)watermark.FontSize, (int)(((360 - watermark.Rotation) % 360) * 10));
        }

        /// <summary>
        /// Converts from into to; the format is to's extension unless a LibreOffice filter is
        /// given ("pdf:writer_pdf_Export:{...}"). inFilter names the import filter.
        /// </summary>
        public static void Convert(string from, string to, string filter = null, string inFilter = null)
        {
            string outDir = Path.Combine(Path.GetTempPath(), "sollatra-libreoffice", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(outDir);
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("soffice") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                start.ArgumentList.Add("--headless");
                start.ArgumentList.Add("--norestore");
                start.ArgumentList.Add("-env:UserInstallation=file://" + Path.Combine(Path.GetTempPath(), "sollatra-libreoffice", "profile"));
                if (inFilter != null) start.ArgumentList.Add("--infilter=" + inFilter);
                start.ArgumentList.Add("--convert-to");
                start.ArgumentList.Add(filter ?? Path.GetExtension(to).TrimStart('.'));
                start.ArgumentList.Add("--outdir");
                start.ArgumentList.Add(outDir);
                start.ArgumentList.Add(from);
                Process process;
                try
                {
                    process = Process.Start(start);
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    throw new InvalidOperationException("Office is not available: LibreOffice (soffice) is not installed.", e);
                }
                using (process)
                {
                    string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                    if (!process.WaitForExit(180000))
                    {
                        process.Kill(true);
                        throw new TimeoutException("LibreOffice did not finish converting " + from);
                    }
                    string[] results = Directory.GetFiles(outDir);
                    if (results.Length == 0)
                    {
                        throw new InvalidOperationException(string.Format("LibreOffice could not convert {0}: {1}", from, output.Trim()));
                    }
                    File.Copy(results[0], to, true);
                }
            }
            finally
            {
                try { Directory.Delete(outDir, true); } catch (IOException) { }
            }
        }
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }

    public enum MsoPresetTextEffect { msoTextEffect1 = 0 }

    /// <summary>
    /// The shapes of a Word header, an Excel sheet or a PowerPoint slide master; only the WordArt
    /// added last is kept.
    /// </summary>
    public class Shapes
    {
        internal Shape Added { get; private set; }

        public Shape AddTextEffect(MsoPresetTextEffect PresetTextEffect, string Text, string FontName, float FontSize, MsoTriState FontBold, MsoTriState FontItalic, float Left, float Top)
        {
            Added = new Shape() { Text = Text, FontName = FontName, FontSize = FontSize };
            return Added;
        }
    }

    public class Shape
    {
        internal string Text;
        internal string FontName;
        internal float FontSize;

        public float Rotation { get; set; }
    }
}

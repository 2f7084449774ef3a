/*
 * Builds a WPF text decoration collection for a multi-binding from two bound values: the first
 * adds an underline, the second adds a strikethrough, and both may apply together.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

namespace SollaTra.Common
{
    public class textDecorationConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            bool custOrReplace = false;
            bool strikethroughStatus = false;
            bool isNBSP = false;

            // The underline is black only for "Y". For "True" it still appears but in white, so
            // value[0] "True" gives a white underline.
            if (value[0].ToString() == "Y") isNBSP = true;

            if (value[0].ToString() == "Y" || value[0].ToString() == "True") custOrReplace = true;
            if (value[1].ToString() == "Y" || value[1].ToString() == "True") strikethroughStatus = true;
            TextDecorationCollection textDecorations = new TextDecorationCollection();
            try
            {
                if (custOrReplace)
                {
                    TextDecoration myUnderline = new TextDecoration();
                    myUnderline.Pen = new Pen(isNBSP ? Brushes.Black : Brushes.White, 1);
                    // FontRecommended makes the pen width of 1 a multiple of the font's own
                    // recommended underline thickness.
                    myUnderline.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                    textDecorations.Add(myUnderline);
                }

                if (strikethroughStatus)
                {
                    textDecorations.Add(TextDecorations.Strikethrough);
                }
            }
            catch (Exception)
            {
                // If anything throws, the caller still gets whatever decorations were added before
                // the failure.
                Console.WriteLine("Errir in text decoration converter");
            }
            return textDecorations;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            
            // No source values are rebuilt from a decoration collection.
            object[] b = null;
            return b;
        }

    }
}

/*
 * Resizes pictures found in spreadsheet or drawing XML to match a replacement image, and supplies
 * the LINQ to XML attribute helpers that this resizing and the Visio handling rely on.
 * parseInlineImage reads cx/cy extents and rewrites them through calculateImageDimension; for
 * anchored Excel drawings it then moves the "to" anchor so the cell span fits the new size.
 * parseForReplacedImage instead rewrites the width and height entries of a shape's style string.
 * Both take their rules from the ImageClass: a conversion option ("W", "H", "R" or "A"), the new
 * image's pixel size and DPI, and a ScalePercentage. Both return the element serialized as a
 * string. The Visio helpers find Cell elements by their N attribute and read or write the V
 * attribute that follows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SollaTra.Common
{
    public partial class ExcelReader
    {

        /// <summary>
        /// Edits pict in place and returns its serialized text, so the caller's element also
        /// carries the new sizes. The first region rescales every cx/cy pair. The second runs only
        /// for Excel anchors and moves the end anchor by the same rule. irxf, imageid and entryName
        /// are not read here.
        /// </summary>
        private string parseInlineImage(System.Xml.Linq.XElement pict, ImageRelatioshipXref irxf, ImageClass ic, string imageid, string entryName)
        {
            // Holds "from" or "to", whichever anchor element was met last in document order; the
            // anchor-writing loop uses it to decide which coordinates to overwrite.
            string excelattributename = "";
            bool calculatedImageStyleSizes = false;
            // Start anchor (col, row and their offsets) as read from the "from" block; -1 marks a
            // value that was missing or did not parse.
            int imageColumn = 0;
            int imageRow = 0;
            decimal imageColOffset = default(decimal);
            decimal imageRowOffset = default(decimal);
            // End anchor as read from the "to" block, with the same -1 convention.
            int mipColumn = 0;
            int mipRow = 0;
            // End anchor computed for the new size; only these values are written back into the
            // "to" block.
            int newMipColumn = 0;
            int newMipRow = 0;
            decimal newMipColOffset = default(decimal);
            decimal newMipRowOffset = default(decimal);
            decimal mipColOffset = default(decimal);
            decimal mipRowOffset = default(decimal);
            // cx/cy end up holding the recalculated extent. newcx/newcy keep the extent exactly as
            // read and feed the average cell size used in the anchor arithmetic.
            long cx = 0;
            decimal newcx = 0;
            long cy = 0;
            decimal newcy = 0;
            // Values from any x/y attributes. newdimX/newdimY are later overwritten with the
            // average column width and row height of the original span.
            long dimX = 0;
            decimal newdimX = 0;
            long dimY = 0;
            decimal newdimY = 0;
            bool bypassImageProcessing = false;

            // Anchor repositioning applies only to Excel input whose serialized element mentions
            // "Anchor", and only when the option is not "A". With "A", the extents may still
            // change through the scale step below, but the anchors stay as they were.
            if (_isThisExcel && pict.ToString().Contains("Anchor") && ic.ImageConvertionOption != "A") bypassImageProcessing = true;


            #region calculate the Excel New Image Size

            if (bypassImageProcessing)
            {
                // Each coordinate is the first element of that name found after the "from" or "to"
                // element; getValueFromDescendantsWithinParentElement returns an empty string when
                // there is none, which fails TryParse and yields -1.
                var iC = getValueFromDescendantsWithinParentElement(pict, "from", "col");
                if (!int.TryParse(iC.ToString(), out imageColumn))
                {
                    imageColumn = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "from", "row");
                if (!int.TryParse(iC.ToString(), out imageRow))
                {
                    imageRow = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "from", "colOff");
                if (!decimal.TryParse(iC.ToString(), out imageColOffset))
                {
                    imageColOffset = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "from", "rowOff");
                if (!decimal.TryParse(iC.ToString(), out imageRowOffset))
                {
                    imageRowOffset = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "to", "col");
                if (!int.TryParse(iC.ToString(), out mipColumn))
                {
                    mipColumn = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "to", "row");
                if (!int.TryParse(iC.ToString(), out mipRow))
                {
                    mipRow = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "to", "colOff");
                if (!decimal.TryParse(iC.ToString(), out mipColOffset))
                {
                    mipColOffset = -1;
                }
                iC = getValueFromDescendantsWithinParentElement(pict, "to", "rowOff");
                if (!decimal.TryParse(iC.ToString(), out mipRowOffset))
                {
                    mipRowOffset = -1;
                }
            }

            // Walks every descendant. cx and cy are declared at method level, so a cy read in an
            // earlier element can combine with a cx read in a later one.
            foreach (XElement el in pict.Descendants())
            {
                if (el.Name == null) continue;
                foreach (XAttribute attr in el.Attributes())
                {
                    // cx is matched by local name, while cy, x and y are compared as XNames with
                    // no namespace, so only un-prefixed attributes of those three names match.
                    if (attr.Name.LocalName == "cx" || attr.Name == "cy" || attr.Name == "x" || attr.Name == "y")
                    {
                        long attrValue = 0;
                        // A value that does not parse leaves attrValue at 0; a zero cx or cy
                        // prevents the recalculation below.
                        bool ok = long.TryParse(attr.Value, out attrValue);
                        switch (attr.Name.LocalName)
                        {
                            case "cx":
                                cx = attrValue;
                                newcx = (decimal)cx;
                                // Recalculation waits until both extents are non-zero, so it runs
                                // on whichever of cx or cy arrives second.
                                if (cx != 0 && cy != 0)
                                {
                                    // cx is computed first and the new cx feeds cy. For "W", cx
                                    // stays as it is and cy becomes cx × pixelHeight / pixelWidth.
                                    // For example, cx 1000000 with an 800×400 image gives cy
                                    // 500000. For "H", cx becomes cy × width / height and cy
                                    // stays. For "R", both come from pixels / DPI × 914400.
                                    cx = calculateImageDimension(cx, cy, "w", ic, 914400);
                                    cy = calculateImageDimension(cy, cx, "h", ic, 914400);
                                    calculatedImageStyleSizes = true;
                                }
                                break;

                            case "cy":
                                cy = attrValue;
                                newcy = (decimal)cy;
                                if (cx != 0 && cy != 0)
                                {
                                    cx = calculateImageDimension(cx, cy, "w", ic, 914400);
                                    cy = calculateImageDimension(cy, cx, "h", ic, 914400);
                                    calculatedImageStyleSizes = true;
                                }
                                break;
                            case "x":
                                newdimX = (decimal)attrValue;
                                dimX = attrValue;
                                break;
                            case "y":
                                newdimY = (decimal)attrValue;
                                dimY = attrValue;
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Applied once per element whose attributes produced a recalculated pair, then the
                // flag is cleared.
                if (calculatedImageStyleSizes)
                {
                    //apply the scaleperccentage value
                    if (ic.ScalePercentage != 0)
                    {
                        // cx / 100 is integer division on a long, so the step is truncated. For
                        // example, cx 1005 at +10 % gives 1005 + 10 × 10 = 1105, not 1105.5. The
                        // result never drops below 1.
                        cx = (long)Math.Max(1, (decimal)cx + ((decimal)(cx / 100) * ic.ScalePercentage));
                        cy = (long)Math.Max(1, (decimal)cy + ((decimal)(cy / 100) * ic.ScalePercentage));
                    }

                    //update the values
                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "cx" || attr.Name == "cy" || attr.Name == "x" || attr.Name == "y")
                        {
                            switch (attr.Name.LocalName)
                            {
                                case "cx":
                                    if (cx != 0) attr.Value = cx.ToString(); else attr.Value = attr.Value;
                                    break;

                                case "cy":
                                    if (cy != 0) attr.Value = cy.ToString(); else attr.Value = attr.Value;
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    // Cleared so a later element is rewritten only if it supplies its own extent.
                    calculatedImageStyleSizes = false;
                }

            }
            #endregion

            #region number 2

            // Moves the end anchor so the image keeps the new extent while the start cell stays
            // fixed.
            if (bypassImageProcessing)
            {

                // A missing coordinate (-1) skips the arithmetic.
                if (imageColumn > -1 && imageRow > -1 && imageColOffset > -1 && imageRowOffset > -1 && mipColumn > -1 && mipRow > -1 && mipColOffset > -1 && mipRowOffset > -1)
                {
                    try
                    {
                        if (mipColumn != imageColumn)
                        {
                            // Recovers the average column width of the original span. The image
                            // width equals n columns minus the start offset plus the end offset,
                            // so one column is (cx + startOff − endOff) / n. For example, cx
                            // 3000000 from column 1 offset 100000 to column 4 offset 200000 gives
                            // 2900000 / 3 ≈ 966667.
                            newdimX = ((newcx + imageColOffset) - mipColOffset) / (mipColumn - imageColumn);
                        }
                        else
                        {
                            // A one-column image normally gives cx + startOff − endOff = 0, which
                            // the next lines replace with the image size itself.
                            newdimX = (newcx + imageColOffset) - mipColOffset;
                        }
                        if (mipRow != imageRow)
                        {
                            newdimY = ((newcy + imageRowOffset) - mipRowOffset) / (mipRow - imageRow);
                        }
                        else
                        {
                            newdimY = (newcy + imageRowOffset) - mipRowOffset;
                        }

                        // A zero or negative cell size would make the span arithmetic meaningless,
                        // so the original extent is used as the cell size instead.
                        if (newdimX <= 0) newdimX = newcx;
                        if (newdimY <= 0) newdimY = newcy;

                        // "W" recomputes only rows, "H" only columns, and "R" both; each branch
                        // mirrors the others with x and y swapped.
                        switch (ic.ImageConvertionOption)
                        {
                            case "W":
                                if (newdimY != 0)
                                {
                                    // The new span in rows is the new height divided by the
                                    // average row size, rounded. The remainder becomes the offset
                                    // into the final row. If that remainder is negative, the image
                                    // ends one row earlier.
                                    newMipRow = (int)Math.Round(cy / newdimY);
                                    newMipRowOffset = cy - (newdimY - imageRowOffset) - ((newMipRow - 1) * newdimY); //(y2-(newdimy-y1))
                                    // For example, with a row height of 200000, a start offset of
                                    // 0 and cy 340000, Math.Round(1.7) = 2 gives 340000 − 200000 −
                                    // 200000 = −60000. The retry with n − 2 gives 140000 and n =
                                    // 1, so the image ends 140000 into the next row.
                                    if (newMipRowOffset < 0)
                                    {
                                        newMipRowOffset = cy - (newdimY - imageRowOffset) - ((newMipRow - 2) * newdimY);
                                        newMipRow--;
                                    }

                                    // Turns the relative span into an absolute row; Math.Max keeps
                                    // the end from falling above the start row.
                                    newMipRow = Math.Max(newMipRow + imageRow, imageRow);
                                }
                                else
                                {
                                    // Without a usable row size, the end stays in the start row
                                    // and the whole height becomes the offset.
                                    newMipRow = imageRow;
                                    newMipRowOffset = cy;
                                }
                                // Width-driven conversion leaves the column end exactly as it was.
                                newMipColumn = mipColumn;
                                newMipColOffset = mipColOffset;
                                break;
                            case "H":
                                if (newdimX != 0)
                                {
                                    // Math.Round on a decimal uses banker's rounding, so a span of
                                    // exactly 2.5 columns rounds to 2 and 3.5 to 4.
                                    newMipColumn = (int)Math.Round(cx / newdimX);
                                    newMipColOffset = cx - (newdimX - imageColOffset) - ((newMipColumn - 1) * newdimX);
                                    if (newMipColOffset < 0)
                                    {
                                        newMipColOffset = cx - (newdimX - imageColOffset) - ((newMipColumn - 2) * newdimX);
                                        newMipColumn--;
                                    }
                                    newMipColumn = Math.Max(newMipColumn + imageColumn, imageColumn);
                                }
                                else
                                {
                                    newMipColumn = imageColumn;
                                    newMipColOffset = cx;
                                }
                                // Height-driven conversion leaves the row end exactly as it was.
                                newMipRow = mipRow;
                                newMipRowOffset = mipRowOffset;
                                break;
                            // Resolution-driven conversion changes both dimensions, so both ends
                            // are recomputed with the same rules as "W" and "H".
                            case "R":
                                if (newdimY != 0)
                                {
                                    newMipRow = (int)Math.Round(cy / newdimY);
                                    newMipRowOffset = cy - (newdimY - imageRowOffset) - ((newMipRow - 1) * newdimY); //(y2-(newdimy-y1))
                                    if (newMipRowOffset < 0)
                                    {
                                        newMipRowOffset = cy - (newdimY - imageRowOffset) - ((newMipRow - 2) * newdimY);
                                        newMipRow--;
                                    }
                                    newMipRow = Math.Max(newMipRow + imageRow, imageRow);
                                }
                                else
                                {
                                    newMipRow = imageRow;
                                    newMipRowOffset = cy;
                                }
                                if (newdimX != 0)
                                {
                                    newMipColumn = (int)Math.Round(cx / newdimX);
                                    newMipColOffset = cx - (newdimX - imageColOffset) - ((newMipColumn - 1) * newdimX);
                                    if (newMipColOffset < 0)
                                    {
                                        newMipColOffset = cx - (newdimX - imageColOffset) - ((newMipColumn - 2) * newdimX);
                                        newMipColumn--;
                                    }
                                    newMipColumn = Math.Max(newMipColumn + imageColumn, imageColumn);
                                }
                                else
                                {
                                    newMipColumn = imageColumn;
                                    newMipColOffset = cx;
                                }
                                break;
                            default:
                                break;
                        }

                        // Keeps the end strictly after the start when both fall in the same cell.
                        // For example, start offset 50000 and a computed end offset of 30000 in
                        // the same column become 50000 + cx.
                        if (newMipColumn == imageColumn)
                        {
                            if (newMipColOffset <= imageColOffset) newMipColOffset = imageColOffset + cx;
                        }
                        if (newMipRow == imageRow)
                        {
                            if (newMipRowOffset <= imageRowOffset) newMipRowOffset = imageRowOffset + cy;
                        }

                        // Every col, colOff, row and rowOff met after a "to" element, in document
                        // order, is overwritten; offsets are truncated to whole numbers by the
                        // long cast.
                        foreach (var element in pict.Descendants())
                        {
                            if (element.Name == null) continue;
                            if (element.Name.LocalName == "from") excelattributename = "from";
                            if (element.Name.LocalName == "to") excelattributename = "to";
                            if (excelattributename == "to")
                            {
                                if (element.Name.LocalName == "col") element.Value = string.Format("{0}", newMipColumn);
                                if (element.Name.LocalName == "colOff") element.Value = string.Format("{0}", (long)newMipColOffset);
                                if (element.Name.LocalName == "row") element.Value = string.Format("{0}", newMipRow);
                                if (element.Name.LocalName == "rowOff") element.Value = string.Format("{0}", (long)newMipRowOffset);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        // The error is logged and the current serialization is returned; any cx/cy
                        // already rewritten in the first region stay in it.
                        string errmsg = OFDRerrors.error_handler_long(_inputFile.path + " " + "parseinlineimage", e, new System.Diagnostics.StackTrace(true));
                        return pict.ToString();
                    }
                }
                bypassImageProcessing = false;
            }

            #endregion

            // The serialized element, including every in-place change made above.
            string ImageStyleVarianceFromFile = pict.ToString();
            return ImageStyleVarianceFromFile;
        }
        /// <summary>
        /// Computes one extent from the other extent and the ImageClass; for "W" only the height
        /// changes, for "H" only the width, and for "R" each comes from pixels / DPI × units. Any
        /// exception, such as a division by zero or an overflow in Convert.ToInt64, returns the
        /// input unchanged. Scaling is left to the caller.
        /// </summary>
        private long calculateImageDimension(long inDimensionValue, long inDimensionOppositeValue, string inDimensionType, ImageClass ic, int units)
        {

            try
            {
                long outdimensionvalue = inDimensionValue;
                switch (ic.ImageConvertionOption)
                {
                    case "W":
                        if (inDimensionType == "h")
                        {
                            outdimensionvalue = System.Convert.ToInt64(Math.Round((decimal)((inDimensionOppositeValue * ic.NewImagePixelHeight) / ic.NewImagePixelWidth), 0));
                        }
                        break;
                    case "H":
                        if (inDimensionType == "w")
                        {
                            outdimensionvalue = System.Convert.ToInt64(Math.Round((decimal)((inDimensionOppositeValue * ic.NewImagePixelWidth) / ic.NewImagePixelHeight), 0));
                        }
                        break;

                    case "R":
                        // "R" ignores both inputs; each dimension depends only on the new image's
                        // pixel count and DPI.
                        if (inDimensionType == "h") outdimensionvalue = System.Convert.ToInt64(ic.NewImagePixelHeight / ic.NewImageDpiY * units);
                        if (inDimensionType == "w") outdimensionvalue = System.Convert.ToInt64(ic.NewImagePixelWidth / ic.NewImageDpiX * units);
                        break;
                    default:
                        break;
                }

                return outdimensionvalue;
            }
            catch (Exception e)
            {
                return inDimensionValue;
            }

        }

        /// <summary>
        /// Decimal counterpart of the two-extent calculation that also applies ScalePercentage
        /// itself. Unlike the long version, it keeps fractions and, in "R", casts to decimal before
        /// dividing.
        /// </summary>
        private decimal VisiocalculateImageDimension(decimal inDimensionValue, decimal inDimensionOppositeValue, string inDimensionType, ImageClass ic, int units)
        {
            try
            {
                decimal outdimensionvalue = inDimensionValue;
                switch (ic.ImageConvertionOption)
                {
                    case "W":
                        if (inDimensionType == "h")
                        {
                            outdimensionvalue = ((inDimensionOppositeValue * ic.NewImagePixelHeight) / ic.NewImagePixelWidth);
                        }
                        break;
                    case "H":
                        if (inDimensionType == "w")
                        {
                            outdimensionvalue = ((inDimensionOppositeValue * ic.NewImagePixelWidth) / ic.NewImagePixelHeight);
                        }
                        break;

                    case "R":
                        if (inDimensionType == "h") outdimensionvalue = ((decimal)ic.NewImagePixelHeight / (decimal)ic.NewImageDpiY * units);
                        if (inDimensionType == "w") outdimensionvalue = ((decimal)ic.NewImagePixelWidth / (decimal)ic.NewImageDpiX * units);
                        break;
                    default:
                        break;
                }

                //apply the scaleperccentage value
                if (ic.ScalePercentage != 0)
                {
                    // Here the division is decimal, so nothing is truncated. For example, 2.5 at
                    // −20 % gives 2.5 − 0.5 = 2.0.
                    outdimensionvalue = outdimensionvalue + ((outdimensionvalue / 100) * ic.ScalePercentage);
                    // A percentage of −100 or below would make the size zero or negative; it is
                    // clamped to 0.1 instead.
                    if (outdimensionvalue < 0) outdimensionvalue = (decimal)0.1;
                }

                return outdimensionvalue;
            }
            catch (Exception e)
            {
                // Any exception returns the original value, and the scale percentage is then not
                // applied.
                return inDimensionValue;
            }

        }


        /// <summary>
        /// Does not change pict. It rewrites the width and height entries of the first shape style
        /// it finds, working on the serialized text, and returns that text. It returns the
        /// unchanged serialization when nothing applies or a number cannot be read.
        /// </summary>
        private string parseForReplacedImage(System.Xml.Linq.XElement pict, ImageRelatioshipXref irxf, ImageClass ic, string imageid)
        {

            // With option "A" and no scaling there is nothing to change. With "A" plus a
            // percentage, the switch below does nothing and only the scale is applied.
            if (ic.ImageConvertionOption != "A" || ic.ScalePercentage != 0)
            {
                // Takes the shape element's own style if it is a shape, unless a descendant shape
                // has a non-empty style, which wins.
                string thisStyle = getAttributeValueFromDescendants(pict, "shape", "style");
                if (!string.IsNullOrEmpty(thisStyle))
                {
                    // styleArray keeps the original entries as search text for the Replace calls;
                    // newstyleArray receives the rewritten entries at the same indexes.
                    string[] styleArray = thisStyle.Split(';');
                    string[] newstyleArray = thisStyle.Split(';');
                    string strWidth = "";
                    string strHeight = "";
                    string strWidthType = "";
                    string strHeightType = "";
                    decimal decWidth = 0;
                    decimal decHeight = 0;
                    string StyleVarianceFromFile = pict.ToString();
                    bool thisIsDecimal = false;
                    int widthidx = -1;
                    int heightidx = -1;

                    for (int i = 0; i < styleArray.Length; i++)
                    {
                        // Only the "width" and "height" keys count, not keys such as
                        // "mso-width-relative".
                        if (styleArray[i].Split(':')[0].Trim() == "width") widthidx = i;
                        if (styleArray[i].Split(':')[0].Trim() == "height") heightidx = i;
                    }
                    if (widthidx > -1)
                    {
                        // Keeps only digits and dots from the whole entry, so "width:12.5pt"
                        // yields "12.5". A value with a sign or exponent would lose those
                        // characters.
                        strWidth = new string(styleArray[widthidx].ToCharArray().Where(c => Char.IsDigit(c) || c == '.').ToArray());
                        // The invariant culture makes "." the decimal separator whatever the
                        // machine's locale.
                        if (!decimal.TryParse(strWidth, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decWidth))
                        {
                            string x = OFDRerrors.error_handler_long($"{_inputFile.path} {strWidth}", new ApplicationException($"error parseforreplacedimage decimal width: {strWidth}"));
                            return pict.ToString();
                        }
                        // A style that has a width but no height leaves the height at 0, so
                        // nothing is resized.
                        if (heightidx > -1) strHeight = new string(styleArray[heightidx].ToCharArray().Where(c => Char.IsDigit(c) || c == '.').ToArray());
                        if (heightidx > -1 && !decimal.TryParse(strHeight, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decHeight))
                        {
                            string x = OFDRerrors.error_handler_long($"{_inputFile.path} {strHeight}", new ApplicationException($"error parseforreplacedimage decimal height: {strHeight}"));
                            return pict.ToString();
                        }

                        // If either dimension was written with a fraction, both are written back
                        // with two decimals; otherwise both are rounded to whole numbers.
                        if (strWidth.Contains(".")) thisIsDecimal = true;
                        // The unit is whatever follows the first occurrence of the digits in the
                        // entry. For example, "width:100pt" gives "pt", and an entry with no unit
                        // gives an empty string.
                        strWidthType = styleArray[widthidx].Substring(styleArray[widthidx].IndexOf(strWidth) + strWidth.Length);
                        if (strWidthType.ToLower() == "in")
                        {
                            // For example, 1.5in becomes about 108pt; the unit is rewritten so the
                            // new entry stays consistent with the number.
                            decWidth = decWidth / 0.013889M; //convert from inches to pt
                            strWidthType = "pt";
                        }


                    }

                    if (heightidx > -1)
                    {
                        strHeight = new string(styleArray[heightidx].ToCharArray().Where(c => Char.IsDigit(c) || c == '.').ToArray());
                        // Read with the invariant culture, like the width.
                        if (!string.IsNullOrEmpty(strHeight)) decHeight = Convert.ToDecimal(strHeight, CultureInfo.InvariantCulture);
                        if (strHeight.Contains(".")) thisIsDecimal = true;
                        strHeightType = styleArray[heightidx].Substring(styleArray[heightidx].IndexOf(strHeight) + strHeight.Length);
                        if (strHeightType.ToLower() == "in")
                        {
                            decHeight = decHeight / 0.013889M;
                            strHeightType = "pt";
                        }
                    }

                    //calculate the new height and width
                    if (decHeight > 0 && decWidth > 0)
                    {
                        switch (ic.ImageConvertionOption)
                        {
                            
                            case "W":
                                // Width is kept and height follows the new image's aspect ratio.
                                // For example, width 200 with an 800×400 image gives height 100.
                                decHeight = Math.Round(decWidth * (decimal)ic.NewImagePixelHeight / (decimal)ic.NewImagePixelWidth, 2);
                                break;
                            case "H":
                                decWidth = Math.Round(decHeight * (decimal)ic.NewImagePixelWidth / (decimal)ic.NewImagePixelHeight,2);
                                break;

                            case "R":
                                // Convert.ToInt32 rounds the double to a whole number, so "R"
                                // sizes lose any fraction even when thisIsDecimal later formats
                                // them with two decimals.
                                decHeight = Convert.ToInt32(ic.NewImagePixelHeight / ic.NewImageDpiY * 72d);
                                decWidth = Convert.ToInt32(ic.NewImagePixelWidth / ic.NewImageDpiX * 72d);
                                break;
                        }

                        //apply the scaleperccentage value
                        if (ic.ScalePercentage != 0)
                        {
                            // Decimal percentage scaling, floored at 1. For example, 150pt at +10
                            // % gives 165pt.
                            decWidth = Math.Max(1, decWidth + ((decWidth / 100) * (decimal)ic.ScalePercentage));
                            decHeight = Math.Max(1, decHeight + ((decHeight / 100) * (decimal)ic.ScalePercentage));
                        }

                        if (thisIsDecimal)
                        {
                            newstyleArray[widthidx] = string.Format("width:{0}{1}", Math.Round(decWidth, 2).ToString(CultureInfo.InvariantCulture), strWidthType);
                            newstyleArray[heightidx] = string.Format("height:{0}{1}", Math.Round(decHeight, 2).ToString(CultureInfo.InvariantCulture), strHeightType);
                        }
                        else
                        {
                            newstyleArray[widthidx ] = string.Format("width:{0}{1}", Math.Round(decWidth, 0).ToString(CultureInfo.InvariantCulture), strWidthType);
                            newstyleArray[heightidx ] = string.Format("height:{0}{1}", Math.Round(decHeight, 0).ToString(CultureInfo.InvariantCulture), strHeightType);
                        }

                        // Replaces every occurrence of the old entry's text in the serialized
                        // element, not only the one inside the style attribute.
                        StyleVarianceFromFile = StyleVarianceFromFile.Replace(styleArray[widthidx], newstyleArray[widthidx]);
                        StyleVarianceFromFile = StyleVarianceFromFile.Replace(styleArray[heightidx], newstyleArray[heightidx]);
                        return StyleVarianceFromFile;
                    }
                }

            }
            // Returned when the option and percentage call for no change or when no usable style
            // was found.
            return pict.ToString();

        }


        /// <summary>
        /// Single-extent variant that also applies the percentage. Unlike the two-extent version,
        /// it has no try/catch, so a Convert.ToInt32 overflow or a division by zero reaches the
        /// caller.
        /// </summary>
        private long calculateImageDimension(long inDimensionValue, string inDimensionType, ImageClass ic, int units)
        {
            long outdimensionvalue = inDimensionValue;
            switch (ic.ImageConvertionOption)
            {
                case "W":
                    // For "W", a "w" value is multiplied by the height-to-width pixel ratio; "h"
                    // values pass through.
                    if (inDimensionType == "w") outdimensionvalue = System.Convert.ToInt32(Math.Round((decimal)((inDimensionValue * ic.NewImagePixelHeight) / ic.NewImagePixelWidth), 0));
                    break;
                case "H":
                    if (inDimensionType == "h") outdimensionvalue = System.Convert.ToInt32(Math.Round((decimal)((inDimensionValue * ic.NewImagePixelWidth) / ic.NewImagePixelHeight), 0));
                    break;

                case "R":
                    if (inDimensionType == "h") outdimensionvalue = System.Convert.ToInt32(ic.NewImagePixelHeight / ic.NewImageDpiY * units);
                    if (inDimensionType == "w") outdimensionvalue = System.Convert.ToInt32(ic.NewImagePixelWidth / ic.NewImageDpiX * units);
                    break;
                default:
                    break;
            }

            //apply the scaleperccentage value
            if (ic.ScalePercentage != 0)
            {
                // outdimensionvalue / 100 is integer division. For example, 150 at +10 % gives 150
                // + 1 × 10 = 160, with a floor of 1.
                outdimensionvalue = (int)Math.Max(1, outdimensionvalue + ((outdimensionvalue / 100) * ic.ScalePercentage));
            }

            return outdimensionvalue;

        }


        #region xml functions to support the images update

        /// <summary>
        /// Appends name="value" for each non-empty attribute to the given text. For example, "img"
        /// with src="a" gives "img src=\"a\"". Values are inserted as they are.
        /// </summary>
        private string getReaderAttributes(System.Xml.XmlReader reader, string OriginalReaderName)
        {
            if (!reader.HasAttributes)
                return OriginalReaderName;
            else
            {
                // Add the attributes.
                for (var i = 0; i < reader.AttributeCount; i++)
                {
                    // Move to the attribute with index i.
                    reader.MoveToAttribute(i);

                    // Skip null or empty attributes.
                    if (string.IsNullOrEmpty(reader.Value)) continue;
                    // Write the full name and the value of this attribute.
                    OriginalReaderName = string.Format("{0} {1}=\"{2}\"", OriginalReaderName, reader.Name, reader.Value);
                }
                // The reader is left positioned on its last attribute rather than on the element,
                // so a caller that goes on reading may need MoveToElement first.
                return OriginalReaderName;
            }
        }

        /// <summary>
        /// Returns the value of the first element named localName that comes anywhere after an
        /// element named ParentElement in document order. The match is not limited to that
        /// element's children. It returns an empty string when there is no such element.
        /// </summary>
        private string getValueFromDescendantsWithinParentElement(System.Xml.Linq.XElement element, string ParentElement, string localName)
        {

            string returnvalue = "";
            string localNameFound = "";
            foreach (var el in element.Descendants())
            {
                if (el.Name == null)
                {
                    continue;
                }
                else if (el.Name.LocalName == ParentElement)
                {
                    // Once set, the flag stays set, so later ParentElement matches do not reset
                    // the search.
                    localNameFound = el.Name.LocalName;

                }
                else if (localNameFound == ParentElement && el.Name.LocalName == localName)
                {
                    return el.Value;
                }
            }

            return returnvalue;
        }

        /// <summary>
        /// Name matching is case-insensitive. The element's own attribute is read first, but the
        /// first matching descendant that has a non-empty value replaces it. The result is an empty
        /// string when nothing matches.
        /// </summary>
        private string getAttributeValueFromDescendants(System.Xml.Linq.XElement element, string localName, string attribute)
        {
            string attrValue = "";
            if (element.Name.LocalName.ToLower().Trim() == (localName.ToLower().Trim()))
            {
                foreach (XAttribute attr in element.Attributes())
                {
                    if (attr.Name.LocalName == attribute && !string.IsNullOrEmpty(attr.Value))
                    {
                        attrValue = attr.Value;
                        break;
                    }
                }
            }
            foreach (var el in element.Descendants())
            {
                if (el.Name.LocalName.ToLower().Trim() == (localName.ToLower().Trim()))
                {
                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == attribute && !string.IsNullOrEmpty(attr.Value))
                        {
                            attrValue = attr.Value;
                            break;
                        }
                    }
                    // Stops at the first descendant with the right name once any value is held,
                    // whether that value came from this descendant or from the element itself.
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        break;
                    }
                }
            }
            return attrValue;

        }
        /// <summary>
        /// Finds the first Cell attribute N equal to cellName and returns the next non-empty V
        /// parsed as decimal. The match can carry over into a later Cell because the flag is never
        /// cleared. The parse uses the current culture, and the result is 0 when no value is found
        /// or it does not parse.
        /// </summary>
        private decimal getVisioCellAttributeByCellName(System.Xml.Linq.XElement element, string cellName, string atttribute)
        {
            decimal attrValue = 0;
            bool updateAttribute = false;

            foreach (var el in element.Descendants())
            {
                if (el.Name.LocalName == "Cell")
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == cellName)
                        {
                            updateAttribute = true;
                        }
                        else if (updateAttribute && attr.Name.LocalName == "V" && !string.IsNullOrEmpty(attr.Value))
                        {
                            if (!decimal.TryParse(attr.Value, out attrValue)) attrValue = 0;
                            return attrValue;
                        }
                    }
                }
            }
            return attrValue;
        }

        /// <summary>
        /// Returns the V of the first matching Cell met after a Section whose N equals SectionName.
        /// Once that Section is seen, every later Cell in document order is searched, including
        /// cells outside it. The result is an empty string when nothing is found.
        /// </summary>
        private string getVisioCellAttributeStringByCellName(System.Xml.Linq.XElement element, string SectionName, string cellName, string atttribute)
        {
            string attrValue = "";
            bool updateAttribute = false;
            bool sectionFound = false;

            foreach (var el in element.Descendants())
            {

                //limit the search for the next cell attribute to the attribute only found inside a specific section
                if (sectionFound == false && el.Name.LocalName == "Section")
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == SectionName)
                        {
                            sectionFound = true;
                        }
                    }
                }

                if (el.Name.LocalName == "Cell" && sectionFound == true)
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == cellName)
                        {
                            updateAttribute = true;
                        }
                        else
                        {
                            if (updateAttribute && attr.Name.LocalName == "V" && !string.IsNullOrEmpty(attr.Value))
                            {
                                attrValue = attr.Value;
                                return attrValue;
                            }
                            // Any other attribute between N and V resets the match, so V must
                            // directly follow N in the attribute order.
                            updateAttribute = false;
                        }
                    }
                }
            }
            return attrValue;
        }

        /// <summary>
        /// Sets V on the first Cell whose N equals cellName and whose very next attribute is V,
        /// then stops. Unlike the getter, an empty V is accepted and overwritten.
        /// </summary>
        private void updateVisioCellAttributeStringByCellName(System.Xml.Linq.XElement element, string SectionName, string cellName, string atttribute, string newValue)
        {
            bool updateAttribute = false;
            bool sectionFound = false;


            foreach (var el in element.Descendants())
            {

                if (sectionFound == false && el.Name.LocalName == "Section")
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == SectionName)
                        {
                            sectionFound = true;
                        }
                    }
                }


                if (el.Name.LocalName == "Cell")
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == cellName)
                        {
                            updateAttribute = true;
                        }
                        else
                        {
                            if (updateAttribute && attr.Name.LocalName == "V")
                            {
                                attr.Value = newValue;
                                return;
                            }
                            updateAttribute = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the named attribute on every descendant element named cellName, not on element
        /// itself. It returns true if at least one attribute was changed.
        /// </summary>
        private bool updatCellAttribute(System.Xml.Linq.XElement element, string cellName, string atttribute, string newValue)
        {
            bool updateAttribute = false;

            foreach (var el in element.Descendants())
            {

                if (el.Name.LocalName == cellName)
                {
                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == atttribute)
                        {
                            attr.Value = newValue;
                            updateAttribute = true;
                        }
                    }
                }
            }
            return updateAttribute;

        }

        /// <summary>
        /// Adds the attribute to every descendant named element. LINQ to XML throws
        /// InvalidOperationException when an element already has an attribute of that name.
        /// </summary>
        private bool insertAttribute(System.Xml.Linq.XElement xelement, string element, string attrname, string attrvalue)
        {
            bool updateAttribute = false;

            foreach (var el in xelement.Descendants())
            {

                if (el.Name.LocalName == element)
                {
                    el.Add(new XAttribute(attrname, attrvalue));
                }
            }
            return updateAttribute;

        }

        /// <summary>
        /// Changes ReplaceAtttribute only on elements named cellName that have findAttribute equal
        /// to findAttributeValue and exactly limitNumberOfAttributes attributes. For example,
        /// &lt;Cell N="Width" V="1"/&gt; qualifies with the default of 2, but the same cell with an
        /// extra U attribute does not. It returns the number of attributes changed.
        /// </summary>
        private int updatCellAttributeBasedOnAnotherAttributeVisioVN(System.Xml.Linq.XElement element, string cellName, string findAttribute, string findAttributeValue, string ReplaceAtttribute, string newValue, int limitNumberOfAttributes = 2)
        {
            bool foundfindAttribute = false;
            int replaceCount = 0;
            int attrcount = 0;



            foreach (var el in element.Descendants())
            {

                if (el.Name.LocalName == cellName)
                {
                    // Both counters are reset for each element, so one element's match never
                    // spills into the next.
                    attrcount = 0;
                    foundfindAttribute = false;
                    foreach (XAttribute attr in el.Attributes())
                    {
                        attrcount++;
                        if (attr.Name.LocalName == findAttribute)
                        {
                            if (attr.Value.ToString() == findAttributeValue) foundfindAttribute = true;
                        }
                    }

                    // foundfindAttribute holds for this element alone.
                    if (foundfindAttribute && attrcount == limitNumberOfAttributes)
                    {
                        foreach (XAttribute attr in el.Attributes())
                        {
                            if (attr.Name.LocalName == ReplaceAtttribute)
                            {
                                attr.Value = newValue;
                                replaceCount++;
                                foundfindAttribute = false;
                            }
                        }
                    }

                }
            }

            return replaceCount;

        }

        /// <summary>
        /// Matches are collected first and removed afterwards, because removing attributes while
        /// iterating el.Attributes() would alter the sequence being enumerated.
        /// </summary>
        private void removeAttribute(System.Xml.Linq.XElement element, string cellName, string removeattribute)
        {
            List<XAttribute> tobedeleted = new List<XAttribute>();

            foreach (var el in element.Descendants())
            {

                if (el.Name.LocalName == cellName)
                {
                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == removeattribute) tobedeleted.Add(attr);
                    }
                }
            }
            foreach (var attr in tobedeleted)
            {
                attr.Remove();
            }


        }

        /// <summary>
        /// Writes newValue with the invariant culture into the first non-empty V that follows an N
        /// equal to cellName. As in the getter, the match can carry from one Cell into a later one.
        /// It does nothing if no match is found.
        /// </summary>
        private void updateVisioCellAttributeByCellName(System.Xml.Linq.XElement element, string cellName, string atttribute, decimal newValue)
        {
            bool updateAttribute = false;

            foreach (var el in element.Descendants())
            {

                if (el.Name.LocalName == "Cell")
                {

                    foreach (XAttribute attr in el.Attributes())
                    {
                        if (attr.Name.LocalName == "N" && !string.IsNullOrEmpty(attr.Value) && attr.Value == cellName)
                        {
                            updateAttribute = true;
                        }
                        else if (updateAttribute && attr.Name.LocalName == "V" && !string.IsNullOrEmpty(attr.Value))
                        {
                            attr.Value = newValue.ToString(CultureInfo.InvariantCulture);
                            updateAttribute = false;
                            return;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Looks only at element's own attributes and returns the first non-empty value with that
        /// local name, or an empty string.
        /// </summary>
        private string getAttributeValueFromAttributes(System.Xml.Linq.XElement element, string attribute)
        {
            string attrValue = "";
            foreach (XAttribute attr in element.Attributes())
            {
                if (attr.Name.LocalName == attribute && !string.IsNullOrEmpty(attr.Value))
                {
                    attrValue = attr.Value;
                    break;
                }
            }
            return attrValue;
        }
        #endregion

        private void writeExcelOverrideCols(System.IO.StreamWriter xmlWriter)
        {
            // One col entry spans columns 1 through 16384 and gives all of them the style index
            // held in _excelStyleCount.
            string myxml = String.Format("<cols> <col max=\"16384\" min=\"1\" width=\"8.7265625\" style=\"{0}\" /></cols>", _excelStyleCount);
            writemyxml(xmlWriter, myxml);


        }

        private void writemyxml(System.IO.StreamWriter xmlWriter, string value)
        {
            // Expects LF-only text; a "\r\n" already present in value would become "\r\r\n".
            value = value.Replace("\n", "\r\n");

            xmlWriter.Write(value);
        }

        /// <summary>
        /// Recurses depth-first through every child element, passing thisHdrFooterBody down
        /// unchanged.
        /// </summary>
        private void retrieveAndUpdateAllpelements(System.Xml.Linq.XElement element, string thisHdrFooterBody)
        {
            foreach (var el in element.Elements())
            {

                retrieveAndUpdateAllpelements(el, thisHdrFooterBody);
            }

        }


        /// <summary>
        /// Walks up the parent chain and returns true when any ancestor, not the element itself,
        /// has the local name "hyperlink"; reaching the root returns false.
        /// </summary>
        private bool isMyParentaHyperlink(System.Xml.Linq.XElement e)
        {
            if (e.Parent == null) return false;
            if (e.Parent.Name.LocalName == "hyperlink") return true;
            return isMyParentaHyperlink(e.Parent);
        }
    }
}

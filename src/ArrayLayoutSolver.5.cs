using System.Collections;
using System.Xml;

namespace Holders {
    public static partial class ArrayLayoutSolver {
        /// <summary>
        /// Sizes the grid as its widest row. widths holds, per column, how many more rows an
        /// earlier span still covers. values and widths are indexed together, one entry per column.
        /// </summary>
        private static double ComputeMaxWidth(XmlElement element, ArrayList values, ArrayList widths, double offset, XmlSettings settings) {
            double maxWidth = KeyFactory.GetDouble(4556);
            bool valid = KeyFactory.GetInt(4564) != 0;
            if (!NodeHasChildren.Invoke(element)) {
                return maxWidth;
            }
            // Clears span counts left by an earlier call so they cannot block columns here. The
            // reset at the end leaves the lists cleared for the next caller.
            ResetWidths(widths);
            XmlNode child = StaticHolder094.Invoke(element);
            while (child != null & valid) {
                string name = SharedHolder104.Invoke(StaticHolder034.Invoke(child));
                // Only children with this name are measured as rows. A child with the other name
                // below stops the walk and turns the result into the fallback.
                if (StringEqualityChecker.Evaluate(name, Messages.GetString(9527))) {
                    double width = ComputeColumnWidth((XmlElement)child, values, widths, maxWidth, settings);
                    if (width > maxWidth) {
                        maxWidth = width;
                    }
                }
                else if (StringEqualityChecker.Evaluate(name, Messages.GetString(9532))) {
                    valid = KeyFactory.GetInt(4568) != 0;
                }
                child = NextSiblingAccessor.Invoke(child);
            }
            ResetWidths(widths);
            if (!valid) {
                return KeyFactory.GetDouble(4572);
            }
            return maxWidth;
        }

        private static double ComputeColumnWidth(XmlElement row, ArrayList values, ArrayList widths, double offset, XmlSettings settings) {
            if (!NodeHasChildren.Invoke(row)) {
                return KeyFactory.GetDouble(4580);
            }
            double itemWidth;
            bool valid = KeyFactory.GetInt(4588) != 0;
            double cursor = KeyFactory.GetDouble(4592);
            XmlNode child = StaticHolder094.Invoke(row);
            int index = KeyFactory.GetInt(4600);
            double result = KeyFactory.GetDouble(4604);

            // Before placing anything, steps past leading columns still covered from rows above.
            // Each one it steps past uses up one row of its span, and the cursor moves to the
            // next column's start, if one is known.
            if (index < InstanceHolder76.Invoke(widths) && (double)InstanceHolder77.Invoke(values, index) == cursor) {
                while (index < InstanceHolder76.Invoke(widths) && (int)InstanceHolder77.Invoke(widths, index) > KeyFactory.GetInt(4620)) {
                    InstanceHolder152.Invoke(widths, index, (int)InstanceHolder77.Invoke(widths, index) - KeyFactory.GetInt(4612));
                    index += KeyFactory.GetInt(4616);
                    cursor = index < InstanceHolder76.Invoke(values) ? (double)InstanceHolder77.Invoke(values, index) : cursor;
                }
            }

            while (child != null & valid) {
                // Every entry of values is cast to double, so values must hold only doubles.
                ReadAllValues(values);
                string name = SharedHolder104.Invoke(StaticHolder034.Invoke(child));
                if (StringEqualityChecker.Evaluate(name, Messages.GetString(9532))) {
                    // Inside the known columns, the column start is replaced only when the cursor
                    // lies before it. Past them, a new column and a fresh count are added, so both
                    // lists grow together.
                    if (index < InstanceHolder76.Invoke(values)) {
                        if (cursor < (double)InstanceHolder77.Invoke(values, index)) {
                            SharedHolder45.Invoke(values, index, cursor);
                            SharedHolder45.Invoke(widths, index, KeyFactory.GetInt(4624));
                        }
                    }
                    else {
                        InstanceHolder98.Invoke(values, cursor);
                        InstanceHolder98.Invoke(widths, KeyFactory.GetInt(4628));
                    }
                    itemWidth = ReadWidthAttribute((XmlElement)child);
                    // An item without a usable width makes the whole row unplaceable.
                    if (itemWidth != KeyFactory.GetDouble(4632)) {
                        int spanEnd;
                        int span = GetColumnSpan((XmlElement)child);
                        // The sentinel means a still-covered column lies under this item's width.
                        spanEnd = FindSpanEnd(index, itemWidth, values, widths);
                        if (spanEnd != KeyFactory.GetInt(4640)) {
                            // Marks every column the item spans as covered for the rows below it.
                            for (int i = index; i < spanEnd; i += KeyFactory.GetInt(4648)) {
                                InstanceHolder152.Invoke(widths, i, span - KeyFactory.GetInt(4644));
                            }
                            // Jumps past the spanned columns, then skips any covered columns that
                            // start where this item ends.
                            index = spanEnd;
                            cursor += itemWidth;
                            if (index < InstanceHolder76.Invoke(widths) && (double)InstanceHolder77.Invoke(values, index) == cursor) {
                                while (index < InstanceHolder76.Invoke(widths) && (int)InstanceHolder77.Invoke(widths, index) > KeyFactory.GetInt(4660)) {
                                    InstanceHolder152.Invoke(widths, index, (int)InstanceHolder77.Invoke(widths, index) - KeyFactory.GetInt(4652));
                                    index += KeyFactory.GetInt(4656);
                                    cursor = index < InstanceHolder76.Invoke(values) ? (double)InstanceHolder77.Invoke(values, index) : cursor;
                                }
                            }
                        }
                        else {
                            valid = KeyFactory.GetInt(4664) != 0;
                        }
                    } else {
                        valid = KeyFactory.GetInt(4668) != 0;
                    }
                }

                child = NextSiblingAccessor.Invoke(child);
            }

            // An unplaceable row reports the fallback instead of its partial width.
            if (valid) {
                result = cursor;
            }
            else {
                result = KeyFactory.GetDouble(4672);
            }
            return result;
        }

        private static int GetColumnSpan(XmlElement element) {
            // A missing or unparsable span falls back to fixed KeyFactory values.
            string text = FindNodeValue(element, Messages.GetString(13085));
            int span = default;
            if (text != null) {
                if (!SharedHolder96.Evaluate(text, ref span)) {
                    span = KeyFactory.GetInt(4680);
                }
            }
            else {
                span = KeyFactory.GetInt(4684);
            }
            return span;
        }

        /// <summary>
        /// Walks the columns that start before start plus width. A covered column sets index to a
        /// KeyFactory value that the loop condition tests for.
        /// </summary>
        private static int FindSpanEnd(int start, double width, ArrayList values, ArrayList widths) {
            double startValue = (double)InstanceHolder77.Invoke(values, start);
            int index = start + KeyFactory.GetInt(4688);
            while (index != KeyFactory.GetInt(4704) && index < InstanceHolder76.Invoke(values) && (double)InstanceHolder77.Invoke(values, index) < startValue + width) {
                if ((int)InstanceHolder77.Invoke(widths, index) > KeyFactory.GetInt(4692)) {
                    index = KeyFactory.GetInt(4696);
                }
                else {
                    index += KeyFactory.GetInt(4700);
                }
            }
            return index;
        }

        private static void ResetWidths(ArrayList widths) {
            for (int i = KeyFactory.GetInt(4708); i < InstanceHolder76.Invoke(widths); i += KeyFactory.GetInt(4716)) {
                InstanceHolder152.Invoke(widths, i, KeyFactory.GetInt(4712));
            }
        }

        private static void FillZeros(ArrayList widths, int count) {
            for (int i = KeyFactory.GetInt(4720); i < count; i += KeyFactory.GetInt(4728)) {
                int added = InstanceHolder98.Invoke(widths, KeyFactory.GetInt(4724));
            }
        }

        private static double GetOuterWidth(XmlElement element, double offset) {
            double width;
            double result = KeyFactory.GetDouble(4732);
            width = ReadWidthAttribute(element);
            if (width == KeyFactory.GetDouble(4740)) {
                result = KeyFactory.GetDouble(4748);
            }
            else {
                result = offset + width;
            }
            return result;
        }

        private static double ReadWidthAttribute(XmlElement element) {
            string text = null;
            double width = KeyFactory.GetDouble(4756);
            // When the width attribute is absent, it is looked up as a key inside another
            // attribute's text.
            text = FindNodeValue(element, Messages.GetString(425));
            if (text == null) {
                text = FindKeyValue(FindNodeValue(element, Messages.GetString(16)), Messages.GetString(425));
            }
            // Parse failures and this one width value both become the fallback width.
            if (!TryParseSeconds(text, out width) || width == KeyFactory.GetDouble(4764)) {
                width = KeyFactory.GetDouble(4772);
            }
            return width;
        }

        /// <summary>
        /// Adds the gaps between successive column starts until they reach width, and returns how
        /// many gaps were added.
        /// </summary>
        private static int CountItemsWithin(int start, double width, ArrayList values) {
            double total;
            int index = start;
            total = KeyFactory.GetDouble(4780);
            double step = KeyFactory.GetDouble(4788);
            for (; total < width && index < InstanceHolder76.Invoke(values) - KeyFactory.GetInt(4804); index += KeyFactory.GetInt(4800)) {
                step = (double)InstanceHolder77.Invoke(values, index + KeyFactory.GetInt(4796)) - (double)InstanceHolder77.Invoke(values, index);
                total += step;
            }
            return index - start;
        }

        private static void ReadAllValues(ArrayList values) {
            for (int i = KeyFactory.GetInt(4808); i < InstanceHolder76.Invoke(values); i += KeyFactory.GetInt(4812)) {
                _ = (double)InstanceHolder77.Invoke(values, i);
            }
        }
    }
}

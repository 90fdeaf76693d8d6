/*
 * Measures a width for an element by walking its children along a horizontal cursor, row by row.
 * ComputeMaxWidth passes each child with one tag name to ComputeColumnWidth and keeps the largest
 * result. ComputeColumnWidth moves the cursor by each matching child's width from
 * ReadWidthAttribute. It also updates two parallel lists shared with its caller: columnEdges, the
 * start positions seen so far, and rowSpans, how many later rows each position stays covered.
 * FindSpanEnd and GetRowSpan decide which positions a child covers and for how long, and a child
 * with no usable width or a blocked span resets the valid flag from a key, so a key value replaces
 * the measured width.
 */
using System.Collections;
using System.Xml;

namespace Holders {
    public static partial class HtmlToXamlConverter {
        /// <summary>
        /// Sizes the grid as its widest row. rowSpans holds, per column, how many more rows an
        /// earlier span still covers. columnEdges and rowSpans are indexed together, one entry per column.
        /// </summary>
        private static double ComputeMaxWidth(XmlElement element, ArrayList columnEdges, ArrayList rowSpans, double offset, StyleSheet styleSheet) {
            // maxWidth starts from a key value and is also what is returned when the element has
            // no children.
            double maxWidth = KeyFactory.GetDouble(4556);
            bool valid = KeyFactory.GetInt(4564) != 0;
            if (!element.HasChildNodes) {
                return maxWidth;
            }
            // Clearing spans first stops counts left in the shared list by an earlier call from
            // making this walk skip columns.
            ResetRowSpans(rowSpans);
            XmlNode child = element.FirstChild;
            while (child != null & valid) {
                string name = child.LocalName.ToUpper();
                // The local name is upper-cased before the comparison, so only the child's
                // spelling is made case-insensitive, not the message string's.
                if (name == Messages.GetString(9527)) {
                    double width = ComputeColumnWidth((XmlElement)child, columnEdges, rowSpans, maxWidth, styleSheet);
                    if (width > maxWidth) {
                        maxWidth = width;
                    }
                }
                else if (name == Messages.GetString(9532)) {
                    // A child with the other name at this level resets valid from a key, which can
                    // end the walk and switch the return to the fallback below.
                    valid = KeyFactory.GetInt(4568) != 0;
                }
                child = child.NextSibling;
            }
            // Clearing again afterwards keeps the last row's span counts from carrying into the
            // next use of the shared list.
            ResetRowSpans(rowSpans);
            if (!valid) {
                return KeyFactory.GetDouble(4572);
            }
            return maxWidth;
        }

        private static double ComputeColumnWidth(XmlElement row, ArrayList columnEdges, ArrayList rowSpans, double offset, StyleSheet styleSheet) {
            if (!row.HasChildNodes) {
                return KeyFactory.GetDouble(4580);
            }
            double itemWidth;
            bool valid = KeyFactory.GetInt(4588) != 0;
            double cursor = KeyFactory.GetDouble(4592);
            XmlNode child = row.FirstChild;
            int index = KeyFactory.GetInt(4600);
            double result = KeyFactory.GetDouble(4604);

            // Before placing anything, steps past leading columns still covered from rows above.
            // Each one it steps past uses up one row of its span, and the cursor moves to the
            // next column's start, if one is known.
            if (index < rowSpans.Count && (double)columnEdges[index] == cursor) {
                while (index < rowSpans.Count && (int)rowSpans[index] > KeyFactory.GetInt(4620)) {
                    rowSpans[index] = (int)rowSpans[index] - KeyFactory.GetInt(4612);
                    index += KeyFactory.GetInt(4616);
                    cursor = index < columnEdges.Count ? (double)columnEdges[index] : cursor;
                }
            }

            while (child != null & valid) {
                // Every entry of columnEdges is cast to double, so columnEdges must hold only doubles.
                ReadAllValues(columnEdges);
                string name = child.LocalName.ToUpper();
                if (name == Messages.GetString(9532)) {
                    // A new edge is recorded at the cursor. It is inserted before the entry at
                    // index when the cursor lies left of it, which keeps edges ascending if they
                    // already were, or appended when index is past the end. An equal edge is
                    // reused as it is.
                    if (index < columnEdges.Count) {
                        if (cursor < (double)columnEdges[index]) {
                            columnEdges.Insert(index, cursor);
                            rowSpans.Insert(index, KeyFactory.GetInt(4624));
                        }
                    }
                    else {
                        columnEdges.Add(cursor);
                        rowSpans.Add(KeyFactory.GetInt(4628));
                    }
                    // The width comes from the element's own attribute or, failing that, from its
                    // style text, and a key value signals that none could be read.
                    itemWidth = ReadWidthAttribute((XmlElement)child);
                    if (itemWidth != KeyFactory.GetDouble(4632)) {
                        int spanEnd;
                        int span = GetRowSpan((XmlElement)child);
                        // spanEnd is the first index past the edges this child covers, or the
                        // failure key when a covered position is met inside its width.
                        spanEnd = FindSpanEnd(index, itemWidth, columnEdges, rowSpans);
                        if (spanEnd != KeyFactory.GetInt(4640)) {
                            for (int i = index; i < spanEnd; i += KeyFactory.GetInt(4648)) {
                                // Each covered edge gets the child's span minus a key amount, so
                                // the skip loops of later rows step past it while its count stays
                                // above the threshold.
                                rowSpans[i] = span - KeyFactory.GetInt(4644);
                            }
                            index = spanEnd;
                            // With the cursor at 30 and a width of 40, the cursor moves to 70. If
                            // the edge at spanEnd is exactly 70, the loop below steps over
                            // positions still covered from rows above.
                            cursor += itemWidth;
                            if (index < rowSpans.Count && (double)columnEdges[index] == cursor) {
                                while (index < rowSpans.Count && (int)rowSpans[index] > KeyFactory.GetInt(4660)) {
                                    rowSpans[index] = (int)rowSpans[index] - KeyFactory.GetInt(4652);
                                    index += KeyFactory.GetInt(4656);
                                    cursor = index < columnEdges.Count ? (double)columnEdges[index] : cursor;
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

                child = child.NextSibling;
            }

            if (valid) {
                // On success the cursor, which is the right end of the last placed child, is this
                // row's width.
                result = cursor;
            }
            else {
                result = KeyFactory.GetDouble(4672);
            }
            return result;
        }

        private static int GetRowSpan(XmlElement element) {
            // A missing attribute and an unparsable one are given separate key values.
            string text = FindNodeValue(element, Messages.GetString(13085));
            int span = default;
            if (text != null) {
                if (!int.TryParse(text, out span)) {
                    span = KeyFactory.GetInt(4680);
                }
            }
            else {
                span = KeyFactory.GetInt(4684);
            }
            return span;
        }

        private static int FindSpanEnd(int start, double width, ArrayList columnEdges, ArrayList rowSpans) {
            double startValue = (double)columnEdges[start];
            int index = start + KeyFactory.GetInt(4688);
            // Walks forward from start while edges lie left of startValue + width, the right end
            // of this child. An edge whose span count is above the threshold sets index to a key
            // value instead of advancing.
            while (index != KeyFactory.GetInt(4704) && index < columnEdges.Count && (double)columnEdges[index] < startValue + width) {
                if ((int)rowSpans[index] > KeyFactory.GetInt(4692)) {
                    index = KeyFactory.GetInt(4696);
                }
                else {
                    index += KeyFactory.GetInt(4700);
                }
            }
            return index;
        }

        private static void ResetRowSpans(ArrayList rowSpans) {
            for (int i = KeyFactory.GetInt(4708); i < rowSpans.Count; i += KeyFactory.GetInt(4716)) {
                rowSpans[i] = KeyFactory.GetInt(4712);
            }
        }

        private static void FillZeros(ArrayList rowSpans, int count) {
            for (int i = KeyFactory.GetInt(4720); i < count; i += KeyFactory.GetInt(4728)) {
                // Appends count entries, each set to the same key value.
                rowSpans.Add(KeyFactory.GetInt(4724));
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
                // For example, an offset of 20 and a width of 80 give 100. A width equal to the
                // key's failure value gives the key fallback instead of a sum.
                result = offset + width;
            }
            return result;
        }

        private static double ReadWidthAttribute(XmlElement element) {
            string text = null;
            double width = KeyFactory.GetDouble(4756);
            text = FindNodeValue(element, Messages.GetString(425));
            if (text == null) {
                // Without the direct attribute, the same name is looked up as a key inside the
                // text of another attribute.
                text = FindKeyValue(FindNodeValue(element, Messages.GetString(16)), Messages.GetString(425));
            }
            // Failed parses and a width equal to the key value both become one fallback value,
            // which callers compare against.
            if (!TryParseLength(text, out width) || width == KeyFactory.GetDouble(4764)) {
                width = KeyFactory.GetDouble(4772);
            }
            return width;
        }

        private static int CountColumnsWithin(int start, double width, ArrayList columnEdges) {
            double total;
            int index = start;
            total = KeyFactory.GetDouble(4780);
            double step = KeyFactory.GetDouble(4788);
            for (; total < width && index < columnEdges.Count - KeyFactory.GetInt(4804); index += KeyFactory.GetInt(4800)) {
                // Adds up the gaps between successive edges from start until the total reaches
                // width or the edges run out, then returns how far index moved from start.
                step = (double)columnEdges[index + KeyFactory.GetInt(4796)] - (double)columnEdges[index];
                total += step;
            }
            return index - start;
        }

        private static void ReadAllValues(ArrayList columnEdges) {
            for (int i = KeyFactory.GetInt(4808); i < columnEdges.Count; i += KeyFactory.GetInt(4812)) {
                _ = (double)columnEdges[i];
            }
        }
    }
}

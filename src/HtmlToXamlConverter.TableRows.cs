/*
 * Converts a source table's children into result elements. MeasureColumnEdges first gathers a list
 * of column edge positions, or returns null when the table cannot be measured. WriteColumns then
 * turns that list into "measure" elements, or walks "part" and "part-group" children when there is
 * no list. ProcessColumnGroup and ProcessSpannedCells build the groups and their cells, giving
 * each cell a column span from the edges and carrying row spans forward through a list shared
 * across the groups of one table. Each converted source element is pushed onto aElementStack
 * before its settings are merged and popped once its content is written.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Holders
{
    public static partial class HtmlToXamlConverter
    {
        /// <summary>
        /// Writes one "measure" element per column-width sample when edges are known, and otherwise
        /// builds measures from the source's part structure.
        /// </summary>
        private static void WriteColumns(XmlElement aSourceElement, XmlElement aResultElement, ArrayList aColumnEdges, Hashtable aSettings, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            if (null != aColumnEdges)
            {
                // The loop steps through the edge list in groups of four, starting at index 4 and
                // stopping short of the last eight entries. With 20 entries it runs for n = 4 and
                // n = 8, writing edges[7]-edges[4] and edges[11]-edges[8].
                for (int n = 4; n < aColumnEdges.Count - 8; n += 4)
                {
                    XmlElement lNewMeasure = (XmlElement)aResultElement.OwnerDocument.CreateNode(XmlNodeType.Element, "measure", namespaceUri);
                    String lAttributeName = "number";
                    double lValue = (double)aColumnEdges[n + 3] - (double)aColumnEdges[n];
                    // The invariant culture keeps a decimal point in the attribute whatever the
                    // thread culture is.
                    lNewMeasure.SetAttribute(lAttributeName, lValue.ToString(CultureInfo.InvariantCulture));
                    aResultElement.AppendChild(lNewMeasure);
                }
                // Returning here means the part-based walk below runs only when no edge list was
                // measured.
                return;
            }

            // Text and comment nodes are stepped over. The first element that is neither "part"
            // nor "part-group" ends the walk, so later parts are not converted.
            XmlNode lSourceNode = aSourceElement.FirstChild;
            while (null != lSourceNode)
            {
                if (lSourceNode.LocalName == "part")
                {
                    ProcessChildRows(aResultElement, ((XmlElement)lSourceNode), aSettings, aStyleSheet, aElementStack);
                }
                else if (lSourceNode.LocalName == "part-group")
                {
                    ProcessCellRow(aResultElement, ((XmlElement)lSourceNode), aSettings, aStyleSheet, aElementStack);
                }
                else if (lSourceNode is XmlElement)
                {
                    break;
                }

                lSourceNode = lSourceNode.NextSibling;
            }
        }

        /// <summary>
        /// Merges this part's settings once and passes the merged child table to each direct
        /// "part-group" child. Other children of the part are ignored.
        /// </summary>
        private static void ProcessChildRows(XmlElement aResultElement, XmlElement aSourceElement, Hashtable aSettings, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            Hashtable lElementSettings;
            Hashtable lChildSettings = MergeSectionSettings(aSourceElement, aSettings, out lElementSettings, aStyleSheet, aElementStack);
            XmlNode lSourceNode = aSourceElement.FirstChild;
            while (null != lSourceNode)
            {
                if (lSourceNode is XmlElement)
                {
                    if (lSourceNode.LocalName == "part-group")
                    {
                        // Nested groups get the table merged for this part, not the caller's
                        // aSettings.
                        ProcessCellRow(aResultElement, ((XmlElement)lSourceNode), lChildSettings, aStyleSheet, aElementStack);
                    }
                }
                lSourceNode = lSourceNode.NextSibling;
            }
        }

        /// <summary>
        /// Merges settings for the group, then always appends exactly one empty "measure" element,
        /// whatever the group contains.
        /// </summary>
        private static void ProcessCellRow(XmlElement aResultElement, XmlElement aSourceElement, Hashtable aSettings, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            Hashtable lElementSettings;
            MergeSectionSettings(aSourceElement, aSettings, out lElementSettings, aStyleSheet, aElementStack);

            XmlElement lNewChild = (XmlElement)aResultElement.OwnerDocument.CreateNode(XmlNodeType.Element, "measure", namespaceUri);
            aResultElement.AppendChild(lNewChild);
        }

        /// <summary>
        /// Converts a run of siblings from aStartNode up to the first node named by
        /// Messages.GetString(9494), or up to the end. It returns that stopping node so the caller
        /// can continue from it.
        /// </summary>
        private static XmlNode ProcessColumnGroup(XmlElement aResultElement, XmlNode aStartNode, Hashtable aSettings, ArrayList aColumnEdges, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            XmlNode lSourceNode = aStartNode;
            ArrayList lRowSpans = null;
            // Row spans are tracked only when column edges exist. The list has one slot per edge,
            // and the same list is shared by every group in this call, so a span begun in one
            // group still reserves columns in the next.
            if (null != aColumnEdges)
            {
                lRowSpans = new ArrayList();
                FillZeros(lRowSpans, aColumnEdges.Count);
            }

            while (null != lSourceNode && lSourceNode.LocalName != Messages.GetString(9494))
            {
                if (lSourceNode.LocalName == Messages.GetString(9527))
                {
                    XmlElement lNewGroup = (XmlElement)aResultElement.OwnerDocument.CreateNode(XmlNodeType.Element, Messages.GetString(7310), namespaceUri);
                    // The group element is pushed before settings are merged so the merge can see
                    // it on the stack. It is popped after its cells are written, which keeps the
                    // stack matching the nesting depth.
                    aElementStack.Add((XmlElement)lSourceNode);
                    Hashtable lGroupSettings;
                    Hashtable lGroupChildSettings = MergeSectionSettings((XmlElement)lSourceNode, aSettings, out lGroupSettings, aStyleSheet, aElementStack);
                    // Cells are taken from the group's own children, and the returned node is
                    // ignored because the loop moves to the group's next sibling.
                    ProcessSpannedCells(lNewGroup, lSourceNode.FirstChild, lGroupChildSettings, aColumnEdges, lRowSpans, aStyleSheet, aElementStack);
                    if (lNewGroup.HasChildNodes)
                    {
                        aResultElement.AppendChild(lNewGroup);
                    }
                    aElementStack.RemoveAt(aElementStack.Count - 1);
                    lSourceNode = lSourceNode.NextSibling;
                }
                else if (lSourceNode.LocalName == Messages.GetString(9532))
                {
                    XmlElement lNewGroup = (XmlElement)aResultElement.OwnerDocument.CreateNode(XmlNodeType.Element, Messages.GetString(7310), namespaceUri);
                    // A cell found directly at this level has no enclosing group element.
                    // ProcessSpannedCells starts at this node and consumes siblings until a stop
                    // name, and the loop resumes from the node it returns.
                    lSourceNode = ProcessSpannedCells(lNewGroup, lSourceNode, aSettings, aColumnEdges, lRowSpans, aStyleSheet, aElementStack);
                    if (lNewGroup.HasChildNodes)
                    {
                        aResultElement.AppendChild(lNewGroup);
                    }
                }
                else
                {
                    lSourceNode = lSourceNode.NextSibling;
                }
            }
            return lSourceNode;
        }

        /// <summary>
        /// Converts consecutive cell siblings into row elements under aResultElement. It stops at
        /// any of four stop names, or at the end, and returns the node it stopped on. The column
        /// index starts at zero on every call.
        /// </summary>
        private static XmlNode ProcessSpannedCells(XmlElement aResultElement, XmlNode aStartNode, Hashtable aSettings, ArrayList aColumnEdges, ArrayList aRowSpans, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            XmlNode lSourceNode = aStartNode;
            double lWidth = 0;
            int lColumnIndex = 0;
            int lColumnSpan = 0;

            while (null != lSourceNode
                && lSourceNode.LocalName != Messages.GetString(9527)
                && lSourceNode.LocalName != Messages.GetString(9494)
                && lSourceNode.LocalName != Messages.GetString(9516)
                && lSourceNode.LocalName != Messages.GetString(9505))
            {
                if (lSourceNode.LocalName == Messages.GetString(9532) || lSourceNode.LocalName == Messages.GetString(9537))
                {
                    XmlElement lNewRow = (XmlElement)aResultElement.OwnerDocument.CreateNode(XmlNodeType.Element, Messages.GetString(7327), namespaceUri);
                    aElementStack.Add((XmlElement)lSourceNode);
                    Hashtable lCellSettings;
                    Hashtable lCellChildSettings = MergeSectionSettings((XmlElement)lSourceNode, aSettings, out lCellSettings, aStyleSheet, aElementStack);
                    CopyElementAttributes((XmlElement)lSourceNode, lNewRow);

                    if (null != aColumnEdges)
                    {
                        // Columns still covered by a cell from an earlier row are skipped, and
                        // each of their counts drops by one. For example, a cell with row span 3
                        // over columns 1-2 sets both counts to 2. The next two rows skip those
                        // columns, leaving the counts at 1 and then 0.
                        while (lColumnIndex < aRowSpans.Count && (int)aRowSpans[lColumnIndex] > 0)
                        {
                            aRowSpans[lColumnIndex] = (int)aRowSpans[lColumnIndex] - 1;
                            lColumnIndex += 1;
                        }

                        double lStartEdge = (double)aColumnEdges[lColumnIndex];
                        lWidth = ReadWidthAttribute((XmlElement)lSourceNode);
                        // The cell's width is converted into a number of columns, counted from its
                        // starting edge.
                        lColumnSpan = CountColumnsWithin(lColumnIndex, lWidth, aColumnEdges);
                        int lRowSpan = GetRowSpan((XmlElement)lSourceNode);
                        lNewRow.SetAttribute(Messages.GetString(6553), lColumnSpan.ToString());

                        for (int i = lColumnIndex; i < lColumnIndex + lColumnSpan; i += 1)
                        {
                            // Each column the cell covers is marked with the number of further
                            // rows it occupies. A row span of 1 stores 0, so the column is free
                            // again in the next row.
                            aRowSpans[i] = lRowSpan - 1;
                        }

                        lColumnIndex += lColumnSpan;
                    }

                    AppendRemainingNodes(lNewRow, lSourceNode.FirstChild, lCellChildSettings, aStyleSheet, aElementStack);
                    // Empty rows are dropped, but the element still counts the columns it covered
                    // above.
                    if (lNewRow.HasChildNodes)
                    {
                        aResultElement.AppendChild(lNewRow);
                    }
                    aElementStack.RemoveAt(aElementStack.Count - 1);
                    lSourceNode = lSourceNode.NextSibling;
                }
                else
                {
                    lSourceNode = lSourceNode.NextSibling;
                }
            }
            return lSourceNode;
        }

        /// <summary>
        /// Each call to TransformNode returns the last node it consumed, so the loop continues
        /// after it and does not convert any node twice. A null return ends the loop.
        /// </summary>
        private static void AppendRemainingNodes(XmlElement aResultElement, XmlNode aStartNode, Hashtable aSettings, StyleSheet aStyleSheet, List<XmlElement> aElementStack)
        {
            XmlNode lSourceNode = aStartNode;
            while (null != lSourceNode)
            {
                lSourceNode = TransformNode(aResultElement, lSourceNode, aSettings, aStyleSheet, aElementStack);
                lSourceNode = (null != lSourceNode) ? lSourceNode.NextSibling : null;
            }
        }

        /// <summary>
        /// Returns null for a table with no child nodes, or when any part fails to measure.
        /// </summary>
        private static ArrayList MeasureColumnEdges(XmlElement aTableElement, StyleSheet aStyleSheet)
        {
            if (!aTableElement.HasChildNodes)
            {
                return null;
            }

            bool lValid = true;
            ArrayList lColumnEdges = new ArrayList();
            ArrayList lRowSpans = new ArrayList();
            XmlNode lSourceNode = aTableElement.FirstChild;
            double lMaxWidth = 0;

            while (null != lSourceNode && lValid)
            {
                string lName = lSourceNode.LocalName;
                if (lName == Messages.GetString(9494))
                {
                    double lWidth = ComputeMaxWidth((XmlElement)lSourceNode, lColumnEdges, lRowSpans, lMaxWidth, aStyleSheet);
                    // The helpers return -1 on failure. Since lMaxWidth starts at 0 and only
                    // grows, -1 always reaches the else branch and invalidates the table.
                    if (lWidth > lMaxWidth)
                    {
                        lMaxWidth = lWidth;
                    }
                    else if (lWidth == -1)
                    {
                        lValid = false;
                    }
                }
                else if (lName == Messages.GetString(9527))
                {
                    double lWidth = ComputeColumnWidth((XmlElement)lSourceNode, lColumnEdges, lRowSpans, lMaxWidth, aStyleSheet);
                    if (lWidth > lMaxWidth)
                    {
                        lMaxWidth = lWidth;
                    }
                    else if (lWidth == -1)
                    {
                        lValid = false;
                    }
                }
                else if (lName == Messages.GetString(9532))
                {
                    // A child named by Messages.GetString(9532) directly under the table makes the
                    // whole measurement invalid.
                    lValid = false;
                }

                lSourceNode = lSourceNode.NextSibling;
            }

            if (lValid)
            {
                // The widest measured width is appended as the final edge before the list is
                // handed to ReadAllValues.
                lColumnEdges.Add(lMaxWidth);
                ReadAllValues(lColumnEdges);
            }
            else
            {
                lColumnEdges = null;
            }
            return lColumnEdges;
        }
    }
}

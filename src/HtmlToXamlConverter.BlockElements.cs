using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Xml;

namespace Holders
{
    public static partial class HtmlToXamlConverter
    {
        /// <summary>
        /// Writes each setting whose key, letters only, names a property of the element kind
        /// (block or inline), through that property's converter; thickness properties get the
        /// value on all four edges.
        /// </summary>
        private static void ApplySettings(XmlElement element, Hashtable settings, bool isBlock)
        {
            foreach (FieldInfo field in (isBlock ? typeof(Block) : typeof(Inline)).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
            {
                DependencyProperty property = field.GetValue(null) as DependencyProperty;
                if (property == null)
                {
                    continue;
                }
                foreach (DictionaryEntry entry in settings)
                {
                    string value = entry.Value as string;
                    if (value == null || string.Compare(LettersOf((string)entry.Key), property.Name, true) != 0)
                    {
                        continue;
                    }
                    if (property.PropertyType == typeof(Thickness))
                    {
                        WriteThickness(element, property.Name, value, value, value, value);
                    }
                    else
                    {
                        WriteConvertibleProperty(element, property, value);
                    }
                }
            }
        }

        private static string LettersOf(string key)
        {
            var letters = new System.Text.StringBuilder();
            foreach (char c in key)
            {
                if (char.IsLetter(c))
                {
                    letters.Append(c);
                }
            }
            return letters.ToString();
        }

        /// <summary>
        /// A list: each child element becomes one paragraph in parent, under the list's settings.
        /// </summary>
        private static void MergeList(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
        {
            Hashtable elementSettings;
            Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
            for (XmlNode child = source.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is XmlElement)
                {
                    elementStack.Add((XmlElement)child);
                    MergeParagraph(parent, (XmlElement)child, childSettings, styleSheet, elementStack);
                    elementStack.RemoveAt(elementStack.Count - 1);
                }
            }
        }

        /// <summary>
        /// A table: its columns are measured, then its row groups and rows are written into one
        /// element. Returns the table itself, the last node consumed.
        /// </summary>
        private static XmlNode MergeTable(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
        {
            Hashtable elementSettings;
            Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
            XmlElement table = parent.OwnerDocument.CreateElement(null, Messages.Get(7355), namespaceUri);
            ApplySettings(table, elementSettings, true);
            ArrayList columnEdges = MeasureColumnEdges(source, styleSheet);
            WriteColumns(source, table, columnEdges, childSettings, styleSheet, elementStack);
            XmlNode node = source.FirstChild;
            while (node != null)
            {
                if (node.LocalName == Messages.GetString(9494))
                {
                    // A row group: its rows are merged under the group's own settings.
                    elementStack.Add((XmlElement)node);
                    Hashtable groupSettings;
                    Hashtable groupChildSettings = MergeSectionSettings((XmlElement)node, childSettings, out groupSettings, styleSheet, elementStack);
                    ProcessColumnGroup(table, node.FirstChild, groupChildSettings, columnEdges, styleSheet, elementStack);
                    elementStack.RemoveAt(elementStack.Count - 1);
                    node = node.NextSibling;
                }
                else
                {
                    // Rows straight under the table run up to the next row group.
                    node = ProcessColumnGroup(table, node, childSettings, columnEdges, styleSheet, elementStack);
                }
            }
            if (table.HasChildNodes)
            {
                parent.AppendChild(table);
            }
            return source;
        }

        /// <summary>
        /// An image: nothing is written, as the program ships no image its texts could name.
        /// </summary>
        private static void MergeImage(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
        {
        }

        /// <summary>
        /// Narrows the result to the element recorded at the fragment marker, when one was seen.
        /// </summary>
        private static XmlElement ResolveTarget(XmlElement result)
        {
            return fragmentElement != null ? fragmentElement : result;
        }
    }

    /// <summary>Name tests of the source markup: inline and block elements.</summary>
    internal static class ReservedNameChecks
    {
        // The inline names are the ones whose formatting MergeSectionSettings reads, and the link.
        private static readonly int[] inlineNames = { 9637, 4938, 5239, 9584, 4987, 9715, 9630, 9735, 5422, 30, 9684, 9542 };
        // The block names are the ones TransformNode routes to a block builder.
        private static readonly int[] blockNames = { 8173, 9766, 9806, 9818, 9862, 9745, 9775, 5573, 9790, 9491, 9827, 9832, 9837, 9842, 9847, 9852, 12778, 9880, 9476, 9813, 9481, 9897, 9857, 9902, 9799, 4597, 9486 };

        public static bool IsInline(string name)
        {
            return IsOneOf(name, inlineNames);
        }

        public static bool IsBlock(string name)
        {
            return IsOneOf(name, blockNames);
        }

        private static bool IsOneOf(string name, int[] ids)
        {
            foreach (int id in ids)
            {
                if (name == Messages.Get(id))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reads an element's style entries into its section settings: first the style-sheet rules
    /// that match it, then its own style attribute, so its own entries win.
    /// </summary>
    internal static class StyleCollector
    {
        public static void Collect(XmlElement element, string name, StyleSheet styleSheet, Hashtable sectionSettings, List<XmlElement> elements)
        {
            AddEntries(sectionSettings, styleSheet.FindMatchingValue(name, elements));
            AddEntries(sectionSettings, HtmlToXamlConverter.FindNodeValue(element, Messages.GetString(16)));
        }

        // The same entry and pair separators as the style text read by FindKeyValue.
        private static void AddEntries(Hashtable sectionSettings, string text)
        {
            if (text == null)
            {
                return;
            }
            foreach (string entry in text.Split(new[] { (char)KeyFactory.GetInt32(5364) }))
            {
                string[] parts = entry.Split(new[] { (char)KeyFactory.GetInt32(5380) });
                if (parts.Length == KeyFactory.GetInt32(5384))
                {
                    sectionSettings[parts[KeyFactory.GetInt32(5388)].Trim().ToUpper()] = parts[KeyFactory.GetInt32(5392)].Trim();
                }
            }
        }
    }

    /// <summary>Reads the source text, well-formed markup, into its root element.</summary>
    internal static class XmlLoader
    {
        public static XmlElement Load(string text)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);
            return document.DocumentElement;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

// Call proxies of the dialogs, the info windows and the HTML-to-FlowDocument converter
// (HtmlToXamlConverter, StyleSheet, FlowDocumentLoader): each wraps the one call its callers make.
namespace Holders
{
    internal static class PageTextCatalog
    {
        public static void Invoke(List<string> list, string text) { list.Add(text); }
    }

    internal static class CellCatalog
    {
        public static XmlDocument Create() { return new XmlDocument(); }
    }

    internal static class XmlElementFactory
    {
        public static XmlElement Invoke(XmlDocument document, string prefix, string name, string namespaceUri) { return document.CreateElement(prefix, name, namespaceUri); }
    }

    internal static class DefaultHolder46
    {
        public static List<XmlElement> Create(int capacity) { return new List<XmlElement>(capacity); }
    }

    internal static class DefaultHolder73
    {
        public static Hashtable Create() { return new Hashtable(); }
        public static Hashtable CreateTable() { return new Hashtable(); }
    }

    internal static class SharedHolder1042
    {
        public static void Invoke(XmlElement element, string name, string value) { element.SetAttribute(name, value); }
        public static void Execute(XmlElement element, string name, string value) { element.SetAttribute(name, value); }
    }

    internal static class XmlTextAccess
    {
        public static string Invoke(XmlElement element) { return element.OuterXml; }
    }

    internal static class InstanceHolder52
    {
        public static XmlAttributeCollection Invoke(XmlElement element) { return element.Attributes; }
    }

    internal static class ClockCatalog
    {
        public static int Invoke(XmlAttributeCollection attributes) { return attributes.Count; }
    }

    internal static class NodeListAccess
    {
        public static XmlAttribute Invoke(XmlAttributeCollection attributes, int index) { return attributes[index]; }
    }

    internal static class SharedHolder602
    {
        public static string Invoke(XmlAttribute attribute) { return attribute.LocalName; }
    }

    internal static class InstanceHolder63
    {
        public static string Invoke(XmlNode node) { return node.Value; }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(XmlNode node) { return node.Value; }
    }

    internal static class SingletonHolderFive
    {
        public static bool Invoke(string text, string value) { return text.StartsWith(value); }
        public static bool Execute(string text, string value) { return text.StartsWith(value); }
    }

    internal static class LengthAccess
    {
        public static int Invoke(string text) { return text.Length; }
        public static int Execute(string text) { return text.Length; }
    }

    internal static class SharedHolder332
    {
        public static string Invoke(string text) { return text.Trim(); }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(string text) { return text.Trim(); }
    }

    internal static class ElementValueReader
    {
        public static string Invoke(XmlElement element) { return element.NamespaceURI; }
    }

    internal static class StaticHolder034
    {
        public static string Invoke(XmlNode node) { return node.LocalName; }
        public static string GetName(XmlNode node) { return node.LocalName; }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(XmlNode node) { return node.LocalName; }
    }

    internal static class StaticHolder094
    {
        public static XmlNode Invoke(XmlNode node) { return node.FirstChild; }
    }

    internal static class NextSiblingAccessor
    {
        public static XmlNode Invoke(XmlNode node) { return node.NextSibling; }
    }

    internal static class NodeHasChildren
    {
        public static bool Invoke(XmlNode node) { return node.HasChildNodes; }
    }

    internal static class InstanceHolder95
    {
        public static XmlDocument Invoke(XmlNode node) { return node.OwnerDocument; }
    }

    /// <summary>A wrapper is kept only when it carries settings.</summary>
    internal static class ElementValidator
    {
        public static bool Invoke(XmlElement element) { return element.HasAttributes; }
    }

    internal static class SingletonHolder113
    {
        public static void Invoke(List<XmlElement> list, XmlElement element) { list.Add(element); }
    }

    internal static class ListRemover
    {
        public static void Invoke(List<XmlElement> list, int index) { list.RemoveAt(index); }
    }

    internal static class InstanceHolder121
    {
        public static int Invoke(List<XmlElement> list) { return list.Count; }
    }

    internal static class SharedHolder102
    {
        public static XmlNode Invoke(XmlElement parent, XmlNode child) { return parent.AppendChild(child); }
    }

    internal static class Marker060
    {
        public static XmlText Invoke(XmlDocument document, string text) { return document.CreateTextNode(text); }
    }

    internal static class DefaultHolder442
    {
        public static bool Test(char c) { return char.IsControl(c); }
    }

    internal static class StaticHolder071
    {
        public static char Invoke(string text, int index) { return text[index]; }
    }

    internal static class StringSlicer
    {
        public static string Invoke(string text, int start, int count) { return text.Remove(start, count); }
        public static string Execute(string text, int start, int count) { return text.Remove(start, count); }
    }

    internal static class Marker072
    {
        public static string Invoke(string text, char oldChar, char newChar) { return text.Replace(oldChar, newChar); }
    }

    internal static class InstanceHolder76
    {
        public static int Invoke(ArrayList list) { return list.Count; }
    }

    internal static class InstanceHolder77
    {
        public static object Invoke(ArrayList list, int index) { return list[index]; }
    }

    internal static class InstanceHolder152
    {
        public static void Invoke(ArrayList list, int index, object value) { list[index] = value; }
    }

    internal static class SharedHolder45
    {
        public static void Invoke(ArrayList list, int index, object value) { list.Insert(index, value); }
    }

    internal static class InstanceHolder98
    {
        public static int Invoke(ArrayList list, object value) { return list.Add(value); }
    }

    internal static class SharedHolder49
    {
        public static double Invoke(double value, double floor) { return Math.Max(value, floor); }
    }

    internal static class SwitchCatalog
    {
        public static string Invoke(ref double value) { return value.ToString(CultureInfo.InvariantCulture); }
    }

    internal static class JoinHolder
    {
        public static string Invoke(object first, object second, object third) { return string.Concat(first, second, third); }
    }

    internal static class SharedHolder55
    {
        public static string Invoke(object[] parts) { return string.Concat(parts); }
        public static string Execute(object[] parts) { return string.Concat(parts); }
    }

    internal static class DefaultHolder03
    {
        public static TypeConverter Invoke(Type type) { return TypeDescriptor.GetConverter(type); }
    }

    internal static class Marker087
    {
        public static Type Execute(DependencyProperty property) { return property.PropertyType; }
    }

    internal static class Marker069
    {
        public static object Execute(TypeConverter converter, string text) { return converter.ConvertFromInvariantString(text); }
    }

    internal static class NameHolder
    {
        public static string Execute(DependencyProperty property) { return property.Name; }
    }

    internal static class DictionaryEnumeratorSource
    {
        public static IDictionaryEnumerator GetEnumerator(Hashtable table) { return table.GetEnumerator(); }
    }

    internal static class SingletonHolder73
    {
        public static bool MoveNext(IDictionaryEnumerator enumerator) { return enumerator.MoveNext(); }
    }

    internal static class KeyReader
    {
        public static object GetKey(IDictionaryEnumerator enumerator) { return enumerator.Key; }
    }

    internal static class SharedHolder29
    {
        public static object GetValue(IDictionaryEnumerator enumerator) { return enumerator.Value; }
    }

    internal static class TableWriter
    {
        public static void SetItem(Hashtable table, object key, object value) { table[key] = value; }
    }

    internal static class DoubleParser
    {
        public static bool Execute(string text, ref double value) { return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }
    }

    internal static class StaticHolder055
    {
        public static bool Execute(double value) { return double.IsNaN(value); }
    }

    internal static class Marker012
    {
        public static Thread Execute() { return Thread.CurrentThread; }
    }

    internal static class SharedHolder01
    {
        public static int Invoke(Thread thread) { return thread.ManagedThreadId; }
    }

    internal static class StaticHolder092
    {
        public static string Execute(ref int value) { return value.ToString(); }
        public static string Invoke(ref int value) { return value.ToString(); }
    }

    internal static class InstanceHolder252
    {
        public static long Execute() { return ZenbeviaUtils.Utils.UnixTimestampMS; }
        public static long Run() { return ZenbeviaUtils.Utils.UnixTimestampMS; }
        public static long Invoke() { return ZenbeviaUtils.Utils.UnixTimestampMS; }
    }

    internal static class TraceWriter
    {
        public static void Execute(string text) { Trace.WriteLine(text); }
    }

    internal static class IconCatalog
    {
        public static bool Execute(string text) { return string.IsNullOrEmpty(text); }
    }

    internal static class ErrorCatalog
    {
        public static void Invoke(Dictionary<string, string> table, string key, string value) { table[key] = value; }
    }

    internal static class SingletonHolder12
    {
        public static Dictionary<string, string> Execute() { return new Dictionary<string, string>(); }
    }

    internal static class StringReplacer
    {
        public static string Invoke(string text, string oldValue, string newValue) { return text.Replace(oldValue, newValue); }
    }

    internal static class InstanceHolder103
    {
        public static StringBuilder cbdeb2808645d989f6cf0c908ad1ce69d(StringBuilder builder, string text) { return builder.Append(text); }
    }

    internal static class InstanceHolder83
    {
        public static int cbdeb2808645d989f6cf0c908ad1ce69d(string text, string value) { return text.IndexOf(value); }
    }

    internal static class SharedHolder792
    {
        public static int cbdeb2808645d989f6cf0c908ad1ce69d(string text, string value, int start) { return text.IndexOf(value, start); }
    }

    internal static class OptionCatalog
    {
        public static string c8b8955ad74c1cb7bc866b2314c43275f(string first, string second, string third) { return string.Concat(first, second, third); }
    }

    internal static class SharedHolder14
    {
        public static int cbdeb2808645d989f6cf0c908ad1ce69d(string text, char value) { return text.IndexOf(value); }
    }

    internal static class Marker007
    {
        public static void Invoke(RichTextBox box) { box.ScrollToHome(); }
    }
}

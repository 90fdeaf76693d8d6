using System.Collections.Generic;
using System.Globalization;

namespace Holders
{
    // Call proxies of the start-up configuration, the text tables and the controller presets.

    internal static class HistoryCatalog
    {
        public static void Add(Dictionary<int, string> texts, int key, string text) { texts[key] = text; }
        public static void AddEntry(Dictionary<int, string> texts, int key, string text) { texts[key] = text; }
    }

    internal static class ItemCatalog
    {
        public static void Assign(ITextTable table, Dictionary<int, string> texts) { table.Textos = texts; }
    }

    internal static class DefaultHolder28
    {
        public static void Assign(ITextTable table, Dictionary<int, string> texts) { table.Textos = texts; }
    }

    internal static class SharedHolder36
    {
        public static string Invoke(Dictionary<int, string> texts, int key) { return texts[key]; }
    }

    internal static class InstanceHolder292
    {
        public static bool Invoke(ref int? value) { return value.HasValue; }
        public static bool Call(ref int? value) { return value.HasValue; }
    }

    internal static class StaticHolder037
    {
        public static int Invoke(ref int? value) { return value.Value; }
    }

    internal static class ListFactory
    {
        public static List<MidiControllerPreset> Invoke() { return new List<MidiControllerPreset>(); }
        public static List<string> Create() { return new List<string>(); }
    }

    internal static class ListProxy
    {
        public static void Invoke(List<MidiControllerPreset> list, MidiControllerPreset preset) { list.Add(preset); }
    }

    internal static class DefaultHolder118
    {
        public static bool InvokeStatic(string a, string b) { return a != b; }
        public static bool Invoke(string a, string b) { return a != b; }
        public static bool AreEqual(string a, string b) { return a != b; }
        public static bool Test(string a, string b) { return a != b; }
        public static bool c8b8955ad74c1cb7bc866b2314c43275f(string a, string b) { return a != b; }
    }

    internal static class SharedHolder104
    {
        public static string Invoke(string text) { return text.ToUpper(); }
        public static string Execute(string text) { return text.ToUpper(); }
        public static string Normalize(string text) { return text.ToUpper(); }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(string text) { return text.ToUpper(); }
    }

    internal static class InstanceHolder16
    {
        public static string Invoke(CultureInfo culture) { return culture.TwoLetterISOLanguageName; }
    }

    internal static class StaticHolder080
    {
        public static CultureInfo InvokeStatic() { return CultureInfo.CurrentUICulture; }
    }
}

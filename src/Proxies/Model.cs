using System;
using System.IO;
using System.Reflection;

// Call proxies of the data model area (Core.Modelo, Vector2, EmbeddedResourceLoader): each wraps
// the one call its callers make.
namespace Holders
{
    internal static class SingletonHolder31
    {
        public static ActionKind Invoke(Core.Modelo.Accion accion) { return accion.TipoAccion; }
    }

    internal static class Marker016
    {
        public static string Invoke(Core.Modelo.Accion accion) { return accion.Key; }
        public static string Call(Core.Modelo.Accion accion) { return accion.Key; }
    }

    internal static class SharedHolder04
    {
        public static string[] Call(string text, char[] separators) { return text.Split(separators); }
        public static string[] Invoke(string text, char[] separators) { return text.Split(separators); }
    }

    internal static class SharedHolder96
    {
        public static bool Invoke(string text, out int result) { return int.TryParse(text, out result); }
        public static bool Evaluate(string text, ref int result) { return int.TryParse(text, out result); }
    }

    internal static class DefaultHolder36
    {
        public static void Invoke(ref int? target, int value) { target = value; }
        public static void Call(ref int? target, int value) { target = value; }
    }

    internal static class InstanceHolder62
    {
        public static bool Call(string text, string value) { return text.Contains(value); }
        public static bool Invoke(string text, string value) { return text.EndsWith(value); }
    }

    internal static class ReplaceHolder
    {
        public static string Call(string text, string oldValue, string newValue) { return text.Replace(oldValue, newValue); }
    }

    internal static class EmptyStringHolder
    {
        public static string Invoke() { return string.Empty; }
    }

    internal static class LengthHolder
    {
        public static int Call(string text) { return text.Length; }
    }

    internal static class SingletonHolder81
    {
        public static string Call(string text, int start, int length) { return text.Substring(start, length); }
        public static string Invoke(string text, int start, int length) { return text.Substring(start, length); }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(string text, int start, int length) { return text.Substring(start, length); }
    }

    internal static class StringEqualityChecker
    {
        public static bool Invoke(string a, string b) { return string.Equals(a, b); }
        public static bool InvokeStatic(string a, string b) { return string.Equals(a, b); }
        public static bool AreEqual(string a, string b) { return string.Equals(a, b); }
        public static bool Test(string a, string b) { return string.Equals(a, b); }
        public static bool Evaluate(string a, string b) { return string.Equals(a, b); }
        public static bool Execute(string a, string b) { return string.Equals(a, b); }
        public static bool c8b8955ad74c1cb7bc866b2314c43275f(string a, string b) { return string.Equals(a, b); }
    }

    internal static class PointXAccessor
    {
        public static float Invoke(ref System.Drawing.Point point) { return point.X; }
    }

    internal static class DefaultHolder112
    {
        public static float Invoke(ref System.Drawing.Point point) { return point.Y; }
    }

    internal static class DefaultHolder49
    {
        public static double Invoke(double value) { return Math.Sqrt(value); }
    }

    internal static class ArcCosineHolder
    {
        public static double Invoke(double value) { return Math.Acos(value); }
    }

    internal static class InstanceHolder34
    {
        public static float Call(BinaryReader reader) { return reader.ReadSingle(); }
    }

    internal static class TitleCatalog
    {
        public static void Call(BinaryWriter writer, float value) { writer.Write(value); }
    }

    internal static class HashCodeHolder
    {
        public static int Invoke(Vector2 vector) { return vector.X.GetHashCode() ^ vector.Y.GetHashCode(); }
    }

    internal static class InstanceHolder542
    {
        public static Assembly InvokeStatic() { return typeof(InstanceHolder542).Assembly; }
    }
}

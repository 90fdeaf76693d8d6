using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Core.Modelo;

// Call proxies of the input area (LayerConfiguration, the MIDI sources, Sheet, SysexPatchUploader,
// the keyboard hooks): each wraps the one call its callers make.
namespace Holders
{
    internal static class InstanceHolder102
    {
        public static string Invoke(List<string> list, int index) { return list[index]; }
    }

    internal static class Marker006
    {
        public static int Invoke(List<string> list) { return list.Count; }
    }

    internal static class ByteListFactory
    {
        public static List<byte> Create() { return new List<byte>(); }
    }

    internal static class InstanceHolder1022
    {
        public static void Invoke(List<byte> list, IEnumerable<byte> bytes) { list.AddRange(bytes); }
    }

    internal static class ByteArrayWrapper
    {
        public static IEnumerable<byte> Create(byte[] bytes) { return bytes; }
    }

    internal static class ByteListAppender
    {
        public static void Invoke(List<byte> list, byte value) { list.Add(value); }
    }

    internal static class ByteArrayConverter
    {
        public static byte[] Invoke(List<byte> list) { return list.ToArray(); }
    }

    internal static class HeaderProvider
    {
        public static Encoding Create() { return Encoding.ASCII; }
        public static Encoding Run() { return Encoding.ASCII; }
    }

    internal static class Concatenator
    {
        public static byte[] Invoke(Encoding encoding, string text) { return encoding.GetBytes(text); }
    }

    internal static class SharedHolder26
    {
        public static string Create(string format, object arg) { return string.Format(format, arg); }
        public static string Call(string format, object arg) { return string.Format(format, arg); }
    }

    internal static class TemplateFormatter
    {
        public static string Create(string format, object arg0, object arg1) { return string.Format(format, arg0, arg1); }
        public static string Invoke(string format, object arg0, object arg1) { return string.Format(format, arg0, arg1); }
    }

    internal static class SharedHolder111
    {
        public static ManualResetEvent Create(bool signaled) { return new ManualResetEvent(signaled); }
    }

    internal static class InstanceHolder54
    {
        public static bool Invoke(ManualResetEvent handle, int milliseconds) { return handle.WaitOne(milliseconds); }
    }

    internal static class SingletonHolderTen
    {
        public static void Invoke(ManualResetEvent handle) { handle.Close(); }
    }

    internal static class SharedHolder152
    {
        public static bool Invoke(ManualResetEvent handle) { return handle.Set(); }
    }

    internal static class DefaultHolder12
    {
        public static int Create(float value) { return Convert.ToInt32(value); }
        public static int Run(float value) { return Convert.ToInt32(value); }
    }

    internal static class PanelCatalog
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.Zona == ZonasControladoresEnum.FaderBank; }
    }

    internal static class SharedHolder83
    {
        public static TiposMensajesMIDIEnum Invoke(ControlMIDI control) { return control.TipoMensajeMIDI; }
    }

    internal static class StaticHolder072
    {
        public static int Invoke(ControlMIDI control) { return control.Canal; }
    }

    internal static class SharedHolder17
    {
        public static int? Invoke(ControlMIDI control) { return control.Direccion; }
    }

    internal static class StaticHolder028
    {
        public static int? Invoke(ControlMIDI control) { return control.Shift; }
    }

    internal static class ControlModelSetter
    {
        public static void Invoke(ControlMIDI control, string device) { control.IdDispositivo = device; }
    }

    internal static class ControlTypeSetter
    {
        public static void Invoke(ControlMIDI control, TiposMensajesMIDIEnum type) { control.TipoMensajeMIDI = type; }
    }

    internal static class ControlDataSetter
    {
        public static void Invoke(ControlMIDI control, int data) { control.Direccion = data; }
    }

    internal static class Marker033
    {
        public static ModelosControladoresMIDIEnum Invoke(ControladorMIDI controller) { return controller.Modelo; }
    }

    internal static class InstanceHolder69
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.LCDs; }
        public static bool Execute(ControladorMIDI controller) { return controller.LCDs; }
    }

    internal static class InstanceHolder127
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.TimecodeDisplay; }
    }

    internal static class Marker049
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.AssignmentDisplay; }
    }

    internal static class InstanceHolder48
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.FadersMotorizados; }
        public static bool Call(ControladorMIDI controller) { return controller.FadersMotorizados; }
    }

    internal static class ModelCheck
    {
        public static bool Invoke(ControladorMIDI controller) { return controller.Meters; }
    }

    internal static class LimitSelector
    {
        public static int Run(int value, int limit) { return Math.Max(value, limit); }
    }

    internal static class CanvasCatalog
    {
        public static bool Run(string text) { return string.IsNullOrEmpty(text); }
        public static bool Invoke(string text) { return string.IsNullOrEmpty(text); }
        public static bool Call(string text) { return string.IsNullOrEmpty(text); }
    }

    internal static class SharedHolder18
    {
        public static string Invoke(string text) { return text.ToUpper(); }
    }

    internal static class HeaderCatalog
    {
        public static string Invoke(string text, int width, char fill) { return text.PadRight(width, fill); }
    }

    internal static class Marker119
    {
        public static string Invoke(string text, int width, char fill) { return text.PadLeft(width, fill); }
    }

    internal static class InstanceHolder14
    {
        public static string Invoke(string text, int width) { return text.PadRight(width); }
        public static string Execute(string text, int width) { return text.PadRight(width); }
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

// Call proxies of the mixer follow (VirtualControllerBase, its parsers, the channel listeners and
// ProgressWindow): each wraps the one call its callers make.
namespace Holders
{
    internal static class InstanceHolder120
    {
        public static void Invoke(ProgressWindow window) { window.InitializeComponent(); }
    }

    internal static class ActiveHolder
    {
        public static bool Invoke(ProgressWindow window) { return window.DeshabilitarDeactivated; }
    }

    internal static class SharedHolder97
    {
        public static void Invoke(FrameworkElement element, RoutedEventHandler handler) { element.Loaded += handler; }
        public static void Call(FrameworkElement element, RoutedEventHandler handler) { element.Loaded += handler; }
    }

    internal static class InstanceHolder66
    {
        public static void Invoke(Window window, EventHandler handler) { window.Activated += handler; }
    }

    internal static class DeactivatedHolder
    {
        public static void Invoke(Window window, EventHandler handler) { window.Deactivated += handler; }
    }

    internal static class SingletonHolder78
    {
        public static void Invoke(UIElement element, MouseButtonEventHandler handler) { element.MouseDown += handler; }
    }

    internal static class SettingHolder
    {
        public static void Invoke(Window window, string caption) { window.Title = caption; }
    }

    internal static class InteropHolder
    {
        public static WindowInteropHelper Invoke(Window window) { return new WindowInteropHelper(window); }
    }

    internal static class InstanceHolder93
    {
        public static IntPtr Invoke(WindowInteropHelper helper) { return helper.Handle; }
    }

    internal static class WorkAreaHolder
    {
        public static Rect Invoke() { return SystemParameters.WorkArea; }
    }

    internal static class Marker030
    {
        public static double Invoke(ref Rect area) { return area.Right; }
    }

    internal static class DefaultHolder692
    {
        public static double Invoke(ref Rect area) { return area.Bottom; }
    }

    internal static class WidthHolder
    {
        public static double Invoke(Window window) { return window.Width; }
    }

    internal static class StaticHolder105
    {
        public static double Invoke(Window window) { return window.Height; }
    }

    internal static class Marker009
    {
        public static void Invoke(Window window, double left) { window.Left = left; }
    }

    internal static class TopHolder
    {
        public static void Invoke(Window window, double top) { window.Top = top; }
    }

    internal static class InstanceHolder107
    {
        public static void Apply(UIElement element, Visibility visibility) { element.Visibility = visibility; }
        public static void Invoke(UIElement element, Visibility visibility) { element.Visibility = visibility; }
    }

    internal static class DefaultHolder732
    {
        public static Uri Invoke(string uri, UriKind kind) { return new Uri(uri, kind); }
    }

    internal static class Marker010
    {
        public static void Invoke(object component, Uri locator) { Application.LoadComponent(component, locator); }
    }

    /// <summary>The model of the mixer, as its number.</summary>
    internal static class SharedHolder70
    {
        public static int Apply(MixerDevice device) { return (int)device.Modelo; }
    }

    internal static class InstanceHolder702
    {
        public static int Invoke(MixerDevice device) { return device.NumeroCanalesPrevio; }
        public static int Call(MixerDevice device) { return device.NumeroCanalesPrevio; }
    }

    internal static class Marker014
    {
        public static string Invoke(string text, int start) { return text.Substring(start); }
        public static string Execute(string text, int start) { return text.Substring(start); }
        public static string cbdeb2808645d989f6cf0c908ad1ce69d(string text, int start) { return text.Substring(start); }
    }

    internal static class DefaultHolder722
    {
        public static bool Invoke<T>(ref T? value) where T : struct { return value.HasValue; }
    }

    internal static class HarborHolder
    {
        public static int Invoke(FileVersionInfo version) { return version.FileMajorPart; }
        public static int Read(FileVersionInfo version) { return version.FileMajorPart; }
    }

    internal static class SharedHolder232
    {
        public static int Invoke(FileVersionInfo version) { return version.FileMinorPart; }
        public static int Read(FileVersionInfo version) { return version.FileMinorPart; }
    }

    internal static class StaticHolder100
    {
        public static int Invoke(int[,] table, int row, int column) { return table[row, column]; }
    }

    internal static class RepositorySingleton
    {
        public static int Invoke(double value) { return Convert.ToInt32(value); }
        public static int Call(double value) { return Convert.ToInt32(value); }
    }

    internal static class DelayHolder
    {
        public static void Invoke(int milliseconds) { Thread.Sleep(milliseconds); }
    }
}

using System;
using System.Windows.Threading;

// Call proxies of App, the main editor, the message window and the discovery dialog: each wraps
// the one call its callers make.
namespace Holders
{
    internal static class DefaultHolder20
    {
        public static void Invoke(MessageWindow window) { window.InitializeComponent(); }
    }

    /// <summary>The mixer model of the configuration, as its number.</summary>
    internal static class LayoutHolder
    {
        public static int Apply(ConfiguracionXR configuration) { return (int)configuration.ModeloMezclador; }
    }

    internal static class DispatcherHolder
    {
        public static Dispatcher Invoke(DispatcherObject target) { return target.Dispatcher; }
    }

    internal static class InvokeHolder
    {
        public static object Apply(Dispatcher dispatcher, Delegate method, object[] args) { return dispatcher.Invoke(method, args); }
    }
}

// Call proxies of the mapping editor and its controls (see shared/HOWTO.md).
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Holders
{
    internal static class InitHolder
    {
        public static void Call(IComponentConnector component) { component.InitializeComponent(); }
    }

    internal static class DesignHolder
    {
        public static bool Call(DependencyObject element) { return DesignerProperties.GetIsInDesignMode(element); }
    }

    internal static class ListHolder
    {
        public static void Invoke<T>(List<T> list, T item) { list.Add(item); }
    }

    internal static class InstanceHolder105
    {
        public static void Invoke<T>(List<T> list, IEnumerable<T> items) { list.AddRange(items); }
    }

    internal static class SharedHolder110
    {
        public static void Invoke(ControlItem item, Core.Modelo.Mapeado mapeado) { item.Mapeado = mapeado; }
    }

    internal static class SetCatalog
    {
        public static TValue Invoke<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key) { return dictionary[key]; }
    }

    internal static class SingletonHolder74
    {
        public static TValue Invoke<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key) { return dictionary[key]; }
    }

    internal static class InstanceHolder15
    {
        public static void Invoke(HeaderedContentControl control, object header) { control.Header = header; }
    }

    internal static class InstanceHolder109
    {
        public static void Invoke(ContentControl control, object content) { control.Content = content; }
        public static void Apply(ContentControl control, object content) { control.Content = content; }
    }

    internal static class ConfigHolder
    {
        public static EvbeRo.Modelo.ModeloMezcladorDigitalEnum Invoke(ConfiguracionXR configuracion) { return configuracion.ModeloMezclador; }
    }

    internal static class VisibilityHolder
    {
        public static Visibility FromFlag(bool visible) { return visible ? Visibility.Visible : Visibility.Collapsed; }
    }

    internal static class SingletonHolder184
    {
        public static List<ControlSurface> Call() { return new List<ControlSurface>(); }
    }

    internal static class InstanceHolder253
    {
        public static void Invoke(List<ControlSurface> list, ControlSurface item) { list.Add(item); }
    }

    internal static class StaticHolder016
    {
        public static int Invoke<T>(List<T> list) { return list.Count; }
    }

    internal static class Sigil
    {
        public static T Invoke<T>(List<T> list, int index) { return list[index]; }
    }

    internal static class InstanceHolder063
    {
        public static void Call(Control control, int position) { control.TabIndex = position; }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Core.Modelo;
using EvbeRo.ControladorVirtual;

// Call proxies of the sync engine (ChannelSync): each wraps the one call its callers make. The
// collection ones are generic so that they serve ChannelSync's nested types as well.
namespace Holders
{
    // Dictionaries.
    internal static class InstanceHolder042
    {
        public static void Invoke<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
        public static void Call<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class InstanceHolderNine2
    {
        public static void Invoke<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class SingletonHolder175
    {
        public static void Invoke<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
        public static void Call<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class SingletonHolder24
    {
        public static void Call<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class StateMapSetter
    {
        public static void Call<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class LegendCatalog
    {
        public static void Invoke<K, V>(Dictionary<K, V> map, K key, V value) { map[key] = value; }
    }

    internal static class SectionCatalog
    {
        public static void Call<K, V>(Dictionary<K, V> map, K key, V value) { map.Add(key, value); }
    }

    internal static class Marker080
    {
        public static bool Invoke<K, V>(Dictionary<K, V> map, K key, ref V value) { return map.TryGetValue(key, out value); }
        public static bool Call<K, V>(Dictionary<K, V> map, K key, ref V value) { return map.TryGetValue(key, out value); }
    }

    internal static class ImageCatalog
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key, ref V value) { return map.TryGetValue(key, out value); }
    }

    internal static class DictionaryTryGet
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key, ref V value) { return map.TryGetValue(key, out value); }
    }

    internal static class InstanceHolder117
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key, ref V value) { return map.TryGetValue(key, out value); }
    }

    internal static class Marker038
    {
        public static bool Invoke<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class InstanceHolder46
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class SharedHolder73
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class SingletonHolder065
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class SingletonHolder194
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class Marker018
    {
        public static bool Invoke<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class SharedHolder432
    {
        public static bool Call<K, V>(Dictionary<K, V> map, K key) { return map.ContainsKey(key); }
    }

    internal static class DictionaryIndexer
    {
        public static V Invoke<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class SingletonHolder165
    {
        public static V Invoke<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class RouteListHolder
    {
        public static V Invoke<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class SourceLookup
    {
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class InstanceHolder43
    {
        public static V Invoke<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class InstanceHolder85
    {
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class SingletonHolder083
    {
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class SingletonHolder054
    {
        public static V Invoke<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class YonderHolder
    {
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class Marker003
    {
        public static V Call<K, V>(Dictionary<K, V> map, K key) { return map[key]; }
    }

    internal static class IndexListLookup
    {
        public static List<int> Call(Dictionary<string, List<int>> map, string key) { return map[key]; }
    }

    internal static class Marker100
    {
        public static Dictionary<K, V>.Enumerator Invoke<K, V>(Dictionary<K, V> map) { return map.GetEnumerator(); }
    }

    internal static class StateKeysGetter
    {
        public static Dictionary<K, V>.KeyCollection Call<K, V>(Dictionary<K, V> map) { return map.Keys; }
    }

    internal static class EncoderHolder
    {
        public static K Invoke<K, V>(ref KeyValuePair<K, V> pair) { return pair.Key; }
    }

    internal static class SingletonHolder97
    {
        public static K Invoke<K, V>(ref KeyValuePair<K, V> pair) { return pair.Key; }
    }

    internal static class SingletonHolder063
    {
        public static V Invoke<K, V>(ref KeyValuePair<K, V> pair) { return pair.Value; }
    }

    internal static class PairValueGetter
    {
        public static V Invoke<K, V>(ref KeyValuePair<K, V> pair) { return pair.Value; }
    }

    internal static class InstanceHolderOne
    {
        public static Dictionary<string, LayerEntry> Call() { return new Dictionary<string, LayerEntry>(); }
    }

    internal static class DictionaryCreator
    {
        public static Dictionary<string, Mapeado> Call() { return new Dictionary<string, Mapeado>(); }
    }

    internal static class SingletonHolder1010
    {
        public static Dictionary<CapasCanalesEnum, int> Invoke() { return new Dictionary<CapasCanalesEnum, int>(); }
    }

    internal static class BindingMapFactory
    {
        public static Dictionary<string, ChannelSync.ChannelBinding> Invoke() { return new Dictionary<string, ChannelSync.ChannelBinding>(); }
    }

    internal static class SyncCacheFactory
    {
        public static ChannelSync.SyncCache Invoke() { return new ChannelSync.SyncCache(); }
    }

    // Lists.
    internal static class SingletonHolder110
    {
        public static void Invoke<T>(List<T> list, T item) { list.Add(item); }
        public static void Call<T>(List<T> list, T item) { list.Add(item); }
    }

    internal static class NoteCatalog
    {
        public static void Call<T>(List<T> list, T item) { list.Add(item); }
    }

    internal static class IndexAppender
    {
        public static void Call(List<int> list, int item) { list.Add(item); }
    }

    internal static class IndexRemover
    {
        public static bool Call(List<int> list, int item) { return list.Remove(item); }
    }

    internal static class Marker023
    {
        public static void Invoke<T>(List<T> list, IEnumerable<T> items) { list.AddRange(items); }
    }

    internal static class SharedHolder822
    {
        public static void Call<T>(List<T> list) { list.Clear(); }
    }

    internal static class ListContains
    {
        public static bool Call<T>(List<T> list, T item) { return list.Contains(item); }
    }

    internal static class InstanceHolder32
    {
        public static bool Call<T>(List<T> list, T item) { return list.Contains(item); }
    }

    internal static class CountHolder
    {
        public static int Call<T>(List<T> list) { return list.Count; }
    }

    internal static class LogoCatalog
    {
        public static int Invoke<T>(List<T> list) { return list.Count; }
    }

    internal static class StaticHolder110
    {
        public static int Invoke<T>(List<T> list) { return list.Count; }
    }

    internal static class StaticHolder012
    {
        public static int Call<T>(List<T> list) { return list.Count; }
    }

    internal static class SharedHolder79
    {
        public static T Call<T>(List<T> list, int index) { return list[index]; }
    }

    internal static class SharedHolder712
    {
        public static T Call<T>(List<T> list, int index) { return list[index]; }
    }

    internal static class FlagCatalog
    {
        public static T Call<T>(List<T> list, int index) { return list[index]; }
    }

    internal static class InstanceHolder110
    {
        public static List<K> Invoke<K, V>(Dictionary<K, V>.KeyCollection keys) { return new List<K>(keys); }
    }

    internal static class ListEnumeratorFactory
    {
        public static List<T>.Enumerator Invoke<T>(List<T> list) { return list.GetEnumerator(); }
    }

    internal static class SingletonHolder53
    {
        public static List<T>.Enumerator Invoke<T>(List<T> list) { return list.GetEnumerator(); }
    }

    internal static class KeyListEnumeratorGetter
    {
        public static List<T>.Enumerator Call<T>(List<T> list) { return list.GetEnumerator(); }
    }

    internal static class WorkerEnumeratorGetter
    {
        public static List<T>.Enumerator Call<T>(List<T> list) { return list.GetEnumerator(); }
    }

    internal static class KeyEnumeratorMoveNext
    {
        public static bool Invoke<T>(ref List<T>.Enumerator enumerator) { return enumerator.MoveNext(); }
    }

    internal static class SingletonHolder062
    {
        public static bool Invoke<T>(ref List<T>.Enumerator enumerator) { return enumerator.MoveNext(); }
    }

    internal static class KeyEnumeratorCurrent
    {
        public static T Invoke<T>(ref List<T>.Enumerator enumerator) { return enumerator.Current; }
    }

    internal static class SingletonHolder46
    {
        public static T Invoke<T>(ref List<T>.Enumerator enumerator) { return enumerator.Current; }
    }

    internal static class InstanceHolderFourteen
    {
        public static List<LayerEntry> Invoke() { return new List<LayerEntry>(); }
        public static List<LayerEntry> Call() { return new List<LayerEntry>(); }
    }

    internal static class SharedHolder44
    {
        public static List<CanalesEnum> Call() { return new List<CanalesEnum>(); }
    }

    internal static class Marker011
    {
        public static List<int> Invoke() { return new List<int>(); }
    }

    internal static class Insignia
    {
        public static List<ChannelWorker> Invoke() { return new List<ChannelWorker>(); }
    }

    // Nullables.
    internal static class NullableHasValue
    {
        public static bool Invoke<T>(ref T? value) where T : struct { return value.HasValue; }
    }

    internal static class NullableLongCheck
    {
        public static bool Invoke(ref long? value) { return value.HasValue; }
    }

    internal static class NullableFloatCheck
    {
        public static bool Invoke(ref float? value) { return value.HasValue; }
    }

    internal static class BeaconHolder
    {
        public static long Invoke(ref long? value) { return value.GetValueOrDefault(); }
    }

    internal static class NullableFloatValue
    {
        public static float Invoke(ref float? value) { return value.GetValueOrDefault(); }
    }

    internal static class StaticHolder107
    {
        public static float Invoke(ref float? value) { return value.GetValueOrDefault(); }
    }

    internal static class DefaultHolder101
    {
        public static T Invoke<T>(ref T? value) where T : struct { return value.GetValueOrDefault(); }
    }

    internal static class DefaultHolder84
    {
        public static T Invoke<T>(ref T? value) where T : struct { return value.GetValueOrDefault(); }
    }

    internal static class SharedHolder48
    {
        public static T Invoke<T>(ref T? value) where T : struct { return value.GetValueOrDefault(); }
    }

    internal static class SingletonHolder76
    {
        public static T Invoke<T>(ref T? value) where T : struct { return value.Value; }
    }

    // Strings and numbers.
    internal static class DefaultHolder51
    {
        public static string Invoke(string format, object arg) { return string.Format(format, arg); }
    }

    internal static class StringFormatter
    {
        public static string Invoke(string format, object arg) { return string.Format(format, arg); }
    }

    internal static class StringInserter
    {
        public static string Execute(string text, int index, string value) { return text.Insert(index, value); }
    }

    internal static class SingletonHolder143
    {
        public static string Execute(string text, int width) { return text.PadLeft(width); }
    }

    internal static class StaticHolder026
    {
        public static bool Call(string text, string prefix) { return text.StartsWith(prefix); }
    }

    internal static class DefaultHolder77
    {
        public static float Invoke(float value) { return Math.Abs(value); }
    }

    internal static class SingletonHolder06
    {
        public static double Call(double value) { return Math.Ceiling(value); }
    }

    // Threads.
    internal static class InstanceHolder572
    {
        public static Thread Invoke(ThreadStart start) { return new Thread(start); }
    }

    internal static class InstanceHolder33
    {
        public static void Call(Thread thread, bool background) { thread.IsBackground = background; }
    }

    internal static class Marker082
    {
        public static void Call(Thread thread) { thread.Start(); }
    }

    internal static class InstanceHolder97
    {
        public static void Call(Thread thread) { thread.Abort(); }
    }

    internal static class DefaultHolder092
    {
        public static void Invoke(object lockObject) { Monitor.Exit(lockObject); }
    }

    internal static class DelayHelper
    {
        public static void Invoke(int milliseconds) { Thread.Sleep(milliseconds); }
    }

    // Model getters.
    internal static class ControlCaster
    {
        public static Control Invoke(Mapeado mapping) { return mapping.Control; }
        public static Control Call(Mapeado mapping) { return mapping.Control; }
    }

    internal static class Marker052
    {
        public static Accion Call(Mapeado mapping) { return mapping.Accion; }
    }

    /// <summary>
    /// The key its source goes by: the input port name (the source's Caption) a control keeps.
    /// </summary>
    internal static class MidiControlKey
    {
        public static string Invoke(Control control) { return control.IdDispositivo; }
        public static string Call(Control control) { return Invoke(control); }
    }

    internal static class Marker046
    {
        public static string Call(ControladorMIDI controller) { return controller.NombreDispositivo; }
    }

    internal static class ChannelLayerGetter
    {
        public static CapasCanalesEnum Call(ConfiguracionXR config) { return config.CapaFadersInicial; }
    }

    internal static class StaticHolder079
    {
        public static CapasEfectosEnum Call(ConfiguracionXR config) { return config.FuncionKnobsInicial; }
    }

    internal static class InstanceHolder124
    {
        public static List<ControladorMIDI> Call(ConfiguracionXR config) { return config.ControladoresMIDI; }
    }

    internal static class HandleCatalog
    {
        public static int Invoke(MidiControllerSettings settings) { return settings.NumeroFaders; }
        public static int Call(MidiControllerSettings settings) { return settings.NumeroFaders; }
    }

    internal static class InstanceHolder119
    {
        public static bool Call(ControladorMIDI controller) { return controller.Encoders; }
    }

    internal static class StaticHolder091
    {
        public static TiposControladorasMIDIEnum Call(ControladorMIDI controller) { return controller.TipoControladoraMIDI; }
    }

    internal static class InstanceHolderEight2
    {
        public static List<CanalesEnum> Invoke(MixerDevice device) { return device.CanalesUSB; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.Modelo;
using CanalesEnum = EvbeRo.ControladorVirtual.CanalesEnum;
using CapasCanalesEnum = EvbeRo.ControladorVirtual.CapasCanalesEnum;
using CapasEfectosEnum = EvbeRo.ControladorVirtual.CapasEfectosEnum;

namespace Holders
{
    internal partial class ChannelSync
    {
        //Almacenamiento del objeto de eventos
        private EventHandler changedHandler2;

        private static int instanceCounter;
        private static int lastSequence;
        private static float gainLevel;
        private static int pollIntervalMs;
        private Thread worker;
        private long lastUpdateTicks;
        private CapasEfectosEnum effectLayer;
        private int deviceIndex;
        private CapasCanalesEnum channelLayer;
        private Dictionary<CapasCanalesEnum, int> channelOffsets;
        private Dictionary<string, LayerEntry> entryIndex;
        private Dictionary<CapasCanalesEnum, List<ChannelRoute>> channelBindings;
        private Dictionary<CapasCanalesEnum, ChannelRoute> layerBindings;
        private Dictionary<CanalesEnum, Dictionary<CapasEfectosEnum, List<LayerEntry>>> channelEffectLayers;
        private Dictionary<CapasCanalesEnum, Dictionary<CapasEfectosEnum, List<LayerEntry>>> channelLayerEffects;
        private Dictionary<string, LayerEntry> channelSettingsCache;
        private Dictionary<string, Mapeado> mappedControls;
        private Dictionary<string, List<int>> controlIndexLists;
        private Dictionary<string, LayerEntry> channelSettingsByKey;
        private Dictionary<string, Mapeado> fallbackControls;
        private Dictionary<string, LayerEntry> channelSettingsByLabel;
        private Dictionary<string, Mapeado> globalControls;
        private Dictionary<string, Mapeado> channelControls;
        private Dictionary<string, Mapeado> controlMidiByName;
        private ConfiguracionXR configSource;
        private ControlSender deviceSession;
        private LayerConfiguration configuration;
        private MixerDevice activeChannels;
        private ChannelRules channelRules;
        private int stepCount;
        private Dictionary<CapasEfectosEnum, int> layerWeights;
        private Dictionary<CapasEfectosEnum, int> layerOffsets;
        private bool isRunning;
        private CanalesEnum channel;
        private CapasCanalesEnum? activeChannelLayer;
        private Dictionary<string, int> controlOffsets;
        private Dictionary<string, List<ChoiceKind>> bindingsByName;
        private object syncRoot;
        private List<ChannelWorker> controlEntries;
        private ChannelListener channelListener;
        private int firstControlIndex;
        private int lastControlIndex;
        private int? equalizerBandLow;
        private int? equalizerBandHigh;
        private List<string> labelNames;
        private static int controlIdCounter;
        private Dictionary<CanalesEnum, LayerEntry.ModoCanalADUSBEnum> channelModes;
        private Dictionary<CanalesEnum, int> channelIndices;
        private Dictionary<int, LayerEntry> channelSettingsById;
        private bool enabled;
        private Dictionary<string, ChannelBinding> channelStatesByName;
        private bool isDebugMode;
        private int? pendingControlIndex;
        private Dictionary<CanalesEnum, ChannelSlot> channelSlots;
        private Dictionary<CapasCanalesEnum, ChannelSlot> channelValuesByLayer;
        private List<LayerEntry> outputEntries;
        private List<LayerEntry> AuxEntries;
        private Dictionary<string, bool> controlEnabledFlags;
        private long lastEventTicks;

        /// <summary>
        /// Order matters here: channelRules must exist before ControlSender and the layer map; the
        /// layer routes must be filled before BuildLayers and BuildEntries run.
        /// </summary>
        public ChannelSync(MixerDevice device, LayerConfiguration layerConfiguration, ConfiguracionXR config, ChannelListener listener, bool enabled)
        {
            syncRoot = new object();
            isDebugMode = KeyFactory.GetValue(27324) != 0;
            VirtualControllerMap map = (VirtualControllerMap)AppConfig.Profile;
            activeChannels = device;
            channelRules = new ChannelRules(map.MixerModelActions, device.Model);
            bool extendedLayout = IsExtendedLayout(layerConfiguration);
            configuration = layerConfiguration;
            configSource = config;
            deviceSession = new ControlSender(channelRules, extendedLayout, device.DireccionIP);
            channelListener = listener;
            this.enabled = enabled;

            channelModes = new Dictionary<CanalesEnum, LayerEntry.ModoCanalADUSBEnum>();
            // Channel modes are filled only for one mixer model; for any other model the
            // dictionary stays empty. Both loops include their upper bound, and Add throws if the
            // two ranges share a channel.
            if ((int)channelRules.MixerModel == KeyFactory.GetValue(27328))
            {
                for (CanalesEnum canal = (CanalesEnum)KeyFactory.GetValue(27332); (int)canal <= KeyFactory.GetValue(27344); canal = (CanalesEnum)((int)canal + KeyFactory.GetValue(27340)))
                {
                    channelModes.Add(canal, (LayerEntry.ModoCanalADUSBEnum)KeyFactory.GetValue(27336));
                }
                for (CanalesEnum canal = (CanalesEnum)KeyFactory.GetValue(27348); (int)canal <= KeyFactory.GetValue(27360); canal = (CanalesEnum)((int)canal + KeyFactory.GetValue(27356)))
                {
                    channelModes.Add(canal, (LayerEntry.ModoCanalADUSBEnum)KeyFactory.GetValue(27352));
                }
            }

            channelIndices = new Dictionary<CanalesEnum, int>();
            channelSettingsById = new Dictionary<int, LayerEntry>();
            // The two dictionaries above must be created before this call fills them.
            InitializeChannelIndices();

            controlEnabledFlags = new Dictionary<string, bool>();
            channelControls = new Dictionary<string, Mapeado>();
            controlMidiByName = new Dictionary<string, Mapeado>();
            // Keyed by control name, so a later mapping with the same name replaces the earlier
            // one.
            foreach (Mapeado mapeado in configSource.Mapeados)
            {
                channelControls[mapeado.Control.Nombre] = mapeado;
                ControlMIDI controlMidi = mapeado.Fuente as ControlMIDI;
                if (controlMidi != null)
                {
                    if ((int)mapeado.Control.Tipo == KeyFactory.GetValue(27364))
                    {
                        // Only MIDI sources of one control type are indexed by device key, and the
                        // last mapping per key wins.
                        controlMidiByName[controlMidi.GetDeviceKey()] = mapeado;
                    }
                }
            }

            channelSlots = new Dictionary<CanalesEnum, ChannelSlot>();
            channelValuesByLayer = new Dictionary<CapasCanalesEnum, ChannelSlot>();
            // One slot per enum value, so a lookup by any defined channel or layer finds an entry.
            foreach (CanalesEnum canal in Enum.GetValues(typeof(CanalesEnum)))
            {
                channelSlots.Add(canal, new ChannelSlot());
            }
            foreach (CapasCanalesEnum capa in Enum.GetValues(typeof(CapasCanalesEnum)))
            {
                channelValuesByLayer.Add(capa, new ChannelSlot());
            }

            stepCount = configSource.CalculateChannelTotal();
            bindingsByName = new Dictionary<string, List<ChoiceKind>>();
            entryIndex = new Dictionary<string, LayerEntry>();
            channelBindings = new Dictionary<CapasCanalesEnum, List<ChannelRoute>>();
            layerBindings = new Dictionary<CapasCanalesEnum, ChannelRoute>();
            channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetValue(27368)] = configSource.PrimaryLayerChannels;
            channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetValue(27372)] = configSource.SecondaryLayerChannels;

            // Runs only after the two assignments above, so those layers are routed with the
            // channel lists from configSource.
            foreach (KeyValuePair<CapasCanalesEnum, List<CanalesEnum>> par in channelRules.LayerChannelMap)
            {
                CapasCanalesEnum capa = par.Key;
                List<ChannelRoute> rutas = new List<ChannelRoute>();
                channelBindings.Add(capa, rutas);
                foreach (CanalesEnum canal in par.Value)
                {
                    ChannelSetting ajuste = ChannelRules.CreateChannelMapping(canal);
                    if (ajuste != null)
                    {
                        CapasCanalesEnum? capaAjuste = ajuste.ChannelLayer;
                        // The route takes the setting's own layer if it has one, then the iterated
                        // layer if visible, and otherwise a fixed fallback layer.
                        CapasCanalesEnum capaRuta = capaAjuste.HasValue
                            ? capaAjuste.Value
                            : channelRules.IsLayerVisible(capa) ? capa : (CapasCanalesEnum)KeyFactory.GetValue(27376);
                        ChannelRoute ruta = CreateRoute(capaRuta, ajuste.Channel);
                        // On a visible layer, the default channel is stored as the layer's own
                        // route instead of going into the per-channel list.
                        if (channelRules.IsLayerVisible(capa) && canal == default(CanalesEnum))
                        {
                            layerBindings[capa] = ruta;
                        }
                        else
                        {
                            rutas.Add(ruta);
                        }
                    }
                    else
                    {
                        // A null route keeps the list aligned with the layer's channel list, so
                        // position i still matches the i-th channel.
                        rutas.Add(null);
                    }
                }
            }

            BuildLayers();
            BuildEntries();

            controlOffsets = new Dictionary<string, int>();
            // Each note-on controller gets the running sum of the earlier ControlCounts. With
            // start s and counts 8 then 16, the offsets are s and s+8, and the next one would be
            // s+24.
            int desplazamiento = KeyFactory.GetValue(27380);
            List<ControlHandler> controles = configuration.Sources.OfType<ControlHandler>().Where(SyncCache.Empty.IsNoteOnType).ToList();
            foreach (ControlHandler control in controles)
            {
                // Captions are keys, so a repeated caption keeps the last offset, while its count
                // is still added to the running sum.
                controlOffsets[control.Caption] = desplazamiento;
                int cantidad = ((MidiControllerSettings)(object)control.Settings).ControlCount;
                desplazamiento += cantidad;
            }
        }

        //EventHandler: acceso al objeto de eventos
        public event EventHandler Changed
        {
            // Lock-free subscribe: the delegate is read, combined into a new delegate, and only
            // stored if the field still holds what was read; otherwise the loop retries with the
            // newer value, so concurrent subscribers are never lost.
            add
            {
                EventHandler actual = changedHandler2;
                EventHandler anterior;
                do
                {
                    anterior = actual;
                    EventHandler nuevo = (EventHandler)Delegate.Combine(anterior, value);
                    // CompareExchange returns the value it found. If that is not "anterior",
                    // another thread changed the list in between and the combine is redone.
                    actual = Interlocked.CompareExchange(ref changedHandler2, nuevo, anterior);
                } while (actual != anterior);
            }
            // Same retry loop as "add". Removing a handler that was never added leaves the list
            // unchanged.
            remove
            {
                EventHandler actual = changedHandler2;
                EventHandler anterior;
                do
                {
                    anterior = actual;
                    EventHandler nuevo = (EventHandler)Delegate.Remove(anterior, value);
                    actual = Interlocked.CompareExchange(ref changedHandler2, nuevo, anterior);
                } while (actual != anterior);
            }
        }

        public string EffectName
        {
            get
            {
                string Efecto = "";
                switch (effectLayer)
                {
                    case CapasEfectosEnum.Compresor:
                        Efecto = "Compresor";
                        break;
                    case CapasEfectosEnum.Ecualizador:
                        // Null band limits are formatted as empty text, so "EQ 100-400 Hz" becomes
                        // "EQ - Hz" when neither is set.
                        Efecto = string.Format("EQ {0}-{1} Hz", equalizerBandLow, equalizerBandHigh);
                        break;
                    case CapasEfectosEnum.Gain:
                        Efecto = "Gain";
                        break;
                    case CapasEfectosEnum.Gate:
                        Efecto = "Gate";
                        break;
                    case CapasEfectosEnum.Pan:
                        Efecto = "Pan";
                        break;
                    case CapasEfectosEnum.FadersToKnobs:
                        Efecto = "Faders a knobs";
                        break;
                    case CapasEfectosEnum.PreampHPF:
                        Efecto = "Pre amplifier y High Pass Filter";
                        break;
                }
                // Any effect layer not listed above yields an empty string.
                return Efecto;
            }
        }
    }
}

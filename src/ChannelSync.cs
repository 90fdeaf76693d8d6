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
        private EventHandler changedHandler;

        private static int instanceCounter;
        private static int lastSequence;
        private static float gainLevel;
        private static int pollIntervalMs = 50;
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
        private MixerDevice mixerDevice;
        private ChannelRules channelRules;
        private int stepCount;
        private Dictionary<CapasEfectosEnum, int> layerWeights;
        private Dictionary<CapasEfectosEnum, int> layerOffsets;
        private bool isRunning;
        private CanalesEnum channel;
        private CapasCanalesEnum? activeChannelLayer;
        private Dictionary<string, int> controlOffsets;
        private Dictionary<string, List<MidiChannel>> bindingsByName;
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
        private List<LayerEntry> auxEntries;
        private Dictionary<string, bool> controlEnabledFlags;
        private long lastEventTicks;
        private bool processing;
        private System.Threading.Tasks.Task pendingEvents = System.Threading.Tasks.Task.FromResult(0);
        private int? maxDelay;
        // The view the stage shows, if any; ApplyAction passes view navigation on to it.
        internal object currentView;

        /// <summary>
        /// Order matters here: channelRules must exist before ControlSender and the layer map; the
        /// layer routes must be filled before BuildLayers and BuildEntries run.
        /// </summary>
        public ChannelSync(MixerDevice device, LayerConfiguration layerConfiguration, ConfiguracionXR config, ChannelListener listener, bool enabled)
        {
            syncRoot = new object();
            isDebugMode = KeyFactory.GetValue(27324) != 0;
            VirtualControllerMap map = (VirtualControllerMap)AppConfig.Profile;
            mixerDevice = device;
            channelRules = map.MixerChannelRules[device.Modelo];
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
            // Keyed by action name, so a later mapping of the same action replaces the earlier
            // one.
            foreach (Mapeado mapeado in configSource.Mapeados)
            {
                channelControls[mapeado.Accion.Key] = mapeado;
                ControlMIDI controlMidi = mapeado.Control as ControlMIDI;
                if (controlMidi != null)
                {
                    if ((int)controlMidi.TipoMensajeMIDI == KeyFactory.GetValue(27364))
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
            bindingsByName = new Dictionary<string, List<MidiChannel>>();
            entryIndex = new Dictionary<string, LayerEntry>();
            channelBindings = new Dictionary<CapasCanalesEnum, List<ChannelRoute>>();
            layerBindings = new Dictionary<CapasCanalesEnum, ChannelRoute>();
            channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetValue(27368)] = configSource.CustomLayout1;
            channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetValue(27372)] = configSource.CustomLayout2;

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
            // Each note-on controller gets the running sum of the earlier NumeroFaders. With
            // start s and counts 8 then 16, the offsets are s and s+8, and the next one would be
            // s+24.
            int desplazamiento = KeyFactory.GetValue(27380);
            List<ControlHandler> controles = configuration.Sources.OfType<ControlHandler>().Where(SyncCache.Empty.IsNoteOnType).ToList();
            foreach (ControlHandler control in controles)
            {
                // Captions are keys, so a repeated caption keeps the last offset, while its count
                // is still added to the running sum.
                controlOffsets[control.Caption] = desplazamiento;
                int cantidad = ((MidiControllerSettings)control.Settings).NumeroFaders;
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
                EventHandler actual = changedHandler;
                EventHandler anterior;
                do
                {
                    anterior = actual;
                    EventHandler nuevo = (EventHandler)Delegate.Combine(anterior, value);
                    // CompareExchange returns the value it found. If that is not "anterior",
                    // another thread changed the list in between and the combine is redone.
                    actual = Interlocked.CompareExchange(ref changedHandler, nuevo, anterior);
                } while (actual != anterior);
            }
            // Same retry loop as "add". Removing a handler that was never added leaves the list
            // unchanged.
            remove
            {
                EventHandler actual = changedHandler;
                EventHandler anterior;
                do
                {
                    anterior = actual;
                    EventHandler nuevo = (EventHandler)Delegate.Remove(anterior, value);
                    actual = Interlocked.CompareExchange(ref changedHandler, nuevo, anterior);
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

        /// <summary>
        /// The channel layer and channel now selected, as MessageWindow shows them under the
        /// effect name.
        /// </summary>
        public string Detail
        {
            get
            {
                string layerName;
                string channelName;
                ChannelRules.LayerNames.TryGetValue(channelLayer, out layerName);
                ChannelRules.ChannelNames.TryGetValue(channel, out channelName);
                return string.Format("{0} {1}", layerName, channelName);
            }
        }

        /// <summary>
        /// Meter levels are polled from the mixer only when a surface driver can show them.
        /// </summary>
        private bool IsExtendedLayout(LayerConfiguration layerConfiguration)
        {
            return layerConfiguration.Sources.OfType<Sheet>().Any();
        }

        /// <summary>
        /// The device's gain channels are numbered by their place in its list, from 1.
        /// </summary>
        private void InitializeChannelIndices()
        {
            int indice = 1;
            foreach (CanalesEnum canal in mixerDevice.CanalesGain)
            {
                channelIndices[canal] = indice++;
            }
        }

        /// <summary>
        /// One entry per label: an entry whose label is already known gives way to the known one.
        /// </summary>
        private LayerEntry RegisterEntry(LayerEntry entry)
        {
            LayerEntry registrada;
            if (entryIndex.TryGetValue(entry.Label, out registrada))
            {
                return registrada;
            }
            entryIndex[entry.Label] = entry;
            return entry;
        }

        /// <summary>
        /// The strip of one channel: fader, mute, name, colour and gain. PitchBend is left for
        /// ResolveChannel.
        /// </summary>
        private ChannelRoute CreateRoute(CapasCanalesEnum capa, CanalesEnum canal)
        {
            ChannelRoute ruta = new ChannelRoute();
            ruta.Channel = canal;
            ruta.NoteOn = RegisterEntry(new LayerEntry(channelRules, capa, canal, null, ChannelParameterKind.Fader));
            ruta.NoteOff = RegisterEntry(new LayerEntry(channelRules, capa, canal, null, ChannelParameterKind.Mute));
            ruta.ControlChange = RegisterEntry(new LayerEntry(channelRules, capa, canal, null, ChannelParameterKind.Name));
            ruta.ProgramChange = RegisterEntry(new LayerEntry(channelRules, capa, canal, null, ChannelParameterKind.Color));
            ruta.Aftertouch = RegisterEntry(new LayerEntry(channelRules, capa, canal, null, ChannelParameterKind.Gain));
            return ruta;
        }

        private bool IsPrimaryLayerMode()
        {
            return channelLayer == CapasCanalesEnum.CustomLayout1;
        }

        private bool IsSecondaryLayerMode()
        {
            return channelLayer == CapasCanalesEnum.CustomLayout2;
        }

        /// <summary>
        /// The custom layouts hold channels of other layers, so their destinations are read from
        /// the routes of a fixed layer.
        /// </summary>
        private bool UsesAlternateLayer()
        {
            return IsPrimaryLayerMode() || IsSecondaryLayerMode();
        }

        /// <summary>
        /// On layers the rules list, a selected channel decides the layer the surfaces follow.
        /// </summary>
        private bool IsLayerFilterEnabled()
        {
            return channelRules.IsLayerVisible(channelLayer);
        }

        private bool IsLayerFilterActive()
        {
            return IsLayerFilterEnabled() && channel != CanalesEnum.Blank;
        }

        /// <summary>
        /// A channel of the layer's own list is stepped as it is; any other is first resolved
        /// against the active layer.
        /// </summary>
        private bool IsChannelFixed()
        {
            return channelRules.LayerChannelMap[channelLayer].Contains(channel);
        }

        private bool IsOutputActive()
        {
            return isRunning;
        }

        /// <summary>
        /// Presets are loaded for the layers the rules show.
        /// </summary>
        private bool importarPrecargas()
        {
            return channelRules.IsLayerVisible(activeChannelLayer.Value);
        }

        /// <summary>
        /// Creates the tables the surfaces are served from. Idle strips show the name entries of
        /// the active channels in order, under the key of their number.
        /// </summary>
        private void PrepareChannels()
        {
            mappedControls = new Dictionary<string, Mapeado>();
            fallbackControls = new Dictionary<string, Mapeado>();
            channelSettingsCache = new Dictionary<string, LayerEntry>();
            controlIndexLists = new Dictionary<string, List<int>>();
            channelSettingsByKey = new Dictionary<string, LayerEntry>();
            int numero = 1;
            foreach (CanalesEnum canal in channelRules.ActiveChannels)
            {
                channelSettingsByKey[string.Format(StringPool.Get(43173), numero++)] = RegisterEntry(LayerEntry.CreateForChannelLayer(channelRules, canal));
            }
        }

        /// <summary>
        /// Maps the faders to the page of the channel layer's routes that the bank selects. Each
        /// fader takes its route's fader entry.
        /// </summary>
        private void RefreshChannelEntries()
        {
            mappedControls = new Dictionary<string, Mapeado>();
            List<ChannelRoute> rutas;
            if (!channelBindings.TryGetValue(channelLayer, out rutas))
            {
                return;
            }
            firstControlIndex = GetCurrentLayerIndex() * GetLayerOffset(channelLayer);
            for (int i = 0; i < stepCount && firstControlIndex + i < rutas.Count; i++)
            {
                ChannelRoute ruta = rutas[firstControlIndex + i];
                Mapeado mapeado;
                if (ruta != null && channelControls.TryGetValue(string.Format(StringTable.Get(43099), i + 1), out mapeado))
                {
                    mappedControls[ruta.NoteOn.Label] = mapeado;
                    channelSettingsCache[mapeado.Accion.Key] = ruta.NoteOn;
                }
            }
        }

        /// <summary>
        /// Maps the knobs: on the gain layer to the gain of each strip of the page, on any other
        /// effect layer to that effect's entries of the selected channel, one row per device
        /// index. With reload set, the mixer is asked for the values the surfaces now show.
        /// </summary>
        private void LoadEffectEntries(bool reload)
        {
            fallbackControls = new Dictionary<string, Mapeado>();
            controlIndexLists = new Dictionary<string, List<int>>();
            List<ChannelRoute> rutas;
            if (effectLayer == default(CapasEfectosEnum))
            {
                if (channelBindings.TryGetValue(channelLayer, out rutas))
                {
                    for (int i = 0; i < stepCount && firstControlIndex + i < rutas.Count; i++)
                    {
                        if (rutas[firstControlIndex + i] != null)
                        {
                            ResolveChannel(rutas[firstControlIndex + i], string.Format(StringTable.Get(43229), i + 1), i);
                        }
                    }
                }
            }
            else
            {
                List<LayerEntry> entradas = channel == default(CanalesEnum) ? channelLayerEffects[channelLayer][effectLayer] : channelEffectLayers[channel][effectLayer];
                int primera = (deviceIndex - 1) * (stepCount + 1);
                for (int k = 0; k <= stepCount && primera + k < entradas.Count; k++)
                {
                    Mapeado mapeado;
                    if (entradas[primera + k] != null && channelControls.TryGetValue(string.Format(StringTable.Get(43229), k + 1), out mapeado))
                    {
                        fallbackControls[entradas[primera + k].Label] = mapeado;
                        channelSettingsCache[mapeado.Accion.Key] = entradas[primera + k];
                    }
                }
            }
            if (reload)
            {
                ApplyState(false);
            }
        }

        private void OnBankChanged()
        {
            RefreshChannelEntries();
            SyncChannels();
        }

        /// <summary>
        /// Asks the mixer for the values of every entry, or of those the surfaces show; its
        /// answers come back through OnEntryReceived.
        /// </summary>
        private void ApplyState(bool todas)
        {
            foreach (LayerEntry entry in entryIndex.Values.Where(e => todas || mappedControls.ContainsKey(e.Label) || fallbackControls.ContainsKey(e.Label)).ToList())
            {
                deviceSession.SendControlState(entry);
            }
        }

        /// <summary>
        /// Runs once the delay after a page change has passed; the action is then done.
        /// </summary>
        private void LoadState()
        {
            ApplyState(false);
            processing = false;
        }

        private void ApplyEntries(List<LayerEntry> entries)
        {
            foreach (LayerEntry entry in entries)
            {
                ProcessControlChange(entry);
            }
        }

        /// <summary>
        /// Until Stop: keeps the record of held surface keys, puts back the values of released
        /// controls, and asks again for entries the mixer left unanswered while answering others.
        /// </summary>
        private void RunWorker()
        {
            while (isRunning)
            {
                // A failed pass is dropped; the next one starts afresh.
                try
                {
                    RecordActiveKeys();
                    RefreshMappings();
                    ElapsedChecker checker = new ElapsedChecker();
                    checker.LastEventTime = lastEventTicks;
                    foreach (LayerEntry entry in entryIndex.Values.Where(SyncCache.IsActiveEvent ?? (SyncCache.IsActiveEvent = SyncCache.Empty.IsActive)).Where(checker.IsStale).ToList())
                    {
                        deviceSession.SendControlState(entry);
                    }
                }
                catch (Exception)
                {
                }
                Thread.Sleep(pollIntervalMs);
            }
        }

        /// <summary>
        /// A mixer message for a known entry: its value is stored and passed on to the surfaces,
        /// in the order the messages came.
        /// </summary>
        private void OnEntryReceived(object sender, EntryEventArgs e)
        {
            LayerEntry entry;
            try
            {
                if (e.Message.Data.Count > 0 && entryIndex.TryGetValue(e.Message.Address, out entry))
                {
                    entry.DisplayValue = e.Message.Data[0];
                    entry.Active = false;
                    lastEventTicks = ZenbeviaUtils.Utils.UnixTimestampMS;
                    ContinuationClosure closure = new ContinuationClosure();
                    closure.Event = entry;
                    closure.Owner = this;
                    lock (syncRoot)
                    {
                        pendingEvents = pendingEvents.ContinueWith(closure.OnMappingComplete);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Meter levels: each strip of the surfaces shows the level of its route's channel.
        /// </summary>
        private void OnValuesChanged(object sender, ChannelSettingsEventArgs e)
        {
            List<ChannelRoute> rutas;
            if (!channelBindings.TryGetValue(channelLayer, out rutas))
            {
                return;
            }
            int canal = firstControlIndex;
            foreach (ControlHandler fuente in configuration.Sources.OfType<ControlHandler>().Where(SyncCache.IsNoteOnMessage ?? (SyncCache.IsNoteOnMessage = SyncCache.Empty.IsNoteOnType)).ToList())
            {
                int teclas = ((MidiControllerSettings)fuente.Settings).NumeroFaders;
                Sheet hoja = fuente as Sheet;
                for (int i = 0; hoja != null && i < teclas && canal + i < rutas.Count; i++)
                {
                    float nivel;
                    ChannelRoute ruta = rutas[canal + i];
                    if (ruta != null && ruta.Channel.HasValue && e.Settings.ChannelVolumes.TryGetValue(ruta.Channel.Value, out nivel))
                    {
                        hoja.SetLevel((MidiChannel)i, nivel);
                    }
                }
                canal += teclas;
            }
        }

        /// <summary>
        /// A surface control that a mapping names: an action that shows a mixer entry (a fader or
        /// knob of the page) sends the value to it (held while its soft takeover waits), a button
        /// pressed to its mapping's top value runs its action.
        /// </summary>
        private void OnControlValueChanged(object sender, ValueControlBase.ValueChangedEventArgs e)
        {
            string clave = e.Control == null ? null : e.Control.GetDeviceKey();
            Mapeado mapeado = configSource.Mapeados.FirstOrDefault(m => m.Control != null && m.Control.GetDeviceKey() == clave);
            if (mapeado == null)
            {
                return;
            }
            LayerEntry entry;
            if (channelSettingsCache.TryGetValue(mapeado.Accion.Key, out entry))
            {
                ChannelBinding binding;
                float valor = deviceSession.GetNormalizedValue(mapeado.Control, e.Valor);
                if (channelStatesByName != null && channelStatesByName.TryGetValue(mapeado.Accion.Key, out binding))
                {
                    binding.CaptureTimestamp();
                    binding.Update(valor);
                    if (binding.Enabled)
                    {
                        return;
                    }
                }
                entry.FloatValue = valor;
                deviceSession.SendControlValue(entry);
            }
            else if (mapeado.Control.MatchesMaxValue(e.Valor))
            {
                ApplyAction(mapeado.Accion);
            }
        }
    }
}

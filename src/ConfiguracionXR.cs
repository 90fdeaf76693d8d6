/*
 * Holds a mixer configuration that XmlSerializer reads and writes: the mixer model, the starting
 * fader layer and knob function, two custom channel layouts and editor settings, on top of the
 * inherited ControladoresMIDI and Mapeados collections. The controller queries keep only entries
 * that are MidiControllerSettings marked ControladorVirtual, and they keep the order of
 * ControladoresMIDI. HasFreeMappingSlot and AssignDefaultMappings walk those controllers the same
 * way. They share a per-position action counter starting at 1 and look actions up by name in
 * AppConfig.Profile. PruneInvalidMappings detaches controls whose device is no longer configured,
 * so that AssignDefaultMappings can refill them afterwards.
 */
namespace Holders {
    using Core.Modelo;
    using EvbeRo.ControladorVirtual;
    using EvbeRo.Modelo;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Fixes the XML element type name, so saved files keep the name "ConfiguracionXR" whatever the
    /// namespace.
    /// </summary>
    [XmlTypeAttribute("ConfiguracionXR")]
    public class ConfiguracionXR : Configuracion {
        
        private ModeloMezcladorDigitalEnum modeloMezclador;
        
        private CapasCanalesEnum capaFadersInicial;
        
        private CapasEfectosEnum funcionKnobsInicial;
        
        /// <summary>
        /// Each custom layout is an ordered list of channels; the class does not check the list for
        /// duplicates or length.
        /// </summary>
        private List<CanalesEnum> customLayout1;
        
        private List<CanalesEnum> customLayout2;
        
        /// <summary>
        /// Both layouts start as empty lists, so callers can add to them right after construction.
        /// The setters can still replace either list, null included.
        /// </summary>
        public ConfiguracionXR() {
            this.customLayout1 = new List<CanalesEnum>();
            this.customLayout2 = new List<CanalesEnum>();
        }
        
        public ModeloMezcladorDigitalEnum ModeloMezclador {
            get {
                return this.modeloMezclador;
            }
            set {
                this.modeloMezclador = value;
            }
        }
        
        public CapasCanalesEnum CapaFadersInicial {
            get {
                return this.capaFadersInicial;
            }
            set {
                this.capaFadersInicial = value;
            }
        }
        
        public CapasEfectosEnum FuncionKnobsInicial {
            get {
                return this.funcionKnobsInicial;
            }
            set {
                this.funcionKnobsInicial = value;
            }
        }
        
        public List<CanalesEnum> CustomLayout1 {
            get {
                return this.customLayout1;
            }
            set {
                this.customLayout1 = value;
            }
        }
        
        public List<CanalesEnum> CustomLayout2 {
            get {
                return this.customLayout2;
            }
            set {
                this.customLayout2 = value;
            }
        }

        /// <summary>
        /// Which extra tab the mapping editor shows (0: none), and the main mode its options follow.
        /// </summary>
        public int TipoExtra { get; set; }

        public Core.Enumerados.ModosPrincipales ModoPrincipal { get; set; }

        /// <summary>
        /// Set by the mapping editor when it loads the configuration; not saved.
        /// </summary>
        [XmlIgnore]
        public bool Modificado { get; set; }

        /// <summary>
        /// Puts the model's enum name, a space and Nombre together, so a configuration named
        /// "Estudio" shows as "&lt;model&gt; Estudio".
        /// </summary>
        public override string NombreExtendido {
            get {
                return String.Format("{0} {1}", this.ModeloMezclador.ToString(), this.Nombre);

            }
        }

        /// <summary>
        /// Sums the fader counts of the virtual controllers and subtracts one. Counts 8 and 4 give
        /// 11, and no virtual controllers gives -1. Entries that are not MidiControllerSettings are
        /// skipped.
        /// </summary>
        public int CalculateChannelTotal() {
            int total = 0;
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                MidiControllerSettings settings = controller as MidiControllerSettings;
                if ((settings != null && settings.TipoControladoraMIDI == TiposControladorasMIDIEnum.ControladorVirtual)) {
                    total = (total 
                                + settings.NumeroFaders);
                }
            }
            total = (total - 1);
            return total;
        }
        
        /// <summary>
        /// Returns one fader count per virtual controller in ControladoresMIDI order. With two
        /// virtual controllers of 8 and 4 faders it gives [8, 4], and it gives an empty list when
        /// there are none.
        /// </summary>
        public List<int> GetControllerChannelCounts() {
            List<int> ids = new List<int>();
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                // Entries of other types are skipped rather than throwing. The order follows
                // ControladoresMIDI.
                MidiControllerSettings settings = controller as MidiControllerSettings;
                if ((settings != null)) {
                    if ((controller.TipoControladoraMIDI == TiposControladorasMIDIEnum.ControladorVirtual)) {
                        ids.Add(settings.NumeroFaders);
                    }
                }
            }
            return ids;
        }
        
        /// <summary>
        /// Uses the same filter and order as GetControllerChannelCounts, so index i of both lists
        /// describes the same controller.
        /// </summary>
        public List<ModelosControladoresMIDIEnum> GetControllerModels() {
            List<ModelosControladoresMIDIEnum> models = new List<ModelosControladoresMIDIEnum>();
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                MidiControllerSettings settings = controller as MidiControllerSettings;
                if ((settings != null)) {
                    if ((controller.TipoControladoraMIDI == TiposControladorasMIDIEnum.ControladorVirtual)) {
                        models.Add(settings.Modelo);
                    }
                }
            }
            return models;
        }
        
        /// <summary>
        /// Clears the control of every mapping whose device id is neither a configured device name
        /// nor "DEFAULT". The mapping keeps its action, so its slot counts as free for
        /// HasFreeMappingSlot and AssignDefaultMappings.
        /// </summary>
        public void PruneInvalidMappings() {
            List<string> aliases = new List<string>();
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                aliases.Add(controller.NombreDispositivo);
            }
            aliases.Add("DEFAULT");
            // The loop runs over a copy of Mapeados and only changes the Control property. Device
            // ids must match exactly and case-sensitively, and mappings with no control are left
            // untouched.
            foreach (Mapeado mapping in this.Mapeados.ToList()) {
                if ((mapping.Control != null) 
                            && (aliases.Contains(mapping.Control.IdDispositivo) 
                            == false)) {
                    mapping.Control = null;
                }
            }
        }
        
        /// <summary>
        /// Returns true as soon as it finds a rec, mute or solo action at a virtual-controller
        /// position whose mapping is missing or has no control. It returns false when every such
        /// action has a control or no virtual controller uses NoteOnOff.
        /// </summary>
        public bool HasFreeMappingSlot() {
            // Action names are numbered from 1, as VirtualControllerMap registers them.
            int actionIndex = 1;
            ControllerProfileBase profile = AppConfig.Profile;
            Dictionary<string, Mapeado> mappingsByAlias = new Dictionary<string, Mapeado>();
            // Indexes mappings by action key; two mappings with the same key make Dictionary.Add
            // throw. Mappings with no action are left out.
            foreach (Mapeado mapping in this.Mapeados.Where(m => m.Accion != null).ToList()) {
                mappingsByAlias.Add(mapping.Accion.Key, mapping);
            }
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                MidiControllerSettings settings = controller as MidiControllerSettings;
                if ((settings != null && settings.TipoControladoraMIDI == TiposControladorasMIDIEnum.ControladorVirtual)) {
                    // Positions run from 0 to NumeroFaders-1, the strips AssignDefaultMappings fills.
                    for (int position = 0; (position 
                                < settings.NumeroFaders); position++) {
                        if ((settings.TipoEventoControlador == TiposMensajesMIDIEnum.NoteOnOff)) {
                            // Action names are the base name followed by the counter, so the third
                            // strip overall looks up ControlRec + 3, ControlMute + 3 and
                            // ControlSolo + 3.
                            Accion recAction = profile.Actions[(EvbeRo.Resources.Estrings.ControlRec + actionIndex)];
                            Accion muteAction = profile.Actions[(EvbeRo.Resources.Estrings.ControlMute + actionIndex)];
                            Accion soloAction = profile.Actions[(EvbeRo.Resources.Estrings.ControlSolo + actionIndex)];
                            Accion[] actions = new Accion[] {
                                    recAction,
                                    muteAction,
                                    soloAction};
                            foreach (Accion action in actions) {
                                // An action counts as taken only when its mapping exists and has a
                                // control; a mapping left without a control after
                                // PruneInvalidMappings counts as free.
                                if (mappingsByAlias.ContainsKey(action.Key)) {
                                    if ((mappingsByAlias[action.Key].Control != null)) {
                                        continue;
                                    }
                                }
                                // On TrackOn, a free action returns true only at the last
                                // position; earlier positions move on to the next action. Any
                                // other model returns true on its first free action.
                                if ((settings.Modelo == ModelosControladoresMIDIEnum.TrackOn)) {
                                    if ((position 
                                                != (settings.NumeroFaders - 1))) {
                                        continue;
                                    }
                                    return true;
                                }
                                return true;
                            }
                        }
                        // The counter advances at every position, including on controllers that do
                        // not use NoteOnOff. This keeps action numbers in step with
                        // AssignDefaultMappings.
                        actionIndex = (actionIndex + 1);
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Fills in rec, mute and solo mappings for each strip of each NoteOnOff virtual
        /// controller. It creates a mapping when the action has none and attaches a control when
        /// the mapping has no control. Mappings that already have a control are never changed, so
        /// running it twice adds nothing.
        /// </summary>
        public void AssignDefaultMappings() {
            // Action names are numbered from 1, as VirtualControllerMap registers them.
            int actionIndex = 1;
            int channel;
            ControllerProfileBase profile = AppConfig.Profile;
            ControlMIDI control;
            Dictionary<string, Mapeado> mappingsByAlias = new Dictionary<string, Mapeado>();
            Mapeado mapping;
            // Lookups use only mappings that exist before the run; a duplicate action key makes
            // Dictionary.Add throw before anything is assigned.
            foreach (Mapeado existing in this.Mapeados.Where(m => m.Accion != null).ToList()) {
                mappingsByAlias.Add(existing.Accion.Key, existing);
            }
            foreach (ControladorMIDI controller in this.ControladoresMIDI) {
                MidiControllerSettings settings = controller as MidiControllerSettings;
                if ((settings != null && settings.TipoControladoraMIDI == TiposControladorasMIDIEnum.ControladorVirtual)) {
                    // The strip channel restarts at 1 for each virtual controller, while
                    // actionIndex keeps counting across controllers. With two virtual controllers
                    // of 5 faders, the first gets actions 1–5 on channels 1–5 and the second gets
                    // actions 6–10, again on channels 1–5.
                    channel = 1;
                    // Positions run from 0 to NumeroFaders-1, so a controller with n faders gets n
                    // strips, and one with 0 or less gets none.
                    int position = 0;
                    while ((position 
                                < settings.NumeroFaders)) {
                        if ((settings.TipoEventoControlador == TiposMensajesMIDIEnum.NoteOnOff)) {
                            bool assignRec = false;
                            int recChannel = channel;
                            // Rec is only assigned on TrackOn controllers at the last position
                            // (NumeroFaders-1), and it goes on the event channel one above the strip
                            // channel. Rec controls get no note value.
                            if ((settings.Modelo == ModelosControladoresMIDIEnum.TrackOn)) {
                                assignRec = (position 
                                            == (settings.NumeroFaders - 1));
                                // On a TrackOn controller with 8 faders, only position 7 (strip
                                // channel 8) gets rec, and it goes on channel 9.
                                recChannel = (channel + 1);
                            }
                            Accion action;
                            if (assignRec) {
                                action = profile.Actions[(EvbeRo.Resources.Estrings.ControlRec + actionIndex)];
                                mappingsByAlias.TryGetValue(action.Key, out mapping);
                                if ((mapping == null) 
                                            || (mapping.Control == null)) {
                                    control = new ControlMIDI();
                                    control.IdDispositivo = settings.NombreDispositivo;
                                    control.TipoMensajeMIDI = TiposMensajesMIDIEnum.NoteOnOff;
                                    control.Canal = recChannel;
                                    // Rec controls run from 14 up to 127, with no address set.
                                    control.ValorMin = new Nullable<int>(14);
                                    control.ValorMax = new Nullable<int>(127);
                                    // A missing mapping is created and appended to Mapeados. An
                                    // existing mapping keeps its action and only gets the new
                                    // control.
                                    if ((mapping == null)) {
                                        mapping = new Mapeado(action, control);
                                        this.Mapeados.Add(mapping);
                                    }
                                    else {
                                        mapping.Control = control;
                                    }
                                }
                            }
                            // Mute is assigned at every NoteOnOff position, whatever the model.
                            action = profile.Actions[(EvbeRo.Resources.Estrings.ControlMute + actionIndex)];
                            mappingsByAlias.TryGetValue(action.Key, out mapping);
                            if ((mapping == null) 
                                        || (mapping.Control == null)) {
                                control = new ControlMIDI();
                                control.IdDispositivo = settings.NombreDispositivo;
                                control.TipoMensajeMIDI = TiposMensajesMIDIEnum.NoteOnOff;
                                // All mute controls share MIDI channel 1, and the strip is told
                                // apart by note address 16 + (channel - 1). Strip 1 uses 16 and
                                // strip 5 uses 20.
                                control.Canal = 1;
                                control.Direccion = new Nullable<int>(16 
                                                + (channel - 1));
                                // Mute and solo controls have their minimum at 127 and their
                                // maximum at 0, the reverse of the rec range.
                                control.ValorMin = new Nullable<int>(127);
                                control.ValorMax = new Nullable<int>(0);
                                if ((mapping == null)) {
                                    mapping = new Mapeado(action, control);
                                    this.Mapeados.Add(mapping);
                                }
                                else {
                                    mapping.Control = control;
                                }
                            }
                            action = profile.Actions[(EvbeRo.Resources.Estrings.ControlSolo + actionIndex)];
                            mappingsByAlias.TryGetValue(action.Key, out mapping);
                            if ((mapping == null) 
                                        || (mapping.Control == null)) {
                                control = new ControlMIDI();
                                control.IdDispositivo = settings.NombreDispositivo;
                                control.TipoMensajeMIDI = TiposMensajesMIDIEnum.NoteOnOff;
                                // Solo controls share MIDI channel 2, with address 24 + (channel -
                                // 1). Strip 1 uses 24 and strip 8 uses 31.
                                control.Canal = 2;
                                control.Direccion = new Nullable<int>(24 
                                                + (channel - 1));
                                control.ValorMin = new Nullable<int>(127);
                                control.ValorMax = new Nullable<int>(0);
                                if ((mapping == null)) {
                                    mapping = new Mapeado(action, control);
                                    this.Mapeados.Add(mapping);
                                }
                                else {
                                    mapping.Control = control;
                                }
                            }
                        }
                        // All three counters advance even when the controller's event type is not
                        // NoteOnOff. That controller then uses up action numbers without getting
                        // mappings, matching how HasFreeMappingSlot counts.
                        actionIndex = (actionIndex + 1);
                        channel = (channel + 1);
                        position = (position + 1);
                    }
                }
            }
        }
    }
}

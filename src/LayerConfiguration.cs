/*
 * Gathers the keyboard hook and one handler per configured MIDI controller into a single value
 * source, which relays their changes through its own OnValueChanged. The constructor builds the
 * source list and a caption lookup, and binds page-mapping controls to slots. TryValidate
 * subscribes to and starts each source, and Refresh unsubscribes each one, calls its Refresh and
 * disposes the timer, so the calls go in that order. In hybrid mode, changes for controls listed
 * as value outputs are buffered and sent by a timer only when they differ from the last value
 * sent. With paging on, slot-bound controls act as page buttons: they toggle an active-slot array,
 * the lowest active slot becomes the visible slot given to every ControlHandler, and their events
 * are not relayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;

namespace Holders
{
    /// <summary>
    /// Agrupa las fuentes de valores (teclado y controladores MIDI) de una configuración
    /// </summary>
    public class LayerConfiguration : ValueControlBase
    {
        /// <summary>
        /// Salidas en uso
        /// </summary>
        private static int NumeroSalidasEnUso = 0;
        /// <summary>
        /// Fuentes de valores
        /// </summary>
        private List<ValueControlBase> Fuentes;
        /// <summary>
        /// Fuentes de valores por nombre
        /// </summary>
        private Dictionary<string, ValueControlBase> FuentesPorNombre;
        /// <summary>
        /// Modo híbrido (valores de salida en buffer)
        /// </summary>
        private bool ModoHibrido;
        /// <summary>
        /// IDDispositivosMIDISalidasActivos.
        /// </summary>
        private List<string> IDDispositivosMIDISalidasActivos;
        /// <summary>
        /// Valor anterior por control
        /// </summary>
        private Dictionary<string, PendingMapping> ValorAnteriorPorControl;
        /// <summary>
        /// Valor anterior por control (buffer escritura)
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, PendingMapping> ValorAnteriorPorControlBufferEscritura;
        /// <summary>
        /// Timer.
        /// </summary>
        private Timer TModohibrido;
        /// <summary>
        /// Controles asignados a canales, por clave de dispositivo
        /// </summary>
        private Dictionary<string, MappingEntry> ControlesPorCanal;
        /// <summary>
        /// Canales activos
        /// </summary>
        private bool[] CanalesActivos;
        /// <summary>
        /// Control asignado a un canal
        /// </summary>
        private class MappingEntry
        {
            /// <summary>
            /// Control
            /// </summary>
            public Core.Modelo.Control Target;
            /// <summary>
            /// Canal
            /// </summary>
            public int Slot;
        }
        /// <summary>
        /// Valor pendiente de enviar
        /// </summary>
        private class PendingMapping
        {
            /// <summary>
            /// Fuente del valor
            /// </summary>
            public ValueControlBase Source;
            /// <summary>
            /// Control
            /// </summary>
            public Core.Modelo.Control Target;
            /// <summary>
            /// Valor
            /// </summary>
            public int Value;
        }
        /// <summary>
        /// Canal visible
        /// </summary>
        private int? CanalVisible;
        /// <summary>
        /// Paginado activo
        /// </summary>
        private bool PaginadoActivo;
        /// <summary>
        /// Fuentes de valores por nombre
        /// </summary>
        public Dictionary<string, ValueControlBase> SourcesByName
        {
            get
            {
                // Returns the dictionary itself, so callers share it and see any change made to
                // it.
                return this.FuentesPorNombre;
            }
        }
        /// <summary>
        /// Fuentes de valores
        /// </summary>
        public List<ValueControlBase> Sources
        {
            get
            {
                return this.Fuentes;
            }
        }
        /// <summary>
        /// Paginado activo.
        /// </summary>
        public bool PagingEnabled
        {
            get
            {
                return this.PaginadoActivo;
            }
            set
            {
                // Turning paging off clears the visible slot, so MIDI controls stop having their
                // channel rewritten; turning it on keeps the current visible slot.
                this.PaginadoActivo = value;

                if (!this.PaginadoActivo)
                {
                    this.CanalVisible = null;
                }
            }
        }
        /// <summary>
        /// Retorna la clave del control asignado a un canal.
        /// </summary>
        private string ObtenerIDDispositivoMIDI(int Slot)
        {
            // Scans the bindings and returns the device key of the first entry on this slot, or
            // null if there is none. Only BindControlToSlot adds entries, and it first removes the
            // slot's previous entry, so at most one entry matches.
            return this.ControlesPorCanal.Where(c => c.Value.Slot == Slot).Select(c => c.Key).FirstOrDefault();
        }
        /// <summary>
        /// Asigna un control a un canal
        /// </summary>
        public void BindControlToSlot(Core.Modelo.Control Control, int Slot)
        {
            var Val = new MappingEntry();
            Val.Target = Control;
            Val.Slot = Slot;

            // A slot holds a single control, so whatever was bound to it is unbound first. The
            // dictionary is keyed by device key, so binding a control that is already on another
            // slot moves it here.
            var IDObjetoMIDI = ObtenerIDDispositivoMIDI(Slot);
            if (IDObjetoMIDI != null)
            {
                this.ControlesPorCanal.Remove(IDObjetoMIDI);
            }
            this.ControlesPorCanal[Val.Target.GetDeviceKey()] = Val;
        }
        /// <summary>
        /// Libera un canal
        /// </summary>
        public void ReleaseSlot(int Slot)
        {
            // Releasing the visible slot clears it. The slot's flag in CanalesActivos is not
            // changed here.
            if (CanalVisible == Slot)
            {
                CanalVisible = null;
            }
            var IDObjetoMIDI = ObtenerIDDispositivoMIDI(Slot);
            if (IDObjetoMIDI != null)
            {
                this.ControlesPorCanal.Remove(IDObjetoMIDI);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LayerConfiguration(Core.Modelo.Configuracion Configuracion, bool ActivoMIDISalidaModoHibrido = false)
        {
            // The default paging state and the size of the active-slot array come from KeyFactory.
            // Slot numbers minus the offsets used in OnValueChanged must fall inside that array.
            PaginadoActivo = KeyFactory.Get(15964) != 0;
            Fuentes = new List<ValueControlBase>();
            ModoHibrido = ActivoMIDISalidaModoHibrido;

            ControlesPorCanal = new Dictionary<string, MappingEntry>();

            CanalesActivos = new bool[KeyFactory.Get(15968)];

            if (Configuracion.HabTeclado)
            {
                AgregarTeclado();
            }

            // The list is filled only in hybrid mode with MIDI; otherwise it stays empty.
            IDDispositivosMIDISalidasActivos = new List<string>();
            if (Configuracion.HabMIDI)
            {
                if (ModoHibrido)
                {
                    foreach (Core.Modelo.Mapeado IMapeado in Configuracion.Mapeados)
                    {
                        // Only value actions are buffered. A device key can be added twice when
                        // several mappings share a control; the timer then finds the repeat equal
                        // to the value it last sent and skips it.
                        if (IMapeado.Accion.TipoAccion == ActionKind.Valor)
                        {
                            IDDispositivosMIDISalidasActivos.Add(IMapeado.Control.GetDeviceKey());
                        }
                    }
                }
                foreach (Core.Modelo.ControladorMIDI IControladorMIDI in Configuracion.ControladoresMIDI)
                {
                    ControlHandler ControlesEntradaMIDI;
                    // The order of checks matters: a Mackie Control surface wins over any mapping type, and
                    // EsControlMIDI is tested only after the specific mapping types.
                    if (IControladorMIDI.TipoControladoraMIDI == Core.Modelo.TiposControladorasMIDIEnum.MackieControl)
                    {
                        ControlesEntradaMIDI = new Sheet(IControladorMIDI);
                    }
                    else if (IControladorMIDI.EMapeado == Core.Modelo.EMapeado.MSysexMIDI)
                    {
                        ControlesEntradaMIDI = new SysexPatchUploader(IControladorMIDI);
                    }
                    else if (IControladorMIDI.EMapeado == Core.Modelo.EMapeado.MProgramaMIDI)
                    {
                        ControlesEntradaMIDI = new ProgramSource(IControladorMIDI);
                    }
                    else if (IControladorMIDI.EMapeado == Core.Modelo.EMapeado.MPitchBendMIDI)
                    {
                        ControlesEntradaMIDI = new PitchBendSource(IControladorMIDI);
                    }
                    else if (IControladorMIDI.EsControlMIDI)
                    {
                        ControlesEntradaMIDI = new ControlMidiSource(IControladorMIDI);
                    }
                    else
                    {
                        ControlesEntradaMIDI = new ControlHandler(IControladorMIDI);
                    }

                    Fuentes.Add(ControlesEntradaMIDI);

                    //Asigna a sus canales los controles de los mapeados de página
                    string NombreMapeado = Messages.Get(42809).Insert(KeyFactory.Get(15988), string.Concat(Messages.Get(42809), Messages.Get(30633)));
                    // This loop runs inside the controller loop, so it runs once per controller
                    // and never when there are none. Repeat runs rebind the same controls to the
                    // same slots. The page action key is built from message resources. Each
                    // matching action must end in a number, which becomes the slot; Canal.Value
                    // throws if there is no number.
                    foreach (Core.Modelo.Mapeado IMapeado in Configuracion.Mapeados.Where(c => c.Accion.Key == NombreMapeado).ToList())
                    {
                        Core.Modelo.Control Control = IMapeado.Control;
                        int? Canal = IMapeado.Accion.GetTrailingNumber();
                        BindControlToSlot(Control, Canal.Value);
                    }
                }
            }

            //Fuentes por nombre
            this.FuentesPorNombre = new Dictionary<string, ValueControlBase>();
            foreach (var IFuente in Fuentes)
            {
                // Sources with a null or empty caption are left out. Dictionary.Add throws
                // ArgumentException if two sources share a caption.
                if (!string.IsNullOrEmpty(IFuente.Caption))
                {
                    this.FuentesPorNombre.Add(IFuente.Caption, IFuente);
                }
            }
        }

        /// <summary>
        /// Adds the keyboard source. KeyboardHook holds a WPF window, so it is named only here.
        /// </summary>
        private void AgregarTeclado()
        {
            if (KeyboardHook.ProcessesAllKeys)
            {
                Fuentes.Add(new RawKeyboardHook());
            }
            else
            {
                Fuentes.Add(new KeyboardHook());
            }
        }

        /// <summary>
        /// Arranca.
        /// </summary>
        /// <returns></returns>
        public override bool TryValidate()
        {
            bool ret = true;
            // isReadOnly marks the running state. The hybrid timer callback sends nothing while it
            // is false.
            isReadOnly = true;

            if (this.ModoHibrido)
            {
                // The buffers are recreated on every start, so values from an earlier run are not
                // resent. The timer's due time and period come from KeyFactory.
                this.ValorAnteriorPorControlBufferEscritura = new System.Collections.Concurrent.ConcurrentDictionary<string, PendingMapping>();
                this.ValorAnteriorPorControl = new Dictionary<string, PendingMapping>();
                this.TModohibrido = new Timer(new TimerCallback(MIDISalidaModoHibridoCallback), null, KeyFactory.Get(15912), KeyFactory.Get(15916));
            }

            //Arranca fuentes
            if (this.Fuentes != null)
            {
                foreach (var Fuente in this.Fuentes)
                {
                    try
                    {
                        // The handler is attached before the source starts, so changes raised
                        // during its TryValidate are relayed. TryValidate is called before the &&
                        // check, so every source starts even after one fails. For example, results
                        // false then true leave ret false, yet both sources start. An exception
                        // counts as a failure and the loop goes on.
                        Fuente.ValueChanged += OnSourceValueChanged;
                        ret = Fuente.TryValidate() && ret;
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Valor de una fuente cambiado.
        /// </summary>
        private void OnSourceValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (this.ModoHibrido)
            {
                // Only device keys collected in the constructor are buffered. The latest value for
                // each key overwrites the earlier one, so values that arrive between two timer
                // ticks are lost except the last. All other changes are relayed at once.
                if (this.IDDispositivosMIDISalidasActivos.Contains(e.Control.GetDeviceKey()))
                {
                    var ValControl = new PendingMapping();
                    ValControl.Source = (ValueControlBase)sender;
                    ValControl.Target = e.Control;
                    ValControl.Value = e.Valor;
                    this.ValorAnteriorPorControlBufferEscritura[e.Control.GetDeviceKey()] = ValControl;
                    return;
                }
            }

            OnValueChanged(sender, e);
        }

        /// <summary>
        /// Acabar.
        /// </summary>
        public override void Refresh()
        {
            // Cleared first, so timer ticks that begin after this point send nothing.
            isReadOnly = false;
            if (this.Fuentes != null)
            {
                foreach (var Fuente in this.Fuentes)
                {
                    // Detaching before Refresh means any change the source raises while shutting
                    // down is not relayed.
                    Fuente.ValueChanged -= OnSourceValueChanged;
                    Fuente.Refresh();
                }
            }

            if (this.TModohibrido != null)
            {
                // The timer exists only after TryValidate in hybrid mode. Setting it to null lets
                // Refresh run again without disposing it twice.
                this.TModohibrido.Dispose();
                this.TModohibrido = null;
            }
        }

        private void MIDISalidaModoHibridoCallback(object state)
        {
            try
            {
                if (isReadOnly)
                {
                    // The last-sent dictionary is read and written only here. The write buffer is
                    // filled by source events on other threads.
                    foreach (string IDDispositivoMIDISalida in this.IDDispositivosMIDISalidasActivos)
                    {
                        PendingMapping Valor;
                        PendingMapping ValorAnterior;
                        if (this.ValorAnteriorPorControlBufferEscritura.TryGetValue(IDDispositivoMIDISalida, out Valor))
                        {
                            // A value is sent when nothing was sent for the key yet, or when it
                            // differs from the last value sent. For example, with 64 last sent, a
                            // buffered 64 is skipped, while 65 is sent and becomes the new last
                            // value.
                            if (!this.ValorAnteriorPorControl.TryGetValue(IDDispositivoMIDISalida, out ValorAnterior) || Valor.Value != ValorAnterior.Value)
                            {
                                this.ValorAnteriorPorControl[IDDispositivoMIDISalida] = Valor;
                                // Any exception is swallowed by the empty catch, so it does not
                                // leave the timer callback.
                                OnValueChanged(Valor.Source, new ValueChangedEventArgs(Valor.Target, Valor.Value));
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    
        /// <summary>
        /// Runs for direct relays and for values flushed by the hybrid timer, so page handling
        /// covers both paths.
        /// </summary>
        protected override void OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            MappingEntry Valor;
            bool EsBotonPagina = false;
            var IDDispositivoMIDI = e.Control.GetDeviceKey();
            // The page-button path runs only when paging is on and the control's device key is
            // bound to a slot.
            if (PaginadoActivo && this.ControlesPorCanal.TryGetValue(IDDispositivoMIDI, out Valor))
            {
                EsBotonPagina = true;
                // A value equal to the control's maximum marks the slot active; any other value
                // marks it inactive. The slot is shifted by a KeyFactory offset to index
                // CanalesActivos.
                if (Valor.Target.MatchesMaxValue(e.Valor))
                {
                    this.CanalesActivos[Valor.Slot - KeyFactory.Get(15936)] = true;
                }
                else
                {
                    this.CanalesActivos[Valor.Slot - KeyFactory.Get(15944)] = false;
                }
                // The visible slot is the lowest active index, shifted back by another KeyFactory
                // offset, or null when no slot is active. For example, with indexes 1 and 3
                // active, releasing 1 makes index 3 the visible one.
                int Indice = Array.IndexOf(this.CanalesActivos, true);
                this.CanalVisible = Indice < 0 ? (int?)null : Indice + KeyFactory.Get(15960);

                foreach (var IControlador in this.Fuentes)
                {
                    ControlHandler IControladorMIDI;
                    // The visible slot is pushed to each ControlHandler source and its subclasses.
                    // Other sources, such as the keyboard hooks, are skipped.
                    if ((IControladorMIDI = IControlador as ControlHandler) != null)
                    {
                        IControladorMIDI.Slot = this.CanalVisible;
                    }
                }
            }
            else if (e.Control is Core.Modelo.ControlMIDI && this.CanalVisible.HasValue)
            {
                ((Core.Modelo.ControlMIDI)e.Control).Canal = this.CanalVisible.Value;
            }

            // Page-button events are held back while paging is on. All other events reach the base
            // relay, including MIDI controls whose channel was just set to the visible slot.
            if (!EsBotonPagina || !PaginadoActivo)
            {
                base.OnValueChanged(sender, e);
            }
        }
    }
}

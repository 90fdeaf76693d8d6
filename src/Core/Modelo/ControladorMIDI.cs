/*
 * A MIDI controller entry in a profile: its names, hardware traits, colour, zone and model, plus
 * how it is mapped and whether it is enabled. It is plain data. Every property is a simple
 * get/set, and only the constructor does work, giving each new instance its own id.
 * Configuracion.GetControlColor reads its Color when a control's device name matches.
 */
using System;
using System.Xml.Serialization;

namespace Core.Modelo
{
    /// <summary>
    /// A hardware controller in a profile. Controls refer to it when their IdDispositivo equals its
    /// NombreDispositivo.
    /// </summary>
    public class ControladorMIDI
    {
        public ControladorMIDI()
        {
            // A fresh GUID string for each instance. XmlSerializer runs this constructor first and
            // then sets Id from the saved value, so loaded controllers keep their stored id.
            Id = Guid.NewGuid().ToString();
        }

        private string _Id;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _Nombre;

        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }

        private string _NombreDispositivo;
        public string NombreDispositivo
        {
            get { return _NombreDispositivo; }
            set { _NombreDispositivo = value; }
        }

        /// <summary>
        /// Kept apart from NombreDispositivo; only NombreDispositivo takes part in matching
        /// controls to this controller.
        /// </summary>
        private string _NombreDispositivoSalida;
        public string NombreDispositivoSalida
        {
            get
            {
                return _NombreDispositivoSalida;
            }
            set
            {
                _NombreDispositivoSalida = value;
            }
        }

        /// <summary>
        /// TipoControladoraMIDI, Zona and Modelo hold the enum value 0 when they are not set or not
        /// present in the XML.
        /// </summary>
        private TiposControladorasMIDIEnum _TipoControladoraMIDI;

        public TiposControladorasMIDIEnum TipoControladoraMIDI
        {
            get { return _TipoControladoraMIDI; }
            set { _TipoControladoraMIDI = value; }
        }

        /// <summary>
        /// This flag and the ones after it default to false until set.
        /// </summary>
        private bool _Encoders;
        public bool Encoders
        {
            get { return _Encoders; }
            set { _Encoders = value; }
        }

        private bool _FadersMotorizados;
        public bool FadersMotorizados
        {
            get { return _FadersMotorizados; }
            set { _FadersMotorizados = value; }
        }

        private bool _LCDs;
        public bool LCDs
        {
            get { return _LCDs; }
            set { _LCDs = value; }
        }

        private bool _Meters;
        public bool Meters
        {
            get { return _Meters; }
            set { _Meters = value; }
        }

        private bool _TimecodeDisplay;
        public bool TimecodeDisplay
        {
            get { return _TimecodeDisplay; }
            set { _TimecodeDisplay = value; }
        }

        private bool _AssignmentDisplay;
        public bool AssignmentDisplay
        {
            get { return _AssignmentDisplay; }
            set { _AssignmentDisplay = value; }
        }

        private string _Color;

        /// <summary>
        /// Held as text and parsed by GetControlColor with ColorConverter, so it must be a colour
        /// name or hex string that the converter accepts.
        /// </summary>
        public string Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        private ZonasControladoresEnum _Zona;

        public ZonasControladoresEnum Zona
        {
            get { return _Zona; }
            set { _Zona = value; }
        }

        private ModelosControladoresMIDIEnum _Modelo;

        public ModelosControladoresMIDIEnum Modelo
        {
            get { return _Modelo; }
            set { _Modelo = value; }
        }

        private bool _ModoPredefinido;

        public bool ModoPredefinido
        {
            get { return _ModoPredefinido; }
            set { _ModoPredefinido = value; }
        }

        /// <summary>
        /// How its messages are mapped; LayerConfiguration picks the source class by it.
        /// </summary>
        public EMapeado EMapeado { get; set; }

        /// <summary>
        /// True for a controller that also takes control values back (a ControlMidiSource).
        /// </summary>
        public bool EsControlMIDI { get; set; }

        /// <summary>
        /// Enabled flag the configuration dialog compares before and after an edit.
        /// </summary>
        public bool Habilitado { get; set; }
	
    }
}

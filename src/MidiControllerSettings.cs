using System.Windows;
using System.Xml.Serialization;
using EvbeRo;
using EvbeRo.Modelo;

namespace Holders
{
    /// <summary>
    /// Serialized under this XML type name rather than the class name, so renaming the class does
    /// not break saved files.
    /// </summary>
    [XmlTypeAttribute("ConfiguracionControladoraMIDIXR")]
    public class MidiControllerSettings :
        Core.Modelo.ControladorMIDI
    {
        #region Propiedades
        private int numeroFaders;

        public int NumeroFaders
        {
            get { return numeroFaders; }
            set { numeroFaders = value; }
        }

        /// <summary>
        /// Message kind the controller's strip buttons send; NoteOnOff gets default rec/mute/solo
        /// mappings (ConfiguracionXR.AssignDefaultMappings). No panel sets it, so it keeps its
        /// default.
        /// </summary>
        public Core.Modelo.TiposMensajesMIDIEnum TipoEventoControlador { get; set; }

        // The aftertouch choice of both editor panels.
        public bool Aftertouch { get; set; }
        #endregion
    }
}

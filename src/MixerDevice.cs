using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;

using EvbeRo;
using EvbeRo.ControladorVirtual;
using EvbeRo.Modelo;

namespace Holders
{
    /// <summary>
    /// Holds one mixer's identity, network address, firmware, model and channel assignments. It has
    /// no validation: any string, null included, is stored as given.
    /// </summary>
    internal class MixerDevice
    {
        #region Propiedades
        /// <summary>
        /// ID del equipo
        /// </summary>
        private string id;
        /// <summary>
        /// Nombre unico del equipo
        /// </summary>
        private string nombreUnico;
        /// <summary>
        /// Dirección IP del equipo
        /// </summary>
        private string direccionIP;
        /// <summary>
        /// Versión de firmware del equipo
        /// </summary>
        private string version;
        /// <summary>
        /// Modelo del mezclador digital
        /// </summary>
        private ModeloMezcladorDigitalEnum modelo;

        /// <summary>
        /// Número de canales que tenia la controladora virtual, esto
        /// hace referencia toda vez de que la nueva controladora virtual
        /// se actualizara con respecto a esta propiedad
        /// </summary>
        private int numeroCanalesPrevio;

        /// <summary>
        /// El listado de los canales que están asignados a las controladoras
        /// fisicas
        /// </summary>
        private List<CanalesEnum> canalesGain = new List<CanalesEnum>();

        /// <summary>
        /// El listado de los canales asignados a las controladoras virtuales
        /// </summary>
        private List<CanalesEnum> canalesUSB = new List<CanalesEnum>();

        #endregion

        #region Accesos

        /// <summary>
        /// ID del equipo
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Nombre unico del equipo
        /// </summary>
        public string Nombre
        {
            get { return nombreUnico; }
            set { nombreUnico = value; }
        }

        /// <summary>
        /// Dirección IP del equipo
        /// </summary>
        public string DireccionIP
        {
            get { return direccionIP; }
            set { direccionIP = value; }
        }

        /// <summary>
        /// Versión de firmware del equipo
        /// </summary>
        public string VersionFirmware
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Modelo del mezclador digital
        /// </summary>
        public ModeloMezcladorDigitalEnum Modelo
        {
            get { return modelo; }
            set { modelo = value; }
        }

        /// <summary>
        /// Número de canales que tenia la controladora virtual, esto
        /// hace referencia toda vez de que la nueva controladora virtual
        /// se actualizara con respecto a esta propiedad
        /// </summary>
        public int NumeroCanalesPrevio
        {
            get { return numeroCanalesPrevio; }
            // Starts at 0 until set.
            set { numeroCanalesPrevio = value; }
        }

        /// <summary>
        /// El listado de los canales que están asignados a las controladoras
        /// fisicas
        /// </summary>
        public List<CanalesEnum> CanalesGain
        {
            get { return canalesGain; }
            // The setter swaps the whole list and accepts null. Code holding the old list no
            // longer sees changes made through the new one.
            set { canalesGain = value; }
        }

        /// <summary>
        /// El listado de los canales asignados a las controladoras virtuales
        /// </summary>
        public List<CanalesEnum> CanalesUSB
        {
            get { return canalesUSB; }
            // Same rule as CanalesGain: assigning replaces the reference, and null is stored as
            // is.
            set { canalesUSB = value; }
        }

        #endregion

        #region Metodos
        /// <summary>
        /// Builds a multi-line summary, one line per field. The channel lists and
        /// NumeroCanalesPrevio are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Id is read through its property and the rest through fields. The values are the same
            // because the accessors only pass the field through.
            sb.AppendLine(Id == null ? "ID: NULL" : "ID: " + Id);
            sb.AppendLine(nombreUnico == null ? "Nombre: NULL" : "Nombre: " + nombreUnico);
            sb.AppendLine(direccionIP == null ? "DireccionIP: NULL" : "DireccionIP: " + direccionIP);
            sb.AppendLine(version == null ? "Version: NULL" : "Version: " + version);
            // Prints the enum member's name, or its number when the value matches no defined
            // member.
            sb.AppendLine("Modelo: " + modelo);

            // The text ends with a line break because every line is added with AppendLine.
            return sb.ToString();
        }
        #endregion
    }
}

/*
 * Holds one named profile (keyboard and MIDI switches, a controller count, its MIDI controllers
 * and its mappings) and a wrapper that serializes a list of profiles to XML. New profiles take
 * their switches and count from the application settings. GetControlColor finds a control's
 * controller by device name to colour it, and GetConflictingControls groups mappings by device key
 * to report clashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Windows.Controls;

namespace Core.Modelo
{
    public class Configuracion
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them at once; Nombre
        /// stays null until set.
        /// </summary>
        public Configuracion()
        {
            HabTeclado = Properties.Settings.Default.HabTeclado;
            HabMIDI = Properties.Settings.Default.HabMIDI;
            NumeroControladores = Properties.Settings.Default.NumeroControladores;
            ControladoresMIDI = new List<ControladorMIDI>();
            Mapeados = new List<Mapeado>();
        }
        private string _Nombre;
        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }

        private bool _HabTeclado;
        public bool HabTeclado
        {
            get { return _HabTeclado; }
            set { _HabTeclado = value; }
        }

        private bool _HabMIDI;
        public bool HabMIDI
        {
            get { return _HabMIDI; }
            set { _HabMIDI = value; }
        }
        private int _NumeroControladores;
        public int NumeroControladores
        {
            get { return _NumeroControladores; }
            set { _NumeroControladores = value; }
        }

        private List<ControladorMIDI> _ControladoresMIDI; 
        public List<ControladorMIDI> ControladoresMIDI
        {
            get { return _ControladoresMIDI; }
            set { _ControladoresMIDI = value; }
        }

        private List<Mapeado> _Mapeados;
        public List<Mapeado> Mapeados
        {
            get { return _Mapeados; }
            set { _Mapeados = value; }
        }

        /// <summary>
        /// Kept out of the XML; subclasses may override it, and here it is just Nombre.
        /// </summary>
        [XmlIgnore]
        public virtual string NombreExtendido
        {
            get
            {
                return Nombre;
            }
        }


        /// <summary>
        /// Obtiene el color asociado a un control
        /// </summary>
        public Color GetControlColor(Control control)
        {
            // Used for non-MIDI controls and for a ControlMIDI whose IdDispositivo matches no
            // controller's NombreDispositivo.
            Color res = Colors.LightGray;
            if (control is ControlMIDI)
            {
                // If several controllers share the same device name, only the first one's colour
                // is used.
                ControladorMIDI cmidi = this.ControladoresMIDI.Where(c => c.NombreDispositivo == control.IdDispositivo).FirstOrDefault();
                if (cmidi != null)
                {
                    // WPF's ColorConverter accepts names such as "Red" or hex strings such as
                    // "#FFFF0000".
                    res = (Color)ColorConverter.ConvertFromString(cmidi.Color);
                }
            }
            return res;
        }

        /// <summary>
        /// Devuelve si la config es valida. Si devuelve false será por que 
        /// tendrá Mapeados repetidos	
        /// </summary>
        public virtual bool GetConflictingControls(out List<string> listaMapeadosRepetidos)
        {
            listaMapeadosRepetidos = new List<string>();
            // Keeps the first mapping seen for each device key; later mappings with the same key
            // are compared only with that first one.
            Dictionary<string, Mapeado> listaMapeados = new Dictionary<string, Mapeado>();

            foreach (Mapeado mapeado in this.Mapeados)
            {
                Control control = mapeado.Control;
                if (control != null)
                {
                    string id = control.GetDeviceKey();

                    if (!listaMapeados.ContainsKey(id))
                    {
                        // Si no existe lo añadimos a la lista
                        listaMapeados.Add(id, mapeado);
                    }
                    else
                    {
                        ControlMIDI midiActual = mapeado.Control as ControlMIDI;
                        ControlMIDI midiOtro = listaMapeados[id].Control as ControlMIDI;

                        // Si está en la lista 
                        if (mapeado.Accion.HasCC() && listaMapeados[id].Accion.HasCC())
                        {
                            int? cc1 = midiActual.ValorMax;
                            int? cc2 = midiOtro.ValorMax;

                            // si los valores máximos son distintos no se repite
                            if (cc1 != cc2)
                            {
                                continue;
                            }
                        }

                        // A key is added once for each extra mapping, so a key shared by three
                        // clashing mappings appears twice.
                        listaMapeadosRepetidos.Add(id);
                    }
                }
            }

            return listaMapeadosRepetidos.Count == 0;
        }

    }

    /// <summary>
    /// Items become repeated Configuracion elements directly under the root, and Version becomes an
    /// attribute on the root.
    /// </summary>
    [XmlRoot("ArrayOfConfiguracion")]
    public class Configuraciones
    {
        public Configuraciones()
        {
            Items = new List<Configuracion>();
        }
        /// <summary>
        /// Because it is static, XmlSerializer does not write it; only the Version property reaches
        /// the XML.
        /// </summary>
        public static string VERSION = "1.6.2.0";

        [XmlAttribute]
        public string Version
        {
            set;
            get;
        }

        [XmlElement("Configuracion")]
        public List<Configuracion> Items
        {
            get;
            set;
        }
    }
}

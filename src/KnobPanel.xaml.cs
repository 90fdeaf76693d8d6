/*
 * Wraps a knob element and an action panel that holds a source and a destination push button.
 * Callers get the two buttons through Controles, give them actions with SetActions, and read or
 * set the knob's rotation through RotacionKnob.
 */
#pragma warning disable 1591

namespace Holders {
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// KnobPanel
    /// </summary>
    public partial class KnobPanel : ControlItem {
        
        /// <summary>
        /// KnobPanel
        /// </summary>
        public KnobPanel() {
            this.InitializeComponent();
        }
        
        public ControlItem[] Controles {
            get {
                // A new two-slot array is built on each read, so replacing its entries does not
                // change the panel's buttons. Slot 0 is the source button and slot 1 is the
                // destination.
                ControlItem[] controles = new ControlItem[2];
                controles[0] = this.actionPanel.PulsadorFuente;
                controles[1] = this.actionPanel.PulsadorDestino;
                return controles;
            }
        }
        
        /// <summary>
        /// Modifica el estado del control
        /// </summary>
        /// <param name="accionFuente">Nuevo Evento a manejar</param>
        /// <param name="accionDestino">Evento Actual</param>
        public void SetActions(Core.Modelo.Accion accionFuente, Core.Modelo.Accion accionDestino) {
            // The first argument goes to the source button and the second to the destination
            // button, each after a call to Clonar(null).
            this.actionPanel.PulsadorFuente.ActualizarEvento(accionFuente.Clonar(null));
            this.actionPanel.PulsadorDestino.ActualizarEvento(accionDestino.Clonar(null));
        }
        
        /// <summary>
        /// Rotación del knob
        /// </summary>
        public int RotacionKnob {
            get {
                return this.knobElement.SemiTonos;
            }
            set {
                // The value goes straight to the knob element, with no range check in this class.
                this.knobElement.SemiTonos = value;
            }
        }
    }
}

#pragma warning disable 1591

namespace Holders {
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MidiKnob
    /// </summary>
    public partial class MidiKnob : ControlItem {
        
        private int? DatoMax;
        
        private int? DatoMin;
        
        /// <summary>
        /// MidiKnob Constructor
        /// </summary>
        public MidiKnob() {
            this.InitializeComponent();
            valueLabel.MostrarNumero = true;
        }
        /// <summary>
        /// Valor de este Control MIDI
        /// </summary>
        public override System.Nullable<int> Valor {
            get {
                return base.Valor;
            }
            set {
                base.Valor = value;
                // With no value, no range, or a zero-width one, the knob is set to 0.
                int rotacion = 0;
                if ((this.DatoMax.HasValue && this.DatoMin.HasValue && value.HasValue)) {
                    if (((this.DatoMax.Value - this.DatoMin.Value) 
                                != 0)) {
                        // Adds 440 plus the value times 440 over the range width; range 0..127 and
                        // value 64 give 440 + 221.7, rounded to 662.
                        rotacion = ((int)(Math.Round(440.0 + ((440.0 / (this.DatoMax.Value - this.DatoMin.Value)) 
                                    * value.Value))));
                    }
                }
                this.knobElement.SemiTonos = rotacion;
            }
        }
        /// <summary>
        /// Modifica el color del control MIDI en función del evento producido
        /// </summary>
        /// <param name="color">Color a modificar</param>
        public override void ApplyColor(Color color) {
            base.ApplyColor(color);
            Core.Modelo.ControlMIDI controlMidi = (this.Mapeado.Control as Core.Modelo.ControlMIDI);
            this.valueLabel.Mapeado = this.Mapeado;
            // Only a ControlMIDI event updates the range; other events keep the last one, which
            // later Valor sets scale by.
            if ((controlMidi != null)) {
                this.DatoMax = controlMidi.ValorMax;
                this.DatoMin = controlMidi.ValorMin;
            }
        }
    }
}

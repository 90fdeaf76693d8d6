/*
 * Base control that renders a Mapeado's source control into six labels. Subclasses must assign all
 * six label fields before any refresh, because UpdateView uses them without null checks. Setting
 * Mapeado stores it and refreshes at once. UpdateView picks a branch by the source's runtime type:
 * a MIDI source fills type, channel and three numeric values, and a keyboard source fills "Key",
 * its modifiers and its key. With no mapping or no source, the labels are cleared.
 */
using System.Windows.Controls;
using Core.Modelo;

namespace Holders
{
    public class MappedDisplay : UserControl
    {
        protected Label ChannelLabel;
        protected Label MessageTypeLabel;
        protected Label FlagsLabel;
        protected Label KeyLabel;
        protected Label ValueLabel;
        protected Label SecondaryValueLabel;

        /// <summary>
        /// AddOwner reuses the property object defined on ControlSurface instead of registering a
        /// new one, so both types share one identifier.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ModoCompactoProperty =
        ControlSurface.ModoCompactoProperty.AddOwner(typeof(MappedDisplay));

        /// <summary>
        /// Virtual so a subclass can react when the value is set; the base only stores it.
        /// </summary>
        public virtual
        bool ModoCompacto { get { return (bool)GetValue(ModoCompactoProperty); } set { SetValue(ModoCompactoProperty, value); } }

        public MappedDisplay()
        {
        }

        private Mapeado mapeado = null;

        /// <summary>
        /// Whether the channel label shows the control's number.
        /// </summary>
        public bool MostrarNumero { get; set; }

        public Mapeado Mapeado
        {
            get
            {
                return this.mapeado;
            }

            set
            {
                // Every assignment refreshes, even with the same object; null is accepted and
                // clears the labels.
                this.mapeado = value;
                UpdateView();
            }
        }

        protected void UpdateView()
        {
            ControlMIDI controlorigen = null;
            ControlTeclado controlteclado = null;

            if (mapeado != null)
            {
                // The as casts yield null for any other source type. A source that is neither type
                // leaves the type, flags and value labels with their previous content.
                controlorigen = mapeado.Control as ControlMIDI;
                controlteclado = mapeado.Control as ControlTeclado;
            }

            // The channel label starts collapsed on each refresh and is shown again only for a
            // MIDI source whose Direccion is set, when MostrarNumero is on.
            ChannelLabel.Content = null;
            ChannelLabel.Visibility = System.Windows.Visibility.Collapsed;

            // Only content is cleared here; each label keeps whatever visibility it had before.
            if (mapeado == null || mapeado.Control == null)
            {
                MessageTypeLabel.Content = null;
                FlagsLabel.Content = null;
                KeyLabel.Content = null;
                ValueLabel.Content = null;
                SecondaryValueLabel.Content = null;
            }

            if (controlorigen != null)
            {
                if (controlorigen.Direccion != null && MostrarNumero)
                {
                    ChannelLabel.Content = "CC: " + controlorigen.Direccion.ToString();
                    ChannelLabel.Visibility = System.Windows.Visibility.Visible;
                }

                MessageTypeLabel.Content = GetMessageTypeName(controlorigen.TipoMensajeMIDI);
                FlagsLabel.Content = controlorigen.Canal.ToString();
                // Min goes to KeyLabel, max to ValueLabel and the current value to
                // SecondaryValueLabel; any null one is collapsed.
                SetLabelValue(KeyLabel, controlorigen.ValorMin);
                SetLabelValue(ValueLabel, controlorigen.ValorMax);
                SetLabelValue(SecondaryValueLabel, controlorigen.Valor);
            }
            else if (controlteclado != null)
            {
                MessageTypeLabel.Content = "Key";

                // This starts empty, so with no flag set the flags label reads "Any".
                string modifiers = "";
                if (controlteclado.PulsadoShift)
                {
                    // Names are appended with a leading space after the first, so Shift plus Alt
                    // gives "Shift Alt", while Ctrl alone gives " Ctrl".
                    modifiers = modifiers + "Shift";
                }
                if (controlteclado.PulsadoControl)
                {
                    modifiers = modifiers + " Ctrl";
                }
                if (controlteclado.PulsadoAlt)
                {
                    modifiers = modifiers + " Alt";
                }

                if (string.IsNullOrEmpty(modifiers))
                {
                    modifiers = modifiers + "Any";
                }

                FlagsLabel.Content = modifiers;
                KeyLabel.Content = controlteclado.Tecla.ToString();
                // Passing null collapses both value labels for key sources, leaving any old text
                // hidden rather than erased.
                SetLabelValue(ValueLabel, null);
                SetLabelValue(SecondaryValueLabel, null);
            }

            // This must run after the SetLabelValue calls. A discrete destination then shows the
            // value label even when a null value collapsed it. Accion is read without a null
            // check.
            if (mapeado != null)
            {
                if (mapeado.Accion.HasCC())
                {
                    ValueLabel.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        protected void SetLabelValue(Label label, int? value)
        {
            // A null value collapses the label but keeps its old content.
            if (value != null)
            {
                // The "d3" format pads to at least three digits: 7 becomes "007", -5 becomes
                // "-005", and 1234 stays "1234".
                label.Content = value.Value.ToString("d3");
            }

            label.Visibility = (value != null) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        protected string GetMessageTypeName(TiposMensajesMIDIEnum tipo)
        {
            string resultado = null;
            if (tipo == TiposMensajesMIDIEnum.ControlChange)
            {
                resultado = "CC";
            }
            else if (tipo == TiposMensajesMIDIEnum.NoteOnOff)
            {
                resultado = "Note On";
            }
            else if (tipo == TiposMensajesMIDIEnum.PitchBend)
            {
                resultado = "Pitch Bend";
            }

            // Any other enum value returns null, so the type label shows nothing.
            return resultado;
        }


    }
}

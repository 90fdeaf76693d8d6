/*
 * Owned window that shows a fixed title and a fixed line of text about a MIDI controller in its
 * InfoText element.
 */
namespace Holders {
    using System.Windows;

    public partial class ControllerInfoWindow : Window {

        public ControllerInfoWindow() {
            InitializeComponent();
        }

        public ControllerInfoWindow(Window owner, Core.Modelo.ModelosControladoresMIDIEnum modelo) : this() {
            this.Owner = owner;
            this.Title = "Controlador MIDI";
            InfoText.Text = "Información del controlador MIDI.";
        }
    }
}

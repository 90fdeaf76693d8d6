using System;
using System.Windows;
using System.Windows.Controls;

namespace Holders
{
    /// <summary>
    /// The mapping editor's settings tab: whether the configuration takes input from the PC
    /// keyboard and from its MIDI controllers (HabTeclado, HabMIDI), which the input layers read.
    /// </summary>
    public class SettingsView : UserControl
    {
        private readonly CheckBox teclado = new CheckBox();
        private readonly CheckBox midi = new CheckBox();

        public event EventHandler Changed;

        public SettingsView()
        {
            teclado.Content = "Keyboard";
            midi.Content = "MIDI";
            teclado.Click += new RoutedEventHandler(OnClick);
            midi.Click += new RoutedEventHandler(OnClick);
            var panel = new StackPanel();
            panel.Children.Add(teclado);
            panel.Children.Add(midi);
            Content = panel;
        }

        public void ApplyState(ConfiguracionXR configuracion)
        {
            teclado.IsChecked = configuracion.HabTeclado;
            midi.IsChecked = configuracion.HabMIDI;
        }

        /// <summary>
        /// Writes the boxes into the configuration, as the editor does with its mappings before
        /// saving.
        /// </summary>
        public void StoreSettings(ConfiguracionXR configuracion)
        {
            configuracion.HabTeclado = teclado.IsChecked == true;
            configuracion.HabMIDI = midi.IsChecked == true;
        }

        /// <summary>
        /// Back to the application's defaults.
        /// </summary>
        public void ResetActiveState()
        {
            teclado.IsChecked = Core.Properties.Settings.Default.HabTeclado;
            midi.IsChecked = Core.Properties.Settings.Default.HabMIDI;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}

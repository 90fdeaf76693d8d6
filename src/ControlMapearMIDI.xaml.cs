/*
 * A WPF user control that edits one MIDI controller's settings: name, preset, input and output
 * ports, aftertouch and colour. The ControladorMIDI setter fills the controls from a
 * MidiControllerSettings object, and its getter writes the controls back onto that same instance,
 * which is kept in a field. Selection handlers chain together: picking an input port selects the
 * output port with the same key, and picking a preset shows or hides the aftertouch borders and
 * resets the radio buttons. ValidateInput returns the first localized error or null, and the
 * labels are re-read whenever TextTables raises ConfigurationChanged.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// Interaction logic for ControlMapearMIDI.xaml
    /// </summary>
    public partial class MidiMappingView : UserControl
    {
        /// <summary>
        /// Orden is used only as the format argument of every ValidateInput message, so each
        /// message can name which control failed.
        /// </summary>
        public static readonly DependencyProperty OrdenProperty = DependencyProperty.Register("Orden", typeof(int), typeof(MidiMappingView), new PropertyMetadata(default(int)));
        public int Orden
        {
            get { return (int) GetValue(OrdenProperty); }
            set { SetValue(OrdenProperty, value); }
        }

        /// <summary>
        /// The transparent default brush is a single metadata instance, shared by every
        /// MidiMappingView that has not set Color.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(MidiMappingView), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Holds the object passed to the setter, so the getter updates that instance rather than a
        /// copy. It is null until the setter or the getter first runs, and ResetControls clears it.
        /// </summary>
        private MidiControllerSettings controladorMidi;

        public MidiMappingView()
        {
            InitializeComponent();
            // In the designer, construction stops here, so no option lists are loaded and no
            // handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Makes this control the binding source for its own markup, such as bindings to Orden
            // or Color.
            DataContext = this;
            InputPortComboBox.ItemsSource = MidiOption.InputOptions;
            OutputPortComboBox.ItemsSource = MidiOption.OutputOptions;
            PresetComboBox.ItemsSource = MidiControllerPreset.Presets;
            PresetComboBox.SelectionChanged += PresetComboBox_SelectionChanged;
            ResetControls();
            TextTables.ConfigurationChanged += new ConfigChangedHandler(OnConfigChanged);
            UpdateLabels();
            InputPortComboBox.SelectionChanged += InputPortComboBox_SelectionChanged;
        }

        public void ResetControls()
        {
            NameTextBox.Text = string.Empty;
            PresetComboBox.SelectedItem = null;
            InputPortComboBox.SelectedItem = null;
            OutputPortComboBox.SelectedItem = null;
            // Null puts both radio buttons in the indeterminate state, so neither counts as a
            // choice. ValidateInput then rejects the form while the radio buttons are visible.
            AftertouchOnRadioButton.IsChecked = null;
            AftertouchOffRadioButton.IsChecked = null;
            LeftBorder.Visibility = RightBorder.Visibility = Visibility.Collapsed;
            // Without this, the next get would overwrite the settings object that was loaded
            // earlier, instead of creating a new one.
            controladorMidi = null;
        }

        /// <summary>
        /// Propiedad que envuelve al Controlador
        /// </summary>
        public MidiControllerSettings ControladorMIDI
        {
            get
            {
                // Call ValidateInput first. If a combo box has no selection, its cast gives null,
                // and .Key or preset.Model then throws NullReferenceException.
                if (controladorMidi == null) controladorMidi = new MidiControllerSettings();
                var controlador = controladorMidi;
                // Zona is always set to Buttons, whatever value the loaded object had.
                controlador.Zona = ZonasControladoresEnum.Buttons;
                controlador.Nombre = NameTextBox.Text;
                controlador.NombreDispositivo = ((MidiOption)InputPortComboBox.SelectedItem).Key;
                controlador.NombreDispositivoSalida = ((MidiOption)OutputPortComboBox.SelectedItem).Key;
                var preset = (MidiControllerPreset)PresetComboBox.SelectedItem;
                controlador.Modelo = preset.Model;
                controlador.TipoControladoraMIDI = preset.ControllerType;

                bool? aftertouch = AftertouchOnRadioButton.IsChecked;
                // An indeterminate On button (null) is stored as false.
                controlador.Aftertouch = aftertouch.GetValueOrDefault();

                // Throws InvalidCastException if ColorBorder's background is not a
                // SolidColorBrush.
                var color = ((SolidColorBrush) ColorBorder.Background).Color;
                controlador.Color = color.ToString();

                return controlador;
            }
            set
            {
                var controlador = value;
                controladorMidi = controlador;
                NameTextBox.Text = controlador.Nombre;

                // If no input option has the stored key, the selection becomes null. The input
                // handler then leaves the output box alone.
                InputPortComboBox.SelectedItem = MidiOption.InputOptions.Where(x => x.Key == controlador.NombreDispositivo).FirstOrDefault();
                // Must follow the input port selection, whose handler overwrites OutputPortComboBox with
                // the option of the same key.
                OutputPortComboBox.SelectedItem = MidiOption.OutputOptions.Where(x => x.Key == controlador.NombreDispositivoSalida).FirstOrDefault();

                // Changing the preset runs ApplyPreset, which resets both radio buttons. The radio
                // lines must stay after this line, or the stored Aftertouch is lost.
                PresetComboBox.SelectedItem = MidiControllerPreset.FindByModel(controlador.Modelo);

                // Both radio buttons are set explicitly, so exactly one ends up checked.
                AftertouchOnRadioButton.IsChecked = controlador.Aftertouch;
                AftertouchOffRadioButton.IsChecked = controlador.Aftertouch == false;

                // Throws if Color is null or not a colour string. The getter writes
                // Color.ToString(), e.g. Transparent gives "#00FFFFFF", which converts back.
                Color color = (Color) ColorConverter.ConvertFromString(controlador.Color);
                // Only the Color property is set here. The getter reads ColorBorder.Background
                // instead, so the two agree only if the markup links them.
                Color = new SolidColorBrush(color);
            }
        }

        private void InputPortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var seleccionado = InputPortComboBox.SelectedItem as MidiOption;
            // If no output option shares the key, FirstOrDefault gives null and the output selection
            // is cleared.
            if (seleccionado != null)
                OutputPortComboBox.SelectedItem = MidiOption.OutputOptions.Where(x => x.Key == seleccionado.Key).FirstOrDefault();
        }

        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Every label and radio caption is read from the text table by a fixed id, so a language
        /// change only needs this method to run again.
        /// </summary>
        public void UpdateLabels()
        {
            TitleLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(100);
            TypeLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(101);
            ValueLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(102);
            NameLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(103);
            StatusLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(104);
            ChannelLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(105);
            AftertouchOnRadioButton.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(106);
            AftertouchOffRadioButton.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(107);
        }

        private void PresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplyPreset();
        }

        public string ValidateInput()
        {
            string error = null;
            // The checks run in a fixed order: name, preset, aftertouch, input port, output port.
            // Only the first failure is reported. For example, an empty name with no preset gives
            // only the message for text 108.
            if (string.IsNullOrEmpty(NameTextBox.Text))
                error = string.Format(VirtualControllerMap.Tables.Textos.ObtenerTexto(108), Orden);

            if (error == null && PresetComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Tables.Textos.ObtenerTexto(109), Orden);

            // IsVisible is false while the control is not shown, so the aftertouch check is
            // skipped for a control that is not displayed.
            if (error == null && AftertouchOnRadioButton.IsVisible &&
                AftertouchOnRadioButton.IsChecked != true && AftertouchOffRadioButton.IsChecked != true)
                error = string.Format(VirtualControllerMap.Tables.Textos.ObtenerTexto(110), Orden);

            if (error == null && InputPortComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Tables.Textos.ObtenerTexto(111), Orden);

            if (error == null && OutputPortComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Tables.Textos.ObtenerTexto(112), Orden);

            return error;
        }

        private void ApplyPreset()
        {
            var preset = (MidiControllerPreset)PresetComboBox.SelectedItem;
            // A null preset, such as after ResetControls, leaves the borders and radio buttons as
            // they were.
            if (preset != null)
            {
                LeftBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
                RightBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
                // A preset that uses aftertouch starts with it enabled. Otherwise Off is
                // checked.
                AftertouchOnRadioButton.IsChecked = preset.UsesAftertouch;
                AftertouchOffRadioButton.IsChecked = preset.UsesAftertouch == false;
            }
        }

        private void LeftImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal DocumentWindow owned by the window that hosts this control.
            new DocumentWindow(Window.GetWindow(this)).ShowDialog();
        }

        private void RightImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Always passes MIDIGenerico, whatever preset is selected.
            var window = new ControllerInfoWindow(Window.GetWindow(this), ModelosControladoresMIDIEnum.MIDIGenerico);
            window.ShowDialog();
        }
    }
}

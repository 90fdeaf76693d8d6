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
        public static readonly DependencyProperty OrdenProperty = DependencyProperty.Register("Orden", typeof(int), typeof(MidiMappingView), new PropertyMetadata(default(int)));
        public int Orden
        {
            get { return (int) GetValue(OrdenProperty); }
            set { SetValue(OrdenProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(MidiMappingView), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private MidiControllerSettings controladorMidi;

        public MidiMappingView()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Lets the XAML binding {Binding Color} on ColorBorder resolve against this control.
            DataContext = this;
            ControlComboBox.ItemsSource = MidiOption.InputOptions;
            ValueComboBox.ItemsSource = MidiOption.OutputOptions;
            ZoneComboBox.ItemsSource = MidiControllerPreset.Presets;
            ZoneComboBox.SelectionChanged += ZoneComboBox_SelectionChanged;
            ResetControls();
            ActionCollection.ConfigChanged += new ConfigChangedHandler(OnConfigChanged);
            UpdateLabels();
            ControlComboBox.SelectionChanged += ControlComboBox_SelectionChanged;
        }

        public void ResetControls()
        {
            NameTextBox.Text = string.Empty;
            ZoneComboBox.SelectedItem = null;
            ControlComboBox.SelectedItem = null;
            ValueComboBox.SelectedItem = null;
            EnableRadioButton.IsChecked = null;
            DisableRadioButton.IsChecked = null;
            LeftBorder.Visibility = RightBorder.Visibility = Visibility.Collapsed;
            controladorMidi = null;
        }

        /// <summary>
        /// Propiedad que envuelve al Controlador
        /// </summary>
        public MidiControllerSettings ControladorMIDI
        {
            get
            {
                // The same instance passed to the setter is updated and returned, so fields not
                // written here keep their earlier values.
                if (controladorMidi == null) controladorMidi = new MidiControllerSettings();
                var wrap = controladorMidi;
                wrap.Zona = ZonasControladoresEnum.Buttons;
                wrap.Nombre = NameTextBox.Text;
                // Each cast below needs a selection, or reading .Key on null throws. ValidateInput
                // checks all three combo boxes, so call it before this getter.
                wrap.NombreDispositivo = ((MidiOption)ControlComboBox.SelectedItem).Key;
                wrap.NombreDispositivoSalida = ((MidiOption)ValueComboBox.SelectedItem).Key;
                var preset = (MidiControllerPreset)ZoneComboBox.SelectedItem;
                wrap.Modelo = preset.Model;
                wrap.TipoControladoraMIDI = preset.ControllerType;

                bool? estado = EnableRadioButton.IsChecked;
                // A null IsChecked, as left by ResetControls, counts as false.
                wrap.Aftertouch = estado.GetValueOrDefault();

                // Requires the background to be a SolidColorBrush. It is bound to Color, so a
                // gradient or other brush assigned to Color makes this cast throw.
                var color = ((SolidColorBrush) ColorBorder.Background).Color;
                wrap.Color = color.ToString();

                return wrap;
            }
            set
            {
                var wrapControladorMidi = value;
                controladorMidi = wrapControladorMidi;
                NameTextBox.Text = wrapControladorMidi.Nombre;

                ControlComboBox.SelectedItem = MidiOption.InputOptions.Where(x => x.Key == wrapControladorMidi.NombreDispositivo).FirstOrDefault();
                // Must follow the control selection, whose handler overwrites ValueComboBox with
                // the option of the same key.
                ValueComboBox.SelectedItem = MidiOption.OutputOptions.Where(x => x.Key == wrapControladorMidi.NombreDispositivoSalida).FirstOrDefault();

                // Changing the preset runs ApplyPreset, which resets both radio buttons. The radio
                // lines must stay after this line, or the stored MapeadoAbierto is lost.
                ZoneComboBox.SelectedItem = MidiControllerPreset.FindByModel(wrapControladorMidi.Modelo);

                EnableRadioButton.IsChecked = wrapControladorMidi.Aftertouch;
                DisableRadioButton.IsChecked = wrapControladorMidi.Aftertouch == false;

                // Throws if Ilustracion is null or not a colour string. The getter writes
                // Color.ToString(), e.g. Transparent gives "#00FFFFFF", which converts back.
                Color color = (Color) ColorConverter.ConvertFromString(wrapControladorMidi.Color);
                Color = new SolidColorBrush(color);
            }
        }

        private void ControlComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var seleccionado = ControlComboBox.SelectedItem as MidiOption;
            // If no value option shares the key, FirstOrDefault gives null and the value selection
            // is cleared.
            if (seleccionado != null)
                ValueComboBox.SelectedItem = MidiOption.OutputOptions.Where(x => x.Key == seleccionado.Key).FirstOrDefault();
        }

        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            UpdateLabels();
        }

        public void UpdateLabels()
        {
            TitleLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(100);
            TypeLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(101);
            ValueLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(102);
            NameLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(103);
            StatusLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(104);
            ChannelLabel.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(105);
            EnableRadioButton.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(106);
            DisableRadioButton.Content = VirtualControllerMap.Actions2.Textos.ObtenerTexto(107);
        }

        private void ZoneComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplyPreset();
        }

        /// <summary>
        /// Returns the first failing check's message, formatted with Orden, or null when all pass.
        /// </summary>
        public string ValidateInput()
        {
            string error = null;
            if (string.IsNullOrEmpty(NameTextBox.Text))
                error = string.Format(VirtualControllerMap.Actions2.Textos.ObtenerTexto(108), Orden);

            if (error == null && ZoneComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Actions2.Textos.ObtenerTexto(109), Orden);

            // IsVisible is false while the aftertouch borders are collapsed, so this check only
            // applies to presets that use aftertouch.
            if (error == null && EnableRadioButton.IsVisible &&
                EnableRadioButton.IsChecked != true && DisableRadioButton.IsChecked != true)
                error = string.Format(VirtualControllerMap.Actions2.Textos.ObtenerTexto(110), Orden);

            if (error == null && ControlComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Actions2.Textos.ObtenerTexto(111), Orden);

            if (error == null && ValueComboBox.SelectedIndex < 0)
                error = string.Format(VirtualControllerMap.Actions2.Textos.ObtenerTexto(112), Orden);

            return error;
        }

        private void ApplyPreset()
        {
            var preset = (MidiControllerPreset)ZoneComboBox.SelectedItem;
            if (preset != null)
            {
                LeftBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
                RightBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
                // A preset that uses aftertouch starts with it enabled. Otherwise Disable is
                // checked.
                EnableRadioButton.IsChecked = preset.UsesAftertouch;
                DisableRadioButton.IsChecked = preset.UsesAftertouch == false;
            }
        }

        private void LeftImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            new DocumentWindow(Window.GetWindow(this)).ShowDialog();
        }

        private void RightImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The info window always opens for the Generico model, whatever preset is chosen.
            var window = new ControllerInfoWindow(Window.GetWindow(this), ModelosControladoresMIDIEnum.MIDIGenerico);
            window.ShowDialog();
        }
    }
}

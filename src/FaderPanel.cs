/*
 * A WPF user control for editing one fader-bank MIDI controller's settings: name, preset, input
 * and output devices, fader count, feature checkboxes, aftertouch and colour. The ControladorMIDI
 * setter loads a settings object into the controls, and the getter writes the controls back into
 * that same object. Choosing a preset runs CambiarConfiguracionEstaticaControlador, which applies
 * the preset's fixed values and locks the controls they cover. ValidateInput is meant to run
 * before the getter, because the getter casts the selected items without null checks. Captions and
 * validation messages come from VirtualControllerMap.Tables.Textos and are reloaded whenever
 * TextTables raises ConfigurationChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using System.ComponentModel;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// Interaction logic for FaderPanel.xaml
    /// </summary>
    public partial class FaderPanel : UserControl
    {
        public FaderPanel()
        {
            this.InitializeComponent();
            // In the designer the constructor stops here, so no option lists, handlers or text
            // tables are touched.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.descriptionBorder.Visibility = Visibility.Hidden;

            // Makes the control its own binding source, so XAML bindings can reach Orden and
            // Color.
            DataContext = this;
            this.faderCountUpDown.ValueChanged += this.OnFaderValueChanged;

            this.inputComboBox.ItemsSource = MidiOption.InputOptions;
            this.outputComboBox.ItemsSource = MidiOption.OutputOptions;
            this.presetComboBox.ItemsSource = MidiControllerPreset.Presets;
            this.presetComboBox.SelectionChanged += new SelectionChangedEventHandler(presetComboBox_SelectionChanged);

            // ResetControls clears every field; the fader count is then set to 2, the smallest
            // count ValidateInput accepts.
            ResetControls();
            this.faderCountUpDown.Value = 2;

            // The handler is attached on Loaded and detached on Unloaded, so a panel removed from
            // the tree no longer reacts to configuration changes. A separate new delegate can
            // remove it because delegates on the same target and method compare equal.
            this.Loaded += delegate { TextTables.ConfigurationChanged += new ConfigChangedHandler(MIDIConfig_ConfigCargada); LoadLabels(); };
            this.Unloaded += delegate { TextTables.ConfigurationChanged -= new ConfigChangedHandler(MIDIConfig_ConfigCargada); };

            LoadLabels();

            // Attached only after the initial reset, so clearing the input during construction
            // never runs the matching logic.
            this.inputComboBox.SelectionChanged += new SelectionChangedEventHandler(OnInputComboBoxSelectionChanged);
        }

        /// <summary>
        /// AddOwner makes this control share the property and its metadata with MidiMappingView.
        /// Orden is the number placed into validation messages.
        /// </summary>
        public static DependencyProperty OrdenProperty = MidiMappingView.OrdenProperty.AddOwner(typeof(FaderPanel));

        public static DependencyProperty ColorProperty = MidiMappingView.ColorProperty.AddOwner(typeof(FaderPanel));

        internal event EventHandler ValueChanged;

        public int Orden
        {
            set { this.SetValue(OrdenProperty, value); }
            get { return (int)this.GetValue(OrdenProperty); }
        }

        public Brush Color
        {
            set { this.SetValue(ColorProperty, value); }
            get { return (Brush)this.GetValue(ColorProperty); }
        }

        public int NumeroFaders
        {
            // Returns 0 when the spinner is empty.
            get { return this.faderCountUpDown.Value ?? 0; }
        }

        public void ResetControls()
        {
            this.nameTextBox.Text = String.Empty;
            this.presetComboBox.SelectedItem = null;
            this.inputComboBox.SelectedItem = null;
            this.outputComboBox.SelectedItem = null;
            this.faderCountUpDown.Value = 2;
            this.encodersCheckBox.IsChecked = false;
            this.motorizedFadersCheckBox.IsChecked = false;
            this.lcdsCheckBox.IsChecked = false;
            this.metersCheckBox.IsChecked = false;
            this.timecodeCheckBox.IsChecked = false;
            this.assignmentCheckBox.IsChecked = false;
            this.onRadioButton.IsChecked = false;
            this.offRadioButton.IsChecked = false;

            this.aftertouchInfoBorder.Visibility = Visibility.Collapsed;
            this.aftertouchBorder.Visibility = Visibility.Collapsed;
            this.descriptionBorder.Visibility = Visibility.Hidden;
            // Dropping the stored settings makes the next getter call start from a new
            // MidiControllerSettings.
            controladorMIDI = null;
        }

        internal MidiControllerSettings ControladorMIDI
        {
            set
            {
                controladorMIDI = value;

                // Selecting the preset raises SelectionChanged, which fills the checkboxes and
                // aftertouch buttons with preset defaults. The lines below run afterwards, so the
                // saved values replace those defaults.
                MidiControllerPreset preset = MidiControllerPreset.FindByModel(value.Modelo);
                this.presetComboBox.SelectedItem = preset;

                this.onRadioButton.IsChecked = value.Aftertouch;
                this.offRadioButton.IsChecked = !value.Aftertouch;
                this.nameTextBox.Text = value.Nombre;
                this.faderCountUpDown.Value = value.NumeroFaders;

                // Selecting the input sets the output to the entry with the same Key; the next
                // line then sets the stored output, so a different saved output is kept.
                this.inputComboBox.SelectedItem = MidiOption.InputOptions.FirstOrDefault(item => item.Key == value.NombreDispositivo);
                this.outputComboBox.SelectedItem = MidiOption.OutputOptions.FirstOrDefault(item => item.Key == value.NombreDispositivoSalida);

                this.encodersCheckBox.IsChecked = value.Encoders;
                this.motorizedFadersCheckBox.IsChecked = value.FadersMotorizados;
                this.lcdsCheckBox.IsChecked = value.LCDs;
                this.metersCheckBox.IsChecked = value.Meters;
                this.timecodeCheckBox.IsChecked = value.TimecodeDisplay;
                this.assignmentCheckBox.IsChecked = value.AssignmentDisplay;

                // The stored colour is a string such as "#FF00FF00", parsed by ColorConverter into
                // a Color and wrapped in a brush.
                System.Windows.Media.Color color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(value.Color);
                this.Color = new SolidColorBrush(color);
            }
            get
            {
                // The stored object is updated in place and returned, so its fields that this
                // panel does not edit keep their values.
                if (controladorMIDI == null)
                    controladorMIDI = new MidiControllerSettings();

                MidiControllerSettings settings = controladorMIDI;
                settings.Zona = ZonasControladoresEnum.FaderBank;
                settings.Nombre = this.nameTextBox.Text;
                // These casts expect an input, an output and a preset to be selected, which
                // ValidateInput checks.
                settings.NombreDispositivo = ((MidiOption)this.inputComboBox.SelectedItem).Key;
                settings.NombreDispositivoSalida = ((MidiOption)this.outputComboBox.SelectedItem).Key;

                MidiControllerPreset preset = (MidiControllerPreset)this.presetComboBox.SelectedItem;
                settings.Modelo = preset.Model;
                settings.TipoControladoraMIDI = preset.ControllerType;

                settings.Aftertouch = this.onRadioButton.IsChecked ?? false;
                settings.NumeroFaders = this.faderCountUpDown.Value ?? 0;
                settings.Encoders = this.encodersCheckBox.IsChecked ?? false;
                settings.FadersMotorizados = this.motorizedFadersCheckBox.IsChecked ?? false;
                settings.LCDs = this.lcdsCheckBox.IsChecked ?? false;
                settings.Meters = this.metersCheckBox.IsChecked ?? false;
                settings.TimecodeDisplay = this.timecodeCheckBox.IsChecked ?? false;
                settings.AssignmentDisplay = this.assignmentCheckBox.IsChecked ?? false;

                // The colour is read from colorBorder's background and written as a string in the
                // same "#AARRGGBB" form that the setter parses.
                System.Windows.Media.Color color = ((SolidColorBrush)this.colorBorder.Background).Color;
                settings.Color = color.ToString();

                return settings;
            }
        }

        private void OnInputComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MidiOption selectedOption = this.inputComboBox.SelectedItem as MidiOption;
            // A null selection, for example after ResetControls, leaves the output as it is.
            if (selectedOption != null)
            {
                // If the output list has no matching Key, FirstOrDefault yields null and the
                // output selection is cleared.
                this.outputComboBox.SelectedItem = MidiOption.OutputOptions.FirstOrDefault(item => item.Key == selectedOption.Key);
            }
        }

        private void MIDIConfig_ConfigCargada(object sender, ConfigChangedEventArgs e)
        {
            LoadLabels();
        }

        public void LoadLabels()
        {
            // Indices 0 to 12 hold the captions; ValidateInput uses indices 13 to 18.
            this.captionLabel.Content = VirtualControllerMap.Tables.Textos[0];
            this.inputLabel.Content = VirtualControllerMap.Tables.Textos[1];
            this.outputLabel.Content = VirtualControllerMap.Tables.Textos[2];
            this.nameLabel.Content = VirtualControllerMap.Tables.Textos[3];
            this.colorLabel.Content = VirtualControllerMap.Tables.Textos[4];
            this.faderCountLabel.Content = VirtualControllerMap.Tables.Textos[5];
            this.encodersLabel.Content = VirtualControllerMap.Tables.Textos[6];
            this.assignmentLabel.Content = VirtualControllerMap.Tables.Textos[7];
            this.zoneLabel.Content = VirtualControllerMap.Tables.Textos[8];
            this.onRadioButton.Content = VirtualControllerMap.Tables.Textos[9];
            this.offRadioButton.Content = VirtualControllerMap.Tables.Textos[10];
            this.descriptionLabel.Content = VirtualControllerMap.Tables.Textos[11];
            this.descriptionTextBlock.Text = VirtualControllerMap.Tables.Textos[12];
        }

        private void presetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CambiarConfiguracionEstaticaControlador();
        }

        internal void OnFaderValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Passes spinner changes on to listeners, with this panel as the sender.
            if (this.ValueChanged != null)
                this.ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the first failed check's message, or null when every check passes. Checks run in
        /// order: name, preset, aftertouch choice, input, output, fader count. Each message is
        /// formatted with Orden, so for Orden 3 a "{0}" in the text becomes "3".
        /// </summary>
        internal string ValidateInput()
        {
            string texto = null;

            if (string.IsNullOrEmpty(this.nameTextBox.Text))
                texto = string.Format(VirtualControllerMap.Tables.Textos[13], this.Orden);

            if (texto == null && this.presetComboBox.SelectedIndex < 0)
                texto = string.Format(VirtualControllerMap.Tables.Textos[14], this.Orden);

            // The aftertouch choice is checked only while the On button is enabled.
            if (texto == null && this.onRadioButton.IsEnabled)
            {
                if (this.onRadioButton.IsChecked != true && this.offRadioButton.IsChecked != true)
                    texto = string.Format(VirtualControllerMap.Tables.Textos[15], this.Orden);
            }

            if (texto == null && this.inputComboBox.SelectedIndex < 0)
                texto = string.Format(VirtualControllerMap.Tables.Textos[16], this.Orden);

            if (texto == null && this.outputComboBox.SelectedIndex < 0)
                texto = string.Format(VirtualControllerMap.Tables.Textos[17], this.Orden);

            if (texto == null)
            {
                // The explicit null test is needed because a lifted comparison against null is
                // false. A count of 1 fails and 2 passes.
                if (this.faderCountUpDown.Value == null || this.faderCountUpDown.Value < 2)
                    texto = string.Format(VirtualControllerMap.Tables.Textos[18], this.Orden);
            }

            return texto;
        }

        /// <summary>
        /// Applies the selected preset's fixed settings. Each feature checkbox gets its checked and
        /// enabled state from a pair of preset flags. Returns early when no preset is selected, as
        /// happens when ResetControls clears the combo box.
        /// </summary>
        private void CambiarConfiguracionEstaticaControlador()
        {
            MidiControllerPreset preset = (MidiControllerPreset)this.presetComboBox.SelectedItem;
            if (preset == null)
                return;

            this.encodersCheckBox.IsChecked = preset.IsEnabled;
            this.encodersCheckBox.IsEnabled = preset.IsInverted;
            this.motorizedFadersCheckBox.IsChecked = preset.IsRelative;
            this.motorizedFadersCheckBox.IsEnabled = preset.IsLocked;
            this.lcdsCheckBox.IsChecked = preset.IsToggle;
            this.lcdsCheckBox.IsEnabled = preset.IsMuted;
            this.metersCheckBox.IsChecked = preset.IsAbsolute;
            this.metersCheckBox.IsEnabled = preset.IsSmoothed;
            this.timecodeCheckBox.IsChecked = preset.IsHidden;
            this.timecodeCheckBox.IsEnabled = preset.IsVisible;
            this.assignmentCheckBox.IsChecked = preset.IsPolyphonic;
            this.assignmentCheckBox.IsEnabled = preset.IsActive;

            // A preset without limits gives a range of 1 to 8. A preset with a fixed Value, such
            // as 8, sets the spinner to 8 and disables it. Otherwise the spinner stays editable
            // within the range.
            this.faderCountUpDown.Minimum = preset.MinValue ?? 1;
            this.faderCountUpDown.Maximum = preset.MaxValue ?? 8;
            if (preset.Value.HasValue)
                this.faderCountUpDown.Value = preset.Value;
            this.faderCountUpDown.IsEnabled = !preset.Value.HasValue;

            // The aftertouch panels are shown only for presets that use aftertouch, and the radio
            // buttons are set to match the preset.
            this.aftertouchInfoBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
            this.aftertouchBorder.Visibility = preset.UsesAftertouch ? Visibility.Visible : Visibility.Collapsed;
            this.onRadioButton.IsChecked = preset.UsesAftertouch;
            this.offRadioButton.IsChecked = !preset.UsesAftertouch;

            // The description block appears only for the MCUXTPOWERED model, and is hidden for
            // every other model.
            this.descriptionBorder.Visibility = preset.Model == ModelosControladoresMIDIEnum.MCUXTPOWERED ? Visibility.Visible : Visibility.Hidden;
        }

        private MidiControllerSettings controladorMIDI;

        private void documentImage_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Each info window opens as a modal dialog owned by the window that contains this
            // panel.
            new DocumentWindow(Window.GetWindow(this)).ShowDialog();
        }

        private void infoImage_Clicked(object sender, MouseButtonEventArgs e)
        {
            new InfoWindow(Window.GetWindow(this)).ShowDialog();
        }

        private void controllerInfoImage_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Always opens the controller information for the MCUXTPOWERED model, whatever preset
            // is selected.
            new ControllerInfoWindow(Window.GetWindow(this), ModelosControladoresMIDIEnum.MCUXTPOWERED).ShowDialog();
        }
    }
}

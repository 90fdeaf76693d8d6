/*
 * Runs a dialog that edits which input triggers one action: either a MIDI message from one of the
 * layer's ports, or a keyboard key with modifiers. When the window loads, it fills the device,
 * channel, value and key lists and reads the action's current control into the fields. It then
 * applies locks when the action sits under a ControllerGroup, shows only the rows of the chosen
 * mode and sets every caption from the text table. The radio Checked handlers and
 * vsiRefrescarFilas keep row visibility in step with the choices, and saving reads that visibility
 * to decide which fields get stored. On OK the input is checked, a new control replaces the
 * action's mapped control, and the dialog closes with a true result.
 */
using Core.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Holders
{

    public partial class MidiConfigWindow : Window
    {
        /// <summary>
        /// The layer being edited. It supplies the MIDI ports, the by-name device lookup on load
        /// and, for numbered actions, the slot binding on save.
        /// </summary>
        private LayerConfiguration regla;
        /// <summary>
        /// The action whose Mapeado.Control is read on load and replaced on save. Its ancestors
        /// decide which options get locked.
        /// </summary>
        private ControlItem accion;
        /// <summary>
        /// True only while CargarValores writes the loaded values into the controls. The finally
        /// block clears it even after the early return in the MIDI branch.
        /// </summary>
        private bool inicializando = false;       
        /// <summary>
        /// Filled on load with the layer's ControlHandler sources. It is shared by the device combo
        /// and by the ControllerGroup lock, which searches it by Caption.
        /// </summary>
        private List<ValueControlBase> listaPuertosMIDI = null;
        /// <summary>
        /// Set only when the action key ends in a parsable number. It then disables keyboard mode
        /// and makes saving bind the MIDI control to that slot.
        /// </summary>
        private int? accionId = null;
        public MidiConfigWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner, layer and action must be given here, because every lookup that uses them
        /// happens later in the Loaded handler.
        /// </summary>
        public MidiConfigWindow(Window window, LayerConfiguration regla, ControlItem accion) : this()
        {
            Owner = window;
            this.regla = regla;
            this.accion = accion;
            this.Loaded += MidiConfigWindow_Loaded;
            
        }

        /// <summary>
        /// The order matters. The lists and radio handlers come first, so the loaded values have
        /// items to match and rows refresh as radios get checked. The locks then override the
        /// loaded mode and kind, and the final refresh covers the case where no radio changed at
        /// all.
        /// </summary>
        private void MidiConfigWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only sources whose Source is Normal are offered, sorted by their settings name. The
            // list is typed as ValueControlBase, but every element is a ControlHandler.
            listaPuertosMIDI = regla.Sources.OfType<ControlHandler>()
                .Where((c) => (c.Source == InputSource.Normal))
                .OrderBy((c) => (c.Settings.Nombre))
                .ToList<ValueControlBase>();
            DeviceComboBox.ItemsSource = listaPuertosMIDI;
            KeyboardModeRadio.Checked += ModoRadio_Checked;
            MidiModeRadio.Checked += ModoRadio_Checked;
            List<int> listaCanalesMIDI = new List<int>();
            // Channels are listed from 0 to 15, sixteen entries, and the saved channel is the
            // selected number itself.
            for (int canal = 0; canal <= 15; canal += 1)
            {
                listaCanalesMIDI.Add(canal);
            }

            ChannelComboBox.ItemsSource = listaCanalesMIDI;
            List<string> listaValores = new List<string>();
            // Index 0 is a caption entry standing for no value. The loop then adds the texts 1 to
            // 127, so each entry's index equals the value it saves.
            listaValores.Add(Messages.FromCode(115817));

            for (int valor = 0; valor < 127; valor += 1)
            {
                listaValores.Add((valor + 1).ToString());
            }
            ValueComboBox.ItemsSource = listaValores;
            ValueComboBox.SelectedIndex = 0;

            List<string> listaTeclas = new List<string>();

            // Keys in KeyboardHook.IgnoredKeys are left out of the list, so a stored key among them
            // shows no selection. Saving parses the chosen text back with Enum.Parse.
            foreach (Key tecla in Enum.GetValues(typeof(Key)))
            {
                if (KeyboardHook.IgnoredKeys.Contains(tecla))
                {
                    continue;
                }
                listaTeclas.Add(tecla.ToString());
            }
            // Sorting is by text, so keys appear in alphabetical order rather than in the order of
            // their enum values.
            listaTeclas.Sort();
            KeyComboBox.ItemsSource = listaTeclas;
            NoteOnRadio.Checked += TipoMensajeRadio_Checked;
            ControlChangeRadio.Checked += TipoMensajeRadio_Checked;
            PitchBendRadio.Checked += TipoMensajeRadio_Checked;
            Inicializar();
            CargarValores();
            vsiBloquearSegunControlSeleccionado();
            vsiRefrescarFilas();
            // Captions are applied now and again whenever the text tables change, so a language
            // switch updates the open window.
            TextTables.ConfigurationChanged += OnConfigurationChanged;
            vsiAplicarTextos();
            
        }
        private void Inicializar()
        {
            int numeroEvento;
            // The key is tested against a suffix taken from Messages. When a number follows, it is
            // kept as the slot number and the keyboard option is turned off, since only the MIDI
            // branch of vsiGuardarControl binds to that slot.
            if (Core.Modelo.Accion.TryParseSuffixedKey(accion.Mapeado.Accion.Key, Messages.FromCode(42809), out numeroEvento))
            {
                accionId = numeroEvento;
                KeyboardModeRadio.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows the rows of the chosen mode: device, channel, message kind and value for MIDI, with
        /// the number row for note and control messages and the range rows for note and pitch
        /// messages; the key and its modifiers for the keyboard.
        /// </summary>
        private void vsiRefrescarFilas()
        {
            // For example, with MIDI and Control Change checked, numero is true and rango false,
            // so the number row shows and both range rows collapse; with Pitch Bend it is the
            // reverse.
            bool midi = MidiModeRadio.IsChecked == true;
            bool numero = midi && (NoteOnRadio.IsChecked == true || ControlChangeRadio.IsChecked == true);
            bool rango = midi && (NoteOnRadio.IsChecked == true || PitchBendRadio.IsChecked == true);
            foreach (UIElement fila in new UIElement[] { DeviceLabelBorder, DeviceBorder, ChannelLabelBorder, ChannelBorder, MessageTypeLabelBorder, MessageTypeBorder, ValueLabelBorder, ValueBorder })
            {
                fila.Visibility = midi ? Visibility.Visible : Visibility.Collapsed;
            }
            // The details frame collapses when no number or range row applies, as in keyboard mode
            // or in MIDI mode with no message kind checked.
            DetailsBorder.Visibility = (numero || rango) ? Visibility.Visible : Visibility.Collapsed;
            NumberLabelBorder.Visibility = NumberBorder.Visibility = numero ? Visibility.Visible : Visibility.Collapsed;
            MinValueLabelBorder.Visibility = MinValueBorder.Visibility = rango ? Visibility.Visible : Visibility.Collapsed;
            MaxValueLabelBorder.Visibility = MaxValueBorder.Visibility = rango ? Visibility.Visible : Visibility.Collapsed;
            // Keyboard rows follow KeyboardModeRadio on their own, so with neither mode checked
            // both groups of rows are hidden.
            Visibility teclado = KeyboardModeRadio.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            KeyLabelBorder.Visibility = KeyBorder.Visibility = ModifiersBorder.Visibility = teclado;
        }

        /// <summary>
        /// Every message-kind radio routes here, so the rows update as soon as the kind changes,
        /// including changes made by code during load.
        /// </summary>
        private void TipoMensajeRadio_Checked(object sender, RoutedEventArgs e)
        {
            vsiRefrescarFilas();
        }


        #region AlCambiarValores


        private void ModoRadio_Checked(object sender, RoutedEventArgs e)
        {
            vsiRefrescarFilas();
        }

        private void OnConfigurationChanged(object sender, ConfigChangedEventArgs e)
        {
            vsiAplicarTextos();
        }

        private void vsiAplicarTextos()
        {
            // Indices 0 to 16 of the text table are the window captions. vsiVerificarErrores uses
            // 17 to 27 for its messages, so the table must keep both ranges.
            Title = VirtualControllerMap.Tables.Textos.ObtenerTexto(0);
            HeaderLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(1);
            MidiModeRadio.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(2);
            KeyboardModeRadio.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(3);
            DeviceLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(4);
            ChannelLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(5);
            MessageTypeLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(6);
            NoteOnRadio.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(7);
            PitchBendRadio.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(8);
            ControlChangeRadio.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(9);
            DetailsLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(10);
            NumberLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(11);
            MinValueLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(12);
            MaxValueLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(13);
            KeyLabel.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(14);
            OkButton.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(15);
            CancelButton.Content = VirtualControllerMap.Tables.Textos.ObtenerTexto(16);
        }

        #endregion


        #region Valor
        private void CargarValores()
        {
            ControlMIDI controlMIDI;
            ControlTeclado controlTeclado;
            ValueControlBase dispositivo = null;
            try
            {
                inicializando = true;
                // At most one cast succeeds. With neither type, both mode radios are set unchecked
                // and the dialog opens with no rows shown.
                controlMIDI = this.accion.Mapeado.Control as ControlMIDI;
                controlTeclado = this.accion.Mapeado.Control as ControlTeclado;

                MidiModeRadio.IsChecked = (controlMIDI != null);
                KeyboardModeRadio.IsChecked = (controlTeclado != null);
                if (controlMIDI != null)
                {
                    // The stored IdDispositivo is looked up by name. An unknown name leaves
                    // dispositivo null, which clears the device selection.
                    regla.SourcesByName.TryGetValue(controlMIDI.IdDispositivo, out dispositivo);
                    DeviceComboBox.SelectedItem = dispositivo as ControlHandler;
                    ChannelComboBox.SelectedItem = controlMIDI.Canal;

                    NoteOnRadio.IsChecked = (controlMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.NoteOnOff);
                    // The second radio stands for Status_PitchWheel and the third for
                    // Status_Program. vsiGuardarControl writes the same pairs back, so
                    // both places must change together.
                    PitchBendRadio.IsChecked = (controlMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.PitchBend);
                    ControlChangeRadio.IsChecked = (controlMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.ControlChange);

                    // NumberTextBox carries the note or controller number (Direccion), MinValueTextBox
                    // ValorMin and MaxValueTextBox ValorMax. Saving and checking read them the same
                    // way, so any change must move all three places together.
                    NumberTextBox.Text = Convert.ToString(controlMIDI.Direccion.GetValueOrDefault(0));
                    MinValueTextBox.Text = Convert.ToString(controlMIDI.ValorMin.GetValueOrDefault(0));
                    // A missing number loads as 0, and missing bounds load as the range 0 to 127.
                    MaxValueTextBox.Text = Convert.ToString(controlMIDI.ValorMax.GetValueOrDefault(127));
                    // Index 0 of ValueComboBox is the caption entry meaning no value, so a null
                    // Valor selects it. Index n shows the text n, e.g. index 5 shows "5" and saves
                    // Valor 5.
                    ValueComboBox.SelectedIndex = controlMIDI.Valor.GetValueOrDefault();
                    return;
                }

                if (controlTeclado != null)
                {
                    KeyComboBox.SelectedItem = controlTeclado.Tecla.ToString();
                    AltCheckBox.IsChecked = controlTeclado.PulsadoAlt;
                    ShiftCheckBox.IsChecked = controlTeclado.PulsadoShift;
                    ControlCheckBox.IsChecked = controlTeclado.PulsadoControl;
                }
            }
            finally
            {
                inicializando = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: a mode, then a key for
        /// keyboard, then device, channel and the fields of the message kind. The message found is
        /// shown in a box, and the result is true only when no check failed.
        /// </summary>
        private bool vsiVerificarErrores()
        {
            string sError = null;

            if ((KeyboardModeRadio.IsChecked != true) && (MidiModeRadio.IsChecked != true))
            {
                sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(17);
            }

            if (sError == null)
            {
                if (KeyboardModeRadio.IsChecked == true)
                {
                    if (KeyComboBox.SelectedIndex < 0)
                    {
                        sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(18);
                    }
                }
            }

            if (sError == null)
            {
                if (MidiModeRadio.IsChecked == true)
                {
                    string numero = NumberTextBox.Text.Trim();
                    string minimo = MinValueTextBox.Text.Trim();
                    string maximo = MaxValueTextBox.Text.Trim();
                    // The minimum row's visibility stands in for the range check, so the refresh
                    // must already have run for the current kind before this reads it.
                    bool minimoVisible = MinValueLabelBorder.Visibility == Visibility.Visible;

                    if (DeviceComboBox.SelectedIndex < 0)
                    {
                        sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(19);
                    }
                    if (sError == null)
                    {
                        if (ChannelComboBox.SelectedIndex < 0)
                        {
                            sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(20);
                        }
                    }
                    if (sError == null)
                    {
                        if (NoteOnRadio.IsChecked == true)
                        {
                            // For Note On, the number and the maximum must be filled, and the
                            // minimum too when its row is shown.
                            if (string.IsNullOrEmpty(numero) || (minimoVisible && string.IsNullOrEmpty(minimo)) || string.IsNullOrEmpty(maximo))
                            {
                                if (minimoVisible)
                                {
                                    sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(21);
                                }
                                else
                                {
                                    sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(22);
                                }
                            }
                            else if (minimoVisible)
                            {
                                // The minimum must be strictly below the maximum: 10 and 10 is
                                // rejected, while 10 and 11 passes.
                                if (Convert.ToInt32(minimo) >= Convert.ToInt32(maximo))
                                {
                                    sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(23);
                                }
                            }
                        }
                        else if (PitchBendRadio.IsChecked == true)
                        {
                            // Pitch Bend needs no number, only the bounds.
                            if ((minimoVisible && string.IsNullOrEmpty(minimo)) || string.IsNullOrEmpty(maximo))
                            {
                                if (minimoVisible)
                                {
                                    sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(24);
                                }
                                else
                                {
                                    sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(25);
                                }
                            }
                            else if (minimoVisible && Convert.ToInt32(minimo) >= Convert.ToInt32(maximo))
                            {
                                sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(26);
                            }
                        }
                        else if (ControlChangeRadio.IsChecked == true)
                        {
                            // Control Change needs only the number, since its range is fixed at 0
                            // to 127 on save.
                            if (string.IsNullOrEmpty(numero))
                            {
                                sError = VirtualControllerMap.Tables.Textos.ObtenerTexto(27);
                            }
                        }
                    }
                }
            }
            if (sError != null)
            {
                MessageBox.Show(this, sError);
            }

            return (sError == null);
        }

        /// <summary>
        /// Nothing is saved or closed when validation fails, so the user can correct the fields in
        /// place.
        /// </summary>
        private void btGuardar_Click(object sender, RoutedEventArgs e)
        {
            if (vsiVerificarErrores())
            {

                vsiGuardarControl();
                // A true DialogResult tells the caller of ShowDialog that the mapping was changed.
                DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// A new control object replaces the mapped one on each save, so any field not written here
        /// starts from the new object's defaults, not the old values.
        /// </summary>
        private void vsiGuardarControl()
        {
            ControlMIDI controlMIDI = null;
            ControlTeclado controlTeclado = null;

            if (MidiModeRadio.IsChecked == true)
            {
                controlMIDI = new ControlMIDI();
            }
            else if (KeyboardModeRadio.IsChecked == true)
            {
                controlTeclado = new ControlTeclado();
            }

            if (controlMIDI != null)
            {
                // Loading finds the device again through regla.SourcesByName using this string, so
                // the Caption must match that dictionary's key for the choice to reappear.
                controlMIDI.IdDispositivo = ((ControlHandler)DeviceComboBox.SelectedItem).Caption;
                // The channel items are ints, so SelectedValue converts back to the shown number
                // from 0 to 15.
                controlMIDI.Canal = Convert.ToInt32(ChannelComboBox.SelectedValue);


                if (NoteOnRadio.IsChecked == true)
                {
                    controlMIDI.TipoMensajeMIDI = Core.Modelo.TiposMensajesMIDIEnum.NoteOnOff;
                }
                else if (PitchBendRadio.IsChecked == true)
                {
                    controlMIDI.TipoMensajeMIDI = Core.Modelo.TiposMensajesMIDIEnum.PitchBend;
                }
                else if (ControlChangeRadio.IsChecked == true)
                {
                    controlMIDI.TipoMensajeMIDI = Core.Modelo.TiposMensajesMIDIEnum.ControlChange;
                }

                // Each field is saved only when its row is visible, so a hidden row stores null
                // rather than the box text. The number row is NumberLabelBorder, the minimum row
                // MinValueLabelBorder and the maximum row MaxValueLabelBorder.
                controlMIDI.Direccion = (NumberLabelBorder.Visibility != Visibility.Visible) ? (int?)null : Convert.ToInt32(NumberTextBox.Text);
                controlMIDI.ValorMin = (MinValueLabelBorder.Visibility != Visibility.Visible) ? (int?)null : Convert.ToInt32(MinValueTextBox.Text);
                controlMIDI.ValorMax = (MaxValueLabelBorder.Visibility != Visibility.Visible) ? (int?)null : Convert.ToInt32(MaxValueTextBox.Text);

                // Control Change hides the range rows, so both bounds would be null here. They are
                // replaced by the fixed range 0 to 127.
                if (controlMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.ControlChange)
                {
                    controlMIDI.ValorMin = 0;
                    controlMIDI.ValorMax = 127;
                }
                
                // Index 0 saves null and index n saves n, the inverse of the load mapping; for
                // example, index 64 saves Valor 64.
                controlMIDI.Valor = (ValueComboBox.SelectedIndex != 0) ? ValueComboBox.SelectedIndex : (int?)null;
                this.accion.Mapeado.Control = controlMIDI;
                // For a numbered slot, the layer also binds the new control to that slot number.
                if (accionId.HasValue)
                {
                    regla.BindControlToSlot(controlMIDI, accionId.Value);
                    return;
                }
            }
            else
            {
                if (controlTeclado != null)
                {
                    // The key text came from Key.ToString when the list was built, so Enum.Parse
                    // turns it back into the same Key.
                    controlTeclado.Tecla = (Key)Enum.Parse(typeof(Key), KeyComboBox.SelectedValue.ToString());
                    controlTeclado.PulsadoAlt = AltCheckBox.IsChecked == true;
                    controlTeclado.PulsadoShift = ShiftCheckBox.IsChecked == true;
                    controlTeclado.PulsadoControl = ControlCheckBox.IsChecked == true;
                    this.accion.Mapeado.Control = controlTeclado;
                }
            }
        }

        /// <summary>
        /// When the action sits under a ControllerGroup, the mode is locked to MIDI and the device
        /// is locked to that control's source. If no listed port has that source's name, the loaded
        /// device stays selected but cannot be changed.
        /// </summary>
        private void vsiBloquearSegunControlSeleccionado()
        {
            // The nearest ControllerGroup above the action, if there is one, decides which options
            // stay open.
            ControllerGroup controlSeleccionado = accion.FindAncestor<ControllerGroup>();
            if (controlSeleccionado != null)
            {
                ControlHandler puerto = null;
                foreach (ControlHandler item in listaPuertosMIDI)
                {
                    // The port is matched by Caption against the group controller's device name,
                    // and the first match is selected.
                    if (item != null && item.Caption == controlSeleccionado.Controller.NombreDispositivo)
                    {
                        puerto = item;
                        DeviceComboBox.SelectedItem = item;
                        break;
                    }
                }
                // Checking MIDI here runs the mode handler, so the rows switch to MIDI even if the
                // loaded control was a key.
                MidiModeRadio.IsChecked = true;
                MidiModeRadio.IsEnabled = false;
                KeyboardModeRadio.IsEnabled = false;
                DeviceComboBox.IsEnabled = false;
                if (puerto != null)
                {
                    // Only the generic NS7 and Synthesizer types add further locks. Other types
                    // keep the channel and message kind editable.
                    TiposControladorasMIDIEnum tipoControladora = puerto.Settings.TipoControladoraMIDI;
                    if (tipoControladora == TiposControladorasMIDIEnum.GenericoSintetizadorNS7)
                    {
                        ChannelComboBox.IsEnabled = false;
                        // On NS7 the action decides the message kind: a KeyboardControlInfo takes
                        // Pitch Bend, a special action takes Note On, and any other takes Control
                        // Change, the only case that reopens the channel.
                        if (accion is KeyboardControlInfo)
                        {
                            PitchBendRadio.IsChecked = true;
                        }
                        else if (accion.Mapeado.Accion.IsSpecialAction())
                        {
                            NoteOnRadio.IsChecked = true;
                        }
                        else
                        {
                            ControlChangeRadio.IsChecked = true;
                            ChannelComboBox.IsEnabled = true;
                        }
                        ControlChangeRadio.IsEnabled = false;
                        PitchBendRadio.IsEnabled = false;
                        NoteOnRadio.IsEnabled = false;
                        return;
                    }
                    if (tipoControladora == TiposControladorasMIDIEnum.Synthesizer)
                    {
                        // On a Synthesizer, a Conmutar action cannot pick Control Change, while
                        // any other action cannot pick Pitch Bend.
                        if (accion.Mapeado.Accion.TipoAccion == ActionKind.Conmutar)
                        {
                            ControlChangeRadio.IsEnabled = false;
                            return;
                        }
                        PitchBendRadio.IsEnabled = false;
                        return;
                    }
                }
            }
            else
            {
                // Outside a ControllerGroup, the pitch-wheel option is never offered.
                PitchBendRadio.IsEnabled = false;
            }
        }
       


        #endregion


    }
}

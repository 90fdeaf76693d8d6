/*
 * A WPF dialog that creates or edits one mixer configuration: the mixer model, the initial fader
 * layer and knob function, the name, two custom layouts, up to three fader-strip controllers and
 * up to two button controllers. The constructor snapshots the incoming configuration, and
 * Window_Loaded fills the form from it, or from a blank one when none was given. Two list boxes
 * pick which single controller panel is shown, and the counts of strips and buttons decide which
 * list entries appear. Saving validates the form, writes it back into the configuration, and
 * compares the result with the snapshots to decide whether track mappings must be cleared and
 * defaults offered. The caller reads the result through Configuracion after the dialog returns
 * true.
 */
using Core.Modelo;
using EvbeRo.ControladorVirtual;
using EvbeRo.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Holders
{
    /// <summary>
    /// Interaction logic for PanelConfiguraciones.xaml
    /// </summary>
    public partial class ControllerConfigWindow : Window
    {
        /// <summary>
        /// The configuration being edited. For an existing one the caller's object is changed in
        /// place on save. For a new one it is null until Window_Loaded creates a placeholder, and
        /// that placeholder is replaced again on save.
        /// </summary>
        ConfiguracionXR configuracion;
        /// <summary>
        /// Set only in Window_Loaded, when the window was opened with a null configuration; it
        /// selects the window title and skips the change comparison on save.
        /// </summary>
        bool nueva = false;

        /// <summary>
        /// Read only by GuardarBoton_Click, and only when an existing configuration is saved.
        /// </summary>
        List<int> channels;
        List<ModelosControladoresMIDIEnum> modelos;
        Dictionary<string, bool> habilitados;

        /// <summary>
        /// Pass null as configuracion to create a new configuration. The form is not filled here
        /// but in Window_Loaded.
        /// </summary>
        public ControllerConfigWindow(Window owner, ConfiguracionXR configuracion)
        {
            InitializeComponent();
            Owner = owner;

            // Each item pairs the enum value with its localized label, so selecting by
            // SelectedValue works on the enum while the user sees the text.
            cmbModeloMezcladora.Items.Add(new KeyValuePair<ModeloMezcladorDigitalEnum, string>(ModeloMezcladorDigitalEnum.XAIR, LanguageResourceHelper.Get("LID_SVAL_XRModel1")));
            cmbModeloMezcladora.Items.Add(new KeyValuePair<ModeloMezcladorDigitalEnum, string>(ModeloMezcladorDigitalEnum.X32, LanguageResourceHelper.Get("LID_SVAL_XRModel2")));

            // Snapshot of channel counts, controller models and per-name enabled flags, taken before
            // any edit so that saving can tell what changed. A new configuration gets empty
            // snapshots, and the comparison is skipped for it.
            if (configuracion != null)
            {
                channels       = configuracion.GetControllerChannelCounts();
                modelos        = configuracion.GetControllerModels();
                // Controllers that share a name keep the first one's flag.
                habilitados    = configuracion.ControladoresMIDI.GroupBy(c => c.Nombre).ToDictionary(g => g.Key, g => g.First().Habilitado);
            }
            else
            {
                channels = new List<int>();
                modelos = new List<ModelosControladoresMIDIEnum>();
                habilitados = new Dictionary<string, bool>();
            }

            // Fills only the knob-function combo. All localized captions are set later by
            // CargarTextos.
            InitializeLocComponents();
            this.configuracion = configuracion;
            // Deferred to Loaded so that the named controls and panels exist before data is pushed
            // into them.
            Loaded += Window_Loaded;
        }

        #region START
        /// <summary>
        /// After a successful save of a new configuration this returns the freshly built object,
        /// not the placeholder used while editing.
        /// </summary>
        public ConfiguracionXR Configuracion
        {
            get => configuracion;
        }

        /// <summary>
        /// A new array is built on every access. Index i of a panel array matches list item i and
        /// name label i, and the array lengths set the limit of three strips and two buttons.
        /// </summary>
        private FaderPanel[] ControlesStrips => new[] { stripControl1, stripControl2, stripControl3 };
        private ListBoxItem[] ListBoxItemsStrips => new[] { itmStrip1, itmStrip2, itmStrip3 };
        private Label[] LabelsNombresControladoresStrips => new[] { lblNombreControladorStrip1, lblNombreControladorStrip2, lblNombreControladorStrip3 };

        private MidiMappingView[] ControlesBotones => new[] { buttonControl1, buttonControl2 };
        private ListBoxItem[] ListBoxItemsBotones => new[] { itmBoton1, itmBoton2 };
        private Label[] LabelsNombresControladoresBotones => new[] { lblNombreControladorBoton1, lblNombreControladorBoton2 };

        /// <summary>
        /// Rebuilds the layer combo from the ChannelRules of the selected mixer model, so only that
        /// model's layers are offered. With no model selected the combo stays empty.
        /// </summary>
        private void RellenarCapasCanales()
        {
            cmbCapasCanales.Items.Clear();
            if (cmbModeloMezcladora.SelectedItem != null)
            {
                KeyValuePair<ModeloMezcladorDigitalEnum, string> kvp = (KeyValuePair<ModeloMezcladorDigitalEnum, string>)cmbModeloMezcladora.SelectedItem;
                ChannelRules reglas = new ChannelRules(kvp.Key);
                foreach (CapasCanalesEnum item in reglas.Layers)
                {
                    cmbCapasCanales.Items.Add(new KeyValuePair<CapasCanalesEnum, string>(item, ChannelRules.LayerNames[item]));
                }
            }
            // Reapplies the stored initial layer. If the newly chosen model does not offer that
            // layer, nothing ends up selected.
            cmbCapasCanales.SelectedValue = configuracion.CapaFadersInicial;
        }

        /// <summary>
        /// Adds every knob function that has a display name in ChannelRules.EffectNames, except
        /// Desactivados, which is never offered.
        /// </summary>
        private void InitializeLocComponents()
        {
            cmbCapasEfectos.Items.Clear();
            foreach (CapasEfectosEnum key in Enum.GetValues(typeof(CapasEfectosEnum)))
            {
                if (key != CapasEfectosEnum.Desactivados && ChannelRules.EffectNames.ContainsKey(key))
                {
                    cmbCapasEfectos.Items.Add(new KeyValuePair<CapasEfectosEnum, string>(key, ChannelRules.EffectNames[key]));
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed before FillDataComponents, so setting the mixer model there refills the
            // layer combo before the stored layer is selected.
            cmbModeloMezcladora.SelectionChanged += cmbModeloMezcladora_SelectionChanged;
            foreach (FaderPanel ctrl in ControlesStrips)
            {
                ctrl.ValueChanged += UpdateListVisibility;
            }
            numStrips.ValueChanged += numStrips_ValueChanged;
            numBotones.ValueChanged += numBotones_ValueChanged;

            // A blank configuration is created only so that FillDataComponents has something to
            // read. It is discarded again on save.
            if (configuracion == null)
            {
                nueva = true;
                configuracion = new ConfiguracionXR();
            }
            FillDataComponents();
            if (nueva)
            {
                // A new configuration starts with no mixer model, which ComprobarCampos rejects
                // until one is chosen, and with one strip, the minimum that validation accepts.
                cmbModeloMezcladora.SelectedItem = null;
                numStrips.Value = 1;
            }

            // Attached only after the form is filled, so filling does not change the visible
            // panel.
            lstStripsCanales.SelectionChanged += lstCanales_SelectionChanged;
            lstBotonesCanales.SelectionChanged += lstCanales_SelectionChanged;
            TextTables.ConfigurationChanged += OnConfigChanged;
            CargarTextos();

            lstStripsCanales.Focus();
            lstStripsCanales.SelectedIndex = 0;
            // Called directly because setting SelectedIndex to 0 raises no SelectionChanged when
            // index 0 is already selected.
            HighlightListboxItem(lstStripsCanales);
            ActualizarNombresControladores();

            // Attached last. The labels were already synced once above, and from here on every
            // edit of a name keeps its list label current.
            foreach (FaderPanel ctrl in ControlesStrips)
            {
                ctrl.nameTextBox.TextChanged += NombreControlador_TextChanged;
            }
            foreach (MidiMappingView ctrl in ControlesBotones)
            {
                ctrl.NameTextBox.TextChanged += NombreControlador_TextChanged;
            }
        }

        /// <summary>
        /// Splits the stored controllers by zone, keeping their order: FaderBank controllers go to
        /// the strip panels, and all others go to the button panels.
        /// </summary>
        private void FillDataComponents()
        {
            cmbModeloMezcladora.SelectedValue = configuracion.ModeloMezclador;
            cmbCapasCanales.SelectedValue = configuracion.CapaFadersInicial;
            cmbCapasEfectos.SelectedValue = configuracion.FuncionKnobsInicial;

            List<MidiControllerSettings> strips = new List<MidiControllerSettings>();
            List<MidiControllerSettings> botones = new List<MidiControllerSettings>();
            int total = configuracion.ControladoresMIDI.Count();
            for (int i = 0; i < total; i++)
            {
                // The cast throws if a stored controller is not a MidiControllerSettings.
                MidiControllerSettings ctrl = (MidiControllerSettings)configuracion.ControladoresMIDI[i];
                if (ctrl.Zona == ZonasControladoresEnum.FaderBank)
                {
                    strips.Add(ctrl);
                }
                else
                {
                    botones.Add(ctrl);
                }
            }

            txtNombreConfiguracion.Text = configuracion.Nombre;
            customLayout1.LoadLayout(configuracion, configuracion.CustomLayout1);
            customLayout2.LoadLayout(configuracion, configuracion.CustomLayout2);
            // Setting the counts raises their ValueChanged handlers, which refresh the list
            // visibility and the assigned-channel label.
            numStrips.Value = strips.Count;
            numBotones.Value = botones.Count;

            FaderPanel[] controlesStrips = ControlesStrips;
            MidiMappingView[] controlesBotones = ControlesBotones;
            // The stored counts must fit the three strip panels and two button panels; a larger
            // count runs past the arrays.
            for (int i = 0; i < strips.Count; i++)
            {
                controlesStrips[i].ControladorMIDI = strips[i];
            }
            for (int i = 0; i < botones.Count; i++)
            {
                controlesBotones[i].ControladorMIDI = botones[i];
            }
        }

        private void cmbModeloMezcladora_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RellenarCapasCanales();
            // With no mixer model the layer combo has no entries, so it is disabled.
            cmbCapasCanales.IsEnabled = cmbModeloMezcladora.SelectedItem != null;
        }

        private void NombreControlador_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActualizarNombresControladores();
        }

        /// <summary>
        /// Clearing one list from HighlightListboxItem raises this event with no added items.
        /// Ignoring that case keeps the other list's panel visible and avoids indexing with -1.
        /// </summary>
        private void lstCanales_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                HighlightListboxItem(sender);
            }
        }

        /// <summary>
        /// Copies each panel's name box into its list label, all of them at once, including panels
        /// that are hidden by the counts.
        /// </summary>
        private void ActualizarNombresControladores()
        {
            for (int i = 0; i < ControlesStrips.Length; i++)
            {
                LabelsNombresControladoresStrips[i].Content = ControlesStrips[i].nameTextBox.Text;
            }
            for (int i = 0; i < ControlesBotones.Length; i++)
            {
                LabelsNombresControladoresBotones[i].Content = ControlesBotones[i].NameTextBox.Text;
            }
        }

        /// <summary>
        /// Strips and buttons share one detail area: every panel is hidden, the panel at the
        /// sender's selected index is shown, and the other list is cleared. The sender must have a
        /// selection, because an index of -1 would throw.
        /// </summary>
        private void HighlightListboxItem(object sender)
        {
            foreach (FaderPanel ctrl in ControlesStrips)
            {
                ctrl.Visibility = Visibility.Hidden;
            }

            foreach (MidiMappingView ctrl in ControlesBotones)
            {
                ctrl.Visibility = Visibility.Hidden;
            }

            if (sender == lstStripsCanales)
            {
                int indice = lstStripsCanales.SelectedIndex;
                ControlesStrips[indice].Visibility = Visibility.Visible;
                lstBotonesCanales.SelectedItem = null;
                return;
            }

            if (sender == lstBotonesCanales)
            {
                int indice = lstBotonesCanales.SelectedIndex;
                ControlesBotones[indice].Visibility = Visibility.Visible;
                lstStripsCanales.SelectedItem = null;
            }
        }

        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            CargarTextos();
        }

        /// <summary>
        /// Runs on load and again whenever TextTables reports a configuration change, so the
        /// captions follow a language switch. The title depends on whether a new configuration is
        /// being created.
        /// </summary>
        private void CargarTextos()
        {
            if (nueva)
            {
                Title = LanguageResourceHelper.Get("LID_SVAL_NuevaConfiguracionTitulo");
            }
            else
            {
                Title = LanguageResourceHelper.Get("LID_SVAL_EditarConfiguracionTitulo");
            }
            lblNombreConfiguracion.Content = LanguageResourceHelper.Get("LID_SVAL_NombreConfiguracion");
            grpStripsConfiguracion.Header = LanguageResourceHelper.Get("LID_SVAL_StripsConfiguracion");
            lblNumeroStrips.Text = LanguageResourceHelper.Get("LID_SVAL_NumeroStrips");
            grpBotonesConfiguracion.Header = LanguageResourceHelper.Get("LID_SVAL_BotonesConfiguracion");
            lblNumeroBotones.Text = LanguageResourceHelper.Get("LID_SVAL_NumeroBotones");
            btnAceptar.Content = LanguageResourceHelper.Get("LID_SVAL_Aceptar");
            btnCancelar.Content = LanguageResourceHelper.Get("LID_SVAL_Cancelar");
            grpControladoresMIDI.Header = LanguageResourceHelper.Get("LID_SVAL_ControladoresMIDI");
            lblModeloMezcladoraCombo.Content = LanguageResourceHelper.Get("LID_SVAL_ModeloMezcladora");
            lblCapasCanales.Content = LanguageResourceHelper.Get("LID_SVAL_CapasCanales");
            lblCapasEfectos.Content = LanguageResourceHelper.Get("LID_SVAL_CapasEfectos");
        }

        /// <summary>
        /// Keeps the strip selection inside the visible entries. For example, with the third strip
        /// selected (index 2) and the count lowered to 2, the selection moves to index 1. A count
        /// of 0 gives -1, which clears the selection.
        /// </summary>
        private void numStrips_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            int valor = numStrips.Value.GetValueOrDefault();
            if (lstStripsCanales.SelectedIndex >= valor)
            {
                lstStripsCanales.SelectedIndex = valor - 1;
            }
            UpdateListVisibility();
        }

        /// <summary>
        /// With at least one button, the selection is clamped the same way as for strips.
        /// </summary>
        private void numBotones_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            int nBotones = numBotones.Value.GetValueOrDefault();
            if (nBotones > 0)
            {
                if (lstBotonesCanales.SelectedIndex >= nBotones)
                {
                    lstBotonesCanales.SelectedIndex = nBotones - 1;
                }
            }
            else
            {
                // With no buttons the button list is hidden, so the first strip is selected to
                // keep one panel visible in the detail area.
                lstBotonesCanales.SelectedItem = null;
                lstStripsCanales.SelectedIndex = 0;
            }
            UpdateListVisibility();
        }

        private void UpdateListVisibility(object sender, System.EventArgs e)
        {
            UpdateListVisibility();
        }

        /// <summary>
        /// Shows the first numStrips strip entries and the first numBotones button entries, hides
        /// the button list when it is empty, and recomputes the assigned-channel label. Strip
        /// panels call this whenever their value changes.
        /// </summary>
        private void UpdateListVisibility()
        {
            FaderPanel[] strips = ControlesStrips;
            ListBoxItem[] itemsStrips = ListBoxItemsStrips;
            ListBoxItem[] itemsBotones;

            for (int i = 0; i < itemsStrips.Length; i++)
            {
                ListBoxItem item = itemsStrips[i];
                item.Visibility = i < numStrips.Value.GetValueOrDefault(0) ? Visibility.Visible : Visibility.Hidden;
            }

            itemsBotones = ListBoxItemsBotones;

            int nBotones = numBotones.Value.GetValueOrDefault(0);
            for (int i = 0; i < ControlesBotones.Length; i++)
            {
                itemsBotones[i].Visibility = (i < nBotones) ? Visibility.Visible : Visibility.Hidden;
            }
            lstBotonesCanales.Visibility = (nBotones > 0) ? Visibility.Visible : Visibility.Hidden;

            int nCanales = 0;
            // Sums the fader counts of the active strips only. Hidden panels beyond the count are
            // ignored.
            for (int i = 0; i < numStrips.Value.GetValueOrDefault(); i++)
            {
                nCanales += strips[i].NumeroFaders;
            }

            string texto;
            if (nCanales == 0)
            {
                texto = String.Format(LanguageResourceHelper.Get("LID_SVAL_CanalesAsignadosNinguno"), nCanales);
            }
            else
            {
                // The format gets the total minus one. For example, strips with 8 and 4 faders
                // give 12, and 11 is passed in.
                texto = String.Format(LanguageResourceHelper.Get("LID_SVAL_CanalesAsignados"), nCanales - 1);
            }
            lblCanalesAsignados.Content = texto;
        }
        #endregion

        #region DATA EXTRACT
        /// <summary>
        /// Validates in a fixed order and reports only the first error, in a message box. It
        /// returns true when nothing failed. The checks run: name, mixer model, duplicate name, at
        /// least one strip, each strip, the 16-fader limit, each button, then unique MIDI input and
        /// output devices.
        /// </summary>
        private bool ComprobarCampos()
        {
            string error = null;

            // The trimmed name is written back into the text box, so the user sees the value that
            // will be saved.
            txtNombreConfiguracion.Text = txtNombreConfiguracion.Text.Trim();
            var nombre = txtNombreConfiguracion.Text;
            if (String.IsNullOrWhiteSpace(nombre))
            {
                error = LanguageResourceHelper.Get("LID_SVAL_Error20");
            }
            else if (cmbModeloMezcladora.SelectedItem == null)
            {
                error = LanguageResourceHelper.Get("LID_SVAL_Error21");
            }
            else
            {
                // The comparison ignores case, and the trimmed names of other configurations are
                // used. The current object is skipped by reference, so renaming a configuration to
                // its own name is allowed.
                foreach (ConfiguracionXR otra in AppConfig.DeviceProfile.Configurations)
                {
                    if (otra != configuracion && otra.Nombre.Trim().ToLower() == nombre.ToLower())
                    {
                        error = LanguageResourceHelper.Get("LID_SVAL_Error22");
                        break;
                    }
                }
            }

            if (error == null && numStrips.Value.GetValueOrDefault(0) == 0)
            {
                error = LanguageResourceHelper.Get("LID_SVAL_Error23");
            }

            int nCanales = 0;
            FaderPanel[] strips = null;
            if (error == null)
            {
                strips = ControlesStrips;
                // Stops at the first strip whose ValidateInput returns a message. The fader total
                // counts only the strips checked before that point.
                for (int i = 0; i < numStrips.Value.GetValueOrDefault(0); i++)
                {
                    error = strips[i].ValidateInput();
                    if (error != null) break;
                    nCanales += strips[i].NumeroFaders;
                }
            }

            // The total may be at most 16. For example, 8 + 8 passes, while 8 + 8 + 1 gives 17 and
            // fails.
            if (error == null && nCanales > 16)
            {
                error = String.Format(LanguageResourceHelper.Get("LID_SVAL_Error24"), 16);
            }

            MidiMappingView[] botones = null;
            if (error == null)
            {
                botones = ControlesBotones;
                for (int i = 0; i < numBotones.Value.GetValueOrDefault(0); i++)
                {
                    error = botones[i].ValidateInput();
                    if (error != null) break;
                }
            }

            if (error == null)
            {
                List<MidiControllerSettings> controladores = new List<MidiControllerSettings>();
                for (int i = 0; i < numStrips.Value.GetValueOrDefault(0); i++)
                {
                    controladores.Add(strips[i].ControladorMIDI);
                }
                for (int i = 0; i < numBotones.Value.GetValueOrDefault(0); i++)
                {
                    controladores.Add(botones[i].ControladorMIDI);
                }

                // No two active controllers may use the same MIDI input device. A controller with
                // a null device name is never reported as a duplicate.
                List<string> entradas = new List<string>();
                foreach (MidiControllerSettings controlador in controladores)
                {
                    string entrada = controlador.NombreDispositivo;
                    if (entrada != null && entradas.Contains(entrada))
                    {
                        error = LanguageResourceHelper.Get("LID_SVAL_Error28");
                        break;
                    }
                    entradas.Add(entrada);
                }

                if (error == null)
                {
                    // The same uniqueness rule applies to output devices, checked only after the
                    // inputs pass.
                    List<string> salidas = new List<string>();
                    foreach (MidiControllerSettings controlador in controladores)
                    {
                        string salida = controlador.NombreDispositivoSalida;
                        if (salida != null && salidas.Contains(salida))
                        {
                            error = LanguageResourceHelper.Get("LID_SVAL_Error35");
                            break;
                        }
                        salidas.Add(salida);
                    }
                }
            }

            bool mostrarAlerta = error != null;
            if (mostrarAlerta)
            {
                MessageBox.Show(this, error, DialogHelper.Caption);
            }
            return !mostrarAlerta;
        }

        /// <summary>
        /// Writes the form into configuracion. It assumes ComprobarCampos has passed and that every
        /// combo has a selection.
        /// </summary>
        private void GuardarCambiosEnparametros()
        {
            // These unboxing casts throw when a combo has no selection. GuardarBoton_Click catches
            // that and shows a generic error.
            configuracion.ModeloMezclador = (ModeloMezcladorDigitalEnum)cmbModeloMezcladora.SelectedValue;
            configuracion.CapaFadersInicial = (CapasCanalesEnum)cmbCapasCanales.SelectedValue;
            configuracion.FuncionKnobsInicial = (CapasEfectosEnum)cmbCapasEfectos.SelectedValue;
            configuracion.Nombre = txtNombreConfiguracion.Text.Trim();
            // The layouts are copied into new lists, so later changes in the layout controls do
            // not reach the saved configuration.
            configuracion.CustomLayout1 = new List<CanalesEnum>(customLayout1.Canales);
            configuracion.CustomLayout2 = new List<CanalesEnum>(customLayout2.Canales);
            configuracion.NumeroControladores = numStrips.Value.GetValueOrDefault() + numBotones.Value.GetValueOrDefault();
            // The controller list is rebuilt with all active strips first, then all active
            // buttons. Controllers beyond the counts are dropped.
            configuracion.ControladoresMIDI = new List<ControladorMIDI>();

            FaderPanel[] strips = ControlesStrips;
            for (int i = 0; i < numStrips.Value.GetValueOrDefault(0); i++)
            {
                configuracion.ControladoresMIDI.Add(strips[i].ControladorMIDI);
            }
            for (int i = 0; i < numBotones.Value.GetValueOrDefault(0); i++)
            {
                configuracion.ControladoresMIDI.Add(ControlesBotones[i].ControladorMIDI);
            }
        }

        /// <summary>
        /// Saves only when validation passes. It then decides whether existing track mappings
        /// survive, and closes the dialog with DialogResult true. Any exception in this path shows
        /// a generic error and leaves the window open.
        /// </summary>
        private void GuardarBoton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComprobarCampos())
                {
                    if (nueva)
                    {
                        // The placeholder created in Window_Loaded is replaced, so the returned
                        // configuration starts from a fresh object.
                        configuracion = new ConfiguracionXR();
                    }
                    GuardarCambiosEnparametros();
                    // Pruning runs after the new controllers are written, so it sees the saved
                    // layout.
                    configuracion.PruneInvalidMappings();

                    bool canalesCambiados = false;
                    bool modelosCambiados = false;
                    bool habilitacionCambiada = false;
                    if (!nueva)
                    {
                        // Channel counts are compared by position, so a reorder counts as a change.
                        List<int> canalesNuevos = configuracion.GetControllerChannelCounts();
                        canalesCambiados = channels.Count != canalesNuevos.Count;
                        if (!canalesCambiados)
                        {
                            for (int i = 0; i < channels.Count; i++)
                            {
                                if (i >= canalesNuevos.Count || channels[i] != canalesNuevos[i])
                                {
                                    canalesCambiados = true;
                                    break;
                                }
                            }
                        }

                        List<ModelosControladoresMIDIEnum> modelosNuevos = configuracion.GetControllerModels();
                        // Only the positions present in the old snapshot are compared.
                        for (int i = 0; i < modelos.Count(); i++)
                        {
                            if (i >= modelosNuevos.Count() || modelos[i] != modelosNuevos[i])
                            {
                                modelosCambiados = true;
                                break;
                            }
                        }

                        // Only controllers whose name is in the snapshot are checked, and only a
                        // flag change on a FaderBank controller counts. A changed flag on a button
                        // controller does not.
                        foreach (ControladorMIDI controlador in configuracion.ControladoresMIDI)
                        {
                            bool habilitado;
                            if (habilitados.TryGetValue(controlador.Nombre, out habilitado))
                            {
                                if (controlador.Habilitado != habilitado && controlador.Zona == ZonasControladoresEnum.FaderBank)
                                {
                                    habilitacionCambiada = true;
                                }
                            }
                        }
                    }

                    // If any of the three checks found a change, the controls of track mappings
                    // are cleared. The user is then asked whether to rebuild the default mappings.
                    if (canalesCambiados | modelosCambiados | habilitacionCambiada)
                    {
                        List<string> prefijos = new List<string>(VirtualControllerMap.formatosPista);
                        // Clears the control of every mapping whose action name parses with one of
                        // the track-action formats. The break stops at the first matching format.
                        foreach (Mapeado mapeado in configuracion.Mapeados)
                        {
                            foreach (string prefijo in prefijos)
                            {
                                int numero;
                                if (mapeado.Accion != null && Accion.TryParseSuffixedKey(mapeado.Accion.Key, prefijo, out numero))
                                {
                                    mapeado.Control = null;
                                    break;
                                }
                            }
                        }

                        string mensaje = LanguageResourceHelper.Get("LID_SVAL_ReasignarMapeados");
                        // Declining leaves the cleared track mappings without a control.
                        if (DialogHelper.AskYesNo(this, mensaje) == MessageBoxResult.Yes)
                        {
                            configuracion.AssignDefaultMappings();
                        }
                    }
                    else if (configuracion.HasFreeMappingSlot())
                    {
                        // Nothing structural changed, but free slots exist, so the user may fill
                        // them with default mappings. Declining leaves the mappings as they are.
                        string mensaje = LanguageResourceHelper.Get("LID_SVAL_AsignarMapeadosLibres");
                        if (DialogHelper.AskYesNo(this, mensaje) == MessageBoxResult.Yes)
                        {
                            configuracion.AssignDefaultMappings();
                        }
                    }

                    DialogResult = true;
                    Close();
                }
            }
            catch (Exception)
            {
                // The message is the same for every failure, so the cause is not shown to the
                // user.
                string message = LanguageResourceHelper.Get("LID_SVAL_Error45");
                MessageBox.Show(this, message, DialogHelper.Caption);
            }
        }

        private void imgAyuda_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Show opens the help window without blocking, so this dialog stays usable while help
            // is open.
            new VentanaAyuda(this).Show();
        }
        #endregion
    }
}

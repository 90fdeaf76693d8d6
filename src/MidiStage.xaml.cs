/*
 * Hosts the editor for controller configurations in a ribbon window. It loads the device profile
 * and lets the user create, open, edit, import, export and delete configurations, and it switches
 * the Editor between selection, fill and alignment modes. The Modo setter keeps the mode field,
 * the EsModoSeleccionable dependency property and the Editor in step. The ConfiguracionModificada
 * setter refreshes the title, and clears highlights when changes are saved or dropped. Most user
 * actions end with LoadConfiguration, UpdateRibbon or a write to the modified flag, so the ribbon,
 * title and help pane follow the current configuration. ConfirmDiscardChanges offers to save
 * before a configuration is replaced or the window closes, and a failed start-up validation closes
 * the window without that prompt.
 */
namespace Holders
{
    using Core;
    using Core.Modelo;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Media;

    public partial class EditorWindow : Window
    {
        // Fields
        public static readonly DependencyProperty EsModoSeleccionableProperty;
        /// <summary>
        /// The configuration shown in the Editor, or null when none is loaded. Null disables most
        /// ribbon commands, and this field is assigned only in LoadConfiguration.
        /// </summary>
        private ConfiguracionXR currentConfiguration;
        /// <summary>
        /// Backing field of Modo. Write it through the property so that EsModoSeleccionable and the
        /// Editor stay in step.
        /// </summary>
        private EditorMode mode;
        /// <summary>
        /// Created in Window_Loaded. UpdateTitle reads its IsReadOnly, so nothing may set
        /// ConfiguracionModificada before the window has loaded.
        /// </summary>
        private ConfigWatcher configWatcher;
        /// <summary>
        /// Backing field of ConfiguracionModificada. UpdateTitle reads it directly to decide on the
        /// trailing asterisk.
        /// </summary>
        private bool configurationModified;
        /// <summary>
        /// Set true only by the group fill toggle, and reset only when a non-null configuration is
        /// loaded. Until it is set, ShowHelp shows the Introduction topic in every mode other than
        /// Selection.
        /// </summary>
        private bool groupFillSelected;
        /// <summary>
        /// When true, Window_Loaded queues OpenConfigurationOnStart after loading has finished.
        /// </summary>
        private bool openOnStart;
        /// <summary>
        /// Set only when validation fails. It makes Window_Closing skip the save prompt, so the
        /// forced close is never cancelled.
        /// </summary>
        private bool closingForced;

        // Methods
        public EditorWindow(bool openOnStart = false)
        {
            // InitializeComponent must run first, because the Modo setter below writes to the
            // Editor and the handlers hook PreviewBox and MainRibbon.
            this.InitializeComponent();
            this.openOnStart = openOnStart;
            // In the designer the constructor stops here, so no help viewer, keyboard hook or
            // event handler is set up.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            HelpViewer.Attach(this.PreviewBox);
            // Going through the setter also sets EsModoSeleccionable and the Editor's own mode.
            this.Modo = EditorMode.Selection;
            KeyboardHook.Initialize(this, true);
            this.Loaded += new RoutedEventHandler(this.Window_Loaded);
            this.Closing += new CancelEventHandler(this.Window_Closing);
            this.MainRibbon.Loaded += new RoutedEventHandler(this.Ribbon_Loaded);
        }

        static EditorWindow()
        {
            // The default is true, so bindings read true until the Modo setter first writes the
            // property.
            EsModoSeleccionableProperty = DependencyProperty.Register("EsModoSeleccionable", typeof(bool), typeof(Window), new PropertyMetadata(true));
        }

        /// <summary>
        /// CLR wrapper over the dependency property. Within this window, only the Modo setter
        /// writes it.
        /// </summary>
        public bool EsModoSeleccionable
        {
            get
            {
                return (bool) this.GetValue(EsModoSeleccionableProperty);
            }
            set
            {
                this.SetValue(EsModoSeleccionableProperty, value);
            }
        }

        /// <summary>
        /// The setter stores the mode, recomputes EsModoSeleccionable from ModeHelper.IsSelectable
        /// and passes the same value to the Editor. It does not touch the ribbon, so callers follow
        /// it with UpdateRibbon.
        /// </summary>
        public EditorMode Modo
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
                this.EsModoSeleccionable = ModeHelper.IsSelectable(value);
                this.Editor.Modo = value;
            }
        }

        /// <summary>
        /// Every write refreshes the title. Writing false also clears the Editor's highlights,
        /// which happens after a successful save or a fresh load.
        /// </summary>
        private bool ConfiguracionModificada
        {
            get
            {
                return this.configurationModified;
            }
            set
            {
                this.configurationModified = value;
                this.UpdateTitle();
                if (!value)
                {
                    this.Editor.ClearHighlights();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed before TextTables.Load, so any ConfigurationChanged raised during the
            // load already reaches ApplyLocalization.
            TextTables.ConfigurationChanged += new ConfigChangedHandler(this.Configuration_Changed);
            TextTables.Load(Convert.ToString(AppConfig.Settings["StartupOptions"]));
            // The watcher must exist before the Editor's Changed handler is hooked below, because
            // that handler sets the modified flag and the title reads the watcher.
            this.configWatcher = new ConfigWatcher(AppConfig.ConnectionSettings);
            this.configWatcher.ValidationCompleted += new ConfigWatcher.ValidationEventHandler(this.ConfigWatcher_ValidationCompleted);
            // If validation reports an invalid result, ConfigWatcher_ValidationCompleted hides and
            // closes the window.
            this.configWatcher.TryValidate();
            this.Editor.ControlSelected += new EventHandler(this.Editor_ControlSelected);
            this.Editor.Changed += new EventHandler(this.Editor_Changed);
            // A failure while loading the device profile is reported inside LoadConfigurations and
            // does not stop the rest of start-up.
            this.LoadConfigurations();
            // No configuration is loaded yet, so this leaves the configuration commands disabled.
            this.UpdateRibbon();
            if (this.openOnStart)
            {
                // Queued on the dispatcher, so the start-up dialog opens after Loaded has returned
                // rather than inside it.
                Application.Current.Dispatcher.BeginInvoke(new Action(this.OpenConfigurationOnStart), new object[0]);
            }
        }

        private void Configuration_Changed(object sender, ConfigChangedEventArgs e)
        {
            this.ApplyLocalization();
        }

        /// <summary>
        /// Every caption is read by key from VirtualControllerMap.Tables. ResourceManager.GetString
        /// returns null for a key it lacks, which leaves that caption empty.
        /// </summary>
        private void ApplyLocalization()
        {
            this.AppMenu.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.MenuRibbonAplicacion");
            RibbonHelper.Refresh(this.AppMenu);
            this.NewConfigurationMenuItem.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.NuevaConfiguracionItem");
            this.OpenConfigurationMenuItem.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.AbrirConfiguracionItem");
            this.ImportMenuItem.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ImportarConfiguracionItem");
            this.ExportMenuItem.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ExportarConfiguracionItem");
            this.ExitMenuItem.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.CerrarProgramaItem");
            this.MainTab.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.RibbonTabPrincipal");
            this.FileGroup.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.RibbonGroupConfiguracion");
            this.SaveButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.AsistenteConfiguracionRapidaButton");
            this.EditGroup.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.RibbonGroupHerramientas");
            this.EditConfigurationButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.BuscarEquipoDispositivoButton");
            this.ResetMappingsButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.NuevoDispositivoButton");
            this.DeleteConfigurationButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.EditarDispositivoButton");
            this.ToolsGroup.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.RibbonGroupOpciones");
            this.FillModeToggle.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ModoRellenoButton");
            this.GroupFillModeToggle.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ModoRellenoEquipoButton");
            this.AlignmentModeToggle.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.AlineacionAbsolutaButton");
            this.ViewGroup.Header = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.RibbonGroupVistas");
            this.ConfigureControlButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.VistaUsuarioButton");
            this.UnmapButton.Label = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.VistaTecnicaButton");
            this.StatusLabel.Content = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.LabelMensajeActualizacion");
        }

        private void Editor_Changed(object sender, EventArgs e)
        {
            // Any edit in the Editor marks the configuration as modified, which adds the asterisk
            // to the title.
            this.ConfiguracionModificada = true;
        }

        private void Editor_ControlSelected(object sender, EventArgs e)
        {
            // A new selection can change which commands apply and which help topic fits, so both
            // are refreshed.
            this.UpdateRibbon();
            this.ShowHelp();
        }

        /// <summary>
        /// Picks a help topic from the mode and the selected control, and the first matching check
        /// wins. Outside Selection mode, Introduction is shown until the group fill toggle has been
        /// used. After that, GroupFill and Fill get their own topics, while Alignment leaves the
        /// current topic as it is.
        /// </summary>
        private void ShowHelp()
        {
            if (this.mode != EditorMode.Selection)
            {
                if (!this.groupFillSelected)
                {
                    HelpViewer.Show(HelpViewer.Topic.Introduction);
                    return;
                }
                if (this.mode == EditorMode.GroupFill)
                {
                    HelpViewer.Show(HelpViewer.Topic.GroupFill);
                    return;
                }
                if (this.mode == EditorMode.Fill)
                {
                    HelpViewer.Show(HelpViewer.Topic.Fill);
                    return;
                }
            }
            else
            {
                // In Selection mode the topic depends on the selected control's type. The cases
                // are no selection, keyboard control, knob and control surface; any other type
                // clears the help.
                ControlItem selected = this.Editor.CtrlSeleccionado;
                if (selected == null)
                {
                    HelpViewer.Show(HelpViewer.Topic.NoSelection);
                    return;
                }
                if (selected is KeyboardControlInfo)
                {
                    HelpViewer.Show(HelpViewer.Topic.KeyboardControl);
                    return;
                }
                if (selected is MidiKnob)
                {
                    HelpViewer.Show(HelpViewer.Topic.Knob);
                    return;
                }
                if (selected is ControlSurface)
                {
                    // A surface inside an ActionPanel gets the primary or secondary action topic
                    // when it is that panel's PulsadorFuente or PulsadorDestino. A surface in a
                    // panel that is neither keeps the current topic, and one with no panel
                    // ancestor gets the general surface topic.
                    ActionPanel panel = VisualTreeExtensions.FindAncestor<ActionPanel>(selected);
                    if (panel != null)
                    {
                        if (object.ReferenceEquals(panel.PulsadorFuente, selected))
                        {
                            HelpViewer.Show(HelpViewer.Topic.PrimaryAction);
                            return;
                        }
                        if (object.ReferenceEquals(panel.PulsadorDestino, selected))
                        {
                            HelpViewer.Show(HelpViewer.Topic.SecondaryAction);
                            return;
                        }
                    }
                    else
                    {
                        HelpViewer.Show(HelpViewer.Topic.ControlSurface);
                        return;
                    }
                }
                else
                {
                    HelpViewer.Clear();
                }
            }
        }

        private void ConfigWatcher_ValidationCompleted(object sender, ConfigWatcher.ValidationEventArgs e)
        {
            if (!e.IsValid)
            {
                // The flag is set before Close so that Window_Closing skips the save prompt. The
                // window is then hidden and closed.
                this.closingForced = true;
                this.Hide();
                this.Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unless the close is forced, the user may save, discard or cancel. When closing goes
            // ahead, the Editor is detached from its configuration.
            if (!this.closingForced)
            {
                this.ConfirmDiscardChanges(e);
                if (!e.Cancel)
                {
                    this.Editor.Configuracion = null;
                }
            }
        }

        private void Ribbon_Loaded(object sender, RoutedEventArgs e)
        {
            RibbonHelper.Initialize((Ribbon) sender, this.AppMenu);
        }

        /// <summary>
        /// Accepts null, as after a delete: the Editor is emptied, the ribbon disables the
        /// configuration commands and no help topic is shown. For a real configuration, the group
        /// fill flag is reset, so fill modes show Introduction again until the toggle is used.
        /// </summary>
        private void LoadConfiguration(ConfiguracionXR configuration)
        {
            this.currentConfiguration = configuration;
            this.Editor.Configuracion = configuration;
            this.Modo = EditorMode.Selection;
            this.UpdateRibbon();
            // This runs after Modo and UpdateRibbon, so a freshly loaded configuration always starts
            // clean, in Selection mode.
            this.ConfiguracionModificada = false;
            if (this.currentConfiguration != null)
            {
                this.groupFillSelected = false;
                HelpViewer.Show(HelpViewer.Topic.ConfigurationLoaded);
            }
        }

        private void CreateConfiguration()
        {
            // A fresh CancelEventArgs starts with Cancel false, so only ConfirmDiscardChanges can
            // stop the creation.
            CancelEventArgs e = new CancelEventArgs();
            this.ConfirmDiscardChanges(e);
            if (!e.Cancel)
            {
                // Passes null where editing passes the current configuration. The dialog's result
                // is read from window.Configuracion.
                ControllerConfigWindow window = new ControllerConfigWindow(this, null);
                bool? accepted = window.ShowDialog();
                if (accepted == true)
                {
                    // The new configuration is added to the device profile, which is refreshed and
                    // saved before the configuration is loaded into the Editor.
                    AppConfig.DeviceProfile.Add(window.Configuracion);
                    AppConfig.DeviceProfile.Refresh();
                    AppConfig.DeviceProfile.Save();
                    this.LoadConfiguration(window.Configuracion);
                }
            }
        }

        private void NewConfigurationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.CreateConfiguration();
        }

        private void OpenConfigurationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Once unsaved changes are handled, there are two paths. If the profile requires a new
            // file, the user is asked whether to create a configuration, and answering No does
            // nothing. Otherwise a selector window is shown and the chosen configuration is
            // loaded.
            CancelEventArgs args = new CancelEventArgs();
            this.ConfirmDiscardChanges(args);
            if (!args.Cancel)
            {
                if (AppConfig.DeviceProfile.RequiresNewFile)
                {
                    string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.SguardarEnNuevoArchivo");
                    if (DialogHelper.AskYesNo(this, text) == MessageBoxResult.Yes)
                    {
                        this.CreateConfiguration();
                        return;
                    }
                }
                else
                {
                    ConfigurationSelectorWindow window = new ConfigurationSelectorWindow(this);
                    bool? accepted = window.ShowDialog();
                    if (accepted == true)
                    {
                        this.LoadConfiguration((ConfiguracionXR) window.SelectedConfiguration);
                    }
                }
            }
        }

        private void EditConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            // The Editor's mappings are stored before the current configuration is handed to the
            // dialog.
            this.Editor.StoreMappings();
            ControllerConfigWindow window = new ControllerConfigWindow(this, this.currentConfiguration);
            bool? accepted = window.ShowDialog();
            if (accepted == true)
            {
                // LoadConfiguration clears the modified flag, so it must run before the flag is
                // set back to true. The edited configuration has not been written to the device
                // profile here.
                this.LoadConfiguration(window.Configuracion);
                this.ConfiguracionModificada = true;
            }
        }

        private void Save(out bool failed)
        {
            // Only None or an exception sets failed. Any result other than Saved or None leaves
            // both the profile and the modified flag untouched.
            failed = false;
            try
            {
                MappingView.SaveResult result = this.Editor.SaveMappings();
                if (result == MappingView.SaveResult.None)
                {
                    string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ArchivoModificado");
                    DialogHelper.ShowInfo(this, text);
                    // A true failed makes ConfirmDiscardChanges cancel the close or the switch of
                    // configuration.
                    failed = true;
                }
                else if (result == MappingView.SaveResult.Saved)
                {
                    // After a Saved result, the device profile is refreshed and written. Clearing
                    // the flag then removes the title asterisk and the Editor's highlights.
                    AppConfig.DeviceProfile.Refresh();
                    AppConfig.DeviceProfile.Save();
                    this.ConfiguracionModificada = false;
                }
            }
            catch (Exception)
            {
                // Any exception from saving the mappings or the profile is shown in a message box
                // and reported as failed.
                string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErrorGuardar");
                MessageBox.Show(this, text);
                failed = true;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            bool failed;
            // The failed result is not needed here, because Save has already told the user what
            // went wrong.
            this.Save(out failed);
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void LoadConfigurations()
        {
            try
            {
                AppConfig.DeviceProfile.Load();
            }
            catch (Exception)
            {
                string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErrorCargarConfiguraciones");
                DialogHelper.ShowInfo(this, text);
            }
        }

        private void GroupFillModeToggle_Click(object sender, RoutedEventArgs e)
        {
            // Only this toggle sets groupFillSelected, which ShowHelp needs before it shows mode
            // topics. None of the mode toggles refresh the help themselves.
            this.groupFillSelected = true;
            this.Modo = EditorMode.GroupFill;
            this.UpdateRibbon();
        }

        private void FillModeToggle_Click(object sender, RoutedEventArgs e)
        {
            this.Modo = EditorMode.Fill;
            this.UpdateRibbon();
        }

        private void AlignmentModeToggle_Click(object sender, RoutedEventArgs e)
        {
            this.Modo = EditorMode.Alignment;
            this.UpdateRibbon();
        }

        private void UnmapButton_Click(object sender, RoutedEventArgs e)
        {
            // The ribbon enables this whenever a configuration is loaded, not only while a control
            // is selected.
            this.Editor.UnmapSelected();
        }

        private void ConfigureControlButton_Click(object sender, RoutedEventArgs e)
        {
            // The ribbon enables this button only while a control is selected, but the colour
            // lookup also needs a loaded configuration. When the dialog is accepted, the control
            // takes the colour the configuration gives its mapped control and the mappings are
            // stored again. SaveMappings's result is not checked here.
            ControlItem selected = this.Editor.CtrlSeleccionado;
            if (selected != null)
            {
                bool? accepted = new MidiConfigWindow(this, this.Editor.DispositivosEntrada, selected).ShowDialog();
                if (accepted == true)
                {
                    Color color = this.currentConfiguration.GetControlColor(selected.Mapeado.Control);
                    selected.ApplyColor(color);
                    this.Editor.SaveMappings();
                    this.ConfiguracionModificada = true;
                }
            }
        }

        private void ResetMappingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The message is a format string filled with the configuration's name. Answering Yes
            // resets the Editor's active state and marks the configuration modified, so closing or
            // switching will prompt to save.
            string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.PerderCambiosConfiguracion");
            text = string.Format(text, this.currentConfiguration.Nombre);
            if (DialogHelper.AskYesNo(this, text) == MessageBoxResult.Yes)
            {
                this.Editor.ResetActiveState();
                this.ConfiguracionModificada = true;
            }
        }

        private void DeleteConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the same confirmation as the reset. Answering Yes removes the configuration
            // from the device profile, saves the profile and empties the Editor through
            // LoadConfiguration(null). An exception in any of these steps is reported and leaves
            // the configuration loaded.
            try
            {
                string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.PerderCambiosConfiguracion");
                text = string.Format(text, this.currentConfiguration.Nombre);
                if (DialogHelper.AskYesNo(this, text) == MessageBoxResult.Yes)
                {
                    AppConfig.DeviceProfile.Remove(this.currentConfiguration);
                    AppConfig.DeviceProfile.Save();
                    this.LoadConfiguration(null);
                }
            }
            catch (Exception)
            {
                string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErrorEliminarConfiguracion");
                DialogHelper.ShowInfo(this, text);
            }
        }

        /// <summary>
        /// Brings the ribbon in line with the editor: the toggles show the current mode, and the
        /// commands that need a configuration, or a selected control, are enabled only then.
        /// </summary>
        private void UpdateRibbon()
        {
            bool loaded = this.currentConfiguration != null;
            this.FillModeToggle.IsChecked = this.mode == EditorMode.Fill;
            this.GroupFillModeToggle.IsChecked = this.mode == EditorMode.GroupFill;
            this.AlignmentModeToggle.IsChecked = this.mode == EditorMode.Alignment;
            // The chained assignment gives all four commands the same value.
            this.SaveButton.IsEnabled = this.EditConfigurationButton.IsEnabled = this.ResetMappingsButton.IsEnabled = this.DeleteConfigurationButton.IsEnabled = loaded;
            this.FillModeToggle.IsEnabled = this.GroupFillModeToggle.IsEnabled = this.AlignmentModeToggle.IsEnabled = this.UnmapButton.IsEnabled = loaded;
            // Depends only on the selection, not on whether a configuration is loaded.
            this.ConfigureControlButton.IsEnabled = this.Editor.CtrlSeleccionado != null;
        }

        private void UpdateTitle()
        {
            // The title is built in a fixed order: two AppConfig.Profile values around the
            // localized title, then the read-only suffix, the loaded configuration's extended name
            // in brackets, and an asterisk when modified. For example, a modified configuration
            // whose extended name is Stage A ends the title with "[Stage A]*".
            string title = string.Concat(AppConfig.Profile.Password, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.Titulo"), AppConfig.Profile.FormattedAddress);
            if (this.configWatcher.IsReadOnly)
            {
                title = string.Concat(title, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.SoloLeer"));
            }
            if (this.currentConfiguration != null)
            {
                title = string.Concat(title, "[", this.currentConfiguration.NombreExtendido, "]");
            }
            if (this.configurationModified)
            {
                title = string.Concat(title, "*");
            }
            this.Title = title;
        }

        /// <summary>
        /// Leaves e.Cancel as it was when nothing is loaded, when nothing changed, or when the user
        /// answers No, which drops the changes. Yes saves and cancels only if the save failed, and
        /// Cancel always cancels. Callers check e.Cancel before closing or replacing the
        /// configuration.
        /// </summary>
        private void ConfirmDiscardChanges(CancelEventArgs e)
        {
            if (this.currentConfiguration != null)
            {
                if (this.ConfiguracionModificada)
                {
                    string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.GuardarConfiguracionCerrarPrograma");
                    MessageBoxResult result = DialogHelper.AskYesNoCancel(this, text);
                    if (result == MessageBoxResult.Yes)
                    {
                        bool failed;
                        this.Save(out failed);
                        e.Cancel = failed;
                        return;
                    }
                    if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void ImportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file is read into a separate DeviceProfile. A load error, or a file
            // holding no configurations, stops the import with a message.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ArchivosConfiguracion");
            openFileDialog.FileName = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.NombreArchivoPorDefecto");
            bool? accepted = openFileDialog.ShowDialog();
            if (accepted == true)
            {
                bool proceed = true;
                DeviceProfile profile = null;
                try
                {
                    profile = AppConfig.CreateDeviceProfile(openFileDialog.FileName);
                    profile.Load();
                    if (profile.Configurations.Count == 0)
                    {
                        DialogHelper.ShowInfo(this, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ArchivoSinConfiguraciones"));
                        proceed = false;
                    }
                }
                catch (Exception)
                {
                    proceed = false;
                    DialogHelper.ShowInfo(this, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErroArchivoConfiguracion"));
                }
                if (proceed)
                {
                    // In Custom mode the window lists the file's configurations. Whatever remains
                    // in its Configuraciones once it is accepted is what gets imported.
                    ConfigurationWindow window = new ConfigurationWindow(this);
                    window.Modo = ConfigurationWindow.WindowMode.Custom;
                    foreach (Configuracion configuracion in profile.Configurations)
                    {
                        window.Configuraciones.Add(configuracion);
                    }
                    accepted = window.ShowDialog();
                    if (accepted == true)
                    {
                        try
                        {
                            proceed = true;
                            // Each imported configuration is compared by Nombre with each existing
                            // one. The first clash shows a message and both loops stop, so nothing
                            // is added. For example, importing A and B when B already exists adds
                            // neither.
                            foreach (Configuracion importedItem in window.Configuraciones)
                            {
                                // A configuration that is not a ConfiguracionXR throws here, and
                                // the catch below reports it as a failed import.
                                ConfiguracionXR imported = (ConfiguracionXR) importedItem;
                                foreach (Configuracion existingItem in AppConfig.DeviceProfile.Configurations)
                                {
                                    ConfiguracionXR existing = (ConfiguracionXR) existingItem;
                                    if (imported.Nombre == existing.Nombre)
                                    {
                                        string text = string.Format(VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ConfiguracionExistente"), existing.Nombre);
                                        DialogHelper.ShowInfo(this, text);
                                        proceed = false;
                                    }
                                    if (!proceed)
                                    {
                                        break;
                                    }
                                }
                                if (!proceed)
                                {
                                    break;
                                }
                            }
                            if (proceed)
                            {
                                // Configurations are added only after every name has passed the
                                // check, and the device profile is then saved once.
                                foreach (Configuracion configuracion in window.Configuraciones)
                                {
                                    AppConfig.DeviceProfile.Add(configuracion);
                                }
                                AppConfig.DeviceProfile.Save();
                                string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ArchivoConfiguracionImportado");
                                DialogHelper.ShowInfo(this, text);
                            }
                        }
                        catch (Exception)
                        {
                            string text = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErrorArchivoIntentarImportarConfiguracion");
                            DialogHelper.ShowInfo(this, text);
                        }
                    }
                }
            }
        }

        private void ExportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // In Standard mode the window selects the configurations to export. They are added to
            // a new DeviceProfile for the chosen path, which is then saved. Any error while
            // building or saving the profile is reported.
            ConfigurationWindow window = new ConfigurationWindow(this);
            window.Modo = ConfigurationWindow.WindowMode.Standard;
            bool? accepted = window.ShowDialog();
            if (accepted == true)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ArchivosConfiguracion");
                saveFileDialog.FileName = VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.NombreArchivoPorDefecto");
                accepted = saveFileDialog.ShowDialog();
                if (accepted == true)
                {
                    try
                    {
                        DeviceProfile profile = AppConfig.CreateDeviceProfile(saveFileDialog.FileName);
                        foreach (Configuracion configuracion in window.Configuraciones)
                        {
                            profile.Add(configuracion);
                        }
                        profile.Save();
                        DialogHelper.ShowInfo(this, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ExportacionExitosa"));
                    }
                    catch (Exception)
                    {
                        DialogHelper.ShowInfo(this, VirtualControllerMap.Tables.ResourceManager.GetString("ObdaVia.ErrorArchivoIntentarExportarConfiguracion"));
                    }
                }
            }
        }

        private void OpenConfigurationOnStart()
        {
            // Start-up opening reuses the handler of NewConfigurationMenuItem, which creates a new
            // configuration.
            this.NewConfigurationMenuItem_Click(this, new RoutedEventArgs());
        }
    }
}

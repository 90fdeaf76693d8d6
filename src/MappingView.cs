/*
 * Lets the user bind incoming controller input to on-screen control items and shows feedback when
 * input arrives. Setting Configuracion wraps it in a LayerConfiguration, listens to that object's
 * ValueChanged and rebuilds the item list: one ControllerGroup of strips per MIDI controller with
 * Zona 0, then the items of the mixer, channel info and options views, indexed by action key. In
 * one mode OnValueChanged checks an incoming control against the selected item, assigns it through
 * MappingRules, colours the item and calls SaveMappings, which rebuilds configuracion.Mapeados
 * from the items and flags conflicting ones. In another mode it finds the item by device key and
 * shows feedback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Core.Modelo;
using Core;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Holders
{
    public partial class MappingView : UserControl   
    {

        /// <summary>
        /// Returned by SaveMappings; both the starting value and the value for a failed conflict
        /// check are casts of KeyFactory values.
        /// </summary>
        internal enum SaveResult
        {
            None,
            Saved
        }

        #region Eventos	

        /// <summary>
        /// Raised at the end of every SelectControl call, including calls where the mode refused
        /// the new selection.
        /// </summary>
        public event EventHandler ControlSelected;
        /// <summary>
        /// Raised through RaiseChanged on the dispatcher after a mapping, an unmapping or a
        /// settings change.
        /// </summary>
        public event EventHandler Changed;

        #endregion

        #region Atributos

        /// <summary>
        /// Decides which branch OnValueChanged takes and whether SelectControl may select a
        /// non-null item.
        /// </summary>
        private EditorMode modo;
        private ConfiguracionXR configuracion;
        /// <summary>
        /// Also read by OnValueChanged on the thread that raises ValueChanged, which copies it to a
        /// local first.
        /// </summary>
        private ControlItem selectedItem;
        /// <summary>
        /// Replaced each time Configuracion is set to a non-null value; its ValueChanged event is
        /// what drives OnValueChanged.
        /// </summary>
        private LayerConfiguration layers;
        /// <summary>
        /// Holds the strip items of every group followed by the mixer, channel info and options
        /// items; rebuilt by BuildControls.
        /// </summary>
        private List<ControlItem> controlItems = new List<ControlItem>();
        /// <summary>
        /// Keyed by Mapeado.Accion.Key; when two items share a key, the one added later in
        /// BuildControls wins.
        /// </summary>
        private Dictionary<string, ControlItem> itemsByAction = new Dictionary<string, ControlItem>();
        /// <summary>
        /// Filled only by BuildBindings; maps a bound control's device key to its item, and a later
        /// mapping with the same device key overwrites an earlier one.
        /// </summary>
        private Dictionary<string, ControlItem> itemsByDeviceKey = new Dictionary<string, ControlItem>();
        // Guards configuracion.Mapeados, which OnValueChanged adds to from a device thread.
        private readonly object mapeadosLock = new object();

        #endregion
               
        #region Constructor

        /// <summary>
        /// In the designer the Loaded and Unloaded handlers are never attached, so no event
        /// subscriptions or tab updates happen there.
        /// </summary>
        public MappingView()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
        }
        #endregion
        

        #region Propiedades
        /// <summary>
        /// Null until Configuracion is first set to a non-null value.
        /// </summary>
        public LayerConfiguration DispositivosEntrada
        {
            get {
                return layers;
            }
        }

        public ControlItem CtrlSeleccionado
        {
            get {
                return selectedItem;
            }
        }

        /// <summary>
        /// Setting the mode clears the selection first; for one mode value the device key index is
        /// rebuilt so feedback lookups match the current mappings.
        /// </summary>
        public EditorMode Modo {
            get { return modo; }
            set {
                modo = value;
                SelectControl(null);
                if ((int)modo == KeyFactory.GetInt(31608))
                    BuildBindings();
            }
        }

        /// <summary>
        /// Order matters: the old layer object is detached and refreshed before a new one is built,
        /// so it stops calling OnValueChanged, and BuildControls runs last because it reads
        /// layers.SourcesByName.
        /// </summary>
        public ConfiguracionXR Configuracion
        {
            get { return configuracion; }
            set {
                configuracion = value;
                UpdateTabs();

                if (layers != null)
                {
                    layers.ValueChanged -= new EventHandler<ValueControlBase.ValueChangedEventArgs>(
                    OnValueChanged
                    );
                    layers.Refresh();
                }
                    
                if (configuracion != null)
                {
                    configuracion.Modificado = KeyFactory.GetInt(31612) != 0;
                    layers = new LayerConfiguration(value, KeyFactory.GetInt(31616) != 0);
                    layers.ValueChanged += new EventHandler<ValueControlBase.ValueChangedEventArgs>(
                    OnValueChanged
                    );
                    layers.TryValidate();                    
                }
                    
                BuildControls();
            }
        }        
        #endregion

        #region Metodos

        /// <summary>
        /// Each Loaded attaches the handlers and OnUnloaded removes them, so reloading the control
        /// does not stack duplicate handlers; removal with a new delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseDown += new MouseButtonEventHandler(OnBackgroundMouseDown);
            TextTables.ConfigurationChanged += new ConfigChangedHandler(OnConfigChanged);
            UpdateTabs();

            settingsView.Changed += new EventHandler(OnSettingsChanged);
            tabs.SelectionChanged += new SelectionChangedEventHandler(OnTabSelectionChanged);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseDown -= new MouseButtonEventHandler(OnBackgroundMouseDown);
            TextTables.ConfigurationChanged -= new ConfigChangedHandler(OnConfigChanged);
            settingsView.Changed -= new EventHandler(OnSettingsChanged);
            tabs.SelectionChanged -= new SelectionChangedEventHandler(OnTabSelectionChanged);
        }

        /// <summary>
        /// Runs on whatever thread raises ValueChanged; UI work goes through Dispatcher.Invoke,
        /// which blocks this thread until the UI thread has run it.
        /// </summary>
        void OnValueChanged(object sender, ValueControlBase.ValueChangedEventArgs e)
        {
            var source = (ValueControlBase)sender;
            Core.Modelo.Control control = e.Control;
            int valor = e.Valor;

            if ((int)modo == KeyFactory.GetInt(31620))
            {
                // A local copy keeps the same item for the whole check even if the UI thread
                // changes the selection meanwhile.
                var selected = selectedItem;

                if (selected != null)
                {
                    // group is non-null only when the selected item sits inside a ControllerGroup,
                    // as BuildControls builds one per controller. Items in the other tabs are then
                    // checked by the group rules only if they have such an ancestor.
                    ControllerGroup group = VisualTreeExtensions.FindAncestor<ControllerGroup>(selected);
                    var inGroup = group != null;
                    ActionPanel panel = VisualTreeExtensions.FindAncestor<ActionPanel>(selected);
                    // This KeyFactory default is the only rule for items that have no
                    // ControllerGroup ancestor.
                    bool accept = KeyFactory.GetInt(31624) != 0;

                    if (inGroup)
                    {
                        // Non-MIDI controls take a second KeyFactory default; MIDI controls on a
                        // Zona 0 group must carry the message type set for the item kind, checked
                        // in the order action panel, keyboard, surface.
                        var midi = control as Core.Modelo.ControlMIDI;

                        if (midi == null)
                        {
                            accept = KeyFactory.GetInt(31628) != 0;
                        }
                        else if (group.Controller.Zona == 0)
                        {
                            if (panel != null)
                            {
                                accept = (int)midi.TipoMensajeMIDI == KeyFactory.GetInt(31632);
                            }
                            else if (selected is KeyboardControlInfo)
                            {
                                accept = (int)midi.TipoMensajeMIDI == KeyFactory.GetInt(31636);
                            }
                            else if (selected is ControlSurface)
                            {
                                accept = (int)midi.TipoMensajeMIDI == KeyFactory.GetInt(31640);
                            }
                        }

                        // Even after a type match, the control must come from the device named by
                        // the group's controller.
                        if (accept && midi != null)
                            accept = group.Controller.NombreDispositivo == midi.IdDispositivo;

                        if (accept && midi != null)
                        {
                            // When the MIDI control carries a channel, keyboard items and items
                            // inside an action panel take yet another KeyFactory value.
                            int? channel = midi.Canal;

                            if (channel.HasValue)
                            {
                                if (selected is KeyboardControlInfo || panel != null)
                                {
                                    accept = KeyFactory.GetInt(31644) != 0;
                                }
                            }
                        }
                    }


                    if (accept)
                    {
                        // Colour is taken before assignment and applied on the UI thread only if
                        // TryAssign succeeds.
                        System.Windows.Media.Color color = configuracion.GetControlColor(control);
                        int slot;

                        // When TryAssign fails nothing is recorded, saved or raised, and the
                        // method ends without feedback.
                        if (MappingRules.TryAssign(source, selected, control, valor))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => selected.ApplyColor(color)));

                            // The Contains check keeps the same Mapeado from being listed twice
                            // when a control is reassigned to an item already mapped.
                            lock (mapeadosLock)
                                if (!configuracion.Mapeados.Contains(selected.Mapeado))
                                    configuracion.Mapeados.Add(selected.Mapeado);
                            
                            // A linked item exists only when the input came from a Sheet and the
                            // selected item sits inside an ActionPanel; it gets the same colour
                            // and its own entry.
                            if (sender is Sheet)
                            {
                                ControlItem linked = panel == null ? null : panel.GetLinkedItem(selected);

                                if (linked != null)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() => linked.ApplyColor(color)));

                                    lock (mapeadosLock)
                                        if (!configuracion.Mapeados.Contains(linked.Mapeado))
                                            configuracion.Mapeados.Add(linked.Mapeado);
                                }
                            }

                            // The slot comes from the action key's suffix; if parsing fails or the
                            // value differs from the KeyFactory value, no slot binding is made.
                            if (control is Core.Modelo.ControlMIDI)
                            {
                                // The slot number comes from the action name's suffix. The control
                                // is bound to that slot only for MIDI controls and only when the
                                // value also matches.
                                if (Accion.TryParseSuffixedKey(selected.Mapeado.Accion.Key, Messages.Get(42809), out slot)
                                    && valor == KeyFactory.GetInt(31648))
                                    layers.BindControlToSlot(control, slot);
                            }

                            // SaveMappings runs on the UI thread because it touches item
                            // highlights; it rebuilds Mapeados from the items under the lock.
                            Application.Current.Dispatcher.Invoke(new Action(() => SaveMappings()));

                            RaiseChanged();

                            return;
                        }
                    }
                }
            }
            else if ((int)modo == KeyFactory.GetInt(31652))
            {
                // A control whose device key was not indexed by the last BuildBindings call gives
                // no feedback.
                ControlItem item = null;

                if (itemsByDeviceKey.TryGetValue(control.GetDeviceKey(), out item))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => ControlFeedback.Show(item, valor)));
                }
            }
        }

        private void OnSettingsChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }

        /// <summary>
        /// Switching tabs drops the selection; the settings tab also sets the keyboard mode, and
        /// paging follows whether the channel info tab is now showing.
        /// </summary>
        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectControl(null);

            if (tabs.SelectedItem == tabSettings)
            {
                Core.Agente.AG_Keyboard.SetMode((Core.Agente.AG_Keyboard.KeyboardMode)KeyFactory.GetInt(31656));
            }

            layers.PagingEnabled = (tabs.SelectedItem == tabChannelInfo ? 1 : 0) == KeyFactory.GetInt(31660);
        }        

        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            UpdateTabs();
        }

        /// <summary>
        /// Tab visibility comes from permissions; the extra tab is collapsed when TipoExtra is 0,
        /// shown for one other value, and left unchanged for any other.
        /// </summary>
        void UpdateTabs()
        {

            tabControllers.Visibility =
                        VirtualControllerMap.Tables.Permisos.GetVisibility(KeyFactory.GetInt(31664));

            tabMixer.Visibility =
                VirtualControllerMap.Tables.Permisos.GetVisibility(KeyFactory.GetInt(31668));

            tabChannelInfo.Visibility =
                VirtualControllerMap.Tables.Permisos.GetVisibility(KeyFactory.GetInt(31672));

            if (configuracion != null)
            {
                if (configuracion.TipoExtra == 0)
                {
                    tabExtra.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if ((int)configuracion.TipoExtra == KeyFactory.GetInt(31680))
                {
                    tabExtra.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        
        /// <summary>
        /// Only the group children of controlsPanel are removed; the mixer, channel info and
        /// options views keep their own items.
        /// </summary>
        void ClearControls()
        {
            foreach (var item in controlItems)
            {
                item.PreviewMouseDown -= new MouseButtonEventHandler(OnControlMouseDown);
                item.SetActive(KeyFactory.GetInt(31688) != 0);
            }
            controlsPanel.Children.Clear();
        }

        /// <summary>
        /// Links each saved mapping's device key to the item for its action; mappings with no
        /// control or with an action key that has no item are skipped.
        /// </summary>
        void BuildBindings()
        {
            itemsByDeviceKey = new Dictionary<string, ControlItem>();
            if (configuracion != null)
            {
                foreach (var mapeado in configuracion.Mapeados)
                {
                    if (mapeado.Control != null && itemsByAction.ContainsKey(mapeado.Accion.Key))
                    {
                        var item = itemsByAction[mapeado.Accion.Key];
                        itemsByDeviceKey[mapeado.Control.GetDeviceKey()] = item;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the groups, gathers every item, indexes it by action key, then copies each saved
        /// control into the matching item and colours it.
        /// </summary>
        void BuildControls()
        {

            ClearControls();

            if (controlItems != null)
            {
                foreach (var item in controlItems)
                {
                    item.PreviewMouseDown -= new MouseButtonEventHandler(OnControlMouseDown);
                }
            }

            controlItems = new List<ControlItem>();
            itemsByAction = new Dictionary<string, ControlItem>();
            tabs.Visibility =
                configuracion != null
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;

            if (configuracion != null)
            {
                // controllerIndex counts only Zona 0 controllers; controlIndex numbers strips
                // continuously across all groups.
                int controllerIndex = KeyFactory.GetInt(31700);
                int controlIndex = KeyFactory.GetInt(31704);

                foreach (MidiControllerSettings settings in configuracion.ControladoresMIDI)
                {
                    if (settings.Zona == 0)
                    {
                        ValueControlBase source = layers.SourcesByName[settings.NombreDispositivo];
                        var group = new ControllerGroup();
                        group.Controller = settings;
                        group.Header = settings.Nombre;
                        group.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(settings.Color));

                        // Groups after the first position threshold get a margin so they sit apart
                        // from the previous one.
                        if (controllerIndex > KeyFactory.GetInt(31708))
                        {
                            group.Margin = new Thickness(KeyFactory.GetDouble(31712), KeyFactory.GetDouble(31720), KeyFactory.GetDouble(31728), KeyFactory.GetDouble(31736));
                        }

                        // The group is enabled or disabled according to whether its input source
                        // is read-only.
                        group.IsEnabled = (source.IsReadOnly ? 1 : 0) == KeyFactory.GetInt(31744);

                        var row = new StackPanel();
                        row.Orientation = (Orientation)KeyFactory.GetInt(31748);
                        row.Margin = new Thickness(KeyFactory.GetDouble(31752), KeyFactory.GetDouble(31760), KeyFactory.GetDouble(31768), KeyFactory.GetDouble(31776));

                        // One MIDIStageStrip per step up to NumeroFaders, using the KeyFactory
                        // start and step values.
                        for (int index = KeyFactory.GetInt(31784); index < settings.NumeroFaders; index += KeyFactory.GetInt(31916))
                        {
                            var panel = new MIDIStageStrip();
                            bool master = KeyFactory.GetInt(31788) != 0;

                            // controllerIndex counts Zona 0 groups but is compared against the
                            // count of all ControladoresMIDI; in the matching group, two strips
                            // counted back from the end get their own borders, and one of them is
                            // drawn as master.
                            if (controllerIndex == configuracion.ControladoresMIDI.Count - KeyFactory.GetInt(31792))
                            {
                                if (index == settings.NumeroFaders - KeyFactory.GetInt(31796))
                                {
                                    panel.BorderThickness = new Thickness(KeyFactory.GetDouble(31800), KeyFactory.GetDouble(31808), KeyFactory.GetDouble(31816), KeyFactory.GetDouble(31824));
                                }
                                else if (index == settings.NumeroFaders - KeyFactory.GetInt(31832))
                                {
                                    panel.BorderThickness = new Thickness(KeyFactory.GetDouble(31836), KeyFactory.GetDouble(31844), KeyFactory.GetDouble(31852), KeyFactory.GetDouble(31860));
                                    panel.BorderBrush = group.Background;
                                    panel.Padding = new Thickness(KeyFactory.GetDouble(31868), KeyFactory.GetDouble(31876), KeyFactory.GetDouble(31884), KeyFactory.GetDouble(31892));
                                    row.Margin = new Thickness(KeyFactory.GetDouble(31900));
                                    master = KeyFactory.GetInt(31908) != 0;
                                }
                            }

                            // Passing the running controlIndex keeps control numbering unique
                            // across strips and groups.
                            panel.Update(controlIndex, master, settings.Encoders);
                            row.Children.Add(panel);
                            controlItems.AddRange(panel.Controles);
                            controlIndex += KeyFactory.GetInt(31912);
                        }

                        group.Content = row;
                        controlsPanel.Children.Add(group);
                        controllerIndex += KeyFactory.GetInt(31920);
                    }
                }

                // The view items are appended after all strip items, so on a duplicate action key
                // the view item wins in itemsByAction.
                controlItems.AddRange(mixerView.Controles);
                controlItems.AddRange(channelInfoView.Controles);
                controlItems.AddRange(optionsView.Controles);

                foreach (var item in controlItems)
                {
                    itemsByAction[item.Mapeado.Accion.Key] = item;
                    item.PreviewMouseDown += new MouseButtonEventHandler(OnControlMouseDown);
                }

                // Saved mappings whose action key has no item are ignored here and will be dropped
                // the next time StoreMappings runs.
                foreach (var mapeado in configuracion.Mapeados)
                {

                    if (mapeado.Control != null)
                    {
                        if (itemsByAction.ContainsKey(mapeado.Accion.Key))
                        {
                            var item = itemsByAction[mapeado.Accion.Key];
                            item.Mapeado.Control = mapeado.Control;
                            System.Windows.Media.Color color = configuracion.GetControlColor(mapeado.Control);
                            item.ApplyColor(color);
                        
                        }
                    }
                }


                // The child views are refreshed only after every item has its control and colour.
                optionsView.UpdateVisibility(configuracion);
                mixerView.ApplyState(configuracion);
                channelInfoView.HandleSettingsChanged(configuracion);
                settingsView.ApplyState(configuracion);
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the root, so the background handler clears the selection
        /// before this handler selects the clicked item.
        /// </summary>
        void OnControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectControl((ControlItem)sender);
            e.Handled = KeyFactory.GetInt(31924) != 0;
        }

        void OnBackgroundMouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectControl(null);
        }

        /// <summary>
        /// Replaces the list object rather than clearing it, so the list contains exactly the items
        /// that now hold a control, in controlItems order.
        /// </summary>
        public void StoreMappings()
        {
            lock (mapeadosLock)
            {
                configuracion.Mapeados = new List<Mapeado>();

                foreach (var item in controlItems)
                {
                    if (item.Mapeado.Control != null)
                    {
                        configuracion.Mapeados.Add(item.Mapeado);
                    }
                }
            }

            settingsView.StoreSettings(configuracion);
        }

        /// <summary>
        /// Resets every item's active flag to the KeyFactory value and then the settings view's
        /// state.
        /// </summary>
        public void ResetActiveState()
        {
            foreach (var item in controlItems)
                item.SetActive(KeyFactory.GetInt(31928) != 0);

            settingsView.ResetActiveState();
        }

        /// <summary>
        /// Nothing happens without a selection; otherwise the mapping is removed, its slot is
        /// released if the action key has the slot suffix, and the result is saved and announced.
        /// </summary>
        public void UnmapSelected()
        {
            if (selectedItem != null)
            {
                selectedItem.SetActive(KeyFactory.GetInt(31932) != 0);
                lock (mapeadosLock)
                    configuracion.Mapeados.Remove(selectedItem.Mapeado);

                if (layers != null)
                {
                    if (selectedItem.Mapeado != null)
                    {
                        int slot;

                        if(
                            Core.Modelo.Accion.TryParseSuffixedKey(selectedItem.Mapeado.Accion.Key, Messages.Get(42809), out slot
                        )
                        )
                        {
                            layers.ReleaseSlot(slot);
                        }
                    }
                }

                SaveMappings();
                RaiseChanged();
            }
        }

        /// <summary>
        /// A null control is always accepted; a non-null one only when the mode is selectable.
        /// Paging and the ControlSelected event are applied even when the selection is refused.
        /// </summary>
        protected virtual void SelectControl(ControlItem control)
        {
            // Paging starts from whether the channel info tab is showing. An action name with the
            // slot suffix overrides this.
            bool paging = (tabs.SelectedItem == tabChannelInfo ? 1 : 0) == KeyFactory.GetInt(31936);

            if (ModeHelper.IsSelectable(modo) || control == null)
            {
                var mapeado = control != null ? control.Mapeado : null;
                if (mapeado != null)
                {
                    int slot;

                    // Example: a selected action key that carries the slot suffix sets paging from
                    // KeyFactory regardless of the current tab.
                    if (Core.Modelo.Accion.TryParseSuffixedKey(mapeado.Accion.Key, Messages.Get(42809), out slot))
                    {
                        paging = KeyFactory.GetInt(31940) != 0;
                    }
                }

                foreach (ControlItem item in controlItems)
                {
                    item.IsSelected = item == control;
                }

                selectedItem = control;
            }

            if (layers != null)
            {
                layers.PagingEnabled = paging;
            }

            if (ControlSelected != null)
            {
                ControlSelected(this, new EventArgs());
            }
        }

        /// <summary>
        /// Checks for subscribers first, then raises on the UI thread, so it can be called from the
        /// device thread.
        /// </summary>
        protected virtual void RaiseChanged()
        {
            if (Changed != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(NotifyChanged));
            }
        }

        /// <summary>
        /// Sets HasConflict on every item to the KeyFactory value before conflicts are marked
        /// again.
        /// </summary>
        public void ClearHighlights()
        {
            foreach (var item in controlItems)
            {
                item.HasConflict = KeyFactory.GetInt(31944) != 0;
            }
        }

        #endregion

        #region Metodos Internos

        /// <summary>
        /// The result is the first KeyFactory value unless the conflict check fails, in which case
        /// the second value is returned.
        /// </summary>
        internal SaveResult SaveMappings()
        {
            // StoreMappings runs first, so conflicts are checked against the list rebuilt from
            // the items.
            StoreMappings();
            var result = (SaveResult)KeyFactory.GetInt(31948);
            ClearHighlights();
            List<string> conflicts;
            bool valid = KeyFactory.GetInt(31952) != 0;
            if (configuracion != null)
            {
                lock (mapeadosLock)
                    valid = configuracion.GetConflictingControls(out conflicts);

                if (!valid)
                {
                    // Groups items by device key; for example, if two items are both bound to a
                    // control with key K and K is among the conflicts, both get HasConflict set.
                    var itemsByDevice = new Dictionary<string, List<ControlItem>>();

                    foreach (ControlItem item in controlItems)
                    {
                        if (item.Mapeado.Control != null)
                        {
                            var deviceKey = item.Mapeado.Control.GetDeviceKey();

                            if (!itemsByDevice.ContainsKey(deviceKey))
                                itemsByDevice.Add(deviceKey, new List<ControlItem>());

                            if (!itemsByDevice[deviceKey].Contains(item))
                                itemsByDevice[deviceKey].Add(item);
                        }
                    }

                    foreach (string conflict in conflicts)
                    {
                        if (itemsByDevice.ContainsKey(conflict))
                        {
                            foreach (ControlItem item in itemsByDevice[conflict])
                                item.HasConflict = KeyFactory.GetInt(31956) != 0;
                        }
                    }
                }
            }
            if (!valid)
            {
                result = (SaveResult)KeyFactory.GetInt(31960);
            }
            return result;
        }

        #endregion
        
        #region Metodos Privados

        /// <summary>
        /// Called only through RaiseChanged, on the UI thread.
        /// </summary>
        void NotifyChanged()
        {
            Changed(this, new EventArgs());
        }

        #endregion
    }


}

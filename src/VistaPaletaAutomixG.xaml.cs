/*
 * Builds a mixer panel that sorts its child controls into output, auxiliary, effect and bus sets,
 * binds each control to an action of the current controller profile by a text key, and gathers
 * them all into one ordered list. The constructor does the grouping and binding once. Loading the
 * view wires the group titles to the text tables and rereads them on every configuration change
 * until the view is unloaded. ApplyState later shows or collapses slots to fit the chosen mixer
 * model and sets the tab order. The selection and scroll methods walk the same list, so the order
 * set in the constructor is the navigation order.
 */
namespace Holders
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Core.Modelo;
    using EvbeRo.ControladorVirtual;
    
    /// Interaction logic for VistaPaletaAutomixG.xaml
    public partial class MixerView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds every control in navigation order. Select indexes into it, SelectNextPage searches
        /// it, and Controles hands out this same instance.
        /// </summary>
        private System.Collections.Generic.List<ControlItem> controls;
        /// <summary>
        /// The output, effect and bus slots are kept by index so that ApplyState can compare each
        /// index with the count the mixer model allows.
        /// </summary>
        private ControlItem[] outputControls;
        private ControlItem[] effectControls;
        private ControlItem[] busControls;
        
        public MixerView()
        {
            this.InitializeComponent();
            // In the designer the constructor stops after InitializeComponent. All four
            // collections stay null, so Controles returns null and no mapping is read from
            // AppConfig.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Each control's position comes from the slot index it is stored at, not from its
            // field name. Both the mapping loop and ApplyState rely on that position.
            ControlItem[] outputs = new ControlItem[KeyFactory.GetValue(31364)];
            outputs[KeyFactory.GetValue(31368)] = this.Control20;
            outputs[KeyFactory.GetValue(31372)] = this.Control21;
            outputs[KeyFactory.GetValue(31376)] = this.Control22;
            outputs[KeyFactory.GetValue(31380)] = this.Control23;
            outputs[KeyFactory.GetValue(31384)] = this.Control24;
            outputs[KeyFactory.GetValue(31388)] = this.Control25;
            outputs[KeyFactory.GetValue(31392)] = this.Control26;
            outputs[KeyFactory.GetValue(31396)] = this.Control27;
            outputs[KeyFactory.GetValue(31400)] = this.Control28;
            outputs[KeyFactory.GetValue(31404)] = this.Control29;
            outputs[KeyFactory.GetValue(31408)] = this.Control30;
            outputs[KeyFactory.GetValue(31412)] = this.Control31;
            this.outputControls = outputs;
            // The auxiliary set joins the navigation list and gets mappings, but it is not kept in
            // a field. ApplyState therefore never changes its visibility.
            ControlItem[] auxControls = new ControlItem[KeyFactory.GetValue(31416)];
            auxControls[KeyFactory.GetValue(31420)] = this.Control32;
            auxControls[KeyFactory.GetValue(31424)] = this.Control33;
            auxControls[KeyFactory.GetValue(31428)] = this.Control34;
            auxControls[KeyFactory.GetValue(31432)] = this.Control35;
            ControlItem[] effects = new ControlItem[KeyFactory.GetValue(31436)];
            effects[KeyFactory.GetValue(31440)] = this.Control36;
            effects[KeyFactory.GetValue(31444)] = this.Control37;
            effects[KeyFactory.GetValue(31448)] = this.Control38;
            effects[KeyFactory.GetValue(31452)] = this.Control39;
            effects[KeyFactory.GetValue(31456)] = this.Control40;
            effects[KeyFactory.GetValue(31460)] = this.Control41;
            this.effectControls = effects;
            ControlItem[] buses = new ControlItem[KeyFactory.GetValue(31464)];
            buses[KeyFactory.GetValue(31468)] = this.Control43;
            buses[KeyFactory.GetValue(31472)] = this.Control44;
            buses[KeyFactory.GetValue(31476)] = this.Control45;
            buses[KeyFactory.GetValue(31480)] = this.Control46;
            buses[KeyFactory.GetValue(31484)] = this.Control47;
            buses[KeyFactory.GetValue(31488)] = this.Control48;
            buses[KeyFactory.GetValue(31492)] = this.Control49;
            buses[KeyFactory.GetValue(31496)] = this.Control50;
            this.busControls = buses;
            // The add order fixes the navigation order, and it does not follow the field numbers:
            // Control1 comes after Control5, and Control19 before Control18. Reordering these
            // calls changes what next and previous select.
            this.controls = new System.Collections.Generic.List<ControlItem>();
            this.controls.Add(this.Control2);
            this.controls.Add(this.Control3);
            this.controls.Add(this.Control4);
            this.controls.Add(this.Control5);
            this.controls.Add(this.Control1);
            this.controls.Add(this.Control6);
            this.controls.Add(this.Control8);
            this.controls.Add(this.Control10);
            this.controls.Add(this.Control9);
            this.controls.Add(this.Control11);
            this.controls.Add(this.Control7);
            this.controls.Add(this.Control12);
            this.controls.Add(this.Control13);
            this.controls.AddRange(this.outputControls);
            this.controls.AddRange(auxControls);
            this.controls.Add(this.Control14);
            this.controls.Add(this.Control15);
            this.controls.Add(this.Control19);
            this.controls.Add(this.Control18);
            this.controls.Add(this.Control16);
            this.controls.Add(this.Control17);
            this.controls.AddRange(this.effectControls);
            this.controls.AddRange(this.busControls);
            this.controls.Add(this.Control42);
            this.controls.Add(this.Control51);
            this.controls.Add(this.Control52);
            // The profile is read once here, so later profile changes do not rebind these
            // controls. ApplyState reads AppConfig.Profile again on its own.
            ControllerProfileBase profile = AppConfig.Profile;
            AssignMapping(this.Control2, profile, Messages.GetText(43246));
            AssignMapping(this.Control3, profile, Messages.GetText(43265));
            AssignMapping(this.Control4, profile, Messages.GetText(43286));
            AssignMapping(this.Control5, profile, Messages.GetText(43311));
            AssignMapping(this.Control1, profile, Messages.GetText(43509));
            AssignMapping(this.Control6, profile, Messages.GetText(43444));
            AssignMapping(this.Control8, profile, Messages.GetText(43453));
            AssignMapping(this.Control10, profile, Messages.GetText(43462));
            AssignMapping(this.Control9, profile, Messages.GetText(43481));
            AssignMapping(this.Control11, profile, Messages.GetText(43502));
            AssignMapping(this.Control7, profile, Messages.GetText(43518));
            AssignMapping(this.Control12, profile, Messages.GetText(43539));
            AssignMapping(this.Control13, profile, Messages.GetText(43598));
            // Each slot's key comes from one format template filled with its index plus an offset,
            // so slots and profile actions pair up by position.
            for (int output = KeyFactory.GetValue(31500); (output < this.outputControls.Length); output = (output + KeyFactory.GetValue(31508)))
            {
                string key = string.Format(Messages.GetText(43583), output + KeyFactory.GetValue(31504));
                AssignMapping(this.outputControls[output], profile, key);
            }
            for (int aux = KeyFactory.GetValue(31512); (aux < auxControls.Length); aux = (aux + KeyFactory.GetValue(31520)))
            {
                string key = string.Format(Messages.GetText(43570), aux + KeyFactory.GetValue(31516));
                AssignMapping(auxControls[aux], profile, key);
            }
            AssignMapping(this.Control14, profile, Messages.GetText(43633));
            AssignMapping(this.Control15, profile, Messages.GetText(43642));
            AssignMapping(this.Control19, profile, Messages.GetText(43613));
            AssignMapping(this.Control18, profile, Messages.GetText(43626));
            // Control16 and Control17 share one template and differ only in the number filled into
            // it.
            AssignMapping(this.Control16, profile, string.Format(Messages.GetText(43657), KeyFactory.GetValue(31524)));
            AssignMapping(this.Control17, profile, string.Format(Messages.GetText(43657), KeyFactory.GetValue(31528)));
            for (int effect = KeyFactory.GetValue(31532); (effect < this.effectControls.Length); effect = (effect + KeyFactory.GetValue(31540)))
            {
                string key = string.Format(Messages.GetText(43338), effect + KeyFactory.GetValue(31536));
                AssignMapping(this.effectControls[effect], profile, key);
            }
            AssignMapping(this.Control42, profile, Messages.GetText(44056));
            for (int bus = KeyFactory.GetValue(31544); (bus < this.busControls.Length); bus = (bus + KeyFactory.GetValue(31552)))
            {
                string key = string.Format(Messages.GetText(43415), bus + KeyFactory.GetValue(31548));
                AssignMapping(this.busControls[bus], profile, key);
            }
            // The key embeds the name that ToString gives for the AutomixGroupsEnum value, so
            // renaming that enum member changes the key looked up.
            AssignMapping(this.Control51, profile, string.Format(Messages.GetText(43361), ((EvbeRo.ControladorVirtual.AutomixGroupsEnum)(KeyFactory.GetValue(31556))).ToString()));
            AssignMapping(this.Control52, profile, string.Format(Messages.GetText(43361), ((EvbeRo.ControladorVirtual.AutomixGroupsEnum)(KeyFactory.GetValue(31560))).ToString()));
            // The handler subscribes to the static ConfigurationChanged event on every load and
            // unsubscribes on every unload. A view taken out of the tree therefore stops
            // refreshing and is not kept reachable through the event.
            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            this.Unloaded += delegate { TextTables.ConfigurationChanged -= new ConfigChangedHandler(this.OnConfigChanged); };
        }
        
        /// <summary>
        /// Returns the live list, not a copy, so changes made through it alter navigation.
        /// </summary>
        public System.Collections.Generic.List<ControlItem> Controles
        {
            get
            {
                return this.controls;
            }
        }
        
        /// <summary>
        /// Gives the control a fresh Mapeado holding the profile action stored under key, with null
        /// as the second argument.
        /// </summary>
        private static void AssignMapping(ControlItem control, ControllerProfileBase profile, string key)
        {
            control.Mapeado = new Core.Modelo.Mapeado(profile.Actions[key], null);
        }
        
        /// <summary>
        /// Texts are refreshed on each load, so a view reloaded after a configuration change made
        /// while it was unloaded still shows current titles.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TextTables.ConfigurationChanged += new ConfigChangedHandler(this.OnConfigChanged);
            this.RefreshTexts();
        }
        
        /// <summary>
        /// Fires for any configuration change and simply rereads all the titles.
        /// </summary>
        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            this.RefreshTexts();
        }
        
        private void RefreshTexts()
        {
            // Titles come from the current VirtualControllerMap.Tables items, not from the
            // profile captured at construction.
            this.Group1.Header = VirtualControllerMap.Tables.Textos[KeyFactory.GetValue(31276)];
            this.Group2.Header = VirtualControllerMap.Tables.Textos[KeyFactory.GetValue(31280)];
            this.Group3.Header = VirtualControllerMap.Tables.Textos[KeyFactory.GetValue(31284)];
            this.Group4.Header = VirtualControllerMap.Tables.Textos[KeyFactory.GetValue(31288)];
            this.StatusLabel.Content = VirtualControllerMap.Tables.Textos[KeyFactory.GetValue(31292)];
        }
        
        /// <summary>
        /// Shows only the slots the mixer model supports and orders the tab stops of the shared
        /// controls. The cast requires AppConfig.Profile to be a VirtualControllerMap; otherwise it
        /// throws InvalidCastException.
        /// </summary>
        public void ApplyState(ConfiguracionXR configuration)
        {
            ChannelRules rules = ((VirtualControllerMap)AppConfig.Profile).MixerChannelRules[configuration.ModeloMezclador];
            System.Collections.Generic.List<ControlSurface> ordered;
            int output;
            // A slot stays visible only while its index is below the model's count. With an output
            // count of 8, the slots at index 8 and above collapse.
            for (output = KeyFactory.GetValue(31296); (output < this.outputControls.Length); output = (output + KeyFactory.GetValue(31300)))
            {
                this.outputControls[output].Visibility = ((output < rules.OutputChannelCount) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            }
            int effect;
            for (effect = KeyFactory.GetValue(31304); (effect < this.effectControls.Length); effect = (effect + KeyFactory.GetValue(31308)))
            {
                this.effectControls[effect].Visibility = ((effect < rules.EffectSlotCount) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            }
            int bus;
            for (bus = KeyFactory.GetValue(31312); (bus < this.busControls.Length); bus = (bus + KeyFactory.GetValue(31316)))
            {
                this.busControls[bus].Visibility = ((bus < rules.BusCount) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            }
            // These three get a fixed visibility first. Whichever of them the chosen list below
            // contains is set again in the final loop, so only the others keep this value.
            this.Control15.Visibility = ((System.Windows.Visibility)(KeyFactory.GetValue(31320)));
            this.Control19.Visibility = ((System.Windows.Visibility)(KeyFactory.GetValue(31324)));
            this.Control18.Visibility = ((System.Windows.Visibility)(KeyFactory.GetValue(31328)));
            // Models that match this value get Control18 and Control19 in the ordered list in
            // place of Control15, in a different order from the standard list.
            if (((int)(rules.MixerModel) == KeyFactory.GetValue(31332)))
            {
                System.Collections.Generic.List<ControlSurface> withSends = new System.Collections.Generic.List<ControlSurface>();
                withSends.Add(this.Control13);
                withSends.Add(this.Control18);
                withSends.Add(this.Control19);
                withSends.Add(this.Control14);
                withSends.Add(this.Control16);
                withSends.Add(this.Control17);
                ordered = withSends;
            }
            else
            {
                System.Collections.Generic.List<ControlSurface> standard = new System.Collections.Generic.List<ControlSurface>();
                standard.Add(this.Control13);
                standard.Add(this.Control14);
                standard.Add(this.Control15);
                standard.Add(this.Control16);
                standard.Add(this.Control17);
                ordered = standard;
            }
            // Each control's TabIndex equals its position in the list, so list order becomes
            // keyboard tab order. Every listed control also gets the same visibility.
            int index = KeyFactory.GetValue(31336);
            while ((index < ordered.Count))
            {
                ordered[index].TabIndex = index;
                ordered[index].Visibility = ((System.Windows.Visibility)(KeyFactory.GetValue(31340)));
                index = (index + KeyFactory.GetValue(31344));
            }
        }
        
        // Navigation driven by a surface's view actions (ChannelSync): a selection moves over
        // Controles, by control or by group, and the view scrolls or hands over to the next tab.
        // The calls come from the engine's thread, so each runs on the view's dispatcher.
        private int selectedIndex = -1;
        
        /// <summary>
        /// Wraps any index into range. With 10 controls, -1 becomes ((-1 % 10) + 10) % 10 = 9, and
        /// 10 becomes 0. Clearing every item first leaves exactly one selected, and BringIntoView
        /// scrolls it into sight.
        /// </summary>
        private void Select(int index)
        {
            int count = this.controls.Count;
            this.selectedIndex = (((index % count) + count) % count);
            foreach (ControlItem item in this.controls)
            {
                item.IsSelected = false;
            }
            this.controls[this.selectedIndex].IsSelected = true;
            this.controls[this.selectedIndex].BringIntoView();
        }
        
        public void SelectPrevCanal()
        {
            // Dispatcher.Invoke blocks the caller until the step has run on the UI thread. From
            // the initial -1, the first call selects -2 wrapped, which is index 8 with 10
            // controls: the second-to-last control.
            this.Dispatcher.Invoke(new System.Action(() => this.Select(this.selectedIndex - 1)));
        }
        
        public void SelectNextItem()
        {
            // From the initial -1, the first call selects index 0.
            this.Dispatcher.Invoke(new System.Action(() => this.Select(this.selectedIndex + 1)));
        }
        
        /// <summary>
        /// Selects the first control of the group after the selected control's group.
        /// </summary>
        public void SelectNextPage()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                GroupBox[] pages = new GroupBox[] { this.Group1, this.Group2, this.Group3, this.Group4 };
                // With nothing selected, the page is null, IndexOf gives -1, and the next page is
                // Group1. From Group4, (3 + 1) % 4 wraps to Group1 as well.
                GroupBox page = (this.selectedIndex < 0) ? null : this.controls[this.selectedIndex].FindAncestor<GroupBox>();
                GroupBox next = pages[(System.Array.IndexOf(pages, page) + 1) % pages.Length];
                // FindIndex returns -1 when no control sits in that group, and Select wraps -1 to
                // the last control.
                this.Select(this.controls.FindIndex(c => c.FindAncestor<GroupBox>() == next));
            }));
        }
        
        public void SelectNextTab()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // If no TabControl sits above this view, the call does nothing. Otherwise the
                // selection wraps from the last tab back to the first.
                TabControl tabs = this.FindAncestor<TabControl>();
                if (tabs != null)
                {
                    tabs.SelectedIndex = ((tabs.SelectedIndex + 1) % tabs.Items.Count);
                }
            }));
        }
        
        public void ScrollUp()
        {
            // Moves the Scroller by one line and leaves the selection unchanged.
            this.Dispatcher.Invoke(new System.Action(() => this.Scroller.LineUp()));
        }
        
        public void ScrollDown()
        {
            this.Dispatcher.Invoke(new System.Action(() => this.Scroller.LineDown()));
        }
    }
}

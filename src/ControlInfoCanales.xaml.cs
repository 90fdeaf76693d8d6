/*
 * Builds a user control of six channel slots, each bound at construction to a profile action named
 * toggleInputInfo1 to toggleInputInfo6 with no control attached. Once loaded, it subscribes to
 * TextTables.ConfigurationChanged and refreshes the status label, then refreshes it again on every
 * configuration change until Unloaded removes the handler. In design mode construction stops after
 * InitializeComponent, which leaves the lists null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Core;
using EvbeRo;
using Core.Modelo;

namespace Holders
{
    public partial class ControlInfoCanales : UserControl
    {
        private List<ControlItem> _controles;
        private ControlItem[] _slots;

        public ControlInfoCanales()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _controles = new List<ControlItem>();
            _slots = new ControlItem[] { this.channelSlot1, this.channelSlot2, this.channelSlot3,
                                         this.channelSlot4, this.channelSlot5, this.channelSlot6 };
            _controles.AddRange(_slots);

            ControllerProfileBase profile = AppConfig.Profile;

            for (int i = 0; i < _slots.Length; i++)
            {
                // Names are 1-based, so _slots[0] gets toggleInputInfo1 and _slots[5] gets
                // toggleInputInfo6.
                string nombre = "toggleInputInfo" + (i + 1);
                _slots[i].Mapeado = new Mapeado(profile.Actions[nombre], (Core.Modelo.Control)null);
            }

            this.Loaded += new RoutedEventHandler(ControlInfoCanales_Loaded);
            // Unsubscribing with a new delegate over the same method still removes the earlier
            // one, because delegate equality compares target and method.
            this.Unloaded += delegate { TextTables.ConfigurationChanged -= new ConfigChangedHandler(OnConfigChanged); };
        }

        public List<ControlItem> Controles
        {
            get
            {
                return _controles;
            }
        }
        void ControlInfoCanales_Loaded(object sender, RoutedEventArgs e)
        {
            TextTables.ConfigurationChanged += new ConfigChangedHandler(OnConfigChanged);
            UpdateLabels();
        }

        private void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            UpdateLabels();
        }

        void UpdateLabels()
        {
            // CONTROL LABEL estado
           statusText.Text = VirtualControllerMap.Tables.Textos[0];
        }

        public void HandleSettingsChanged(ConfiguracionXR configuracion)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Controls;
using EvbeRo.ControladorVirtual;

namespace Holders
{
    /// <summary>
    /// The mapping editor's settings tab: the configuration's two custom channel layouts, each
    /// edited in a ChannelLayoutControl.
    /// </summary>
    public class SettingsView : UserControl
    {
        private readonly ChannelLayoutControl layout1 = new ChannelLayoutControl();
        private readonly ChannelLayoutControl layout2 = new ChannelLayoutControl();

        public event EventHandler Changed;

        public SettingsView()
        {
            layout1.IdCustomLayout = 1;
            layout2.IdCustomLayout = 2;
            layout1.CustomLayoutChanged += new EventHandler(OnLayoutChanged);
            layout2.CustomLayoutChanged += new EventHandler(OnLayoutChanged);
            var panel = new StackPanel();
            panel.Children.Add(layout1);
            panel.Children.Add(layout2);
            Content = panel;
        }

        public void ApplyState(ConfiguracionXR configuracion)
        {
            layout1.LoadLayout(configuracion, configuracion.CustomLayout1);
            layout2.LoadLayout(configuracion, configuracion.CustomLayout2);
        }

        /// <summary>
        /// Writes the edited layouts back into the configuration, as the editor does with its
        /// mappings before saving.
        /// </summary>
        public void RemoveMappings(ConfiguracionXR configuracion)
        {
            configuracion.CustomLayout1 = new List<CanalesEnum>(layout1.Canales);
            configuracion.CustomLayout2 = new List<CanalesEnum>(layout2.Canales);
        }

        public void ResetActiveState()
        {
            layout1.ClearSelection();
            layout2.ClearSelection();
        }

        private void OnLayoutChanged(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }
    }
}

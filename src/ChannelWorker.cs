using Core.Modelo;
using EvbeRo.ControladorVirtual;

namespace Holders
{
    /// <summary>
    /// The worker of one mixer bus, for the surface control its bus action is mapped to. While
    /// switched on (Toggle) it follows the bus meter that ControlSender reports and lights the
    /// control whenever the bus carries signal.
    /// </summary>
    internal class ChannelWorker
    {
        private readonly ControlSender session;
        private readonly CapasCanalesEnum bus;
        private readonly ControlHandler source;
        private readonly ControlMIDI control;
        private bool active;
        private bool lit;

        public ChannelWorker(ControlSender session, int bus, ValueControlBase source, Control control)
        {
            this.session = session;
            this.bus = (CapasCanalesEnum)bus;
            this.source = source as ControlHandler;
            this.control = control as ControlMIDI;
            session.ValuesChanged += OnValuesChanged;
        }

        public void Toggle()
        {
            active = !active;
            Light(false);
        }

        public void Shutdown()
        {
            session.ValuesChanged -= OnValuesChanged;
            active = false;
            Light(false);
        }

        private void OnValuesChanged(object sender, ChannelSettingsEventArgs e)
        {
            float level;
            if (active && e.Settings.LayerChannelVolumes.TryGetValue(bus, out level))
            {
                Light(level > 0);
            }
        }

        private void Light(bool on)
        {
            if (source != null && control != null && on != lit)
            {
                lit = on;
                source.ApplyControl(control, on);
            }
        }
    }
}

using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// A controller that sends program changes (EMapeado.MProgramaMIDI): each program change is
    /// raised as a controller-type control of its channel, with no number, whose value is the
    /// program number.
    /// </summary>
    public class ProgramSource : ControlHandler
    {
        public ProgramSource(ControladorMIDI controller) : base(controller)
        {
        }

        protected override void OnMessageReceived(object sender, MidiEventArgs e)
        {
            if (e.Kind == MidiMessageKind.ProgramChange)
            {
                if (IsRunning)
                {
                    RaiseValue(TiposMensajesMIDIEnum.ControlChange, e.Channel, null, e.Data);
                }
                return;
            }
            base.OnMessageReceived(sender, e);
        }
    }
}

using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// A controller whose faders send pitch bend (EMapeado.MPitchBendMIDI): the 14-bit value is
    /// reduced to the 7-bit range (0 to 127) of the other controls.
    /// </summary>
    public class PitchBendSource : ControlHandler
    {
        public PitchBendSource(ControladorMIDI controller) : base(controller)
        {
        }

        protected override void OnPitchBend(MidiMessage message)
        {
            RaiseValue(TiposMensajesMIDIEnum.PitchBend, message.Channel, null, message.Value >> 7);
        }
    }
}

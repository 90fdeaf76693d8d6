using System;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// A MIDI source that also takes values back: lights and values for its controls go out on its
    /// output port as the same kind of message the control sends. On start it runs its transfer
    /// (a setup upload in subclasses) and it hands the system-exclusive messages it receives to
    /// OnDataReceived.
    /// </summary>
    public class ControlMidiSource : ControlHandler
    {
        public ControlMidiSource(ControladorMIDI controller) : base(controller)
        {
        }

        public override bool StartServices()
        {
            bool ret = base.StartServices();
            input.SysExReceived += OnSysExReceived;
            RunTransfer();
            return ret;
        }

        public override void StopServices()
        {
            if (input != null)
            {
                input.SysExReceived -= OnSysExReceived;
            }
            base.StopServices();
        }

        private void OnSysExReceived(object sender, ReceivedMessageArgs e)
        {
            OnDataReceived(e);
        }

        protected virtual void RunTransfer()
        {
        }

        protected virtual void OnDataReceived(ReceivedMessageArgs args)
        {
        }

        public override void ApplyControl(ControlMIDI control, bool state, bool store = true)
        {
            base.ApplyControl(control, state, store);
            // Only controls of the active bank are shown.
            if (control.Shift != Slot)
            {
                return;
            }
            if (state)
            {
                OnControlTouched(control);
            }
            else
            {
                SendControlValue(control, control.ValorMin ?? 0);
            }
        }

        public override void SetValue(ControlMIDI control, float value)
        {
            OnControlValueChanged(control, value);
        }

        public virtual void OnControlTouched(ControlMIDI control)
        {
            SendControlValue(control, control.ValorMax ?? 127);
        }

        /// <summary>
        /// The value (0 to 1) is scaled into the control's range, 0 to 127 by default.
        /// </summary>
        public virtual void OnControlValueChanged(ControlMIDI control, Single value)
        {
            int min = control.ValorMin ?? 0;
            int max = control.ValorMax ?? 127;
            SendControlValue(control, (int)Math.Round(min + value * (max - min)));
        }

        /// <summary>
        /// Sends a value to the control as the message it sends itself: a controller change, a note
        /// (whose velocity lights it) or a pitch bend.
        /// </summary>
        public void SendControlValue(ControlMIDI control, int value)
        {
            if (DataSender == null)
            {
                return;
            }
            MidiChannel channel = (MidiChannel)control.Canal;
            switch (control.TipoMensajeMIDI)
            {
                case TiposMensajesMIDIEnum.ControlChange:
                    DataSender.SendControl(channel, (ControllerNumber)control.Direccion.GetValueOrDefault(), value);
                    break;
                case TiposMensajesMIDIEnum.NoteOnOff:
                    DataSender.SendNoteOn(channel, (MidiNote)control.Direccion.GetValueOrDefault(), value);
                    break;
                case TiposMensajesMIDIEnum.PitchBend:
                    DataSender.SendPitchBend(channel, value);
                    break;
            }
        }
    }
}

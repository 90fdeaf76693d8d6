using System;
using System.Collections.Generic;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// The input source of one MIDI controller: it listens on the controller's input port and
    /// raises each note, controller and pitch-bend message as a ControlMIDI of that controller
    /// (IdDispositivo = Name) with its value. The output port, when the controller names one, is
    /// DataSender.
    /// </summary>
    public class ControlHandler : ValueControlBase
    {
        private readonly ControladorMIDI settings;
        protected MidiInputPort input;
        private int? slot;

        public ControlHandler(ControladorMIDI controller)
        {
            settings = controller;
            caption = controller.NombreDispositivo;
            // Light states are kept per bank; the MIDI channel range gives the banks.
            ControlStates = new Dictionary<int, Dictionary<string, ControlState>>();
            for (int bank = 0; bank < 16; bank++)
            {
                ControlStates[bank] = new Dictionary<string, ControlState>();
            }
        }

        /// <summary>
        /// The input port name (the Caption, the key of SourcesByName), written into every control
        /// it raises.
        /// </summary>
        public string Name
        {
            get { return Caption; }
        }

        public ControladorMIDI Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The open output port, or null when stopped or when the controller has none.
        /// </summary>
        public MidiOutputPort DataSender { get; private set; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Last light state of each control, by bank and device key.
        /// </summary>
        public Dictionary<int, Dictionary<string, ControlState>> ControlStates { get; private set; }

        /// <summary>
        /// The active bank (the visible page), null when none. Changing it shows the lights stored
        /// for the new bank.
        /// </summary>
        public int? Slot
        {
            get { return slot; }
            set
            {
                if (slot == value)
                {
                    return;
                }
                slot = value;
                Dictionary<string, ControlState> states;
                if (ControlStates.TryGetValue(value ?? 0, out states))
                {
                    foreach (ControlState state in new List<ControlState>(states.Values))
                    {
                        ApplyControl(state.Control, state.State, false);
                    }
                }
            }
        }

        public override bool TryValidate()
        {
            return StartServices();
        }

        public override void Refresh()
        {
            StopServices();
        }

        public virtual bool StartServices()
        {
            input = MidiInputPort.Get(settings.NombreDispositivo);
            input.MessageReceived += OnMessageReceived;
            input.Open();
            if (!string.IsNullOrEmpty(settings.NombreDispositivoSalida))
            {
                MidiOutputPort output = MidiOutputPort.Get(settings.NombreDispositivoSalida);
                output.Open();
                DataSender = output;
            }
            IsRunning = true;
            return true;
        }

        public virtual void StopServices()
        {
            IsRunning = false;
            if (input != null)
            {
                input.MessageReceived -= OnMessageReceived;
                input.Close();
            }
            if (DataSender != null)
            {
                DataSender.Close();
                DataSender = null;
            }
        }

        /// <summary>
        /// Pitch bend goes through OnPitchBend, notes and controllers through ProcessEvent (a
        /// note-off as value 0); other messages are not mapped here.
        /// </summary>
        protected virtual void OnMessageReceived(object sender, MidiEventArgs e)
        {
            if (!IsRunning)
            {
                return;
            }
            switch (e.Kind)
            {
                case MidiMessageKind.PitchBend:
                    OnPitchBend(e.Message);
                    break;
                case MidiMessageKind.NoteOn:
                case MidiMessageKind.ControlChange:
                    ProcessEvent(e, e.Value);
                    break;
                case MidiMessageKind.NoteOff:
                    ProcessEvent(e, 0);
                    break;
            }
        }

        protected virtual void ProcessEvent(MidiEventArgs args, int value)
        {
            RaiseValue(args.Kind == MidiMessageKind.ControlChange ? TiposMensajesMIDIEnum.ControlChange : TiposMensajesMIDIEnum.NoteOnOff, args.Channel, args.Data, value);
        }

        protected virtual void OnPitchBend(MidiMessage message)
        {
            RaiseValue(TiposMensajesMIDIEnum.PitchBend, message.Channel, null, message.Value);
        }

        protected void RaiseValue(TiposMensajesMIDIEnum type, MidiChannel channel, int? data, int value)
        {
            ControlMIDI control = new ControlMIDI();
            control.IdDispositivo = Name;
            control.TipoMensajeMIDI = type;
            control.Canal = (int)channel;
            control.Direccion = data;
            OnValueChanged(this, new ValueChangedEventArgs(control, value));
        }

        /// <summary>
        /// Records the light state of a control under its bank (its Shift). A plain input source
        /// has no light to set.
        /// </summary>
        public virtual void ApplyControl(ControlMIDI control, bool state, bool store = true)
        {
            Dictionary<string, ControlState> states;
            if (store && ControlStates.TryGetValue(control.Shift ?? 0, out states))
            {
                states[control.GetDeviceKey()] = new ControlState(control, state);
            }
        }

        public virtual void ResetControl(ControlMIDI control)
        {
        }

        /// <summary>
        /// A value from the mixer for a control; a plain input source has nothing to move.
        /// </summary>
        public virtual void SetValue(ControlMIDI control, float value)
        {
        }
    }
}

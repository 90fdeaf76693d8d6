// Stand-in for the MIDI library: MIDI ports are devices, which can't be had here. These are plain
// in-memory ports, one per device name: an output port keeps what is sent to it (Sent), and an
// input port raises what its device sends (Receive, which a test calls to inject a message).
using System;
using System.Collections.Generic;

namespace Holders
{
    /// <summary>A MIDI channel, 0 to 15 (cast from int). Surfaces also use it as the strip number.</summary>
    public enum MidiChannel
    {
    }

    /// <summary>A note number, 0 to 127 (cast from int).</summary>
    public enum MidiNote
    {
    }

    /// <summary>A controller number, 0 to 127 (cast from int).</summary>
    public enum ControllerNumber
    {
    }

    public enum MidiMessageKind
    {
        NoteOff,
        NoteOn,
        ControlChange,
        ProgramChange,
        ChannelPressure,
        PitchBend,
        SysEx
    }

    /// <summary>
    /// One MIDI message: a channel message (Data is the note, controller or program number; Value the
    /// velocity, controller value, pressure or 14-bit pitch bend) or a system-exclusive one (Bytes).
    /// </summary>
    public class MidiMessage
    {
        public MidiMessage(MidiMessageKind kind, MidiChannel channel, int data, int value)
        {
            Kind = kind;
            Channel = channel;
            Data = data;
            Value = value;
        }

        public MidiMessage(byte[] sysEx)
        {
            Kind = MidiMessageKind.SysEx;
            Bytes = sysEx;
        }

        public MidiMessageKind Kind { get; private set; }
        public MidiChannel Channel { get; private set; }
        public int Data { get; private set; }
        public int Value { get; private set; }
        public byte[] Bytes { get; private set; }
    }

    /// <summary>A channel message received on an input port.</summary>
    public class MidiEventArgs : EventArgs
    {
        public MidiEventArgs(MidiMessage message)
        {
            Message = message;
        }

        public MidiMessage Message { get; private set; }
        public MidiMessageKind Kind { get { return Message.Kind; } }
        public MidiChannel Channel { get { return Message.Channel; } }
        public int Data { get { return Message.Data; } }
        public int Value { get { return Message.Value; } }
    }

    /// <summary>A system-exclusive message received on an input port.</summary>
    public class ReceivedMessageArgs : EventArgs
    {
        public ReceivedMessageArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>The input side of a MIDI device, found by its name.</summary>
    public sealed class MidiInputPort
    {
        private static readonly Dictionary<string, MidiInputPort> ports = new Dictionary<string, MidiInputPort>();

        private MidiInputPort(string name)
        {
            Name = name;
        }

        /// <summary>The port of the device with this name (the same object on every call).</summary>
        public static MidiInputPort Get(string name)
        {
            lock (ports)
            {
                MidiInputPort port;
                if (!ports.TryGetValue(name, out port))
                    ports[name] = port = new MidiInputPort(name);
                return port;
            }
        }

        /// <summary>The names of the ports held, one per device.</summary>
        public static IList<string> Names
        {
            get { lock (ports) return new List<string>(ports.Keys); }
        }

        public string Name { get; private set; }
        public bool IsOpen { get; private set; }

        public event EventHandler<MidiEventArgs> MessageReceived;
        public event EventHandler<ReceivedMessageArgs> SysExReceived;

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>What the device sends: raised to the listeners while the port is open, else lost.</summary>
        public void Receive(MidiMessage message)
        {
            if (!IsOpen)
                return;
            if (message.Kind == MidiMessageKind.SysEx)
            {
                EventHandler<ReceivedMessageArgs> sysEx = SysExReceived;
                if (sysEx != null)
                    sysEx(this, new ReceivedMessageArgs(message.Bytes));
            }
            else
            {
                EventHandler<MidiEventArgs> received = MessageReceived;
                if (received != null)
                    received(this, new MidiEventArgs(message));
            }
        }
    }

    /// <summary>The output side of a MIDI device, found by its name. Sent holds what went out.</summary>
    public sealed class MidiOutputPort
    {
        private static readonly Dictionary<string, MidiOutputPort> ports = new Dictionary<string, MidiOutputPort>();
        private readonly List<MidiMessage> sent = new List<MidiMessage>();

        private MidiOutputPort(string name)
        {
            Name = name;
        }

        /// <summary>The port of the device with this name (the same object on every call).</summary>
        public static MidiOutputPort Get(string name)
        {
            lock (ports)
            {
                MidiOutputPort port;
                if (!ports.TryGetValue(name, out port))
                    ports[name] = port = new MidiOutputPort(name);
                return port;
            }
        }

        /// <summary>The names of the ports held, one per device.</summary>
        public static IList<string> Names
        {
            get { lock (ports) return new List<string>(ports.Keys); }
        }

        public string Name { get; private set; }
        public bool IsOpen { get; private set; }

        /// <summary>A copy of the messages sent so far, oldest first.</summary>
        public IList<MidiMessage> Sent
        {
            get { lock (sent) return sent.ToArray(); }
        }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>Sends a system-exclusive message.</summary>
        public void Send(byte[] sysEx)
        {
            Put(new MidiMessage((byte[])sysEx.Clone()));
        }

        public void SendControl(MidiChannel channel, ControllerNumber control, int value)
        {
            Put(new MidiMessage(MidiMessageKind.ControlChange, channel, (int)control, value));
        }

        public void SendPressure(MidiChannel channel, int value)
        {
            Put(new MidiMessage(MidiMessageKind.ChannelPressure, channel, 0, value));
        }

        /// <summary>A note-on: on a surface it sets the LED of that button.</summary>
        public void SendNoteOn(MidiChannel channel, MidiNote note, int velocity)
        {
            Put(new MidiMessage(MidiMessageKind.NoteOn, channel, (int)note, velocity));
        }

        /// <summary>A pitch bend (0 to 16383): on a surface it moves the motor fader of that channel.</summary>
        public void SendPitchBend(MidiChannel channel, int value)
        {
            Put(new MidiMessage(MidiMessageKind.PitchBend, channel, 0, value));
        }

        private void Put(MidiMessage message)
        {
            if (!IsOpen)
                throw new InvalidOperationException("MIDI output port " + Name + " is not open.");
            lock (sent) sent.Add(message);
        }
    }
}

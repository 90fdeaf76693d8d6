namespace Holders
{
    /// <summary>
    /// Contract for binding MIDI controls to MIDI channels (MidiChannel) and tracking which of those
    /// channels are currently on.
    /// </summary>
    public interface IMidiBindings
    {
        string Name { get; }

        System.Collections.Generic.Dictionary<MidiChannel, bool> KeyStates { get; }

        Core.Modelo.ControlMIDI GetControl(MidiChannel channel);

        void Register(Core.Modelo.ControlMIDI control);

        bool TryMap(Core.Modelo.ControlMIDI control, int value);
    }
    /// <summary>
    /// Explicit int values keep stored or compared states stable if members are reordered.
    /// </summary>
    internal enum PlaybackState : int
    {
        Idle = 0,
        Starting = 1,
        Running = 2,
        Stopping = 3,
        Stopped = 4,
    }
    /// <summary>
    /// Slot positions map directly to zero-based integers 0 through 9.
    /// </summary>
    internal enum SlotIndex : int
    {
        Slot0 = 0,
        Slot1 = 1,
        Slot2 = 2,
        Slot3 = 3,
        Slot4 = 4,
        Slot5 = 5,
        Slot6 = 6,
        Slot7 = 7,
        Slot8 = 8,
        Slot9 = 9,
    }
}

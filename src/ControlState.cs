namespace Holders
{
    /// <summary>
    /// The last on/off state applied to a control's light, kept per bank by ControlHandler so the
    /// lights of a bank can be shown again when it becomes the active one.
    /// </summary>
    public class ControlState
    {
        public ControlState(Core.Modelo.ControlMIDI control, bool state)
        {
            Control = control;
            State = state;
        }

        public Core.Modelo.ControlMIDI Control { get; private set; }

        public bool State { get; private set; }
    }
}

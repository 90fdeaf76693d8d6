namespace Holders
{
    /// <summary>
    /// A source of the stage whose lights follow a mode and change after a delay. After a layer
    /// or bank change ChannelSync.ApplyAction waits for the longest delay of the enabled ones
    /// with mode 0 before it reloads the surfaces' values.
    /// </summary>
    internal interface LightAssignment
    {
        LightSettings Config { get; }

        LightTiming Timing { get; }
    }

    internal class LightSettings
    {
        public int Mode;
        public bool Enabled;
    }

    internal class LightTiming
    {
        public int? Delay;
    }
}

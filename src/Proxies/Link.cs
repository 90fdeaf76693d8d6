// Call proxies of the mixer link (src/ControlSender.cs): each wraps the one call its callers show.
using System;

namespace Holders
{
    /// <summary>Merges the two values of a stereo pair into one level.</summary>
    internal static class SingletonHolder10
    {
        public static float ReadMidiNRPN(float left, float right) { return Math.Max(left, right); }
    }
}

// Stand-in for the mixer's own editor program (DigitalMixer), a host program that the channel
// listeners drive and that can't be had here: the editor program is not on this machine, so
// connecting to it fails and the listeners send nothing.
using System;
using System.Diagnostics;

namespace Holders
{
    public class DigitalMixer
    {
        /// <summary>The editor for this mixer model (any enum; its number is kept as MixerType).</summary>
        public DigitalMixer(Enum model)
        {
            MixerType = Convert.ToInt32(model);
        }

        /// <summary>The number of the mixer model the editor is for.</summary>
        public int MixerType { get; private set; }

        /// <summary>The file version of the editor program (here: of this stand-in's file).</summary>
        public FileVersionInfo VersionInfo
        {
            get { return FileVersionInfo.GetVersionInfo(typeof(DigitalMixer).Assembly.Location); }
        }

        public bool Connect()
        {
            return false;
        }

        /// <summary>
        /// Where the editor's window stands, which the listeners scale their sends by; with no
        /// editor there is no window, so it answers false.
        /// </summary>
        public bool TryGetCoordinates(out int? x, out int? y)
        {
            x = null;
            y = null;
            return false;
        }

        /// <summary>Sends one pair of values to the editor; with no editor, nothing goes out.</summary>
        public void Send(int first, int second)
        {
            throw new InvalidOperationException("The mixer editor is not connected.");
        }
    }
}

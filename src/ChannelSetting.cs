/*
 * Pairs one ControladorVirtual channel with an optional layer for that channel.
 */
using ControladorVirtual = EvbeRo.ControladorVirtual;

namespace Holders
{
    internal class ChannelSetting
    {
        public ControladorVirtual.CapasCanalesEnum? ChannelLayer;
        public ControladorVirtual.CanalesEnum Channel;
    }
}

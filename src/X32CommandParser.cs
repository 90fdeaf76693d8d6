/*
 * Turns a text message into a channel, a channel layer and an effect layer. It drops a
 * fixed-length prefix, splits the rest on one separator character and matches the first part
 * against a set of command strings. Most commands read a numeric part that picks the channel or
 * the layer, then skip the parts they used. The inherited ParseChannelLayer and ParseEffectLayer
 * read what is left, in that order. Any output the code does not set stays null.
 */
using EvbeRo.ControladorVirtual;
using System.Linq;

namespace Holders
{
    /// <summary>
    /// Passes its constructor arguments straight to VirtualControllerBase and adds only the
    /// command-specific ParseMessage override.
    /// </summary>
    internal class X32CommandParser : VirtualControllerBase
    {
        internal X32CommandParser(ChannelRules rules, MixerDevice mixer, ChannelListener listener) : base(rules, mixer, listener) { }

        protected override void ParseMessage(string message, out CanalesEnum? channel, out CapasCanalesEnum? channelLayer, out CapasEfectosEnum? effectLayer)
        {
            // All three outputs start as null, so every early return or unmatched command reports
            // nothing recognized.
            channel = null;
            channelLayer = null;
            effectLayer = null;

            // Substring drops the prefix before splitting, so the part indexes below count from
            // the first element after it.
            string trimmed = message.Substring(KeyFactory.Get(20392));
            // The separator array is built from a numeric character code rather than a literal.
            char[] separators = new char[KeyFactory.Get(20396)];
            separators[KeyFactory.Get(20400)] = (char)KeyFactory.Get(20404);
            string[] parts = trimmed.Split(separators);

            // If either checked part equals one of two reserved strings, the method returns with
            // every output still null.
            if (parts.Length >= KeyFactory.Get(20408))
            {
                if (string.Equals(parts[KeyFactory.Get(20412)], Messages.Get(109941)) || string.Equals(parts[KeyFactory.Get(20416)], Messages.Get(109956)))
                {
                    return;
                }
            }

            // The command is read before any length check, and each branch below tests
            // parts.Length before using an index.
            string command = parts[KeyFactory.Get(20420)];

            if (string.Equals(command, Messages.Get(109963)))
            {
                if (parts.Length >= KeyFactory.Get(20460))
                {
                    if (string.Equals(parts[KeyFactory.Get(20464)], Messages.Get(110028)))
                    {
                        // This subcommand sets a fixed channel and layer with no numeric index.
                        // Dropping its parts leaves only the remainder for ParseEffectLayer.
                        channel = (CanalesEnum)KeyFactory.Get(20468);
                        channelLayer = (CapasCanalesEnum)KeyFactory.Get(20472);
                        parts = parts.Skip(KeyFactory.Get(20476)).ToArray();
                    }
                    else if (string.Equals(parts[KeyFactory.Get(20480)], Messages.Get(31501)))
                    {
                        channel = (CanalesEnum)KeyFactory.Get(20484);
                        channelLayer = (CapasCanalesEnum)KeyFactory.Get(20488);
                        parts = parts.Skip(KeyFactory.Get(20492)).ToArray();
                    }
                }
            }
            else if (string.Equals(command, Messages.Get(109972)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20496) && int.TryParse(parts[KeyFactory.Get(20500)], out number))
                {
                    // A number n maps to base + n − offset. Casting to an enum does not check that
                    // the result is a defined member.
                    channel = (CanalesEnum)(KeyFactory.Get(20504) + number - KeyFactory.Get(20508));
                    parts = parts.Skip(KeyFactory.Get(20512)).ToArray();
                    // ParseChannelLayer takes parts by ref, so it may use up more parts before
                    // effect-layer parsing.
                    channelLayer = ParseChannelLayer(ref parts);
                }
            }
            else if (string.Equals(command, Messages.Get(109977)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20516) && int.TryParse(parts[KeyFactory.Get(20520)], out number))
                {
                    channel = (CanalesEnum)(KeyFactory.Get(20524) + number - KeyFactory.Get(20528));
                    parts = parts.Skip(KeyFactory.Get(20532)).ToArray();
                    channelLayer = ParseChannelLayer(ref parts);
                }
            }
            else if (string.Equals(command, Messages.Get(109988)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20536))
                {
                    // Unlike the other branches, a failed parse here still skips the parts and
                    // parses a layer. The channel stays null, so ParseEffectLayer is not called.
                    if (int.TryParse(parts[KeyFactory.Get(20540)], out number))
                    {
                        channel = (CanalesEnum)(KeyFactory.Get(20544) + number - KeyFactory.Get(20548));
                    }
                    parts = parts.Skip(KeyFactory.Get(20552)).ToArray();
                    channelLayer = ParseChannelLayer(ref parts);
                }
            }
            else if (string.Equals(command, Messages.Get(109999)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20556) && int.TryParse(parts[KeyFactory.Get(20560)], out number))
                {
                    channel = (CanalesEnum)KeyFactory.Get(20564);
                    // Here the parsed number picks the layer, not the channel, which is fixed.
                    channelLayer = (CapasCanalesEnum)(KeyFactory.Get(20568) + number - KeyFactory.Get(20572));
                    parts = parts.Skip(KeyFactory.Get(20576)).ToArray();
                }
            }
            else if (string.Equals(command, Messages.Get(110006)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20580) && int.TryParse(parts[KeyFactory.Get(20584)], out number))
                {
                    channel = (CanalesEnum)(KeyFactory.Get(20588) + number - KeyFactory.Get(20592));
                    // Here the number picks the channel and the layer is fixed.
                    channelLayer = (CapasCanalesEnum)KeyFactory.Get(20596);
                    parts = parts.Skip(KeyFactory.Get(20600)).ToArray();
                }
            }
            else if (string.Equals(command, Messages.Get(110013)))
            {
                int number = 0;
                if (parts.Length >= KeyFactory.Get(20604) && int.TryParse(parts[KeyFactory.Get(20608)], out number))
                {
                    // No offset is subtracted, so the number is added directly to the base value.
                    channel = (CanalesEnum)(KeyFactory.Get(20612) + number);
                    parts = parts.Skip(KeyFactory.Get(20616)).ToArray();
                }
            }

            // The effect layer is read only when a channel was resolved. It uses whatever parts
            // are left after the branch's Skip.
            if (channel.HasValue)
            {
                effectLayer = ParseEffectLayer(parts);
            }
        }
    }
}

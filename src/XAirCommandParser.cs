/*
 * Turns a text message into a channel, a channel layer and an effect layer. It strips a
 * fixed-length prefix, splits the rest on one delimiter character and matches the first token
 * against a set of known heads. Each head either sets a fixed channel or computes one from a
 * numeric token, then drops the tokens it used. ParseChannelLayer and ParseEffectLayer read from
 * the trimmed array, so each branch trims before calling them. All outputs start null, and an
 * unmatched head or an unparsable number leaves the channel null and returns before any effect
 * layer is read.
 */
using System;
using System.Linq;
using ControladorVirtual = EvbeRo.ControladorVirtual;

namespace Holders
{
    internal class XAirCommandParser : VirtualControllerBase
    {
        internal XAirCommandParser(ChannelRules rules,
            MixerDevice device, ChannelListener listener)
            : base(rules, device, listener) { }

        /// <summary>
        /// Fills the three nullable outputs; a null channel tells the caller the message was not
        /// recognised.
        /// </summary>
        protected override void ParseMessage(string message,
            out ControladorVirtual.CanalesEnum? channel,
            out ControladorVirtual.CapasCanalesEnum? layer, out ControladorVirtual.CapasEfectosEnum? effectLayer)
        {
            int channelNumber, outputNumber, layerNumber, layerIndex, offsetNumber;
            channel = null;
            layer = null;
            effectLayer = null;
            // Substring throws when the message is shorter than the prefix length, so callers must
            // pass at least that many characters.
            string body = message.Substring(KeyFactory.Get(20620));
            char[] Delimiter = new char[KeyFactory.Get(20624)];
            Delimiter[KeyFactory.Get(20628)] = (char)KeyFactory.Get(20632);
            string[] parts = body.Split(Delimiter);
            // Messages whose tokens match either of these two strings are ignored, and every
            // output stays null.
            if (parts.Length >= KeyFactory.Get(20636))
            {
                if (parts[KeyFactory.Get(20640)] == Messages.Get(109941) || parts[KeyFactory.Get(20644)] == Messages.Get(109956))
                {
                    return;
                }
            }
            string head = parts[KeyFactory.Get(20648)];
            if (head == Messages.Get(110033))
            {
                // This head maps to one fixed channel and layer with no numeric token, so only the
                // head tokens are skipped.
                channel = (ControladorVirtual.CanalesEnum)KeyFactory.Get(20652);
                layer = (ControladorVirtual.CapasCanalesEnum)KeyFactory.Get(20656);
                parts = parts.Skip(KeyFactory.Get(20660)).ToArray();
            }
            else if (head == Messages.Get(109972))
            {
                // The length check guards the index read; if TryParse fails, channel stays null
                // and the method returns early below.
                if (parts.Length >= KeyFactory.Get(20664) && int.TryParse(parts[KeyFactory.Get(20668)], out channelNumber))
                {
                    // The number is shifted onto the enum range, so consecutive numbers give
                    // consecutive channel members.
                    channel = (ControladorVirtual.CanalesEnum)(KeyFactory.Get(20672) + channelNumber - KeyFactory.Get(20676));
                    parts = parts.Skip(KeyFactory.Get(20680)).ToArray();
                    // Passed by ref so the helper can consume further tokens before the effect
                    // layer is read.
                    layer = ParseChannelLayer(ref parts);
                }
            }
            else if (head == Messages.Get(110038))
            {
                if (parts.Length >= KeyFactory.Get(20684))
                {
                    // One named token selects a fixed channel; any other token must be numeric.
                    if (parts[KeyFactory.Get(20688)] == Messages.Get(110058))
                    {
                        channel = (ControladorVirtual.CanalesEnum)KeyFactory.Get(20692);
                    }
                    else if (int.TryParse(parts[KeyFactory.Get(20696)], out outputNumber))
                    {
                        channel = (ControladorVirtual.CanalesEnum)(KeyFactory.Get(20700) + outputNumber - KeyFactory.Get(20704));
                    }
                    // Tokens are skipped and a layer parsed even when neither case set a channel,
                    // but the null channel still ends the method below.
                    parts = parts.Skip(KeyFactory.Get(20708)).ToArray();
                    layer = ParseChannelLayer(ref parts);
                }
            }
            else if (head == Messages.Get(109999))
            {
                if (parts.Length >= KeyFactory.Get(20712) && int.TryParse(parts[KeyFactory.Get(20716)], out layerNumber))
                {
                    channel = (ControladorVirtual.CanalesEnum)KeyFactory.Get(20720);
                    // Here the number selects the layer instead, under a fixed channel.
                    layer = (ControladorVirtual.CapasCanalesEnum)(KeyFactory.Get(20724) + layerNumber - KeyFactory.Get(20728));
                    parts = parts.Skip(KeyFactory.Get(20732)).ToArray();
                }
            }
            else if (head == Messages.Get(110045))
            {
                if (parts.Length >= KeyFactory.Get(20736) && int.TryParse(parts[KeyFactory.Get(20740)], out layerIndex))
                {
                    channel = (ControladorVirtual.CanalesEnum)KeyFactory.Get(20744);
                    layer = (ControladorVirtual.CapasCanalesEnum)(KeyFactory.Get(20748) + layerIndex - KeyFactory.Get(20752));
                    parts = parts.Skip(KeyFactory.Get(20756)).ToArray();
                }
            }
            else if (head == Messages.Get(110013))
            {
                if (parts.Length >= KeyFactory.Get(20760))
                {
                    if (int.TryParse(parts[KeyFactory.Get(20764)], out offsetNumber))
                    {
                        // The offset is shifted by the mixer's NumeroCanalesPrevio. A result at or
                        // below the threshold falls back to the raw offset.
                        int NuevoValor = offsetNumber + Mixer.NumeroCanalesPrevio - KeyFactory.Get(20768);
                        if (NuevoValor <= KeyFactory.Get(20772))
                        {
                            NuevoValor = offsetNumber;
                        }
                        // The adjusted offset is mapped onto the channel enum the same way as the
                        // numbered branches.
                        channel = (ControladorVirtual.CanalesEnum)(KeyFactory.Get(20776) + NuevoValor - KeyFactory.Get(20780));
                        parts = parts.Skip(KeyFactory.Get(20784)).ToArray();
                    }
                }
            }
            if (!channel.HasValue)
            {
                return;
            }
            // Only the tokens left after the branch's skip reach the effect layer parser.
            effectLayer = ParseEffectLayer(parts);
        }
    }
}

/*
 * Routes incoming LayerEntry changes to mapped MIDI controls and tracks the current effect layer,
 * device index and channel selection. ProcessControlChange looks for a mapping by the entry's
 * label, first in mappedControls, then in per-channel lists, then in fallbackControls and
 * globalControls, and passes what it finds to DispatchMessage. DispatchMessage sends the value to
 * the source device that owns the control. Name and colour entries are also stored locally and
 * pushed on when an effect is selected. The layer and channel helpers share effectLayer,
 * deviceIndex, channel and activeChannelLayer, and SetCurrentChannel refreshes filters, offsets,
 * bindings and the listener after each change.
 */
using System;
using System.Collections.Generic;

namespace Holders
{
    internal partial class ChannelSync
    {
        /// <summary>
        /// Returns the result of the first dispatch through mappedControls, or true if there was
        /// none. It returns false when the entry was fanned out to per-channel mappings. An
        /// exception ends the method with whatever result had been set so far.
        /// </summary>
        private bool ProcessControlChange(LayerEntry entry)
        {
            List<int> indices;
            bool result = true;
            try
            {
                Core.Modelo.Mapeado mapping = null;
                mappedControls.TryGetValue(entry.Label, out mapping);
                // Marks that the mappedControls lookup already dispatched, so the fallback lookups
                // below do not send the same entry a second time.
                bool handled = false;
                if (mapping != null)
                {
                    result = DispatchMessage(entry, mapping);
                    handled = true;
                }
                // In the FadersToKnobs layer, the per-channel path is tried even when a direct
                // mapping was found, so one entry can be dispatched both directly and per channel.
                if (mapping == null || effectLayer == EvbeRo.ControladorVirtual.CapasEfectosEnum.FadersToKnobs)
                {
                    if (controlIndexLists.TryGetValue(entry.Label, out indices))
                    {
                        // Since && binds tighter than ||, this holds for Gain or the default
                        // parameter in FadersToKnobs, and for Fader or Mute when the effect layer
                        // is the default value.
                        if (effectLayer == EvbeRo.ControladorVirtual.CapasEfectosEnum.FadersToKnobs && entry.Parameter == ChannelParameterKind.Gain || (effectLayer == default(EvbeRo.ControladorVirtual.CapasEfectosEnum) && (entry.Parameter == ChannelParameterKind.Fader || entry.Parameter == ChannelParameterKind.Mute) || effectLayer == EvbeRo.ControladorVirtual.CapasEfectosEnum.FadersToKnobs && entry.Parameter == default(ChannelParameterKind)))
                        {
                            foreach (int index in indices)
                            {
                                Core.Modelo.Mapeado channelMapping;
                                // Per-channel keys are the label followed by the one-based index,
                                // so index 0 uses key label + 1; a missing key leaves
                                // channelMapping null, and DispatchMessage then does nothing.
                                channelControls.TryGetValue(entry.Label + (index + 1), out channelMapping);
                                DispatchMessage(entry, channelMapping);
                            }
                            // The early return skips the fallback lookups and the name and colour
                            // storage below.
                            return false;
                        }
                    }
                }
                // Fallback order is fallbackControls, then globalControls; the first lookup that
                // finds a mapping wins.
                if (mapping == null)
                {
                    fallbackControls.TryGetValue(entry.Label, out mapping);
                }
                if (mapping == null)
                {
                    globalControls.TryGetValue(entry.Label, out mapping);
                }
                if (mapping != null && !handled)
                {
                    DispatchMessage(entry, mapping);
                }
                if (entry.Parameter == ChannelParameterKind.Name)
                {
                    EvbeRo.ControladorVirtual.CanalesEnum? entryChannel;
                    // Canal1 values are stored per layer in channelValuesByLayer, while every
                    // other channel is stored in its own slot in channelSlots.
                    if ((entryChannel = entry.Channel) == (EvbeRo.ControladorVirtual.CanalesEnum.Canal1) & entryChannel != null)
                    {
                        channelValuesByLayer[entry.Layer].Label = (string)entry.RawValue;
                    }
                    else
                    {
                        channelSlots[entry.Channel.Value].Label = (string)entry.RawValue;
                    }
                    // Stored labels only reach the channels at once while an effect is selected;
                    // otherwise they are just kept.
                    if (IsEffectSelected())
                    {
                        SyncChannels(false);
                    }
                }
                else if (entry.Parameter == ChannelParameterKind.Color)
                {
                    EvbeRo.ControladorVirtual.CanalesEnum? entryChannel;
                    if ((entryChannel = entry.Channel) == (EvbeRo.ControladorVirtual.CanalesEnum.Canal1) & entryChannel != null)
                    {
                        channelValuesByLayer[entry.Layer].Code = Convert.ToByte(entry.RawValue);
                    }
                    else
                    {
                        channelSlots[entry.Channel.Value].Code = Convert.ToByte(entry.RawValue);
                    }
                    if (IsEffectSelected())
                    {
                        // The colour counterpart of SyncChannels, pushing the stored colour codes
                        // on to the keys.
                        RefreshKeyColours(false);
                    }
                }
            }
            catch (Exception)
            { 
                    
            }
            return result;
        }

        /// <summary>
        /// Only the Valor path through bindings.TryMap changes the result; every other path, a null
        /// mapping and a caught exception return true.
        /// </summary>
        private bool DispatchMessage(LayerEntry entry, Core.Modelo.Mapeado mapping)
        {
            bool result = true;
            try
            {
                if (mapping != null)
                {
                    // While enabled, a binding found under the action key and lying outside its
                    // window is switched back on before the value is sent.
                    if (enabled)
                    {
                        ChannelBinding binding = null;
                        if (channelStatesByName.TryGetValue(mapping.Accion.Key, out binding))
                        {
                            if (!binding.IsWithinWindow())
                            {
                                binding.Enabled = true;
                            }
                        }
                    }
                    Core.Modelo.ControlMIDI control = mapping.Control as Core.Modelo.ControlMIDI;
                    if (control != null)
                    {
                        ValueControlBase source;
                        // The control's device id picks its source. Because nothing below runs
                        // unless the source is a ControlHandler, the Sheet and IMidiBindings
                        // branches apply only to a source that is also a handler.
                        if (configuration.SourcesByName.TryGetValue(control.IdDispositivo, out source))
                        {
                            ControlHandler handler = source as ControlHandler;
                            Sheet sheet = source as Sheet;
                            IMidiBindings bindings = source as IMidiBindings;
                            if (handler != null)
                            {
                                Core.Modelo.Accion accion = mapping.Accion;
                                if (accion.TipoAccion == ActionKind.Pulsador || accion.TipoAccion == default(ActionKind))
                                {
                                    // Button-style actions count as pressed only for a raw value
                                    // of exactly 127, so a value such as 64 counts as released.
                                    bool pressed = Convert.ToInt32(entry.RawValue) == 127;
                                    handler.ApplyControl(control, pressed, false);
                                }
                                else if (entry.RawValue != null)
                                {
                                    if (accion.TipoAccion == ActionKind.Valor)
                                    {
                                        if (bindings != null)
                                        {
                                            if (handler.DataSender.IsOpen)
                                            {
                                                int suffix;
                                                // Valor messages are sent only when the sender is
                                                // open and the action key parses with the "Channel"
                                                // suffix; the value is scaled by deviceSession
                                                // before mapping.
                                                if (Core.Modelo.Accion.TryParseSuffixedKey(accion.Key, "Channel", out suffix))
                                                {
                                                    int scaled = deviceSession.GetScaledValue(control, (float)entry.RawValue);
                                                    result = bindings.TryMap(control, scaled);
                                                }
                                            }
                                        }
                                    }
                                    else if (accion.IsSpecialAction())
                                    {
                                        if (sheet != null)
                                        {
                                            sheet.SetValue(control, entry.ReadFloatValue());
                                            if (control != null)
                                            {
                                                int track;
                                                int? canal = control.Canal;
                                                // Control channels are one-based and tracks are
                                                // zero-based, so Canal 3 writes track 2. Canal must
                                                // have a value here.
                                                track = canal.Value - 1;
                                                WriteTrackName(sheet, track, entry);
                                            }
                                        }
                                        else if (handler.Settings.FadersMotorizados)
                                        {
                                            handler.SetValue(control, entry.ReadFloatValue());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { 
                    
            }
            return result;
        }

        /// <summary>
        /// Choosing a new layer resets deviceIndex to 1. Choosing the same layer again steps
        /// deviceIndex and wraps it at the layer's limit; for example, with a limit of 3, an index
        /// of 3 becomes 4 and then wraps to 1.
        /// </summary>
        private void SetCurrentLayer(EvbeRo.ControladorVirtual.CapasEfectosEnum layer)
        {
            if (effectLayer != layer)
            {
                effectLayer = layer;
                deviceIndex = 1;
            }
            else
            {
                deviceIndex = deviceIndex + 1;
                UpdateLayerOffset();
            }
        }

        /// <summary>
        /// The limit comes from layerOffsets when no channel is selected (the default channel
        /// value) and from layerWeights otherwise. A layer with no entry has no limit, so
        /// deviceIndex keeps growing.
        /// </summary>
        private void UpdateLayerOffset()
        {
            int? limit = null;
            if (channel == default(EvbeRo.ControladorVirtual.CanalesEnum))
            {
                if (layerOffsets.ContainsKey(effectLayer))
                {
                    limit = layerOffsets[effectLayer];
                }
            }
            else
            {
                if (layerWeights.ContainsKey(effectLayer))
                {
                    limit = layerWeights[effectLayer];
                }
            }
            if (limit.HasValue)
            {
                if (deviceIndex > limit & limit.HasValue)
                {
                    deviceIndex = 1;
                }
            }
        }

        /// <summary>
        /// Moves to the next channel after the current one that IsChannelSpecial accepts, in the
        /// order of the channel layer's list. If the channel is not fixed, it is first resolved
        /// against the active channel layer.
        /// </summary>
        private void StepChannelUp()
        {
            List<EvbeRo.ControladorVirtual.CanalesEnum> channels = channelRules.LayerChannelMap[channelLayer];
            EvbeRo.ControladorVirtual.CanalesEnum current = channel;
            if (!IsChannelFixed())
            {
                current = channelRules.ResolveChannel(activeChannelLayer, channel);
            }
            int index = channels.IndexOf(current);
            bool found = false;
            // IndexOf gives -1 for a channel not in the list, so the loop never runs and the
            // selection is left unchanged; the same happens when no later special channel exists.
            while (index >= 0 && index < channels.Count - 1)
            {
                index += 1;
                if (channelRules.IsChannelSpecial(channels[index]))
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                SetCurrentChannel(new EvbeRo.ControladorVirtual.CanalesEnum?(channels[index]));
            }
        }

        /// <summary>
        /// Same search as StepChannelUp but toward the start of the list; a current index of 0 or
        /// -1 means there is nothing earlier to step to.
        /// </summary>
        private void StepChannelDown()
        {
            List<EvbeRo.ControladorVirtual.CanalesEnum> channels = channelRules.LayerChannelMap[channelLayer];
            EvbeRo.ControladorVirtual.CanalesEnum current = channel;
            if (!IsChannelFixed())
            {
                current = channelRules.ResolveChannel(activeChannelLayer, channel);
            }
            int index = channels.IndexOf(current);
            bool found = false;
            while (index > 0)
            {
                index -= 1;
                if (channelRules.IsChannelSpecial(channels[index]))
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                SetCurrentChannel(new EvbeRo.ControladorVirtual.CanalesEnum?(channels[index]));
            }
        }

        /// <summary>
        /// A null channel changes nothing. When no layer is given, both channel and layer come from
        /// ChannelRules.CreateChannelMapping, and LR is used when that mapping has no layer. A
        /// layer passed in explicitly leaves the channel as given.
        /// </summary>
        private void SetCurrentChannel(EvbeRo.ControladorVirtual.CanalesEnum? newChannel, EvbeRo.ControladorVirtual.CapasCanalesEnum? newLayer = null)
        {
            if (!newLayer.HasValue)
            {
                if (newChannel.HasValue)
                {
                    ChannelSetting setting = ChannelRules.CreateChannelMapping(newChannel.Value);
                    newChannel = setting.Channel;
                    newLayer = setting.ChannelLayer;
                    if (!newLayer.HasValue)
                    {
                        newLayer = EvbeRo.ControladorVirtual.CapasCanalesEnum.LR;
                    }
                }
            }
            if (newChannel.HasValue)
            {
                channel = newChannel.Value;
                activeChannelLayer = newLayer;
                // The filter, offset, bindings and layers are refreshed in this order after the
                // new channel and layer are stored, since each step reads that stored selection.
                UpdateLayerFilter();
                UpdateLayerOffset();
                ApplyChannelBindings();
                RefreshLayers(false, false);
                if (channelListener != null)
                {
                    if (activeChannelLayer.HasValue)
                    {
                        // The listener gets the pan for the new channel, and presets for the layer
                        // only when importarPrecargas returns true.
                        channelListener.SetChannelPan(activeChannelLayer.Value, channel);
                        if (importarPrecargas() && activeChannelLayer.HasValue)
                        {
                            channelListener.LoadPresets(activeChannelLayer.Value);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Pushes the current channel, effect and layer selection out to MIDI control handlers.
 * ApplyMappings, RefreshLayers and ApplyChannelBindings each look up named mappings in
 * channelControls, resolve each mapped control to a ControlHandler through the configuration's
 * SourcesByName table, and call ApplyControl with a selected flag. The shared fields channel,
 * channelLayer, effectLayer and activeChannelLayer decide which control counts as selected.
 * ApplyMappings refreshes activeChannelLayer through UpdateLayerFilter, and ApplyChannelBindings
 * later reads that field. Each update method ends by notifying channelListener or sending a label,
 * and drops any exception, so a failure part way leaves the update partly applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Holders
{
    internal partial class ChannelSync
    {
        private void Initialize()
        {
            // isDebugMode is set from a KeyFactory value before LoadState runs, so loading already
            // sees the flag; any non-zero value turns it on.
            this.isDebugMode = KeyFactory.GetInt32(26724) != 0;
            this.LoadState();
        }
        /// <summary>
        /// Returns null in three cases: the control is not a ControlMIDI, its IdDispositivo has no
        /// entry in SourcesByName, or the source found is not a ControlHandler.
        /// </summary>
        private ControlHandler GetMidiTarget(Core.Modelo.Control control)
        {
            ControlHandler handler;
            Core.Modelo.ControlMIDI midiControl;
            handler = default(ControlHandler);
            midiControl = control as Core.Modelo.ControlMIDI;
            ValueControlBase source;
            if (midiControl != null)
            {
                if (this.configuration.SourcesByName.TryGetValue(midiControl.IdDispositivo, out source))
                {
                    handler = source as ControlHandler;
                }
            }

            return handler;
        }

        /// <summary>
        /// Narrows GetMidiTarget further, so the result is null unless the resolved handler is also
        /// a Sheet.
        /// </summary>
        private Sheet GetConfigurableTarget(Core.Modelo.Control control)
        {
            return this.GetMidiTarget(control) as Sheet;
        }

        /// <summary>
        /// When the layer filter is disabled, activeChannelLayer is left as it was, so a value from
        /// an earlier call can survive.
        /// </summary>
        private void UpdateLayerFilter()
        {
            if (this.IsLayerFilterEnabled())
            {
                if (this.channel == EvbeRo.ControladorVirtual.CanalesEnum.Blank)
                {
                    // A Blank channel keeps the filter on the current channelLayer; any other
                    // channel gets the fixed layer that KeyFactory yields.
                    this.activeChannelLayer = new System.Nullable<EvbeRo.ControladorVirtual.CapasCanalesEnum>(this.channelLayer);
                }
                else
                {
                    this.activeChannelLayer = new System.Nullable<EvbeRo.ControladorVirtual.CapasCanalesEnum>((EvbeRo.ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(26728));
                }
            }
        }

        private void ApplyMappings()
        {
            try
            {
                // Channel states are reset and entries reloaded before the filter is updated, so
                // handlers are driven from fresh data.
                this.ResetChannelStates();
                this.RefreshChannelEntries();
                this.UpdateLayerFilter();
                VirtualControllerMap controllerMap = (VirtualControllerMap)AppConfig.Profile;
                Core.Modelo.Accion action;
                // With no action registered for channelLayer, no handler is updated, but the label
                // and listener steps below still run.
                if (controllerMap.ChannelLayerActions.TryGetValue(this.channelLayer, out action))
                {
                    foreach (System.String key in controllerMap.NamedActions.Keys)
                    {
                        Core.Modelo.Mapeado mapping;
                        if (this.channelControls.TryGetValue(key, out mapping))
                        {
                            Core.Modelo.ControlMIDI midiControl = mapping.Control as Core.Modelo.ControlMIDI;
                            ControlHandler handler = this.GetMidiTarget(mapping.Control);
                            if (handler != null)
                            {
                                System.String name = key;
                                // One key is renamed before the comparison so that it can match
                                // the name used by the action's Key; RefreshLayers skips this same
                                // key instead.
                                if (name.Equals(Messages.GetString(43509)))
                                {
                                    name = Messages.GetString(43598);
                                }

                                // Exactly the handler whose (possibly renamed) key equals the
                                // layer action's Key is marked selected; all others get false.
                                System.Boolean isSelected = name.Equals(action.Key);
                                handler.ApplyControl(midiControl, isSelected, KeyFactory.GetInt32(26732) != 0);
                            }
                        }
                    }
                }

                this.SendChannelLabel();
                if (this.channelListener != null)
                {
                    // The listener is told the filtered layer only while the filter is active and
                    // has a value; otherwise it gets the plain channelLayer.
                    if (this.IsLayerFilterActive() && this.activeChannelLayer.HasValue)
                    {
                        this.channelListener.SelectLayer(this.activeChannelLayer.Value);
                    }
                    else
                    {
                        this.channelListener.SelectLayer(this.channelLayer);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// notifyListener lets a caller refresh handlers and the effect label without a
        /// SelectEffect call; reloadEntries is passed on to LoadEffectEntries.
        /// </summary>
        private void RefreshLayers(System.Boolean notifyListener = true, System.Boolean reloadEntries = true)
        {
            try
            {
                ListMembershipFilter filter = new ListMembershipFilter();
                this.ResetChannelStates();
                this.LoadEffectEntries(reloadEntries);
                VirtualControllerMap controllerMap = (VirtualControllerMap)AppConfig.Profile;
                Core.Modelo.Accion action;
                if (controllerMap.EffectLayerActions.TryGetValue(this.effectLayer, out action))
                {
                    foreach (System.String key in controllerMap.NamedEffectActions.Keys)
                    {
                        if (key != Messages.GetString(43509))
                        {
                            Core.Modelo.Mapeado mapping;
                            if (this.channelControls.TryGetValue(key, out mapping))
                            {
                                Core.Modelo.ControlMIDI midiControl = mapping.Control as Core.Modelo.ControlMIDI;
                                if (midiControl != null)
                                {
                                    ControlHandler handler = this.GetMidiTarget(mapping.Control);
                                    if (handler != null)
                                    {
                                        System.Boolean isSelected = key.Equals(action.Key);
                                        handler.ApplyControl(midiControl, isSelected, KeyFactory.GetInt32(26736) != 0);
                                    }
                                }
                            }
                        }
                    }
                }

                // A fresh candidate list is built on each call; if effectLayer matches none of the
                // branches it stays empty.
                filter.Candidates = new System.Collections.Generic.List<ChannelParameterKind>();
                if (this.effectLayer == EvbeRo.ControladorVirtual.CapasEfectosEnum.PreampHPF)
                {
                    filter.Candidates.Add((ChannelParameterKind)KeyFactory.GetInt32(26740));
                    filter.Candidates.Add((ChannelParameterKind)KeyFactory.GetInt32(26744));
                }
                else if ((System.Int32)this.effectLayer == KeyFactory.GetInt32(26748))
                {
                    filter.Candidates.Add((ChannelParameterKind)KeyFactory.GetInt32(26752));
                }
                else if ((System.Int32)this.effectLayer == KeyFactory.GetInt32(26756))
                {
                    filter.Candidates.Add((ChannelParameterKind)KeyFactory.GetInt32(26760));
                }

                // Entries are reprocessed only when the candidate count is above the KeyFactory
                // threshold.
                if (filter.Candidates.Count > KeyFactory.GetInt32(26764))
                {
                    // ToList takes a snapshot of the matching entries, so ProcessControlChange
                    // runs over a fixed set even if entryIndex changes meanwhile.
                    foreach (LayerEntry entry in this.entryIndex.Values.Where(filter.ContainsSource).ToList())
                    {
                        this.ProcessControlChange(entry);
                    }
                }

                if (this.channelListener != null & notifyListener)
                {
                    this.channelListener.SelectEffect(this.effectLayer);
                }

                this.SendEffectLabel();
            }
            catch (System.Exception)
            {
            }
        }

        private void ApplyChannelBindings()
        {
            try
            {
                // When channelRules shows the layer as visible, the selected position comes
                // straight from the channel; otherwise the route list for the layer is searched.
                System.Boolean hasLayer = this.channelRules.IsLayerVisible(this.channelLayer);
                System.Int32 layerOffset = this.GetLayerOffset(this.channelLayer);
                System.Nullable<System.Int32> selectedIndex = default(System.Nullable<System.Int32>);
                if (!hasLayer)
                {
                    // The indexer assumes channelBindings has an entry for every channelLayer; a
                    // missing key throws and the catch ends the whole method.
                    System.Collections.Generic.List<ChannelRoute> routes = this.channelBindings[this.channelLayer];
                    for (System.Int32 index = KeyFactory.GetInt32(26768); index < routes.Count; index += KeyFactory.GetInt32(26776))
                    {
                        ChannelRoute route = routes[index];
                        if (route != null)
                        {
                            System.Nullable<EvbeRo.ControladorVirtual.CanalesEnum> routeChannel = route.Channel;
                            EvbeRo.ControladorVirtual.CanalesEnum currentChannel = this.channel;
                            // A route with no channel never matches, even when the current channel
                            // is Blank.
                            if (routeChannel.GetValueOrDefault() == currentChannel & routeChannel.HasValue)
                            {
                                // With a layer filter set, a matching route is skipped unless its
                                // NoteOn layer equals the active layer.
                                if (this.activeChannelLayer.HasValue)
                                {
                                    EvbeRo.ControladorVirtual.CapasCanalesEnum routeLayer = route.NoteOn.Layer;
                                    System.Nullable<EvbeRo.ControladorVirtual.CapasCanalesEnum> activeLayer = this.activeChannelLayer;
                                    if (routeLayer != activeLayer.GetValueOrDefault() | !activeLayer.HasValue)
                                    {
                                        continue;
                                    }
                                }

                                // The route's index is shifted back by one layer width per current
                                // layer. For example, with GetCurrentLayerIndex returning 1 and a
                                // layerOffset of 8, a route at index 10 gives 2 plus the
                                // KeyFactory constant.
                                selectedIndex = new System.Nullable<System.Int32>(index + KeyFactory.GetInt32(26772) - this.GetCurrentLayerIndex() * layerOffset);
                                break;
                            }
                        }
                    }
                }

                else if (this.channel == EvbeRo.ControladorVirtual.CanalesEnum.Blank)
                {
                    // A Blank channel on a visible layer selects the slot just past the layer's
                    // width, offset by a KeyFactory constant.
                    selectedIndex = new System.Nullable<System.Int32>(layerOffset + KeyFactory.GetInt32(26780));
                }
                else
                {
                    System.Collections.Generic.List<EvbeRo.ControladorVirtual.CanalesEnum> channelOrder = this.channelRules.ChannelOrder;
                    // If the channel is missing from ChannelOrder, IndexOf yields -1 and the
                    // computed index moves accordingly.
                    selectedIndex = new System.Nullable<System.Int32>(channelOrder.IndexOf(this.channel) + KeyFactory.GetInt32(26784) - this.GetCurrentLayerIndex() * layerOffset);
                }

                for (System.Int32 step = KeyFactory.GetInt32(26788); step < (this.stepCount + KeyFactory.GetInt32(26820)); step += KeyFactory.GetInt32(26816))
                {
                    Core.Modelo.Mapeado mapping = null;
                    // Each step is turned into a mapping key through a format string, so steps
                    // without a mapped control are skipped.
                    if (this.channelControls.TryGetValue(string.Format(Messages.GetString(43118), (step + KeyFactory.GetInt32(26792))), out mapping))
                    {
                        Core.Modelo.ControlMIDI midiControl = mapping.Control as Core.Modelo.ControlMIDI;
                        ControlHandler handler = this.GetMidiTarget(mapping.Control);
                        if (handler != null)
                        {
                            System.Boolean isSelected;
                            // When no route matched, selectedIndex stays null and every handler
                            // receives the same KeyFactory flag.
                            if (selectedIndex.HasValue)
                            {
                                isSelected = (step + KeyFactory.GetInt32(26796)) == selectedIndex.GetValueOrDefault() & selectedIndex.HasValue;
                            }
                            else
                            {
                                isSelected = KeyFactory.GetInt32(26800) != 0;
                            }

                            // On a visible layer with a real channel, steps past layerOffset are
                            // forced to a fixed KeyFactory value, overriding the index match.
                            if (hasLayer && this.channel != EvbeRo.ControladorVirtual.CanalesEnum.Blank)
                            {
                                if ((step + KeyFactory.GetInt32(26804)) > layerOffset)
                                {
                                    isSelected = KeyFactory.GetInt32(26808) != 0;
                                }
                            }

                            handler.ApplyControl(midiControl, isSelected, KeyFactory.GetInt32(26812) != 0);
                        }
                    }
                }

                this.SendChannelLabel();
            }
            catch (System.Exception)
            {
            }
        }
    }
}

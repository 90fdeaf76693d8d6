/*
 * Resolves which LayerEntry each MIDI channel route should use, and rebuilds the applied entries
 * from the current key bindings. ResolveChannel chooses an entry for a route from
 * channelSettingsById, channelBindings or the route's Aftertouch. It stores that entry in
 * channelSettingsCache under the given key and files the index under the entry's label in
 * controlIndexLists. RefreshMappings, while holding syncRoot, maps each bound control to its
 * action key and looks that key up in channelSettingsCache, so it only finds entries that
 * ResolveChannel has already cached. GetLayerOffset and FindMatchingGroup are small lookups over
 * stepCount, layer visibility and channelBindings.
 */
using Core.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Holders {
    internal partial class ChannelSync
    {
        private void RefreshMappings()
        {
            object lockObject = this.syncRoot;
			bool lockTaken = (KeyFactory.Get(25828) != 0);
			try
			{
				// The finally releases the lock only when lockTaken reports it was taken, so a failed
				// Enter never leads to an Exit.
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                // Collects one entry per matched control. A List does not drop duplicates, so two
                // controls mapped to the same action key add the same entry twice.
                List<LayerEntry> entries = new List<LayerEntry>();
                
                using (Dictionary<string, List<MidiChannel>>.Enumerator enumerator = this.bindingsByName.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<string, List<MidiChannel>> keyValuePair = enumerator.Current;
                        // The `as` cast skips any source under this name that is not an
                        // IMidiBindings; its channels are then neither collected nor registered.
                        IMidiBindings bindings = this.configuration.SourcesByName[keyValuePair.Key] as IMidiBindings;
                        if (bindings != null)
                        {
                            // The start, bound and step of this loop all come from KeyFactory.Get.
                            // Each visited index reads one channel from this source's list.
                            for (int i = keyValuePair.Value.Count - KeyFactory.Get(25832); i >= KeyFactory.Get(25840); i -= KeyFactory.Get(25836))
                            {
                                MidiChannel choice = keyValuePair.Value[i];
                                // A channel is skipped only when KeyStates holds true for it.
                                // Channels with no entry or a false entry go on to the control
                                // lookup.
                                if (bindings.KeyStates.ContainsKey(choice))
                                {
                                    if (bindings.KeyStates[choice])
                                    {
                                        continue;
                                    }

                                }

                                ControlMIDI controlMIDI = bindings.GetControl(choice);
                                Core.Modelo.Mapeado mapped = default(Core.Modelo.Mapeado);
                                // When the control's device key has no mapping, nothing is
                                // recorded for this channel and Register is not called.
                                if (this.controlMidiByName.TryGetValue(controlMIDI.GetDeviceKey(), out mapped))
                                {
                                    string actionKey = mapped.Accion.Key;
                                    LayerEntry entry = null;
                                    // Both branches continue, so Register below runs only for a
                                    // mapped action that has no cached entry yet.
                                    if (this.channelSettingsCache.TryGetValue(actionKey, out entry))
                                    {
                                        try
                                        {
                                            entries.Add(entry);
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                    }

                                    bindings.Register(controlMIDI);

                                }
                            }
                        }
                    }
                }
                // Applied while the lock is still held, so the entries match the bindings they were
                // built from.
                this.ApplyEntries(entries);
			}
			finally
			{
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
			}
        }

        /// <summary>
        /// route.Channel must have a value, because its Value is read before any HasValue check.
        /// Later steps override earlier choices: the per-index setting, then the channelBindings
        /// pitch bend, then the route's Aftertouch.
        /// </summary>
        private LayerEntry ResolveChannel(ChannelSync.ChannelRoute route, string key, int index)
        {
            // Decides at the end whether route.PitchBend receives the resolved entry.
            bool updatePitchBend = (byte)KeyFactory.Get(25844) != 0;
            LayerEntry entry = null;
            if (this.channelIndices.ContainsKey(route.Channel.Value))
            {
                int channelIndex = this.channelIndices[route.Channel.Value];
                if ((int)this.channelRules.MixerModel == KeyFactory.Get(25848))
                {
                    if (route.Channel.HasValue)
                    {
                        // Sets the channel's mode from whether channelIndex is below a KeyFactory
                        // threshold. The mode check further down reads this value.
                        this.channelModes[route.Channel.Value] = (LayerEntry.ModoCanalADUSBEnum)((channelIndex < KeyFactory.Get(25852)) ? KeyFactory.Get(25860) : KeyFactory.Get(25856));
                    }
                }
                // Reusing the entry stored by channelIndex keeps one LayerEntry per index. If none
                // is stored and the mixer model differs, entry stays null here.
                if (this.channelSettingsById.ContainsKey(channelIndex))
                {
                    // Estaba incluido, entonces no es necesario crear otro
                    entry = this.channelSettingsById[channelIndex];
                }
                else if ((int)this.channelRules.MixerModel == KeyFactory.Get(25864))
                {
                    // No estaba incluido, es necesario crear y añadir
                    entry = new LayerEntry(this.channelRules, (EvbeRo.ControladorVirtual.CapasCanalesEnum)KeyFactory.Get(25868), new System.Nullable<EvbeRo.ControladorVirtual.CanalesEnum>(route.Channel.Value), default(System.Nullable<int>), (ChannelParameterKind)KeyFactory.Get(25872), new System.Nullable<int>(channelIndex), default(System.Nullable<AutomixGroup>), default(System.Nullable<EvbeRo.ControladorVirtual.AutomixGroupsEnum>));
                    // The value returned by RegisterEntry, not the newly built object, is what
                    // gets stored and used.
                    entry = this.RegisterEntry(entry);
                    this.channelSettingsById[channelIndex] = entry;
                }
            }
            // Applies only to MixerModel 0 when NumeroCanalesPrevio reaches a threshold. It
            // replaces any entry chosen above.
            if ((int)this.channelRules.MixerModel == 0 && this.mixerDevice.NumeroCanalesPrevio >= KeyFactory.Get(25876))
            {
                System.Nullable<EvbeRo.ControladorVirtual.CanalesEnum> routeChannel = route.Channel;
                EvbeRo.ControladorVirtual.CanalesEnum fixedChannel = (EvbeRo.ControladorVirtual.CanalesEnum)KeyFactory.Get(25880);
                // GetValueOrDefault avoids a throw on an empty channel. Together with HasValue,
                // the test matches only a present channel equal to fixedChannel.
                if (routeChannel.GetValueOrDefault() == fixedChannel & routeChannel.HasValue)
                {
                    entry = this.channelBindings[(EvbeRo.ControladorVirtual.CapasCanalesEnum)KeyFactory.Get(25884)][KeyFactory.Get(25888)].PitchBend;
                }
            }
            // This mode check can replace the entry with route.Aftertouch. It also clears
            // updatePitchBend, and then route.PitchBend is left unchanged.
            if (route.Channel.HasValue)
            {
                if (this.channelModes.ContainsKey(route.Channel.Value))
                {
                    if ((int)this.channelModes[route.Channel.Value] == KeyFactory.Get(25892))
                    {
                        entry = route.Aftertouch;
                        updatePitchBend = (byte)KeyFactory.Get(25896) != 0;
                    }
                }
            }
            // Removes this index from the lists of the route's current PitchBend and Aftertouch
            // labels, so it is filed only under the entry chosen now. List.Remove drops only the
            // first occurrence.
            if (this.controlIndexLists != null)
            {
                if (route.PitchBend != null)
                {
                    if (this.controlIndexLists.ContainsKey(route.PitchBend.Label))
                    {
                        this.controlIndexLists[route.PitchBend.Label].Remove(index);
                    }
                }
                if (route.Aftertouch != null)
                {
                    if (this.controlIndexLists.ContainsKey(route.Aftertouch.Label))
                    {
                        this.controlIndexLists[route.Aftertouch.Label].Remove(index);
                    }
                }
            }
            if (entry != null)
            {
                // This is the cache that RefreshMappings reads by action key.
                this.channelSettingsCache[key] = entry;
                if (!this.controlIndexLists.ContainsKey(entry.Label))
                {
                    this.controlIndexLists.Add(entry.Label, new List<int>());
                }
                this.controlIndexLists[entry.Label].Add(index);
            }
            // When the flag is set, the next call for this route removes the index from this
            // entry's label list.
            if (updatePitchBend)
            {
                route.PitchBend = entry;
            }
            // Returns null when no step chose an entry. In that case the cache and the index lists
            // are not updated for it.
            return entry;
        }

        private int GetLayerOffset(EvbeRo.ControladorVirtual.CapasCanalesEnum layer)
        {
            // A visible layer yields exactly stepCount. A hidden layer adds a fixed KeyFactory
            // amount.
            int offset = this.stepCount;
            if (!this.channelRules.IsLayerVisible(layer))
            {
                offset += KeyFactory.Get(25900);
            }
            return offset;
        }

        // Valida si existe en la lista de layouts, la conexion solicitada y devuelve el layout correspondiente
        private ChannelSync.ChannelRoute FindMatchingGroup(ChannelSync.ChannelRoute route)
        {
            // The matcher carries the requested route as ExpectedSlots, and its MatchesChannel
            // method serves as the filter predicate.
            ChannelSync.ChannelMatcher matcher = new ChannelSync.ChannelMatcher();
            matcher.ExpectedSlots = route;
            ChannelSync.ChannelRoute result = null;
            List<ChannelSync.ChannelRoute> routes = this.channelBindings[(EvbeRo.ControladorVirtual.CapasCanalesEnum)KeyFactory.Get(25904)];
            // The search runs only when the NoteOn layer differs from a KeyFactory value and the
            // channel is not the fixed one. Otherwise the result stays null.
            if ((int)matcher.ExpectedSlots.NoteOn.Layer != KeyFactory.Get(25908))
            {
                System.Nullable<EvbeRo.ControladorVirtual.CanalesEnum> expectedChannel = matcher.ExpectedSlots.Channel;
                EvbeRo.ControladorVirtual.CanalesEnum fixedChannel = (EvbeRo.ControladorVirtual.CanalesEnum)KeyFactory.Get(25912);
                if (!(expectedChannel.GetValueOrDefault() == fixedChannel & expectedChannel.HasValue))
                {
                    // Takes the first route in list order that MatchesChannel accepts, or null
                    // when none does.
                    result = System.Linq.Enumerable.FirstOrDefault<ChannelSync.ChannelRoute>(System.Linq.Enumerable.Where<ChannelSync.ChannelRoute>(routes, new System.Func<ChannelSync.ChannelRoute, bool>(matcher.MatchesChannel)));
                }
            }
            return result;
        }
    }
}

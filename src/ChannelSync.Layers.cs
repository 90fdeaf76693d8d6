/*
 * Builds the per-channel and per-layer tables of LayerEntry controls for each effect, and records
 * which MIDI keys are switched on for each binding source. BuildLayers visits every combination of
 * effect, layer and channel. For each one it asks channelRules whether that pair gets controls,
 * registers every new entry by Label in entryIndex, and files it in one of two tables. It also
 * sizes each effect in rows of stepCount + 1 slots through layerWeights and layerOffsets, padding
 * the Ecualizador lists with null slots so that position groups line up with rows.
 * RecordActiveKeys runs under syncRoot and adds, per binding name, the MidiChannel keys whose
 * state is true.
 */
using System;
using System.Collections.Generic;
using EvbeRo;
using EvbeRo.ControladorVirtual;

namespace Holders
{
    internal partial class ChannelSync
    {
        /// <summary>
        /// Fills the channel and layer lookup tables and entryIndex from the three enums, and
        /// computes a weight and offset per effect. Weight is the number of rows of rowSize
        /// (stepCount + 1) slots that the effect's controls need.
        /// </summary>
        private void BuildLayers()
        {
            // These four tables are replaced on each call, but entryIndex is only added to. A
            // label left in it from an earlier call makes the later Add throw.
            this.channelEffectLayers = new Dictionary<CanalesEnum, Dictionary<CapasEfectosEnum, List<LayerEntry>>>();
            this.channelLayerEffects = new Dictionary<CapasCanalesEnum, Dictionary<CapasEfectosEnum, List<LayerEntry>>>();
            this.layerWeights = new Dictionary<CapasEfectosEnum, int>();
            this.layerOffsets = new Dictionary<CapasEfectosEnum, int>();
            LayerEntry entry;
            // The lengths of these four arrays set how many entries each valid pair gets and how
            // many rows each effect weighs.
            ChannelParameterKind[] gateParameters = LayerEntry.GateParameters;
            ChannelParameterKind[] compressorParameters = LayerEntry.CompressorParameters;
            ChannelParameterKind[] eqBandParameters = LayerEntry.EqBandParameters;
            ChannelParameterKind[] preampParameters = LayerEntry.PreampParameters;
            // One more slot than stepCount per row. With stepCount 3, rowSize is 4.
            int rowSize = this.stepCount + 1;
            // Rounds up so a partial last row still counts. For example, 10 controls with rowSize 4
            // gives ceil(2.5) = 3.
            this.layerWeights[CapasEfectosEnum.Gate] = Convert.ToInt32(Math.Ceiling((double)gateParameters.Length / (double)rowSize));
            this.layerOffsets[CapasEfectosEnum.Gate] = 0;
            this.layerWeights[CapasEfectosEnum.Compresor] = Convert.ToInt32(Math.Ceiling((double)compressorParameters.Length / (double)rowSize));
            // With 10 compressor parameters and rowSize 4, Compresor gets weight 3 and offset 3.
            // Gate and PreampHPF both get offset 0.
            this.layerOffsets[CapasEfectosEnum.Compresor] = this.layerWeights[CapasEfectosEnum.Compresor];
            this.layerWeights[CapasEfectosEnum.PreampHPF] = Convert.ToInt32(Math.Ceiling((double)preampParameters.Length / (double)rowSize));
            this.layerOffsets[CapasEfectosEnum.PreampHPF] = 0;
            // Effect is the outer loop, then layer, then channel. Within one list, entries are
            // therefore grouped by layer in enum order, and within a layer by parameter order.
            foreach (CapasEfectosEnum capasEfectosEnum in Enum.GetValues(typeof(CapasEfectosEnum)))
            {
                foreach (CapasCanalesEnum capasCanalesEnum in Enum.GetValues(typeof(CapasCanalesEnum)))
                {
                    foreach (CanalesEnum canalesEnum in Enum.GetValues(typeof(CanalesEnum)))
                    {
                        // Both tables get an empty list for every channel/effect and layer/effect
                        // pair, even when no entry is added. This is why the Canal1 and LR lookups
                        // at the end of the method find a list instead of throwing
                        // KeyNotFoundException.
                        if (!this.channelEffectLayers.ContainsKey(canalesEnum))
                        {
                            this.channelEffectLayers.Add(canalesEnum, new Dictionary<CapasEfectosEnum, List<LayerEntry>>());
                        }
                        if (!this.channelEffectLayers[canalesEnum].ContainsKey(capasEfectosEnum))
                        {
                            this.channelEffectLayers[canalesEnum].Add(capasEfectosEnum, new List<LayerEntry>());
                        }
                        if (!this.channelLayerEffects.ContainsKey(capasCanalesEnum))
                        {
                            this.channelLayerEffects.Add(capasCanalesEnum, new Dictionary<CapasEfectosEnum, List<LayerEntry>>());
                        }
                        if (!this.channelLayerEffects[capasCanalesEnum].ContainsKey(capasEfectosEnum))
                        {
                            this.channelLayerEffects[capasCanalesEnum].Add(capasEfectosEnum, new List<LayerEntry>());
                        }
                        if (capasEfectosEnum == CapasEfectosEnum.Gate)
                        {
                            // Gate lists are keyed by channel alone. A channel that is valid on
                            // several layers collects all of those layers' gate entries in one
                            // list.
                            if (this.channelRules.IsLayerChannelPairValid(capasCanalesEnum, canalesEnum))
                            {
                                foreach (ChannelParameterKind parameter in gateParameters)
                                {
                                    entry = new LayerEntry(this.channelRules, capasCanalesEnum, canalesEnum, null, parameter, null, null, null);
                                    // Dictionary.Add throws if a Label repeats.
                                    // Every entry built here must get a distinct ID.
                                    this.entryIndex.Add(entry.Label, entry);
                                    this.channelEffectLayers[canalesEnum][capasEfectosEnum].Add(entry);
                                }
                            }
                        }
                        else if (capasEfectosEnum == CapasEfectosEnum.PreampHPF)
                        {
                            // Unlike Compresor and Ecualizador, PreampHPF entries for Master also
                            // go into the per-channel table.
                            if (this.channelRules.CanRouteLeft(capasCanalesEnum, canalesEnum))
                            {
                                foreach (ChannelParameterKind parameter in preampParameters)
                                {
                                    entry = new LayerEntry(this.channelRules, capasCanalesEnum, canalesEnum, null, parameter, null, null, null);
                                    this.entryIndex.Add(entry.Label, entry);
                                    this.channelEffectLayers[canalesEnum][capasEfectosEnum].Add(entry);
                                }
                            }
                        }
                        else if (capasEfectosEnum == CapasEfectosEnum.Compresor)
                        {
                            // Compresor entries are added to entryIndex for every allowed pair
                            // before being split between the two tables, so Master entries are
                            // still found by Label.
                            if (this.channelRules.CanRouteRight(capasCanalesEnum, canalesEnum))
                            {
                                foreach (ChannelParameterKind parameter in compressorParameters)
                                {
                                    entry = new LayerEntry(this.channelRules, capasCanalesEnum, canalesEnum, null, parameter, null, null, null);
                                    this.entryIndex.Add(entry.Label, entry);
                                    // Master entries are stored per layer in
                                    // channelLayerEffects, not per channel. Every other channel
                                    // goes into channelEffectLayers.
                                    if (canalesEnum == CanalesEnum.Master)
                                    {
                                        this.channelLayerEffects[capasCanalesEnum][capasEfectosEnum].Add(entry);
                                    }
                                    else
                                    {
                                        this.channelEffectLayers[canalesEnum][capasEfectosEnum].Add(entry);
                                    }
                                }
                            }
                        }
                        else if (capasEfectosEnum == CapasEfectosEnum.Ecualizador)
                        {
                            // The LR layer always gets position entries. Other layers get
                            // them only for Master, and only when their rules allow position
                            // controls.
                            if (capasCanalesEnum == CapasCanalesEnum.LR || (canalesEnum == CanalesEnum.Master && this.channelRules.IsLayerVisible(capasCanalesEnum)))
                            {
                                // Position rows are numbered from 1. Ordinary channels get 8 of
                                // them, Master only 1.
                                int ultimaPosicion = 8;
                                if (canalesEnum == CanalesEnum.Master)
                                {
                                    ultimaPosicion = 1;
                                }
                                // l counts the slots used so far in the current row. It is reset
                                // only when padding closes a row, so small groups can share a row.
                                // With 2 position controls and rowSize 5, l is 2 after position 1
                                // and no padding is added. After position 2, l is 4, and since 5 <
                                // 6, one null is added at m = 4 and l returns to 0.
                                int l = 0;
                                for (int i = 1; i <= ultimaPosicion; i++)
                                {
                                    foreach (ChannelParameterKind parameter in eqBandParameters)
                                    {
                                        // The position number i is passed as the fourth argument,
                                        // so each position gets its own entry and its own Label
                                        // for every parameter.
                                        entry = new LayerEntry(this.channelRules, capasCanalesEnum, canalesEnum, new int?(i), parameter, null, null, null);
                                        this.entryIndex.Add(entry.Label, entry);
                                        if (canalesEnum == CanalesEnum.Master)
                                        {
                                            this.channelLayerEffects[capasCanalesEnum][capasEfectosEnum].Add(entry);
                                        }
                                        else
                                        {
                                            this.channelEffectLayers[canalesEnum][capasEfectosEnum].Add(entry);
                                        }
                                    }
                                    l += eqBandParameters.Length;
                                    // Pads with null only when a row of position controls fits in
                                    // rowSize and adding one more row would go past rowSize. For
                                    // example, with 3 position controls and rowSize 5, after the
                                    // first row l is 3. Since 5 >= 3 and 5 < 6, m runs over 3 and
                                    // 4, so two nulls are added and every row takes exactly
                                    // rowSize slots. If rowSize is smaller than the number of
                                    // position controls, no padding is ever added.
                                    if (rowSize >= eqBandParameters.Length && rowSize < l + eqBandParameters.Length)
                                    {
                                        for (int m = l; m < rowSize; m++)
                                        {
                                            if (canalesEnum == CanalesEnum.Master)
                                            {
                                                this.channelLayerEffects[capasCanalesEnum][capasEfectosEnum].Add(null);
                                            }
                                            else
                                            {
                                                this.channelEffectLayers[canalesEnum][capasEfectosEnum].Add(null);
                                            }
                                        }
                                        l = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Canal1's list holds only LR-layer entries, because other layers add nothing for
            // non-Master channels, and its count includes the null padding. With 3 position
            // controls and rowSize 5, 8 positions of 3 entries plus 2 nulls give 40 slots, so the
            // weight is 8. The single Master position gives 5 slots, so the offset is 1.
            this.layerWeights[CapasEfectosEnum.Ecualizador] = Convert.ToInt32(Math.Ceiling((double)this.channelEffectLayers[CanalesEnum.Canal1][CapasEfectosEnum.Ecualizador].Count / (double)rowSize));
            // The offset comes from the LR layer's list, the same list the Master position
            // entries are stored in.
            this.layerOffsets[CapasEfectosEnum.Ecualizador] = Convert.ToInt32(Math.Ceiling((double)this.channelLayerEffects[CapasCanalesEnum.LR][CapasEfectosEnum.Ecualizador].Count / (double)rowSize));
        }

        /// <summary>
        /// Collects, per IMidiBindings source name in configuration.Sources, every MidiChannel
        /// whose key state is currently true. The lock keeps bindingsByName from being changed by
        /// other users of syncRoot during the walk.
        /// </summary>
        private void RecordActiveKeys()
        {
            lock (this.syncRoot)
            {
                // Sources that do not implement IMidiBindings are skipped. Sources sharing the
                // same Name share one list.
                foreach (var item in this.configuration.Sources)
                {
                    IMidiBindings bindings = item as IMidiBindings;
                    if (bindings != null)
                    {
                        if (!this.bindingsByName.ContainsKey(bindings.Name))
                        {
                            this.bindingsByName.Add(bindings.Name, new List<MidiChannel>());
                        }
                        // Iterates a copy built with the Dictionary constructor, so the loop works
                        // on a snapshot of KeyStates taken when the copy is made.
                        foreach (KeyValuePair<MidiChannel, bool> estado in new Dictionary<MidiChannel, bool>(bindings.KeyStates))
                        {
                            // Only true states are recorded, and the Contains check keeps each key
                            // at most once per name. This method never removes a key whose state
                            // later turns false, so each list only grows.
                            if (estado.Value)
                            {
                                if (!this.bindingsByName[bindings.Name].Contains(estado.Key))
                                {
                                    this.bindingsByName[bindings.Name].Add(estado.Key);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

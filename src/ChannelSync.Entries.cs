/*
 * Builds the lookup tables that link mixer layers and channels to LayerEntry objects, and moves
 * through the current layer's offset. BuildEntries creates entries for effect slots, automix
 * groups, a default entry, buses, USB bank channels, active channels, outputs and visible layers.
 * It stores each entry by label in entryIndex and, where a path is formatted, by that path in
 * channelSettingsByLabel. It ends by copying matching controls from channelControls into
 * globalControls. GetLayerPosition rounds a count divided by a step size up to a whole number. The
 * remaining methods resolve the active layer and read or shift its stored offset in
 * channelOffsets.
 */
using System;
using System.Collections.Generic;
using EvbeRo.ControladorVirtual;
using Core.Modelo;

namespace Holders {
    internal partial class ChannelSync {
        /// <summary>
        /// The count comes from one of two sources. For the two special layer kinds, or one fixed
        /// layer value, it is that layer's bindings count divided by stepCount plus an offset. For
        /// any other layer it is ChannelOrder's count less an offset, divided by stepCount.
        /// Math.Ceiling rounds up, so 17 items over a divisor of 8 gives 3. The division is done in
        /// double, so a zero divisor gives infinity, and Convert.ToInt32 then throws
        /// OverflowException.
        /// </summary>
        int GetLayerPosition( CapasCanalesEnum layer ) { 
            int retVal;
            if (channelRules.IsSpecialLayerA(layer) || channelRules.IsSpecialLayerB(layer) || (int)layer == KeyFactory.GetInt(25420))
            {
                retVal = Convert.ToInt32(Math.Ceiling((double)channelBindings[layer].Count / (double)(stepCount + KeyFactory.GetInt(25424))));
            }
            else
            {
                retVal = Convert.ToInt32(Math.Ceiling((double)(channelRules.ChannelOrder.Count - KeyFactory.GetInt(25428)) / (double)stepCount));
            }
            return retVal;
        }
        /// <summary>
        /// channelSettingsByLabel and globalControls are replaced with new dictionaries here.
        /// entryIndex and channelSettingsById are not cleared, so entries from an earlier call stay
        /// until a new entry with the same key overwrites them.
        /// </summary>
        void BuildEntries() { 
            channelSettingsByLabel = new Dictionary<string, LayerEntry>();
            globalControls = new Dictionary<string, Mapeado>();
            LayerEntry entry;
            int i = KeyFactory.GetInt(25432);
            while (i < channelRules.EffectSlotCount) {
                // Each effect slot maps to an AutomixGroup value at a fixed base plus its loop
                // index. Its path is built from that value plus an offset.
                AutomixGroup slot = (AutomixGroup)(KeyFactory.GetInt(25436) + i);
                entry = LayerEntry.CreateForAutomixNumber(channelRules, slot);
                // Assigning through the indexer replaces any earlier entry with the same label
                // rather than throwing.
                entryIndex[entry.Label] = entry;
                string gainOscPath = string.Format(Messages.Get(43338), (int)slot + KeyFactory.GetInt(25440));
                channelSettingsByLabel[gainOscPath] = entry;
                i += KeyFactory.GetInt(25444);
            }
            // The bound check uses <=, so the upper automix group value itself gets an entry. The
            // group's enum name, not its number, goes into the path.
            for (AutomixGroupsEnum automixGroup = (AutomixGroupsEnum)KeyFactory.GetInt(25448); (int)automixGroup <= KeyFactory.GetInt(25456); automixGroup = (AutomixGroupsEnum)((int)automixGroup + KeyFactory.GetInt(25452))) {
                entry = LayerEntry.CreateForAutomixGroup(channelRules, automixGroup);
                entryIndex[entry.Label] = entry;
                string automixAliveOscPath = string.Format(Messages.Get(43361), automixGroup.ToString());
                channelSettingsByLabel[automixAliveOscPath] = entry;
            }
            // A single default entry is stored under one fixed path.
            entry = LayerEntry.CreateDefault(channelRules);
            entryIndex[entry.Label] = entry;
            channelSettingsByLabel[Messages.Get(44056)] = entry;
            int j = KeyFactory.GetInt(25460);
            while (j < channelRules.BusCount) {
                // Bus entries are built from the loop index plus an offset, with a fixed parameter
                // kind. The path number is the index plus a separate offset.
                entry = LayerEntry.CreateWithIndex(channelRules, j + KeyFactory.GetInt(25464), (ChannelParameterKind)KeyFactory.GetInt(25468), null);
                entryIndex[entry.Label] = entry;
                string mixGainOscPath = string.Format(Messages.Get(43384), j + KeyFactory.GetInt(25472));
                channelSettingsByLabel[mixGainOscPath] = entry;
                j += KeyFactory.GetInt(25476);
            }
            int bankNumber;
            // Bank paths exist only for mixer model 0 and are numbered by position in
            // the mixer device's USB channels, not by channel value.
            if ((int)channelRules.MixerModel == 0) {
                bankNumber = KeyFactory.GetInt(25480);
                // The enumerator is disposed in finally so it is released even if building an
                // entry throws.
                List<CanalesEnum>.Enumerator usbChannelEnumerator = mixerDevice.CanalesUSB.GetEnumerator();
                try {
                    while (usbChannelEnumerator.MoveNext()) {
                        CanalesEnum channel = usbChannelEnumerator.Current;
                        entry = LayerEntry.CreateForChannel(channelRules, channel);
                        entryIndex[entry.Label] = entry;
                        // bankNumber rises once per USB channel, so the bank path reflects list
                        // position. For example, the third USB channel gets the start value plus
                        // two steps, plus the format offset.
                        string bankOscPath = string.Format(Messages.Get(110906), bankNumber + KeyFactory.GetInt(25484));
                        channelSettingsByLabel[bankOscPath] = entry;
                        bankNumber += KeyFactory.GetInt(25488);
                    }
                } finally {
                    usbChannelEnumerator.Dispose();
                }
            }
            List<CanalesEnum>.Enumerator channelEnumerator = channelRules.ActiveChannels.GetEnumerator();
            try {
                while (channelEnumerator.MoveNext()) {
                    CanalesEnum channel = channelEnumerator.Current;
                    // channelId is the channel's offset from a base value, and channelNumber sits a
                    // fixed step above it.
                    int channelId = (int)channel - KeyFactory.GetInt(25492);
                    int channelNumber = channelId + KeyFactory.GetInt(25496);
                    // oscIndex stays null for mixer models other than the two handled below, so
                    // no entry is stored by id for them.
                    int? oscIndex = null;
                    // Only this model value and model 0 set oscIndex.
                    if ((int)channelRules.MixerModel == KeyFactory.GetInt(25500)) {
                        // On this model, channels in this range shift channelId and channelNumber back
                        // so they continue the numbering of the channels before them.
                        if ((int)channel >= KeyFactory.GetInt(25504) && (int)channel <= KeyFactory.GetInt(25508)) {
                            channelId -= KeyFactory.GetInt(25512);
                            channelNumber -= KeyFactory.GetInt(25516);
                        }
                        // On this model, oscIndex is the adjusted channelNumber less a fixed
                        // offset.
                        oscIndex = channelNumber - KeyFactory.GetInt(25520);
                    } else if ((int)channelRules.MixerModel == 0) {
                        if (channelNumber <= mixerDevice.NumeroCanalesPrevio) {
                            oscIndex = channelNumber;
                        } else {
                            // Indices past the active channel count wrap round. For example, with
                            // 16 active channels, channelNumber = 18 gives 2 plus a fixed offset.
                            oscIndex = channelNumber - mixerDevice.NumeroCanalesPrevio + KeyFactory.GetInt(25524);
                        }
                    }
                    // The by-id entry is built only when this check on oscIndex passes.
                    if (oscIndex.HasValue) {
                        entry = new LayerEntry(channelRules, (CapasCanalesEnum)KeyFactory.GetInt(25528), channel, null, (ChannelParameterKind)KeyFactory.GetInt(25532), oscIndex, null, null);
                        // The value returned by RegisterEntry, not the object built on the line
                        // above, is what gets stored by id.
                        entry = RegisterEntry(entry);
                        // A later channel that yields the same channelId replaces the earlier
                        // entry.
                        channelSettingsById[channelId] = entry;
                    }
                    // Every active channel gets a layer entry and a name path, whatever the mixer
                    // model. The path is numbered from channelId, not from oscIndex.
                    entry = LayerEntry.CreateForChannelLayer(channelRules, channel);
                    entryIndex[entry.Label] = entry;
                    string nameOscPath = string.Format(Messages.Get(110949), channelId + KeyFactory.GetInt(25536));
                    channelSettingsByLabel[nameOscPath] = entry;
                }
            } finally {
                channelEnumerator.Dispose();
            }
            outputEntries = new List<LayerEntry>();
            auxEntries = new List<LayerEntry>();
            List<CanalesEnum> outputChannels = new List<CanalesEnum>();
            // Output candidates are ChannelOrder followed by one fixed layer's channels, then by
            // another layer's channels when the map holds that layer.
            outputChannels.AddRange(channelRules.ChannelOrder);
            outputChannels.AddRange(channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetInt(25540)]);
            if (channelRules.LayerChannelMap.ContainsKey((CapasCanalesEnum)KeyFactory.GetInt(25544))) {
                outputChannels.AddRange(channelRules.LayerChannelMap[(CapasCanalesEnum)KeyFactory.GetInt(25548)]);
            }
            channelEnumerator = outputChannels.GetEnumerator();
            try {
                while (channelEnumerator.MoveNext()) {
                    CanalesEnum channel = channelEnumerator.Current;
                    // Channel value 0 is skipped. Each other channel adds two entries with
                    // different layers and kinds, so outputEntries holds them in pairs, in
                    // candidate order.
                    if ((int)channel != 0) {
                        entry = new LayerEntry(channelRules, (CapasCanalesEnum)KeyFactory.GetInt(25552), channel, null, (ChannelParameterKind)KeyFactory.GetInt(25556), null, null, null);
                        entryIndex[entry.Label] = entry;
                        outputEntries.Add(entry);
                        entry = new LayerEntry(channelRules, (CapasCanalesEnum)KeyFactory.GetInt(25560), channel, null, (ChannelParameterKind)KeyFactory.GetInt(25564), null, null, null);
                        entryIndex[entry.Label] = entry;
                        outputEntries.Add(entry);
                    }
                }
            } finally {
                channelEnumerator.Dispose();
            }
            List<CapasCanalesEnum>.Enumerator layerEnumerator = channelRules.VisibleLayers.GetEnumerator();
            try {
                while (layerEnumerator.MoveNext()) {
                    CapasCanalesEnum layer = layerEnumerator.Current;
                    // Each visible layer adds two entries with fixed channel values, in pairs, to
                    // auxEntries.
                    entry = new LayerEntry(channelRules, layer, (CanalesEnum)KeyFactory.GetInt(25568), null, (ChannelParameterKind)KeyFactory.GetInt(25572), null, null, null);
                    entryIndex[entry.Label] = entry;
                    auxEntries.Add(entry);
                    entry = new LayerEntry(channelRules, layer, (CanalesEnum)KeyFactory.GetInt(25576), null, (ChannelParameterKind)KeyFactory.GetInt(25580), null, null, null);
                    entryIndex[entry.Label] = entry;
                    auxEntries.Add(entry);
                }
            } finally {
                layerEnumerator.Dispose();
            }
            // This pass must run last, because it reads the fully built channelSettingsByLabel. A
            // control is copied only when the path has a non-null entry and channelControls holds
            // a control under the same path. Paths that share an entry label overwrite one another
            // in globalControls.
            Dictionary<string, LayerEntry>.Enumerator pathEnumerator = channelSettingsByLabel.GetEnumerator();
            Mapeado control = default(Mapeado);
            try {
                while (pathEnumerator.MoveNext()) {
                    KeyValuePair<string, LayerEntry> pair = pathEnumerator.Current;
                    if (pair.Value != null) {
                        if (channelControls.TryGetValue(pair.Key, out control)) {
                            globalControls[pair.Value.Label] = control;
                        }
                    }
                }
            } finally {
                pathEnumerator.Dispose();
            }
        }
        /// <summary>
        /// channelLayer is returned in primary or secondary layer mode, or when it equals one fixed
        /// value. In every other case a fixed fallback layer is returned.
        /// </summary>
        CapasCanalesEnum ResolveCurrentLayer() { 
            if (!IsPrimaryLayerMode()) {
                if (!IsSecondaryLayerMode() && (int)channelLayer != KeyFactory.GetInt(25584)) {
                    return (CapasCanalesEnum)KeyFactory.GetInt(25588);
                }
            }
            return channelLayer;
        }
        /// <summary>
        /// This overload drops the resolved layer and returns only the index.
        /// </summary>
        int GetCurrentLayerIndex() { 
            CapasCanalesEnum layer;
            return GetCurrentLayerIndex(out layer);
        }
        int GetCurrentLayerIndex( out CapasCanalesEnum layer ) { 
            // A fixed default is returned when no offset has been stored yet for the resolved
            // layer.
            int index = KeyFactory.GetInt(25592);
            layer = ResolveCurrentLayer();
            if (channelOffsets.ContainsKey(layer)) {
                index = channelOffsets[layer];
            }
            return index;
        }
        void IncrementLayerValue() { 
            CapasCanalesEnum layer;
            // The offset is written back under the resolved layer, which creates the key if it was
            // absent. The new value is not clamped here.
            int index = GetCurrentLayerIndex(out layer) + KeyFactory.GetInt(25596);
            channelOffsets[layer] = index;
        }
        void DecrementLayerValue() { 
            CapasCanalesEnum layer;
            // This mirrors IncrementLayerValue with the step subtracted. It also starts from the
            // default when the layer has no stored offset.
            int index = GetCurrentLayerIndex(out layer) - KeyFactory.GetInt(25600);
            channelOffsets[layer] = index;
        }
    }
}

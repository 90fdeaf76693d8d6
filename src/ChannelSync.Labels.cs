/*
 * Builds the display texts for a mixer channel strip and sends them to every Sheet found in
 * configuration.Sources. SendChannelLabel picks a label from channelRules.MixerModel, then from
 * channel, then from activeChannelLayer, and writes it as tertiary text. SendEffectLabel pads an
 * effect name to a fixed width and writes a layer suffix over its right end as secondary text.
 * WriteTrackName puts one entry's normalized text on a sheet page, and IsEffectSelected turns
 * effectLayer into a flag. All four methods read the class's shared fields rather than taking them
 * as arguments, except WriteTrackName, which gets its sheet, index and entry passed in.
 */
namespace Holders
{
    using System;
    using System.Linq;
    using EvbeRo.ControladorVirtual;
    
    
    internal partial class ChannelSync {
        
        /// <summary>
        /// The label starts as null and is set by at most one branch of the nested tests. Only two
        /// mixer models are handled. Any other model, or any channel or layer value that no branch
        /// matches, leaves the label null, so no sheet is written and each keeps its previous
        /// tertiary text.
        /// </summary>
        private void SendChannelLabel() {
            string label = null;
            // Mixer model 0 is tested first; the else branch handles one more model value taken
            // from NumericConstants.
            if ((((int)(channelRules.MixerModel)) == 0)) {
                // Channel 0 takes its label from the active channel layer; every other channel
                // value takes its label from the channel number itself.
                if ((((int)(channel)) == 0)) {
                    // GetValueOrDefault returns 0 for a null layer, so without the HasValue test a
                    // missing layer would match whenever this constant is 0.
                    if (((((int)(activeChannelLayer.GetValueOrDefault())) == NumericConstants.Get(26824))
                                    && activeChannelLayer.HasValue)) {
                        label = StringTable.Get(110809);
                    }
                    else {
                        // Each comparison is turned into 1 or 0 and matched against a constant, so
                        // this pair acts as a range test on the layer value. It only passes
                        // together with the HasValue check on the same field.
                        if (((((((int)(activeChannelLayer.GetValueOrDefault())) < NumericConstants.Get(26828)) ? 1 : 0) == NumericConstants.Get(26832))
                                        && activeChannelLayer.HasValue)
                                        && ((((((int)(activeChannelLayer.GetValueOrDefault())) > NumericConstants.Get(26836)) ? 1 : 0) == NumericConstants.Get(26840))
                                        && activeChannelLayer.HasValue)) {
                            // The format string receives one argument: the layer value shifted by
                            // subtracting one constant and adding another.
                            string format = StringTable.Get(9584);
                            System.Nullable<int> layerNumber;
                            if ((!activeChannelLayer.HasValue)) {
                                layerNumber = null;
                            }
                            else {
                                // The outer condition already requires HasValue, so this arm is
                                // the one taken here; a null Nullable<int> would format as an
                                // empty string.
                                layerNumber = new System.Nullable<int>(((((int)(activeChannelLayer.GetValueOrDefault()))
                                                - NumericConstants.Get(26848))
                                                + NumericConstants.Get(26844)));
                            }
                            label = string.Format(format, layerNumber.ToString());
                        }
                        else {
                            // Second layer range for channel 0, checked only when the first range
                            // fails, with its own bounds, shift constants and format string.
                            if (((((((int)(activeChannelLayer.GetValueOrDefault())) < NumericConstants.Get(26852)) ? 1 : 0) == NumericConstants.Get(26856))
                                            && activeChannelLayer.HasValue)
                                            && ((((((int)(activeChannelLayer.GetValueOrDefault())) > NumericConstants.Get(26860)) ? 1 : 0) == NumericConstants.Get(26864))
                                            && activeChannelLayer.HasValue)) {
                                string format = StringTable.Get(111135);
                                System.Nullable<int> layerNumber;
                                if ((!activeChannelLayer.HasValue)) {
                                    layerNumber = null;
                                }
                                else {
                                    layerNumber = new System.Nullable<int>(((((int)(activeChannelLayer.GetValueOrDefault()))
                                                    - NumericConstants.Get(26872))
                                                    + NumericConstants.Get(26868)));
                                }
                                // If neither range matches and the layer is not the single value
                                // tested first, label stays null.
                                label = string.Format(format, layerNumber.ToString());
                            }
                        }
                    }
                }
                else {
                    // Channels in this range get a number of base plus channel minus offset, then
                    // formatted by ToString. Changing the range bounds without the offset
                    // shifts every displayed number.
                    if (((((int)(channel))
                                    >= NumericConstants.Get(26876))
                                    && (((int)(channel))
                                    <= NumericConstants.Get(26880)))) {
                        // The displayed number is base plus channel minus offset: a channel at the
                        // range's lower bound shows base plus lower bound minus offset, and each
                        // step up in channel adds one.
                        int number = NumericConstants.Get(26884);
                        number = (number + (((int)(channel))));
                        number = (number - NumericConstants.Get(26888));
                        label = number.ToString();
                    }
                    else {
                        // A single channel value outside the first range maps to a fixed string
                        // instead of a number.
                        if ((((int)(channel)) == NumericConstants.Get(26892))) {
                            label = StringTable.Get(111138);
                        }
                        else {
                            // This range uses the same base-plus-channel-minus-offset arithmetic
                            // as the first, with its own constants, and the result goes into a
                            // format string rather than standing alone.
                            if (((((int)(channel))
                                            >= NumericConstants.Get(26896))
                                            && (((int)(channel))
                                            <= NumericConstants.Get(26900)))) {
                                string format = StringTable.Get(111143);
                                int number = NumericConstants.Get(26904);
                                number = (number + (((int)(channel))));
                                number = (number - NumericConstants.Get(26908));
                                label = string.Format(format, number.ToString());
                            }
                        }
                    }
                }
            }
            else {
                // Second supported mixer model; its channel 0 branch tests two exact layer values
                // and then three layer groups from channelRules.
                if ((((int)(channelRules.MixerModel))
                            == NumericConstants.Get(26912))) {
                    // As with the first model, channel 0 is labelled from the active layer and any
                    // other channel from its own value.
                    if ((((int)(channel)) == 0)) {
                        if (((((int)(activeChannelLayer.GetValueOrDefault())) == NumericConstants.Get(26916))
                                        && activeChannelLayer.HasValue)) {
                            label = StringTable.Get(110809);
                        }
                        else {
                            if (((((int)(activeChannelLayer.GetValueOrDefault())) == NumericConstants.Get(26920))
                                            && activeChannelLayer.HasValue)) {
                                label = StringTable.Get(111146);
                            }
                            else {
                                // Unlike the equality tests above, the group checks pass
                                // GetValueOrDefault without a HasValue guard, so a null layer is
                                // tested as 0.
                                if (channelRules.IsThirdLayerGroup(activeChannelLayer.GetValueOrDefault())) {
                                    System.Nullable<int> layerNumber;
                                    if ((!activeChannelLayer.HasValue)) {
                                        layerNumber = null;
                                    }
                                    else {
                                        // Shift rule as elsewhere: layer minus one constant plus
                                        // another.
                                        layerNumber = new System.Nullable<int>(((((int)(activeChannelLayer.GetValueOrDefault()))
                                                        - NumericConstants.Get(26928))
                                                        + NumericConstants.Get(26924)));
                                    }
                                    // The number is right-aligned by PadLeft to a fixed width; a
                                    // null layerNumber gives an empty string, which pads to all
                                    // spaces.
                                    label = layerNumber.ToString().PadLeft(NumericConstants.Get(26932));
                                    // The loop calls Sheet.ShiftText once for each position from
                                    // the start constant up to, but not including, the limit,
                                    // advancing by the step constant, and feeds each result into
                                    // the next call.
                                    for (int position = NumericConstants.Get(26936);
                                        (position < NumericConstants.Get(26944));
                                        position = (position + NumericConstants.Get(26940))) {
                                        label = Sheet.ShiftText(label, position);
                                    }
                                }
                                else {
                                    // The group checks run in order, third, fourth, fifth, and the
                                    // first group that accepts the layer decides the label.
                                    if (channelRules.IsFourthLayerGroup(activeChannelLayer.GetValueOrDefault())) {
                                        string format = StringTable.Get(111135);
                                        System.Nullable<int> layerNumber;
                                        if ((!activeChannelLayer.HasValue)) {
                                            layerNumber = null;
                                        }
                                        else {
                                            layerNumber = new System.Nullable<int>(((((int)(activeChannelLayer.GetValueOrDefault()))
                                                            - NumericConstants.Get(26952))
                                                            + NumericConstants.Get(26948)));
                                        }
                                        label = string.Format(format, layerNumber.ToString());
                                    }
                                    else {
                                        // Last group for this model; a layer in none of the three
                                        // groups leaves label null.
                                        if (channelRules.IsFifthLayerGroup(activeChannelLayer.GetValueOrDefault())) {
                                            string format = StringTable.Get(31501);
                                            System.Nullable<int> layerNumber;
                                            if ((!activeChannelLayer.HasValue)) {
                                                layerNumber = null;
                                            }
                                            else {
                                                layerNumber = new System.Nullable<int>(((((int)(activeChannelLayer.GetValueOrDefault()))
                                                                - NumericConstants.Get(26960))
                                                                + NumericConstants.Get(26956)));
                                            }
                                            label = string.Format(format, layerNumber.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // Non-zero channels for this model are checked against two numeric ranges,
                        // two single values and a final range, in that order.
                        if (((((int)(channel))
                                        >= NumericConstants.Get(26964))
                                        && (((int)(channel))
                                        <= NumericConstants.Get(26968)))) {
                            // Same numbering rule as the first model: base plus channel minus
                            // offset, then ToString.
                            int number = NumericConstants.Get(26972);
                            number = (number + (((int)(channel))));
                            number = (number - NumericConstants.Get(26976));
                            label = number.ToString();
                        }
                        else {
                            if (((((int)(channel))
                                            >= NumericConstants.Get(26980))
                                            && (((int)(channel))
                                            <= NumericConstants.Get(26984)))) {
                                // The second range feeds the same arithmetic into a format string.
                                string format = StringTable.Get(9542);
                                int number = NumericConstants.Get(26988);
                                number = (number + (((int)(channel))));
                                number = (number - NumericConstants.Get(26992));
                                label = string.Format(format, number.ToString());
                            }
                            else {
                                // Two single channel values each map to their own fixed string.
                                if ((((int)(channel)) == NumericConstants.Get(26996))) {
                                    label = StringTable.Get(111151);
                                }
                                else {
                                    if ((((int)(channel)) == NumericConstants.Get(27000))) {
                                        label = StringTable.Get(111156);
                                    }
                                    else {
                                        if (((((int)(channel))
                                                        >= NumericConstants.Get(27004))
                                                        && (((int)(channel))
                                                        <= NumericConstants.Get(27008)))) {
                                            // The label is the text of channel.ToString() with
                                            // every character before a constant index dropped.
                                            // Substring throws ArgumentOutOfRangeException when
                                            // that index is beyond the length of the text.
                                            label = channel.ToString().Substring(NumericConstants.Get(27012));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Sheets are written only after the label is fully built, and only when
            // it is not null or empty.
            if (!string.IsNullOrEmpty(label)) {
                // ToList copies the Sheet sources into a list before the loop, so each sheet in
                // that copy receives the same label.
                foreach (Sheet item in configuration.Sources.OfType<Sheet>().ToList()) {
                    item.SetTertiaryText(label);
                }
            }
        }
        
        /// <summary>
        /// The effect name defaults to one string, and the switch replaces it for seven effect
        /// layers. Any other effectLayer value keeps the default.
        /// </summary>
        private void SendEffectLabel() {
            string effectName = StringTable.Get(111161);
            switch (effectLayer) {
                case CapasEfectosEnum.Compresor:
                    effectName = StringTable.Get(111168);
                    break;
                case CapasEfectosEnum.Ecualizador:
                    // The equalizer name includes the low and high band fields, formatted into two
                    // placeholders.
                    effectName = string.Format(StringTable.Get(111177), equalizerBandLow, equalizerBandHigh);
                    break;
                case CapasEfectosEnum.Gain:
                    effectName = StringTable.Get(43444);
                    break;
                case CapasEfectosEnum.Gate:
                    effectName = StringTable.Get(43453);
                    break;
                case CapasEfectosEnum.Pan:
                    effectName = StringTable.Get(43502);
                    break;
                case CapasEfectosEnum.FadersToKnobs:
                    effectName = StringTable.Get(111196);
                    break;
                case CapasEfectosEnum.PreampHPF:
                    effectName = StringTable.Get(111203);
                    break;
            }
            // PadRight only lengthens, so a name longer than the width is kept whole and the text
            // is longer than the width.
            string text = effectName.PadRight(NumericConstants.Get(27016));
            // An empty suffix leaves the padded text unchanged in the overwrite step below, which
            // is what happens when no layer test matches.
            string suffix = "";
            // The upper-cased layer name is used only for the prefix tests after the exact-value
            // tests.
            string layerName = channelLayer.ToString().ToUpper();

            // Layer 0 and six constant layer values each get a fixed suffix; only the remaining
            // layers are recognized by the prefix of their name.
            if ((((int)(channelLayer)) == 0)) {
                suffix = StringTable.Get(110809);
            }
            else {
                if ((((int)(channelLayer)) == NumericConstants.Get(27020))) {
                    suffix = StringTable.Get(111210);
                }
                else {
                    if ((((int)(channelLayer)) == NumericConstants.Get(27024))) {
                        suffix = StringTable.Get(111215);
                    }
                    else {
                        if ((((int)(channelLayer)) == NumericConstants.Get(27028))) {
                            suffix = StringTable.Get(111220);
                        }
                        else {
                            if ((((int)(channelLayer)) == NumericConstants.Get(27032))) {
                                suffix = StringTable.Get(111227);
                            }
                            else {
                                if ((((int)(channelLayer)) == NumericConstants.Get(27036))) {
                                    suffix = StringTable.Get(111236);
                                }
                                else {
                                    if ((((int)(channelLayer)) == NumericConstants.Get(27040))) {
                                        suffix = StringTable.Get(111245);
                                    }
                                    else {
                                        if (layerName.StartsWith(StringTable.Get(109999))) {
                                            // The layer value is shifted by subtracting one
                                            // constant and adding another. Results below a limit
                                            // use one format, and the rest use another.
                                            int number = ((((int)(channelLayer))
                                                            - NumericConstants.Get(27044))
                                                            + NumericConstants.Get(27048));
                                            if ((number < NumericConstants.Get(27052))) {
                                                suffix = string.Format(StringTable.Get(111254), number);
                                            }
                                            else {
                                                suffix = string.Format(StringTable.Get(111267), number);
                                            }
                                        }
                                        else {
                                            // Layers whose name has the second prefix get their
                                            // own format and shift constants, with no limit test.
                                            if (layerName.StartsWith(StringTable.Get(110855))) {
                                                suffix = string.Format(StringTable.Get(111278), ((((int)(channelLayer)) - NumericConstants.Get(27056)) + NumericConstants.Get(27060)));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The suffix overwrites the last characters of the padded text, so the total length
            // stays the same. For a 10-character text and a 2-character suffix, position is 8 and
            // characters 8 and 9 are replaced. A suffix longer than the text makes position
            // negative, and Remove then throws ArgumentOutOfRangeException.
            int position = text.Length - suffix.Length;
            text = text.Remove(position, suffix.Length);
            text = text.Insert(position, suffix);
            // Same rule as the channel label: sheets are written only when the final text is
            // not null or empty.
            if (!string.IsNullOrEmpty(text)) {
                foreach (Sheet item in configuration.Sources.OfType<Sheet>().ToList()) {
                    item.SetSecondaryText(text);
                }
            }
        }

        /// <summary>
        /// Writes one layer entry's value text to a single page of the given sheet.
        /// </summary>
        private void WriteTrackName(Sheet sheet, int index, LayerEntry entry) {
            // The track name is written only when the sheet settings have LCDs. Otherwise the
            // sheet is left unchanged.
            if (sheet.Settings.LCDs) {
                // The text is entry.ValueText passed through TextFormatter.Normalize before it is
                // sent.
                string text = TextFormatter.Normalize(entry.ValueText);
                // The page kind is a constant plus index, so consecutive indexes address
                // consecutive MidiChannel values. Casting an int to an enum does not check that the
                // value is defined.
                sheet.UpdatePageText(((MidiChannel)((NumericConstants.Get(27064) + index))),
                                ((Sheet.ChangeSource)(NumericConstants.Get(27068))),
                                text,
                                (NumericConstants.Get(27072) != 0));
            }
        }

        /// <summary>
        /// Reports a flag that depends only on effectLayer.
        /// </summary>
        private bool IsEffectSelected() {
            // When effectLayer is 0 or equals this constant, the result does not depend on the
            // layer value.
            if (((((int)(effectLayer)) != 0)
                        && (((int)(effectLayer)) != NumericConstants.Get(27076)))) {
                // For any other layer, the result is true only when effectLayer equals one
                // specific constant.
                return (((int)(effectLayer)) == NumericConstants.Get(27080));
            }
            // The fixed result is true when this constant is non-zero and false when it is 0.
            return (NumericConstants.Get(27084) != 0);
        }
    }
}

/*
 * Drives a digital mixer by sending address/value pairs through SendMessage, picking each address
 * and value from per-model tables indexed by modelIndex. Connect must succeed first: it creates
 * the mixer, chooses modelIndex from the mixer's file version, reads the level range and derives
 * channelOffset, which SetChannelPan later uses to pick its pan path. SetLevel sends level
 * messages for the layer or channel group and remembers the last group in channelState, so
 * repeated calls send nothing unless forced. SetChannelPan calls SetLevel before sending pan,
 * SelectLayer maps a layer to one message, and the Update methods send the model's refresh value
 * to one address each.
 */
using System;
namespace Holders
{
    internal class X32ChannelListener : ChannelListener
    {
        private static int staticSlotA;
        private static int staticSlotB;
        /// <summary>
        /// Each ByModel array holds one entry per mixer model and is read at modelIndex, so every
        /// array must have an entry for any index Connect can choose.
        /// </summary>
        private int[] panValueByModel;
        /// <summary>
        /// Indexed by [modelIndex, slot]; the slot is computed in SetChannelPan from the layer or
        /// channel, and a slot past the second dimension throws IndexOutOfRangeException.
        /// </summary>
        private int[,] panAddressTable;
        private int[] levelAddressByModel;
        private int[] inputLevelValueByModel;
        private int[] auxLevelValueByModel;
        private int[] fxLevelValueByModel;
        private int[] mainLevelValueByModel;
        private int[] dcaAddressByModel;
        private int[] dcaFxAddressByModel;
        private int[] matrixValuesAddressByModel;
        private int[] matrixLevelsAddressByModel;
        private int[] muteAddressByModel;
        private int[] soloAddressByModel;
        private int[] mainLayerValueByModel;
        private int[] bus1And2ValueByModel;
        private int[] bus3And4ValueByModel;
        private int[] bus5And6ValueByModel;
        private int[] bus7And8ValueByModel;
        private int[] bus9And10ValueByModel;
        private int[] bus11And12ValueByModel;
        private int[] fx1And2ValueByModel;
        private int[] fx3And4ValueByModel;
        private int[] mainLayerAddressByModel;
        private int[] monitorLayerAddressByModel;
        private int[] oddLayerAddressByModel;
        private int[] evenLayerAddressByModel;
        private int[] minimumOffsetByModel;
        /// <summary>
        /// Written by CalculateLevelRange during Connect and compared with a threshold in
        /// SetChannelPan to choose between its two pan paths.
        /// </summary>
        private int channelOffset;
        /// <summary>
        /// Last level group sent by SetLevel; starts at Idle (0) and lets SetLevel skip resending
        /// the same group.
        /// </summary>
        private ChannelState channelState;
        /// <summary>
        /// Derives the level scaling from the mixer's reported range. Example: range 200 with
        /// rangeByModel 100 gives ratio and scale 2.0; baseByModel 10 scaled is 20, so upper 150
        /// gives channelOffset 130. Convert.ToInt32 rounds to the nearest integer, and halves go to
        /// the even neighbour.
        /// </summary>
        private void CalculateLevelRange(int upper, int range, out double scale, out double ratio, out int upperResult)
        {
            ratio = (double)range / rangeByModel[modelIndex];
            scale = ratio;
            channelOffset = upper - Convert.ToInt32(baseByModel[modelIndex] * scale);
            // An offset below the model's minimum is replaced by a fixed constant, so
            // channelOffset never ends up below that floor from the formula alone.
            if (channelOffset < minimumOffsetByModel[modelIndex])
                channelOffset = KeyFactory.GetInt(0x5878);
            // upper is passed through unchanged so Connect can store it alongside the derived
            // scale.
            upperResult = upper;
        }
        public override bool Connect()
        {
            // A new mixer is created on every call, replacing any earlier one.
            mixer = new DigitalMixer((EvbeRo.Modelo.ModeloMezcladorDigitalEnum)KeyFactory.GetInt(0x587C));
            bool connected = mixer.Connect();
            if (connected)
            {
                System.Nullable<int> upper;
                System.Nullable<int> range;
                System.Diagnostics.FileVersionInfo versionInfo = mixer.VersionInfo;
                // Default model index, replaced below when the reported version falls in the older
                // range.
                modelIndex = KeyFactory.GetInt(0x5880);
                // Older versions are a major part below one constant, or a major part equal to
                // another constant with a minor part below a third. Those versions switch to the
                // alternate index.
                if (versionInfo.FileMajorPart < KeyFactory.GetInt(0x5884) || versionInfo.FileMajorPart == KeyFactory.GetInt(0x5888) && versionInfo.FileMinorPart < KeyFactory.GetInt(0x588C))
                    modelIndex = KeyFactory.GetInt(0x5890);
                // The returned result becomes the range read's outcome, so a failed read makes
                // Connect return false even though the mixer connected. upper and range are only
                // dereferenced after a successful read.
                connected = TryReadRange(out upper, out range);
                if (connected)
                    CalculateLevelRange(upper.Value, range.Value, out levelScale, out levelRatio, out levelOffset);
            }
            else
            {
                // Clearing mixer makes SetLevel, SetChannelPan and SelectLayer do nothing until a
                // later Connect succeeds.
                mixer = null;
            }
            return connected;
        }
        public override void SetLevel(EvbeRo.ControladorVirtual.CapasCanalesEnum layer, EvbeRo.ControladorVirtual.CanalesEnum channel, bool force)
        {
            // Pause after each send, paced so consecutive level messages are not sent back to
            // back.
            int delay = KeyFactory.GetInt(0x58D8);
            if (mixer != null)
            {
                // The layer test is checked before any channel test. If the layer matches but the
                // state is already current and force is false, nothing is sent and the channel
                // branches are not tried.
                if ((int)layer == KeyFactory.GetInt(0x58DC) || (int)layer >= KeyFactory.GetInt(0x58E0) && (int)layer <= KeyFactory.GetInt(0x58E4))
                {
                    // Skipped when channelState already equals this branch's constant; force
                    // bypasses the check and always resends.
                    if (force || (int)channelState != KeyFactory.GetInt(0x58E8))
                    {
                        channelState = (ChannelState)KeyFactory.GetInt(0x58EC);
                        SendMessage(levelAddressByModel[modelIndex], mainLevelValueByModel[modelIndex]);
                        System.Threading.Thread.Sleep(delay);
                        return;
                    }
                }
                else if ((int)channel >= KeyFactory.GetInt(0x58F0) && (int)channel <= KeyFactory.GetInt(0x58F4))
                {
                    if (force || (int)channelState != KeyFactory.GetInt(0x58F8))
                    {
                        channelState = (ChannelState)KeyFactory.GetInt(0x58FC);
                        // Sends the same input-level message a fixed number of times, with the
                        // loop bounds and step all coming from constants, and pauses after each
                        // send.
                        for (int i = KeyFactory.GetInt(0x5900); i < KeyFactory.GetInt(0x5908); i += KeyFactory.GetInt(0x5904))
                        {
                            SendMessage(levelAddressByModel[modelIndex], inputLevelValueByModel[modelIndex]);
                            System.Threading.Thread.Sleep(delay);
                        }
                        return;
                    }
                }
                else if ((int)channel >= KeyFactory.GetInt(0x590C) && (int)channel <= KeyFactory.GetInt(0x5910))
                {
                    if (force || (int)channelState != KeyFactory.GetInt(0x5914))
                    {
                        channelState = (ChannelState)KeyFactory.GetInt(0x5918);
                        // Same repeated-send pattern as the input branch, using the aux level
                        // value.
                        for (int j = KeyFactory.GetInt(0x591C); j < KeyFactory.GetInt(0x5924); j += KeyFactory.GetInt(0x5920))
                        {
                            SendMessage(levelAddressByModel[modelIndex], auxLevelValueByModel[modelIndex]);
                            System.Threading.Thread.Sleep(delay);
                        }
                        return;
                    }
                }
                else if ((int)channel >= KeyFactory.GetInt(0x5928) && (int)channel <= KeyFactory.GetInt(0x592C))
                {
                    if (force || (int)channelState != KeyFactory.GetInt(0x5930))
                    {
                        channelState = (ChannelState)KeyFactory.GetInt(0x5934);
                        SendMessage(levelAddressByModel[modelIndex], fxLevelValueByModel[modelIndex]);
                        System.Threading.Thread.Sleep(delay);
                        return;
                    }
                }
            }
        }
        public override void SetChannelPan(EvbeRo.ControladorVirtual.CapasCanalesEnum layer, EvbeRo.ControladorVirtual.CanalesEnum channel)
        {
            int delay = KeyFactory.GetInt(0x5938);
            if (mixer != null)
            {
                // Level is set first so the pan message follows the matching level state. The
                // force flag is true only when the constant is non-zero.
                SetLevel(layer, channel, KeyFactory.GetInt(0x593C) != 0x0);
                if ((int)layer == KeyFactory.GetInt(0x5940) || (int)layer >= KeyFactory.GetInt(0x5944) && (int)layer <= KeyFactory.GetInt(0x5948))
                {
                    int panIndex;
                    // channelOffset comes from Connect. Above the threshold, one direct table
                    // entry is sent; otherwise two messages go out with addresses shifted down by
                    // baseByModel.
                    if (channelOffset > KeyFactory.GetInt(0x594C))
                    {
                        if ((int)layer == KeyFactory.GetInt(0x5950))
                        {
                            // For one specific layer the slot follows the channel number; for the
                            // other matching layers it follows the layer number, each shifted by
                            // constants.
                            panIndex = KeyFactory.GetInt(0x5954) + (int)channel - KeyFactory.GetInt(0x5958);
                        }
                        else
                        {
                            panIndex = KeyFactory.GetInt(0x595C) + (int)layer - KeyFactory.GetInt(0x5960);
                        }
                        SendMessage(panAddressTable[modelIndex, panIndex], panValueByModel[modelIndex]);
                        return;
                    }
                    else
                    {
                        // First message of the low-offset path: a fixed slot's address minus the
                        // model base, carrying the model range reduced by a constant. It is
                        // followed by a pause before the per-slot message.
                        SendMessage(panAddressTable[modelIndex, KeyFactory.GetInt(0x5964)] - baseByModel[modelIndex], rangeByModel[modelIndex] - KeyFactory.GetInt(0x5968));
                        System.Threading.Thread.Sleep(delay);
                        int offsetIndex;
                        if ((int)layer == KeyFactory.GetInt(0x596C))
                        {
                            offsetIndex = KeyFactory.GetInt(0x5970) + (int)channel - KeyFactory.GetInt(0x5974);
                        }
                        else
                        {
                            offsetIndex = KeyFactory.GetInt(0x5978) + (int)layer - KeyFactory.GetInt(0x597C);
                        }
                        SendMessage(panAddressTable[modelIndex, offsetIndex] - baseByModel[modelIndex], panValueByModel[modelIndex]);
                        return;
                    }
                }
                else if ((int)channel >= KeyFactory.GetInt(0x5980) && (int)channel <= KeyFactory.GetInt(0x5984))
                {
                    // Input channels map to slots counted from the start of the input range.
                    int inputIndex = (int)channel - KeyFactory.GetInt(0x5988);
                    SendMessage(panAddressTable[modelIndex, inputIndex], panValueByModel[modelIndex]);
                    return;
                }
                else if ((int)channel >= KeyFactory.GetInt(0x598C) && (int)channel <= KeyFactory.GetInt(0x5990))
                {
                    // Aux channels are counted from their range start and then moved past the
                    // input slots by a constant.
                    int auxIndex = (int)channel - KeyFactory.GetInt(0x5994) + KeyFactory.GetInt(0x5998);
                    SendMessage(panAddressTable[modelIndex, auxIndex], panValueByModel[modelIndex]);
                    return;
                }
                else if ((int)channel >= KeyFactory.GetInt(0x599C) && (int)channel <= KeyFactory.GetInt(0x59A0))
                {
                    // FX channels follow the same pattern, starting at their own constant slot.
                    int fxIndex = (int)channel - KeyFactory.GetInt(0x59A4) + KeyFactory.GetInt(0x59A8);
                    SendMessage(panAddressTable[modelIndex, fxIndex], panValueByModel[modelIndex]);
                }
            }
        }
        public override void SelectLayer(EvbeRo.ControladorVirtual.CapasCanalesEnum layer)
        {
            if (mixer != null)
            {
                switch (layer)
                {
                    // DCA and numbered matrix layers fall through to a break and send nothing.
                    // Enum values not listed here also send nothing.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.DCAs:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.DCAsFX:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix1:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix2:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix3:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix4:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix5:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix6:
                        break;
                    // These layers share the main layer address and value.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.LR:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.CustomLayout1:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.CustomLayout2:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Matrix:
                        SendMessage(mainLayerAddressByModel[modelIndex], mainLayerValueByModel[modelIndex]);
                        break;
                    // The monitor layer uses its own address but the same value as the main layer.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.MC:
                        SendMessage(monitorLayerAddressByModel[modelIndex], mainLayerValueByModel[modelIndex]);
                        break;
                    // Buses and FX layers come in pairs that share one value. The first of each
                    // pair is sent to the odd-layer address and the second to the even-layer
                    // address.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus1:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus1And2ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus2:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus1And2ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus3:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus3And4ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus4:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus3And4ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus5:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus5And6ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus6:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus5And6ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus7:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus7And8ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus8:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus7And8ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus9:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus9And10ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus10:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus9And10ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus11:
                        SendMessage(oddLayerAddressByModel[modelIndex], bus11And12ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus12:
                        SendMessage(evenLayerAddressByModel[modelIndex], bus11And12ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX1:
                        SendMessage(oddLayerAddressByModel[modelIndex], fx1And2ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX2:
                        SendMessage(evenLayerAddressByModel[modelIndex], fx1And2ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX3:
                        SendMessage(oddLayerAddressByModel[modelIndex], fx3And4ValueByModel[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX4:
                        SendMessage(evenLayerAddressByModel[modelIndex], fx3And4ValueByModel[modelIndex]);
                        break;
                }
            }
        }
        /// <summary>
        /// Each Update method sends the model's refresh value to one per-model address, covering
        /// DCAs, DCA FX, matrix values, matrix levels, mutes and solos in turn.
        /// </summary>
        public void UpdateDcaValues()
        {
            SendMessage(dcaAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void UpdateDcaFxValues()
        {
            SendMessage(dcaFxAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void UpdateMatrixValues()
        {
            SendMessage(matrixValuesAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void UpdateMatrixLevels()
        {
            SendMessage(matrixLevelsAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void UpdateMuteStates()
        {
            SendMessage(muteAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void UpdateSoloStates()
        {
            SendMessage(soloAddressByModel[modelIndex], refreshValueByModel[modelIndex]);
        }
        /// <summary>
        /// Values are compared as integers with constants in SetLevel rather than by name, so
        /// renumbering them changes which branch counts as already sent.
        /// </summary>
        private enum ChannelState
        {
            Idle = 0x0,
            Ready = 0x1,
            Sending = 0x2,
            Waiting = 0x3,
            Done = 0x4
        }
    }
}

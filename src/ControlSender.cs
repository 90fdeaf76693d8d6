/*
 * Exchanges control messages over UDP with a digital mixer at one fixed endpoint, and turns the
 * mixer's replies into channel-setting events. The constructor builds the endpoint and transport
 * and attaches the transport handlers. Start opens the transport and starts a timer. While
 * isRunning is set, each tick sends a fixed message and, if requestChannels is on, one request per
 * channel number for the current model. Replies under the request prefix are decoded from a byte
 * blob into ChannelSettings and raised as ValuesChanged, and other entries are passed on through
 * EntryReceived. GetNormalizedValue and GetScaledValue convert between a MIDI control's
 * ValorMin..ValorMax range and a fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using EvbeRo.ControladorVirtual;
using Core.Modelo;
using EvbeRo.Modelo;

namespace Holders {
/// <summary>
/// Two pieces of state are shared with the timer's thread-pool callback: isRunning, written by
/// Start and Stop, and the transport, opened in Start and closed in Stop.
/// </summary>
class ControlSender {
/// <summary>
/// Supplies MixerModel, ChannelOrder and FxReturnCount, which choose the port, the request list and
/// the layout used to decode each reply blob.
/// </summary>
private readonly ChannelRules rules;

/// <summary>
/// Besides forwarding entries, a subscriber here also gates decoding: with no subscriber,
/// OnEntryReceived does nothing, and ValuesChanged is never raised.
/// </summary>
public event EventHandler<EntryEventArgs> EntryReceived;
public event EventHandler<ChannelSettingsEventArgs> ValuesChanged;
        private readonly IPEndPoint endPoint;
private readonly bool requestChannels;
        private readonly UdpTransport transport;

        private Timer timer;
        private bool isRunning;

        /// <summary>
        /// IPAddress.Parse throws FormatException for a malformed address, so a bad address fails
        /// here, before any socket exists.
        /// </summary>
        public ControlSender(ChannelRules rules, bool requestChannels, string address) {
        this.rules = rules;
            this.requestChannels = requestChannels;
                // The mixers take OSC on their own fixed port: 10023 on the X32, 10024 on the XAir models.
                endPoint = new IPEndPoint(IPAddress.Parse(address), rules.MixerModel == ModeloMezcladorDigitalEnum.X32 ? 10023 : 10024);

                // The transport is bound to IPAddress.Any with settings taken from KeyFactory, and
                // it is not opened until Start.
                transport = new UdpTransport((TransportType)KeyFactory.GetInt32(28972), IPAddress.Any, KeyFactory.GetInt32(28976), KeyFactory.GetInt32(28980) != 0);
                transport.ConsumeErrors = KeyFactory.GetInt32(28984) != 0;

                // Handlers are attached before Start opens the transport, so the first packets
                // that arrive already reach OnEntryReceived.
                transport.ConnectionChanged += OnConnectionChanged;
                transport.EntryReceived += OnEntryReceived;
        }

        public IPEndPoint MixerEndPoint {
            get { return endPoint; }
        }

        /// <summary>
        /// The transport is opened before its Socket is published to TransportRegistry, and the
        /// timer is created last, so the first tick finds an open transport.
        /// </summary>
        public void Start() {
            isRunning = KeyFactory.GetInt32(28544) != 0;
            transport.Open();
            TransportRegistry.Socket = transport.Socket;

            // System.Threading.Timer runs OnTimerTick on a thread-pool thread, with the due time
            // and period taken from KeyFactory.
            timer = new Timer(OnTimerTick, null, KeyFactory.GetInt32(28548), KeyFactory.GetInt32(28552));
        }
        /// <summary>
        /// The whole body sits in a catch-all, because an exception escaping a thread-pool callback
        /// would end the process; a failed send only loses that tick.
        /// </summary>
        private void OnTimerTick(Object state) {
            try {
                if (isRunning) {
                    var message = new ControlMessage(endPoint, Messages.GetString(112820), null);
                    SendMessage(message);

                    if (requestChannels) {
                        Int32[] channels = null;

                        // Only two model branches build a channel list. For any other model,
                        // channels stays null and only the first message goes out.
                        if (rules.MixerModel == ModeloMezcladorDigitalEnum.XAIR) {
                        channels = new Int32[KeyFactory.GetInt32(28556)];
                        channels[KeyFactory.GetInt32(28560)] = KeyFactory.GetInt32(28564);
                        channels[KeyFactory.GetInt32(28568)] = KeyFactory.GetInt32(28572);
                        } else if ((int)rules.MixerModel == KeyFactory.GetInt32(28576)) {
                        channels = new Int32[KeyFactory.GetInt32(28580)];
                        channels[KeyFactory.GetInt32(28584)] = KeyFactory.GetInt32(28588);
                        channels[KeyFactory.GetInt32(28592)] = KeyFactory.GetInt32(28596);
                        }

                    if (channels != null) {
                        foreach (var channel in channels) {
                                // Each request uses the same address string that OnEntryReceived
                                // tests with StartsWith, so the mixer's replies to these requests
                                // take the decoding path there.
                                message = new ControlMessage(endPoint, Messages.GetString(112837), null);
                                String path = Messages.GetString(112852) + channel;
                                message.Append(path);

                                // For one model and one channel number only, two extra integer
                                // arguments follow the path.
                                if ((int)rules.MixerModel == KeyFactory.GetInt32(28604) && channel == KeyFactory.GetInt32(28608)) {
                                    message.Append(KeyFactory.GetInt32(28612));
                                    message.Append(KeyFactory.GetInt32(28616));
                                }
                                SendMessage(message);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }
        /// <summary>
        /// Clearing isRunning first makes later ticks skip sending. A tick already past that check
        /// may still call SendMessage after Close, and OnTimerTick swallows the resulting
        /// exception.
        /// </summary>
        public void Stop() {
            isRunning = KeyFactory.GetInt32(28624) != 0;
            transport.Close();

            try {
                if (timer!=null) {
                    timer.Dispose();
                    timer = null;
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Entries under the request prefix are decoded. The first data argument must be a byte
        /// array, or the cast throws to the transport. An address under the prefix that matches no
        /// branch still raises ValuesChanged, with an empty ChannelSettings.
        /// </summary>
        private void OnEntryReceived(Object sender, EntryEventArgs e) {
            if (EntryReceived != null) {
                if (e.Message.Address.StartsWith(Messages.GetString(112837))) {
                    var data = (Byte[])e.Message.Data[KeyFactory.GetInt32(28628)];
                    var settings = new ChannelSettings();
                    List<Single> values = null;

                    // The XAIR branch reads 16-bit values, and the other decoded model reads
                    // 32-bit values. The same blob holds a different number of values depending on
                    // which reader is used.
                    if (rules.MixerModel == ModeloMezcladorDigitalEnum.XAIR) {
                        values = ReadInt16Values(data);

                        if (e.Message.Address == Messages.GetString(112875)) {
                            var index = KeyFactory.GetInt32(28632);
                            // ChannelOrder fixes the wire order of the blob. Blank entries
                            // consume no values, and the index carries on into the layer reads, so
                            // reordering channels or layers shifts every later read. Running past
                            // the end of values throws.
                            foreach (var channel in rules.ChannelOrder) {
                                if (channel == CanalesEnum.Blank) continue;

                                // Channels from this threshold up are sent as a pair of values
                                // combined by Math.Max and advance the index further than
                                // single-value channels.
                                if ((int)channel >= KeyFactory.GetInt32(28636)) {
                                    settings.ChannelVolumes[channel] =
                                        Math.Max(values[index], values[index + KeyFactory.GetInt32(28640)]);
                                    index += KeyFactory.GetInt32(28644);
                                }
                                else {
                                    settings.ChannelVolumes[channel] = values[index];
                                    index += KeyFactory.GetInt32(28648);
                                }
                            }

                            // Eleven layers are read in this fixed order, continuing from the
                            // index where the channel section ended. Reordering or adding an entry
                            // shifts every value after it.
                            List<CapasCanalesEnum> layers = new List<CapasCanalesEnum>();
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28652));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28656));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28660));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28664));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28668));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28672));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28676));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28680));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28684));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28688));
                            layers.Add((CapasCanalesEnum)KeyFactory.GetInt32(28692));

                            foreach (var layer in layers) {
                                // Only the LR layer arrives as a combined pair; the other
                                // layers take one value each.
                                if (layer == CapasCanalesEnum.LR) {
                                    settings.LayerChannelVolumes[layer] =
                                        Math.Max(values[index], values[index + KeyFactory.GetInt32(28696)]);
                                    index += KeyFactory.GetInt32(28700);
                                } else {
                                    settings.LayerChannelVolumes[layer] = values[index];
                                    index += KeyFactory.GetInt32(28704);
                                }
                            }
                        } else if (e.Message.Address == Messages.GetString(112894)) {
                            // Pans are read from the start of the blob, so value fxIndex feeds the
                            // channel at a fixed base plus fxIndex. A blob holding fewer than
                            // FxReturnCount values throws ArgumentOutOfRangeException.
                            for (Int32 fxIndex = KeyFactory.GetInt32(28708); fxIndex < rules.FxReturnCount; fxIndex += KeyFactory.GetInt32(28716)) {
                                settings.ChannelPans[(CanalesEnum)(KeyFactory.GetInt32(28712) + fxIndex)] = values[fxIndex];
                            }
                        }
                    } else if ((int)rules.MixerModel == KeyFactory.GetInt32(28720)) {
                        values = ReadInt32Values(data);

                        if (e.Message.Address == Messages.GetString(112913)) {
                            var position = KeyFactory.GetInt32(28724);
                            // Unlike the 16-bit branch, every non-blank channel here takes exactly
                            // one value, with no paired Math.Max reads.
                            foreach (var channel in rules.ChannelOrder) {
                                if (channel != CanalesEnum.Blank) {
                                    settings.ChannelVolumes[channel] = values[position];
                                    position += KeyFactory.GetInt32(28728);
                                }
                            }

                            // Twenty-two layers follow the channels, one value each, in this
                            // order. The blob must hold at least that many values past the last
                            // channel.
                            var layerList = new List<CapasCanalesEnum>();
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28732));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28736));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28740));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28744));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28748));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28752));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28756));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28760));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28764));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28768));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28772));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28776));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28780));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28784));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28788));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28792));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28796));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28800));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28804));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28808));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28812));
                            layerList.Add((CapasCanalesEnum)KeyFactory.GetInt32(28816));

                            foreach (var layer in layerList) {
                                settings.LayerChannelVolumes[layer] = values[position];
                                position += KeyFactory.GetInt32(28820);
                            }
                        } else if (e.Message.Address == Messages.GetString(112932)) {
                            // This reply carries only two layers, at fixed positions. The first
                            // layer takes the larger of two values, and the second takes a single
                            // value.
                            settings.LayerChannelVolumes[(CapasCanalesEnum)KeyFactory.GetInt32(28824)] =
                                Math.Max(values[KeyFactory.GetInt32(28828)], values[KeyFactory.GetInt32(28832)]);
                            settings.LayerChannelVolumes[(CapasCanalesEnum)KeyFactory.GetInt32(28836)] = values[KeyFactory.GetInt32(28840)];
                        } else if (e.Message.Address == Messages.GetString(112951)) {
                            for (Int32 fxIndex = KeyFactory.GetInt32(28844); fxIndex < rules.FxReturnCount; fxIndex += KeyFactory.GetInt32(28856)) {
                                // Unlike the XAIR pan reads, values here start at a fixed offset
                                // into the blob rather than at zero.
                                settings.ChannelPans[(CanalesEnum)(KeyFactory.GetInt32(28848) + fxIndex)] = values[KeyFactory.GetInt32(28852) + fxIndex];
                            }
                        }
                    }

                    // Copying the delegate avoids a race with an unsubscribe between the null
                    // check and the call. The catch keeps a failing subscriber from propagating
                    // into the transport's receive path.
                    try {
                        var valuesHandler = ValuesChanged;
                        if (valuesHandler != null) {
                            valuesHandler(sender, new ChannelSettingsEventArgs(settings));
                        }
                    }
                    catch (Exception) {
                    }
                }
                else {
                    var entryHandler = EntryReceived;
                    if (entryHandler != null) {
                        entryHandler(sender, e);
                    }
                }
            }
        }

        private void OnConnectionChanged(Object sender, SocketEventArgs e) {
        }
        /// <summary>
        /// Example: ValorMin 0, ValorMax 127 and value 64 give 64/127 ≈ 0.504. A null bound counts
        /// as 0. If the bounds are equal, float division yields NaN or Infinity. A non-MIDI control
        /// gets the KeyFactory default.
        /// </summary>
        public Single GetNormalizedValue(Control control, Int32 value) {
        Single result = KeyFactory.GetSingle(28860);

            ControlMIDI midiControl = control as ControlMIDI;
                if (midiControl != null) {
                Single offset = value - (midiControl.ValorMin ?? 0);
                    result = offset / ((midiControl.ValorMax ?? 0) - (midiControl.ValorMin ?? 0));
            }
                return result;
        }
        /// <summary>
        /// Inverse of GetNormalizedValue. Example: ValorMin 0, ValorMax 127 and value 0.5 give
        /// 63.5, which Convert rounds to the even 64, plus 0 gives 64. The fraction is not clamped,
        /// so values outside 0..1 map outside the range.
        /// </summary>
        public Int32 GetScaledValue(Control control, Single value) {
            Int32? result = KeyFactory.GetInt32(28864);

            ControlMIDI midiControl = control as ControlMIDI;
            if (midiControl != null) {
                Single? range;
                if (midiControl.ValorMax == null || midiControl.ValorMin == null) {
                    range = default(Single?);
                }
                else {
                    range = midiControl.ValorMax.Value - midiControl.ValorMin.Value;
                }
                Single? scaled;
                if (range == null) {
                    scaled = default(Single?);
                }
                else {
                    scaled = value * range.Value;
                }

                // scaled is boxed, and Convert.ToInt32 turns a null object into 0. With ValorMax
                // null but ValorMin set, the result is therefore ValorMin. A result beyond the
                // Int32 range throws OverflowException.
                Int32 converted = Convert.ToInt32(scaled);

                if (midiControl.ValorMin == null) {
                    result = default(Int32?);
                }
                else {
                    result = converted + midiControl.ValorMin.Value;
                }
            }
            // The KeyFactory fallback applies to non-MIDI controls and to a null ValorMin.
            return result ?? KeyFactory.GetInt32(28868);
        }

        /// <summary>
        /// Marks the entry from a KeyFactory flag, then sends a message that has the entry's label
        /// as its address and carries no arguments.
        /// </summary>
        public void SendControlState(LayerEntry entry) {
            entry.Active = KeyFactory.GetInt32(28872) != 0;
            var message = new ControlMessage(endPoint, entry.Label, null);

            SendMessage(message);
        }
        /// <summary>
        /// When a Backup exists, the backup's label and value are sent in place of the entry's own.
        /// A null RawValue sends nothing.
        /// </summary>
        public void SendControlValue(LayerEntry entry) {
            if (entry.Backup != null) {
                entry = entry.Backup;
            }

            if (entry.RawValue == null) return;

            var message = new ControlMessage(endPoint, entry.Label, null);

            if (entry.ValueType == typeof(Single)) {
                message.Append((Single)entry.RawValue);
            }
            else if (entry.IsLinked) {
                var toggled = LayerEntry.ToggleOnOff((LayerEntry.OnOffEnum)entry.RawValue);
                message.Append((Int32)toggled);
            }
            else {
                // This is an unboxing cast, so a RawValue boxed as any type other than Int32
                // throws InvalidCastException.
                message.Append((Int32)entry.RawValue);
            }

            // For one model, the outgoing message is also fed back through OnEntryReceived, so
            // local listeners see the value before it is sent.
            if ((int)rules.MixerModel == KeyFactory.GetInt32(28876)) {
                OnEntryReceived(this, new EntryEventArgs(message));
            }
            SendMessage(message);
        }
        /// <summary>
        /// Every outgoing message goes through here to the single mixer endpoint fixed in the
        /// constructor.
        /// </summary>
        private void SendMessage(ControlMessage message) {
            message.Send(endPoint);
        }
        
        /// <summary>
        /// Each step copies two bytes into a new array, at positions set by KeyFactory values.
        /// BitConverter reads them in machine byte order, and the signed result is divided by a
        /// KeyFactory float. The loop bound stops before the group would run past the end of data.
        /// </summary>
        private List<Single> ReadInt16Values(Byte[] data) {
            List<Single> result = new List<Single>();
                for (Int32 offset = KeyFactory.GetInt32(28880); offset <= data.Count() - KeyFactory.GetInt32(28912); offset += KeyFactory.GetInt32(28908)) {
                Byte[] bytes = new Byte[KeyFactory.GetInt32(28884)];
                bytes[KeyFactory.GetInt32(28888)] = data[offset];
                bytes[KeyFactory.GetInt32(28892)] = data[offset + KeyFactory.GetInt32(28896)];
                Single value = BitConverter.ToInt16(bytes, KeyFactory.GetInt32(28900)) / KeyFactory.GetSingle(28904);
                    result.Add(value);
                }
                return result;
            }

        /// <summary>
        /// Four bytes per step are reassembled the same way into an Int32. Its absolute value is
        /// then scaled by a KeyFactory double, so positive and negative raw values decode to the
        /// same result.
        /// </summary>
        private List<Single> ReadInt32Values(Byte[] data) {
            List<Single> result = new List<Single>();
                for (Int32 offset = KeyFactory.GetInt32(28916); offset <= data.Count() - KeyFactory.GetInt32(28968); offset += KeyFactory.GetInt32(28964)) {
                Byte[] bytes = new Byte[KeyFactory.GetInt32(28920)];
                bytes[KeyFactory.GetInt32(28924)] = data[offset];
                bytes[KeyFactory.GetInt32(28928)] = data[offset + KeyFactory.GetInt32(28932)];
                bytes[KeyFactory.GetInt32(28936)] = data[offset + KeyFactory.GetInt32(28940)];
                bytes[KeyFactory.GetInt32(28944)] = data[offset + KeyFactory.GetInt32(28948)];
                Single value = BitConverter.ToInt32(bytes, KeyFactory.GetInt32(28952));
                Single scaled = (Single)(KeyFactory.GetDouble(28956) * Math.Abs(value));
                    result.Add(scaled);
                }
                return result;
            }
    }
}

/*
 * Drives a MIDI control surface on top of ControlHandler through three paths. On the fader path,
 * OnPitchBend records each incoming value as a pending change, the watchdog timer echoes it back
 * once it is old enough, and TryMap pushes host values only to channels not marked pressed. On the
 * display path, setters fill text buffers and a bar buffer and raise dirty flags, and a serial
 * timer frames and sends whatever is dirty. On the meter path, SetLevel keeps per-channel peaks,
 * and a levels timer sends and clears them. StartServices creates the dictionaries and timers, so
 * the other members need it to have run first. _lck guards the fader state and _levelLock guards
 * the levels, while the text buffers and flags are shared without a lock.
 */
using Core.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Holders
{
    /// <summary>
    /// Overrides StartServices, StopServices, ProcessEvent, OnPitchBend, ApplyControl and
    /// ResetControl of ControlHandler, and adds the display and meter members used by the timers
    /// below.
    /// </summary>
    public class Sheet : ControlHandler, IMidiBindings
    {
        public static int DefaultChannel;
        public static int MaxChannel;
        public static int ProgramNumber;

        static int hora;
        static int minuto;
        static int segundo;
        static int ppqn;
        static int bpm;
        static int ts1;
        static int ts2;
        static int SPP;

        public static byte DefaultVelocity;
        public static byte ResetValue;
        //
        Dictionary<MidiChannel, Sheet.PendingChange> _PendingChanges;
        /// <summary>
        /// Created by StartServices and disposed and set to null by StopServices. Its callback
        /// flushes pending changes that have aged past a fixed threshold.
        /// </summary>
        Timer Watchdog;
        /// <summary>
        /// Per-channel pressed state. OnPitchBend writes it when faders are motorized, and the
        /// watchdog writes it again after flushing a channel. TryMap skips sending to any channel
        /// whose entry is true.
        /// </summary>
        Dictionary<MidiChannel, bool> _Pressed;
        /// <summary>
        /// Read only by the watchdog. A channel with no entry, or a false entry, is processed
        /// normally.
        /// </summary>
        Dictionary<MidiChannel, bool> _Held;
        /// <summary>
        /// Last value sent or received per channel. SendValue uses it to drop repeats, and
        /// OnPitchBend overwrites it with each incoming value.
        /// </summary>
        Dictionary<MidiChannel, int> _LastValues;


        /// <summary>
        /// Guards _PendingChanges, _Pressed and _LastValues between the device event path, TryMap and the watchdog
        /// timer.
        /// </summary>
        object _lck;


        static int baseKey;
        static int baseStep;
        /// <summary>
        /// Built once in the constructor, and copied into every frame by FrameMessage right after
        /// the leading byte.
        /// </summary>
        byte[] _header;

        public enum StepMode
        {
            Idle, FadeIn, FadeOut, Dissolve
        }

        /// <summary>
        /// UpdatePageText multiplies the numeric value of this enum, so the order of its members
        /// decides which slot each member addresses.
        /// </summary>
        public enum ChangeSource
        {
            Upper, Lower
        }

        /// <summary>
        /// Filled once by the static constructor. SetPreviewTitulo and SetPreviewSubTitulo read it
        /// with the indexer, so a character that has no entry throws KeyNotFoundException at the
        /// point of sending.
        /// </summary>
        static Dictionary<char, byte> FonteBarra;
        /// <summary>
        /// Exists only when LCDs, a sustained preset, or either of the two displays was enabled at
        /// StartServices. Otherwise no display content is ever sent by timer.
        /// </summary>
        Timer TimerComandosSerial;

        /// <summary>
        /// Returns the live _Pressed dictionary itself, so code outside the class reads it without
        /// taking _lck.
        /// </summary>
        public Dictionary<MidiChannel, bool> KeyStates
        {
            get
            {
                return _Pressed;
            }
        }

        /// <summary>
        /// Display buffers. Each one is paired with a flag below that the serial timer checks and
        /// clears before it sends the buffer.
        /// </summary>
        string _PreviewMixText;
        string _PreviewMixTitle;
        string _PreviewMixSubTitle;

        bool _PreviewText;
        bool _PreviewTitle;
        bool _PreviewSubTitle;

        /// <summary>
        /// One byte per bar slot. It is filled in StartServices, written by QueueNoteMessage and
        /// ClearNoteStates, and sent as one frame by SetPreviewBarra.
        /// </summary>
        List<byte> BarraPreview;
        bool _PreviewBarraUpdated;

        Timer TimerLevels;
        /// <summary>
        /// Peak level per metered channel since the last meter tick. Null means no SetLevel call
        /// has been made in that interval.
        /// </summary>
        Dictionary<MidiChannel, float?> _Levels;
        Dictionary<MidiChannel, bool> _LevelFlags;
        /// <summary>
        /// Serializes SetLevel with the meter tick, so _Levels is never written while
        /// TimerLevelsAction enumerates it.
        /// </summary>
        object _levelLock;

        /// <summary>
        /// Creates only the locks and the frame header. The dictionaries, buffers and timers are
        /// created in StartServices, so a new instance is not usable for fader or display calls
        /// until that has run.
        /// </summary>
        public Sheet(Core.Modelo.ControladorMIDI controller) : base(controller)
        {
            _lck = new object();
            // The array length and one byte at one index come from KeyFactory. Every other byte
            // keeps the default value of a new byte array.
            byte[] header = new byte[KeyFactory.GetInt(15260)];
            header[KeyFactory.GetInt(15264)] = (byte)KeyFactory.GetInt(15268);
            _header = header;
            _levelLock = new object();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each character can appear only once here.
        /// An exception in a static constructor would make every later use of Sheet throw
        /// TypeInitializationException.
        /// </summary>
        static Sheet()
        {
            Dictionary<char, byte> fonte = new Dictionary<char, byte>();
            fonte.Add((char)KeyFactory.GetInt(15272), (byte)KeyFactory.GetInt(15276));
            fonte.Add((char)KeyFactory.GetInt(15280), (byte)KeyFactory.GetInt(15284));
            fonte.Add((char)KeyFactory.GetInt(15288), (byte)KeyFactory.GetInt(15292));
            fonte.Add((char)KeyFactory.GetInt(15296), (byte)KeyFactory.GetInt(15300));
            fonte.Add((char)KeyFactory.GetInt(15304), (byte)KeyFactory.GetInt(15308));
            fonte.Add((char)KeyFactory.GetInt(15312), (byte)KeyFactory.GetInt(15316));
            fonte.Add((char)KeyFactory.GetInt(15320), (byte)KeyFactory.GetInt(15324));
            fonte.Add((char)KeyFactory.GetInt(15328), (byte)KeyFactory.GetInt(15332));
            fonte.Add((char)KeyFactory.GetInt(15336), (byte)KeyFactory.GetInt(15340));
            fonte.Add((char)KeyFactory.GetInt(15344), (byte)KeyFactory.GetInt(15348));
            fonte.Add((char)KeyFactory.GetInt(15352), (byte)KeyFactory.GetInt(15356));
            fonte.Add((char)KeyFactory.GetInt(15360), (byte)KeyFactory.GetInt(15364));
            fonte.Add((char)KeyFactory.GetInt(15368), (byte)KeyFactory.GetInt(15372));
            fonte.Add((char)KeyFactory.GetInt(15376), (byte)KeyFactory.GetInt(15380));
            fonte.Add((char)KeyFactory.GetInt(15384), (byte)KeyFactory.GetInt(15388));
            fonte.Add((char)KeyFactory.GetInt(15392), (byte)KeyFactory.GetInt(15396));
            fonte.Add((char)KeyFactory.GetInt(15400), (byte)KeyFactory.GetInt(15404));
            fonte.Add((char)KeyFactory.GetInt(15408), (byte)KeyFactory.GetInt(15412));
            fonte.Add((char)KeyFactory.GetInt(15416), (byte)KeyFactory.GetInt(15420));
            fonte.Add((char)KeyFactory.GetInt(15424), (byte)KeyFactory.GetInt(15428));
            fonte.Add((char)KeyFactory.GetInt(15432), (byte)KeyFactory.GetInt(15436));
            fonte.Add((char)KeyFactory.GetInt(15440), (byte)KeyFactory.GetInt(15444));
            fonte.Add((char)KeyFactory.GetInt(15448), (byte)KeyFactory.GetInt(15452));
            fonte.Add((char)KeyFactory.GetInt(15456), (byte)KeyFactory.GetInt(15460));
            fonte.Add((char)KeyFactory.GetInt(15464), (byte)KeyFactory.GetInt(15468));
            fonte.Add((char)KeyFactory.GetInt(15472), (byte)KeyFactory.GetInt(15476));
            fonte.Add((char)KeyFactory.GetInt(15480), (byte)KeyFactory.GetInt(15484));
            fonte.Add((char)KeyFactory.GetInt(15488), (byte)KeyFactory.GetInt(15492));
            fonte.Add((char)KeyFactory.GetInt(15496), (byte)KeyFactory.GetInt(15500));
            fonte.Add((char)KeyFactory.GetInt(15504), (byte)KeyFactory.GetInt(15508));
            fonte.Add((char)KeyFactory.GetInt(15512), (byte)KeyFactory.GetInt(15516));
            fonte.Add((char)KeyFactory.GetInt(15520), (byte)KeyFactory.GetInt(15524));
            fonte.Add((char)KeyFactory.GetInt(15528), (byte)KeyFactory.GetInt(15532));
            fonte.Add((char)KeyFactory.GetInt(15536), (byte)KeyFactory.GetInt(15540));
            fonte.Add((char)KeyFactory.GetInt(15544), (byte)KeyFactory.GetInt(15548));
            fonte.Add((char)KeyFactory.GetInt(15552), (byte)KeyFactory.GetInt(15556));
            fonte.Add((char)KeyFactory.GetInt(15560), (byte)KeyFactory.GetInt(15564));
            fonte.Add((char)KeyFactory.GetInt(15568), (byte)KeyFactory.GetInt(15572));
            fonte.Add((char)KeyFactory.GetInt(15576), (byte)KeyFactory.GetInt(15580));
            fonte.Add((char)KeyFactory.GetInt(15584), (byte)KeyFactory.GetInt(15588));
            fonte.Add((char)KeyFactory.GetInt(15592), (byte)KeyFactory.GetInt(15596));
            fonte.Add((char)KeyFactory.GetInt(15600), (byte)KeyFactory.GetInt(15604));
            fonte.Add((char)KeyFactory.GetInt(15608), (byte)KeyFactory.GetInt(15612));
            fonte.Add((char)KeyFactory.GetInt(15616), (byte)KeyFactory.GetInt(15620));
            fonte.Add((char)KeyFactory.GetInt(15624), (byte)KeyFactory.GetInt(15628));
            fonte.Add((char)KeyFactory.GetInt(15632), (byte)KeyFactory.GetInt(15636));
            fonte.Add((char)KeyFactory.GetInt(15640), (byte)KeyFactory.GetInt(15644));
            fonte.Add((char)KeyFactory.GetInt(15648), (byte)KeyFactory.GetInt(15652));
            fonte.Add((char)KeyFactory.GetInt(15656), (byte)KeyFactory.GetInt(15660));
            fonte.Add((char)KeyFactory.GetInt(15664), (byte)KeyFactory.GetInt(15668));
            fonte.Add((char)KeyFactory.GetInt(15672), (byte)KeyFactory.GetInt(15676));
            fonte.Add((char)KeyFactory.GetInt(15680), (byte)KeyFactory.GetInt(15684));
            fonte.Add((char)KeyFactory.GetInt(15688), (byte)KeyFactory.GetInt(15692));
            fonte.Add((char)KeyFactory.GetInt(15696), (byte)KeyFactory.GetInt(15700));
            fonte.Add((char)KeyFactory.GetInt(15704), (byte)KeyFactory.GetInt(15708));
            fonte.Add((char)KeyFactory.GetInt(15712), (byte)KeyFactory.GetInt(15716));
            fonte.Add((char)KeyFactory.GetInt(15720), (byte)KeyFactory.GetInt(15724));
            fonte.Add((char)KeyFactory.GetInt(15728), (byte)KeyFactory.GetInt(15732));
            fonte.Add((char)KeyFactory.GetInt(15736), (byte)KeyFactory.GetInt(15740));
            fonte.Add((char)KeyFactory.GetInt(15744), (byte)KeyFactory.GetInt(15748));
            fonte.Add((char)KeyFactory.GetInt(15752), (byte)KeyFactory.GetInt(15756));
            fonte.Add((char)KeyFactory.GetInt(15760), (byte)KeyFactory.GetInt(15764));
            fonte.Add((char)KeyFactory.GetInt(15768), (byte)KeyFactory.GetInt(15772));
            fonte.Add((char)KeyFactory.GetInt(15776), (byte)KeyFactory.GetInt(15780));
            FonteBarra = fonte;
        }

        /// <summary>
        /// Write-only. Assigning the text also sets the dirty flag to a fixed value, so every
        /// assignment through this setter queues the text for the serial timer. The field is read
        /// directly elsewhere.
        /// </summary>
        string PreviewMixText
        {
            set
            {
                _PreviewMixText = value;
                _PreviewText = KeyFactory.GetInt(14656) != 0;
            }
        }

        string PreviewMixTitle
        {
            set
            {
                _PreviewMixTitle = value;
                _PreviewTitle = KeyFactory.GetInt(14660) != 0;
            }
        }

        string PreviewMixSubTitle
        {
            set
            {
                _PreviewMixSubTitle = value;
                _PreviewSubTitle = KeyFactory.GetInt(14664) != 0;
            }
        }

        /// <summary>
        /// The built-in preset of the controller's model.
        /// </summary>
        internal MidiControllerPreset Preset
        {
            // Looked up again on every read, with no caching. This includes each serial timer tick
            // and each FrameMessage call that is not given a position.
            get { return MidiControllerPreset.FindByModel(Settings.Modelo); }
        }

        /// <summary>
        /// Each call returns a new ControlMIDI tagged with this device's Name and a fixed message
        /// type.
        /// </summary>
        public ControlMIDI GetControl(MidiChannel channel)
        {
            // The control data is the channel plus a fixed offset, so distinct channels never share a
            // data value.
            ControlMIDI control = new ControlMIDI();
            control.IdDispositivo = Name;
            control.TipoMensajeMIDI = (TiposMensajesMIDIEnum)KeyFactory.GetInt(14668);
            control.Direccion = (int)channel + KeyFactory.GetInt(14672);
            return control;
        }
        //


        public override bool StartServices()
        {
            // The base result is returned unchanged. The setup below runs whether or not the base
            // services started.
            bool started = base.StartServices();

            //
            _PendingChanges = new Dictionary<MidiChannel, Sheet.PendingChange>();
            // The watchdog period keeps its fixed default unless the preset has a Priority, in
            // which case the larger of the two replaces it.
            int TimeOffsetWatchDog = KeyFactory.GetInt(14676);
            MidiControllerPreset preset = MidiControllerPreset.FindByModel(Settings.Modelo);
            if (preset.Priority.HasValue)
            {
                TimeOffsetWatchDog = Math.Max(TimeOffsetWatchDog, preset.Priority.Value);
            }
            // The first due time and the period are separate values. The period is the one the
            // preset can lengthen above.
            Watchdog = new Timer(TimerWatchDogAction, null, KeyFactory.GetInt(14680), TimeOffsetWatchDog);
            //
            PreviewMixText = new string((char)KeyFactory.GetInt(14684), KeyFactory.GetInt(14688));
            PreviewMixSubTitle = Messages.Get(42783);
            PreviewMixTitle = Messages.Get(42788);
            BarraPreview = new List<byte>();
            // The loop bounds and step decide how many slots BarraPreview has. QueueNoteMessage
            // checks its index against its own separate bound, not against Count.
            for (int i = KeyFactory.GetInt(14692); i < KeyFactory.GetInt(14704); i += KeyFactory.GetInt(14700))
            {
                BarraPreview.Add((byte)KeyFactory.GetInt(14696));
            }
            _PreviewBarraUpdated = KeyFactory.GetInt(14708) != 0;

            // Creating the timer depends on the settings and the preset as they are at this
            // moment. Turning these on later has no effect until services restart.
            if (Settings.LCDs
                || Preset.IsSustained
                || (Settings.TimecodeDisplay || Settings.AssignmentDisplay))
            {
                TimerComandosSerial = new Timer(TimerCommandsSerialAction, null, KeyFactory.GetInt(14712), KeyFactory.GetInt(14716));
            }

            //
            _Pressed = new Dictionary<MidiChannel, bool>();
            // New dictionaries on every start, so a restart drops the pending changes, pressed
            // states and last values left by an earlier run.
            _Held = new Dictionary<MidiChannel, bool>();
            _LastValues = new Dictionary<MidiChannel, int>();
            _Levels = new Dictionary<MidiChannel, float?>();
            // Every channel in the metered range is added with null, because SetLevel reads
            // _Levels[channel] with the indexer, which throws on an absent key.
            for (MidiChannel _i = (MidiChannel)KeyFactory.GetInt(14720); (int)_i <= KeyFactory.GetInt(14728); _i = (MidiChannel)((int)_i + KeyFactory.GetInt(14724)))
            {
                _Levels[_i] = null;
            }
            _LevelFlags = new Dictionary<MidiChannel, bool>();

            // Without Meters, SetLevel still records peaks into _Levels, but nothing sends or
            // clears them.
            if (Settings.Meters)
            {
                TimerLevels = new Timer(TimerLevelsAction, null, KeyFactory.GetInt(14732), KeyFactory.GetInt(14736));
            }

            return started;
        }

        /// <summary>
        /// The reset and final texts are sent directly here, not through the dirty flags, because
        /// the serial timer is disposed further down. Timer.Dispose without a wait handle does not
        /// wait for a callback that is already running, so the callbacks also check IsRunning.
        /// </summary>
        public override void StopServices()
        {
            if (Settings.LCDs)
            {
                // Passes a fixed value as the dirty flag. That flag matters little here, because
                // the buffer is sent on the next line anyway.
                ResetPrimaryText(KeyFactory.GetInt(14740) != 0);
                SendPreviewText(_PreviewMixText);
            }
            if (Settings.TimecodeDisplay)
            {
                PreviewMixSubTitle = Messages.Get(42783);
                SetPreviewSubTitulo(_PreviewMixSubTitle);
            }
            if (Settings.AssignmentDisplay)
            {
                PreviewMixTitle = Messages.Get(42788);
                SetPreviewTitulo(_PreviewMixTitle);
            }
            base.StopServices();
            if (Watchdog != null)
            {
                Watchdog.Dispose();
                Watchdog = null;
            }
            if (TimerComandosSerial != null)
            {
                TimerComandosSerial.Dispose();
                TimerComandosSerial = null;
            }
            if (TimerLevels != null)
            {
                TimerLevels.Dispose();
                TimerLevels = null;
            }
        }

        /// <summary>
        /// Only channel 0 events with data at or above the first bound get their own answer. That
        /// answer is the comparison of "data above the second bound" as 0 or 1 against a fixed
        /// value. Every other event gets the single fixed result at the end.
        /// </summary>
        bool ShouldIgnore(MidiEventArgs args)
        {
            int data = args.Data;
            if ((int)args.Channel == 0)
            {
                if (data >= KeyFactory.GetInt(14744))
                {
                    return (data > KeyFactory.GetInt(14748) ? 1 : 0) == KeyFactory.GetInt(14752);
                }
            }
            return KeyFactory.GetInt(14756) != 0;
        }

        MidiChannel ToChannel(MidiNote button)
        {
            // Rebases a button onto the channel range by adding its distance from one base to
            // another base.
            return (MidiChannel)(KeyFactory.GetInt(14760) + ((int)button - KeyFactory.GetInt(14764)));
        }

        /// <summary>
        /// Events that ShouldIgnore rejects never reach the base handler, and neither do any fader
        /// or button handling behind it.
        /// </summary>
        protected override void ProcessEvent(MidiEventArgs args, int value)
        {
            if (!ShouldIgnore(args))
            {
                base.ProcessEvent(args, value);
            }
        }

        /// <summary>
        /// Exceptions are swallowed so that one failing tick does not end the timer thread's work.
        /// The next tick then retries whatever is still pending.
        /// </summary>
        void TimerWatchDogAction(object _state)
        {
            try
            {
                if (IsRunning)
                {
                    // The clock is read once, before the lock, so every change in this pass is
                    // aged against the same instant.
                    long now = ZenbeviaUtils.Utils.UnixTimestampMS;
                    lock (_lck)
                    {
                        // Iterates a copy because calling _PendingChanges.Remove inside a foreach over the
                        // live dictionary would throw InvalidOperationException.
                        foreach (PendingChange change in _PendingChanges.Values.ToList())
                        {
                            bool enabled;
                            // A channel flagged in _Held keeps its pending change untouched
                            // until the flag clears.
                            if (_Held.TryGetValue(change.Channel, out enabled))
                            {
                                if (enabled)
                                {
                                    continue;
                                }
                            }
                            // Only changes older than the fixed threshold are echoed back. Younger
                            // ones stay pending for a later tick, so a change waits at least the
                            // threshold and at most about one more period.
                            if (now - change.Timestamp > KeyFactory.GetInt(14772))
                            {
                                // OnPitchBend already stored this value in _LastValues, so the
                                // force argument alone decides whether SendValue's duplicate check
                                // lets this send through.
                                SendValue(change.Channel, change.Value, KeyFactory.GetInt(14776) != 0);
                                // The change is removed only after SendValue returns. If the send
                                // throws, the catch below skips this line, and the change is
                                // retried on the next tick.
                                _PendingChanges.Remove(change.Channel);
                                _Pressed[change.Channel] = KeyFactory.GetInt(14780) != 0;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The base handler is called after the lock is released, so whatever it runs does not hold
        /// _lck.
        /// </summary>
        protected override void OnPitchBend(MidiMessage message)
        {
            lock (_lck)
            {
                // Replacing the entry also resets its timestamp. A fader that keeps moving is not
                // flushed until it has rested for the watchdog threshold.
                _PendingChanges[message.Channel] = new PendingChange(message.Channel, message.Value);
                if (Settings.FadersMotorizados)
                {
                    _Pressed[message.Channel] = KeyFactory.GetInt(14788) != 0;
                }
                _LastValues[message.Channel] = message.Value;
            }
            base.OnPitchBend(message);
        }

        /// <summary>
        /// Nothing happens without a DataSender or for other message types. A note is sent only
        /// when the control's Shift equals Slot, with one of two fixed values picked by state. The
        /// state is stored for any bank whenever store is true.
        /// </summary>
        public override void ApplyControl(ControlMIDI control, bool state, bool store = true)
        {
            if (DataSender != null)
            {
                if ((int)control.TipoMensajeMIDI == KeyFactory.GetInt(14792))
                {
                    if (control.Shift == Slot)
                    {
                        if (state)
                        {
                            int channel = control.Canal - KeyFactory.GetInt(14796);
                            int? button = control.Direccion;
                            // Direccion.Value throws InvalidOperationException when Direccion is
                            // null, so controls handled here must carry an address.
                            DataSender.SendNoteOn((MidiChannel)channel, (MidiNote)button.Value, KeyFactory.GetInt(14800));
                        }
                        else
                        {
                            int channel = control.Canal - KeyFactory.GetInt(14804);
                            int? button = control.Direccion;
                            DataSender.SendNoteOn((MidiChannel)channel, (MidiNote)button.Value, KeyFactory.GetInt(14808));
                        }
                    }
                    if (store)
                    {
                        // The outer indexer throws KeyNotFoundException unless ControlStates
                        // already holds that bank, or the fixed default bank when Shift is null.
                        // The inner assignment adds or replaces the entry for this device key.
                        Dictionary<int, Dictionary<string, ControlState>> states = ControlStates;
                        int? bank = control.Shift;
                        states[bank ?? KeyFactory.GetInt(14812)][control.GetDeviceKey()] = new ControlState(control, state);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a control change with a fixed value on the rebased channel, and needs Direccion to
        /// have a value for the same reason as ApplyControl.
        /// </summary>
        public override void ResetControl(ControlMIDI control)
        {
            if (DataSender != null)
            {
                int? button = control.Direccion;
                // The button number is rebased onto the ControllerNumber range by subtracting one base
                // and adding another.
                int target = button.Value - KeyFactory.GetInt(14816) + KeyFactory.GetInt(14820);
                DataSender.SendControl((MidiChannel)(control.Canal - KeyFactory.GetInt(14824)), (ControllerNumber)target, KeyFactory.GetInt(14828));
            }
        }

        /// <summary>
        /// The return value tells the caller whether the value was passed on: one fixed result when
        /// sent, another when the channel is pressed. SendValue runs inside the lock, so its
        /// _LastValues update is serialized with the watchdog.
        /// </summary>
        public bool TryMap(ControlMIDI control, int value)
        {
            MidiChannel channel = (MidiChannel)(control.Canal - KeyFactory.GetInt(14884));
            bool pressed;
            lock (_lck)
            {
                // TryGetValue leaves pressed false for an unknown channel, so a channel never seen counts as
                // released and its value is sent.
                _Pressed.TryGetValue(channel, out pressed);
                if (!pressed)
                {
                    SendValue(channel, value, KeyFactory.GetInt(14888) != 0);
                    return KeyFactory.GetInt(14892) != 0;
                }
            }
            return KeyFactory.GetInt(14896) != 0;
        }

        public void Register(ControlMIDI control)
        {
            // Pushes a fixed starting value through TryMap, so a registered channel that is
            // currently pressed receives nothing.
            TryMap(control, KeyFactory.GetInt(14900));
        }

        /// <summary>
        /// Both callers here call it while holding _lck, which guards _LastValues. Without a
        /// DataSender or motorized faders it returns without recording the value.
        /// </summary>
        void SendValue(MidiChannel channel, int value, bool force = false)
        {
            if (DataSender != null)
            {
                if (Settings.FadersMotorizados)
                {
                    // Sends only when forced or when the value differs from the last one recorded
                    // for the channel. The first value for a channel always goes out.
                    if (force || (!_LastValues.ContainsKey(channel) || _LastValues[channel] != value))
                    {
                        _LastValues[channel] = value;
                        DataSender.SendPitchBend(channel, value);
                    }
                }
            }
        }

        /// <summary>
        /// Frames a payload as one leading byte, then the fixed header, a position byte, the
        /// payload and one trailing byte. Without position, the position byte is Preset.Layer.
        /// </summary>
        byte[] FrameMessage(byte[] payload, byte? position = null)
        {
            // For a header of length H and a payload of length P, the frame is H + P + 3 bytes.
            // For example, H = 5 and P = 10 give 18.
            List<byte> framed = new List<byte>();
            framed.Add((byte)KeyFactory.GetInt(14904));
            framed.AddRange(_header);
            framed.Add(position.GetValueOrDefault(Preset.Layer));
            framed.AddRange(payload);
            framed.Add((byte)KeyFactory.GetInt(14908));
            return framed.ToArray();
        }

        /// <summary>
        /// Does nothing unless the preset is sustained. The updated argument is assigned to the
        /// flag rather than combined with it, so a call with false cancels a send queued by an
        /// earlier call.
        /// </summary>
        public void QueueNoteMessage(MidiChannel channel, byte note, bool updated = false)
        {
            if (Preset.IsSustained)
            {
                // The channel is rebased to a slot in BarraPreview. Only the upper bound is checked,
                // so a channel below the base gives a negative index, and the list throws
                // ArgumentOutOfRangeException.
                int beat = (int)channel - KeyFactory.GetInt(14912);
                if (beat < KeyFactory.GetInt(14916))
                {
                    // The note is reduced modulo a fixed value, and a result of zero is replaced
                    // by a fixed byte. For modulus M, note M + 3 stores 3, and note M stores the
                    // replacement byte.
                    BarraPreview[beat] = (byte)(note % KeyFactory.GetInt(14920));
                    if (BarraPreview[beat] == 0)
                    {
                        BarraPreview[beat] = (byte)KeyFactory.GetInt(14924);
                    }
                    _PreviewBarraUpdated = updated;
                }
            }
        }

        /// <summary>
        /// Overwrites every slot with one fill byte and sets the flag to a fixed value. The whole
        /// bar then goes out on the next tick, if that value is true.
        /// </summary>
        public void ClearNoteStates()
        {
            int i = KeyFactory.GetInt(14928);
            while (i < BarraPreview.Count)
            {
                BarraPreview[i] = (byte)KeyFactory.GetInt(14932);
                i += KeyFactory.GetInt(14936);
            }
            _PreviewBarraUpdated = KeyFactory.GetInt(14940) != 0;
        }

        public void ResetDirtyFlag()
        {
            _PreviewBarraUpdated = KeyFactory.GetInt(14944) != 0;
        }

        /// <summary>
        /// The payload is one command byte followed by every BarraPreview slot. FrameMessage gives
        /// no position, so the preset's Layer is used.
        /// </summary>
        void SetPreviewBarra()
        {
            if (DataSender != null)
            {
                if (Preset.IsSustained)
                {
                    //
                    List<byte> payload = new List<byte>();
                    payload.Add((byte)KeyFactory.GetInt(14948));
                    payload.AddRange(BarraPreview);
                    byte[] framed = FrameMessage(payload.ToArray());

                    DataSender.Send(framed);
                }
            }
        }

        /// <summary>
        /// Only the upper bound of channel is checked, and a null text throws at text.Length. The
        /// change is sent by the serial timer later, and only if updated is true, because the flag
        /// is assigned directly.
        /// </summary>
        public void UpdatePageText(MidiChannel channel, Sheet.ChangeSource source, string text, bool updated = false)
        {
            if (Settings.LCDs)
            {
                if ((int)channel <= KeyFactory.GetInt(14952))
                {
                    // Over-long text is cut before it is padded on the right to a fixed width
                    // and fill character.
                    if (text.Length > KeyFactory.GetInt(14956))
                    {
                        text = text.Substring(KeyFactory.GetInt(14960), KeyFactory.GetInt(14964));
                    }
                    text = text.PadRight(KeyFactory.GetInt(14968), (char)KeyFactory.GetInt(14972));
                    //
                    int index = (int)channel * KeyFactory.GetInt(14976) + (int)source * KeyFactory.GetInt(14980);
                    //
                    _PreviewMixText = _PreviewMixText.PadRight(KeyFactory.GetInt(14984));
                    // Remove then Insert at the same index overwrites one slot in place.
                    // ChangeSource.Upper is 0 and Lower is 1, so for channel k with factors A and B
                    // above, the Upper slot starts at k*A and the Lower slot at k*A+B. The
                    // inserted text must be as long as the part removed, or every later slot
                    // shifts. Remove throws ArgumentOutOfRangeException if index plus count passes
                    // the end of the text.
                    _PreviewMixText = _PreviewMixText.Remove(index, KeyFactory.GetInt(14988));
                    _PreviewMixText = _PreviewMixText.Insert(index, text);
                    _PreviewText = updated;
                }
            }
        }

        public void ClearPrimaryDirty()
        {
            _PreviewText = KeyFactory.GetInt(14992) != 0;
        }

        /// <summary>
        /// Replaces the whole buffer with a run of one fill character. UpdatePageText later
        /// overwrites slots of this buffer in place.
        /// </summary>
        public void ResetPrimaryText(bool updated = false)
        {
            _PreviewMixText = new string((char)KeyFactory.GetInt(14996), KeyFactory.GetInt(15000));
            _PreviewText = updated;
        }

        /// <summary>
        /// Encoding.ASCII turns every character outside ASCII into '?', so accented text reaches
        /// the device as question marks.
        /// </summary>
        void SendPreviewText(string text)
        {
            if (DataSender != null && Settings.LCDs)
            {
                List<byte> payload = new List<byte>();
                payload.Add((byte)KeyFactory.GetInt(15004));
                payload.Add((byte)KeyFactory.GetInt(15008));
                payload.AddRange(System.Text.Encoding.ASCII.GetBytes(text));

                byte[] framed = FrameMessage(payload.ToArray());

                DataSender.Send(framed);
            }
        }

        /// <summary>
        /// Truncates, then right-pads to a fixed width. The setter queues the result, and
        /// TimerCommandsSerialAction sends it through SetPreviewTitulo on a later tick.
        /// </summary>
        public void SetSecondaryText(string text)
        {
            if (Settings.AssignmentDisplay)
            {
                if (text.Length > KeyFactory.GetInt(15012))
                {
                    text = text.Substring(KeyFactory.GetInt(15016), KeyFactory.GetInt(15020));
                }
                text = text.PadRight(KeyFactory.GetInt(15024), (char)KeyFactory.GetInt(15028));
                PreviewMixTitle = text;
            }
        }

        /// <summary>
        /// Sends one control change per character. The controller number is A + (B - offset), and
        /// offset grows by a fixed step s, so character i goes to A + B - offset0 - i*s.
        /// </summary>
        void SetPreviewTitulo(string text)
        {
            if (DataSender != null)
            {
                if (Settings.AssignmentDisplay)
                {
                    int offset = KeyFactory.GetInt(15032);
                    int i = KeyFactory.GetInt(15036);
                    while (i < text.Length)
                    {
                        char letter = text[i];
                        // ToUpper uses the current culture. Characters that change under it are
                        // looked up by their uppercase form and get the other shift, so only
                        // uppercase forms need entries in FonteBarra.
                        char converted = letter.ToString().ToUpper()[KeyFactory.GetInt(15040)];
                        int shift = KeyFactory.GetInt(15044);
                        if (letter != converted)
                        {
                            shift = KeyFactory.GetInt(15048);
                        }
                        DataSender.SendControl((MidiChannel)KeyFactory.GetInt(15052), (ControllerNumber)(KeyFactory.GetInt(15056) + (KeyFactory.GetInt(15060) - offset)), FonteBarra[converted] + shift);
                        offset += KeyFactory.GetInt(15064);
                        i += KeyFactory.GetInt(15068);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the character at index with that character plus a fixed amount. For amount d,
        /// "abc" at index 1 gives 'a', then 'b'+d, then 'c'. An index outside the text throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ShiftText(string text, int index)
        {
            char letter = text[index];
            letter = (char)(letter + KeyFactory.GetInt(15072));
            return text.Remove(index, KeyFactory.GetInt(15076)).Insert(index, letter.ToString());
        }

        /// <summary>
        /// Unlike SetSecondaryText, it pads on the left, so shorter text is right-aligned in the
        /// fixed width.
        /// </summary>
        public void SetTertiaryText(string text)
        {
            if (Settings.TimecodeDisplay)
            {
                if (text.Length > KeyFactory.GetInt(15080))
                {
                    text = text.Substring(KeyFactory.GetInt(15084), KeyFactory.GetInt(15088));
                }
                text = text.PadLeft(KeyFactory.GetInt(15092), (char)KeyFactory.GetInt(15096));
                PreviewMixSubTitle = text;
            }
        }

        /// <summary>
        /// Follows the same pattern as SetPreviewTitulo, except that characters at or above a
        /// threshold are first shifted down by the uppercase form of a base character and given
        /// their own shift value. The later case check can still override that shift.
        /// </summary>
        void SetPreviewSubTitulo(string text)
        {
            if (DataSender != null)
            {
                if (Settings.TimecodeDisplay)
                {
                    int offset = KeyFactory.GetInt(15100);
                    int i = KeyFactory.GetInt(15104);
                    while (i < text.Length)
                    {
                        char letter = text[i];
                        int shift = KeyFactory.GetInt(15108);
                        if (letter >= KeyFactory.GetInt(15112))
                        {
                            char baseLetter = (char)KeyFactory.GetInt(15116);
                            letter = (char)(letter - baseLetter.ToString().ToUpper()[KeyFactory.GetInt(15120)]);
                            shift = KeyFactory.GetInt(15124);
                        }
                        char converted = letter.ToString().ToUpper()[KeyFactory.GetInt(15128)];
                        if (letter != converted)
                        {
                            shift = KeyFactory.GetInt(15132);
                        }
                        DataSender.SendControl((MidiChannel)KeyFactory.GetInt(15136), (ControllerNumber)(KeyFactory.GetInt(15140) + (KeyFactory.GetInt(15144) - offset)), FonteBarra[converted] + shift);
                        offset += KeyFactory.GetInt(15148);
                        i += KeyFactory.GetInt(15152);
                    }
                }
            }
        }

        /// <summary>
        /// The order of sends within one tick is text, bar, title, then subtitle. If one send
        /// throws, the catch skips the sends after it, and the failed item's flag is already
        /// cleared, so it is not retried until its content changes again.
        /// </summary>
        void TimerCommandsSerialAction(object _state)
        {
            try
            {
                if (IsRunning)
                {
                    // Each dirty flag is cleared before its send, so a change made during the send
                    // sets it again and goes out on the next tick instead of being lost. While
                    // the text is empty, the flag stays set and the text is retried
                    // on every tick.
                    if (Settings.LCDs && _PreviewText)
                    {
                        if (!string.IsNullOrEmpty(_PreviewMixText))
                        {
                            _PreviewText = KeyFactory.GetInt(15156) != 0;
                            SendPreviewText(_PreviewMixText);
                        }
                    }
                    if (Preset.IsSustained && _PreviewBarraUpdated)
                    {
                        _PreviewBarraUpdated = KeyFactory.GetInt(15160) != 0;
                        SetPreviewBarra();
                    }
                    if (Settings.AssignmentDisplay && _PreviewTitle)
                    {
                        if (!string.IsNullOrEmpty(_PreviewMixTitle))
                        {
                            _PreviewTitle = KeyFactory.GetInt(15164) != 0;
                            SetPreviewTitulo(_PreviewMixTitle);
                        }
                    }
                    if (Settings.TimecodeDisplay && _PreviewSubTitle && !string.IsNullOrEmpty(_PreviewMixSubTitle))
                    {
                        _PreviewSubTitle = KeyFactory.GetInt(15168) != 0;
                        SetPreviewSubTitulo(_PreviewMixSubTitle);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The lock is held for the whole pass, so SetLevel cannot change _Levels while the foreach
        /// enumerates it. Such a change would throw InvalidOperationException.
        /// </summary>
        void TimerLevelsAction(object _state)
        {
            try
            {
                lock (_levelLock)
                {
                    if (IsRunning)
                    {
                        if (DataSender != null)
                        {
                            foreach (KeyValuePair<MidiChannel, float?> pair in _Levels)
                            {
                                if (pair.Value.HasValue)
                                {
                                    MidiChannel channel = pair.Key;
                                    // The stored peak v becomes a + v / b, clamped from below at a
                                    // fixed floor. Convert.ToInt32 then rounds it after scaling,
                                    // using banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
                                    float level = KeyFactory.GetFloat(15176) + pair.Value.Value / KeyFactory.GetFloat(15180);
                                    if (level < KeyFactory.GetFloat(15184))
                                    {
                                        level = KeyFactory.GetFloat(15188);
                                    }
                                    int meter = Convert.ToInt32(level * KeyFactory.GetFloat(15192));
                                    // The meter is capped at a fixed value above a threshold and
                                    // packed with the channel, shifted left, into one pressure value.
                                    DataSender.SendPressure((MidiChannel)KeyFactory.GetInt(15196), (byte)channel << KeyFactory.GetInt(15200) | (meter > KeyFactory.GetInt(15204) ? KeyFactory.GetInt(15208) : meter));
                                    // The flag is a meter-below-threshold test, compared as 0 or 1
                                    // with a fixed value. It is tracked per channel in
                                    // _LevelFlags.
                                    bool flag = (meter < KeyFactory.GetInt(15212) ? 1 : 0) == KeyFactory.GetInt(15216);
                                    // The flag message goes out only the first time a channel is
                                    // metered or when its flag changes.
                                    if (!_LevelFlags.ContainsKey(channel) || _LevelFlags[channel] != flag)
                                    {
                                        _LevelFlags[channel] = flag;
                                        DataSender.SendPressure((MidiChannel)KeyFactory.GetInt(15220), (byte)channel << KeyFactory.GetInt(15224) | (flag ? KeyFactory.GetInt(15232) : KeyFactory.GetInt(15228)));
                                    }
                                }
                            }
                            // Clearing after the send makes each tick report the peak since the
                            // previous tick. A channel with no SetLevel call in between sends
                            // nothing.
                            for (MidiChannel channel = (MidiChannel)KeyFactory.GetInt(15236); (int)channel <= KeyFactory.GetInt(15244); channel = (MidiChannel)((int)channel + KeyFactory.GetInt(15240)))
                            {
                                _Levels[channel] = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the highest level seen between meter ticks. Channels outside the range are dropped.
        /// </summary>
        public void SetLevel(MidiChannel channel, float level)
        {
            // Takes the same lock as the meter tick, so a level cannot be lost between the tick
            // sending a channel and the tick clearing it.
            lock (_levelLock)
            {
                if ((int)channel >= KeyFactory.GetInt(15252) && (int)channel <= KeyFactory.GetInt(15256))
                {
                    // The indexer throws KeyNotFoundException unless StartServices added this channel
                    // to _Levels.
                    float? current = _Levels[channel];
                    // HasValue is checked first because a lifted comparison with a null current is
                    // false, which would never store the first level.
                    if (!current.HasValue || current < level)
                    {
                        _Levels[channel] = level;
                    }
                }
            }
        }

        /// <summary>
        /// One fader value waiting for the watchdog. It is created fresh on each OnPitchBend, so
        /// its timestamp marks the last movement of that channel.
        /// </summary>
        class PendingChange
        {
            public long Timestamp;
            public MidiChannel Channel;
            public int Value;

            public PendingChange(MidiChannel channel, int value)
            {
                // The time is taken in milliseconds, which is the same unit that the watchdog's
                // age threshold is compared against.
                Timestamp = ZenbeviaUtils.Utils.UnixTimestampMS;
                Channel = channel;
                Value = value;
            }
        }
    }
}

/*
 * Holds one mixer control parameter bound to a layer and, as its kind requires, a channel, band
 * index, bank, automix number or group, or effect slot, together with its label, value type, range
 * and current value. The public constructor and CreateWithIndex choose the step unit and size,
 * then ConfigureParameter sets the label and value type and ConfigureRange sets bounds, increment,
 * decimals and scaling. Incoming values enter through DisplayValue, which stores them and, unless
 * the ramping flag is set, writes RawValue, whose setter refreshes the normalized FloatValue.
 * RampUp and RampDown move the normalized value and sync it back to RawValue, and UpdateRamp later
 * writes the held display value once its timeout passes. ValueText turns the stored display value
 * into text through ComputeDisplayNumber and per-kind formatting rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ControladorVirtual = EvbeRo.ControladorVirtual;

namespace Holders {
    /// <summary>
    /// Each instance serves one parameter kind; the fields that kind does not use stay null or
    /// default.
    /// </summary>
    internal class LayerEntry {

        /// <summary>
        /// Member order is the stored position: SyncRawValue and ReadFloatValue convert between
        /// positions and a normalized float using the member count, and ValueText maps positions
        /// back to members, so inserting or reordering members shifts raw values, normalized values
        /// and the displayed text together.
        /// </summary>
        public enum CompresorRatioEnum { Ratio_1_1, Ratio_1_3, Ratio_1_5, Ratio_2_0, Ratio_2_5, Ratio_3_0, Ratio_4_0, Ratio_5_0, Ratio_7_0, Ratio_10, Ratio_20, Ratio_100 }
        public enum EqualizerModeEnum { LCut, LShv, PEQ, VEQ, HShv, HCut }
        public enum GateModeEnum { EXP2, EXP3, EXP4, GATE, DUCK };
        public enum ModoCanalADUSBEnum { AD, USB }
        /// <summary>
        /// By declaration order OFF is 0 and ON is 1; ToggleOnOff and ValueText compare values as
        /// ints against KeyFactory values rather than naming these members.
        /// </summary>
        public enum OnOffEnum { OFF, ON }

        /// <summary>
        /// Supplies the mixer model and the layer and channel numbering that labels, bus send
        /// ranges and solo positions depend on; it is read during construction, so it must be
        /// non-null for any kind whose setup reads it.
        /// </summary>
        private ChannelRules _rules;
        private ControladorVirtual.CapasCanalesEnum _layer;
        private ControladorVirtual.CanalesEnum? _channel;
        private int? _index;
        private ChannelParameterKind _parameter;
        /// <summary>
        /// _rawValue is the value in the entry's own ValueType; _displayValue is the last value
        /// given to DisplayValue, already passed through ToggleOnOff for linked entries, and is
        /// what ValueText formats; _floatValue is the normalized view that ramps move.
        /// </summary>
        private object _rawValue;
        private object _displayValue;
        private float? _floatValue;
        /// <summary>
        /// While this flag is set, DisplayValue stores incoming values without touching RawValue;
        /// _rampTimestamp holds the millisecond time of the latest ramp call, which UpdateRamp
        /// measures its timeout from.
        /// </summary>
        private bool _ramping;
        private long _rampTimestamp;
        private string _label;
        /// <summary>
        /// Attached only by UsbRouting; it is built with the private constructor, so it carries
        /// just the label, value type and raw value set there.
        /// </summary>
        private LayerEntry _backup;
        private Type _valueType;
        private bool _isLinked;
        /// <summary>
        /// _unit and _step are chosen from the parameter kind in the public constructor; _step is
        /// the per-step move for enum ramping in continuous mode, separate from _increment, which
        /// float ramps use.
        /// </summary>
        private Sheet.StepMode _unit;
        private float _step;
        private int? _bank;
        private AutomixGroup? _automixNumber;
        private ControladorVirtual.AutomixGroupsEnum? _automixGroup;
        private bool _active;
        private long _timestamp;
        private int? _dataValue;
        private int? _dataIndex;
        /// <summary>
        /// The bounds stay null for kinds ConfigureRange does not list, and ValueText then returns
        /// an empty string for float entries; _decimals is the printed precision and can be
        /// rewritten by ValueText when thresholds exist.
        /// </summary>
        private float? _minimum;
        private float? _maximum;
        private int _decimals;
        private bool _logarithmic;
        private bool _interpolated;
        private bool _isFrequency;
        /// <summary>
        /// Maps a rounded magnitude to a decimal count; ValueText walks the pairs and keeps the
        /// count of the last key not above the magnitude.
        /// </summary>
        private Dictionary<int, int> _decimalThresholds;
        /// <summary>
        /// The normalized amount one ramp step adds or removes; it stays 0 for kinds without a
        /// range, so ramping those float entries leaves the value where it is.
        /// </summary>
        private float _increment;
        /// <summary>
        /// Static fields are shared by all instances: the interpolator serves every entry whose
        /// range is interpolated, and the enum flag switches enum entries between fractional and
        /// whole-position ramping.
        /// </summary>
        private static PolylineInterpolator _interpolator;
        private static bool _continuousEnums;
        private static ChannelParameterKind[] _preampParameters;
        private static ChannelParameterKind[] _gateParameters;
        private static ChannelParameterKind[] _compressorParameters;
        private static ChannelParameterKind[] _eqBandParameters;

        /// <summary>
        /// Sets only rules, layer and parameter: no step unit, step size, label, type or range is
        /// configured, so the caller must fill in or configure what it needs, as CreateWithIndex
        /// and UsbRouting do.
        /// </summary>
        private LayerEntry(ChannelRules pRules, ControladorVirtual.CapasCanalesEnum pLayer, ChannelParameterKind pParameter) {
            _rules = pRules;
            _layer = pLayer;
            _parameter = pParameter;
        }

        public LayerEntry(
            ChannelRules pRules,
            ControladorVirtual.CapasCanalesEnum pLayer,
            ControladorVirtual.CanalesEnum? pChannel,
            int? pIndex,
            ChannelParameterKind pParameter,
            int? pBank = null,
            AutomixGroup? pAutomixNumber = null,
            ControladorVirtual.AutomixGroupsEnum? pAutomixGroup = null
        ) {
            _rules = pRules;
            _layer = pLayer;
            _channel = pChannel;
            _index = pIndex;
            _parameter = pParameter;
            _bank = pBank;
            _automixNumber = pAutomixNumber;
            _automixGroup = pAutomixGroup;
            // The step starts from a base size and may be scaled below according to the parameter
            // kind.
            _step = KeyFactory.GetSingle(28364);

            // The kind is shifted by a base value so the case labels are positions relative to it;
            // kinds whose position is not listed, including any below the base, get the default
            // unit.
            switch ((int)pParameter - KeyFactory.GetInt32(28368)) {
                case 0:
                case 13:
                    _unit = (Sheet.StepMode)KeyFactory.GetInt32(28372);
                    break;
                case 19:
                    _unit = (Sheet.StepMode)KeyFactory.GetInt32(28376);
                    break;
                case 2:
                case 4:
                case 6:
                case 7:
                case 8:
                case 9:
                case 11:
                case 14:
                case 15:
                case 16:
                case 18:
                case 20:
                    _unit = (Sheet.StepMode)KeyFactory.GetInt32(28380);
                    break;
                default:
                    _unit = (Sheet.StepMode)KeyFactory.GetInt32(28384);
                    break;
            }

            // Kind zero and three KeyFactory kinds scale the base step by one factor, three other
            // kinds by a second factor, and the rest keep the base step; the result is fixed for
            // the entry's lifetime.
            int _parameterNumber = (int)pParameter;
            if (_parameterNumber == 0 ||
                _parameterNumber == KeyFactory.GetInt32(28404) ||
                _parameterNumber == KeyFactory.GetInt32(28412) ||
                _parameterNumber == KeyFactory.GetInt32(28416)) {
                _step *= KeyFactory.GetSingle(28420);
            } else if (_parameterNumber == KeyFactory.GetInt32(28392) ||
                _parameterNumber == KeyFactory.GetInt32(28396) ||
                _parameterNumber == KeyFactory.GetInt32(28408)) {
                _step *= KeyFactory.GetSingle(28424);
            }

            // Both steps read the fields assigned above, so they must come last;
            // ConfigureParameter sets label and value type, ConfigureRange the numeric range, and
            // neither depends on the other's result.
            ConfigureParameter();
            ConfigureRange();
        }

        public bool Active {
            get { return _active; }
            // Only turning the entry on stamps the time, so after setting false Timestamp still
            // reports the last activation; the Timestamp setter can also overwrite it directly.
            set {
                _active = value;
                if (value == true) {
                    _timestamp = ZenbeviaUtils.Utils.UnixTimestampMS;
                }
            }
        }

        public long Timestamp {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        public int? DataValue => _dataValue;
        public ControladorVirtual.CapasCanalesEnum Layer { get => _layer; }
        public ControladorVirtual.CanalesEnum? Channel { get => _channel; }
        public int? Index { get => _index; }
        public ChannelParameterKind Parameter => _parameter;

        public object RawValue {
            get {
                return _rawValue;
            }
            // String entries keep _floatValue untouched; for other types ReadFloatValue recomputes
            // it, and for a float entry that unboxes the value, so it must be a boxed float: a
            // boxed double or int throws InvalidCastException and null throws
            // NullReferenceException.
            set {
                _rawValue = value;

                if (_valueType != typeof(string)) {
                    _floatValue = ReadFloatValue();
                }
            }
        }

        public object DisplayValue {
            // For linked on/off entries the incoming value passes through ToggleOnOff before it is
            // stored, so both _displayValue and RawValue hold the mapped state rather than the
            // value given.
            set {
                object _value = null;
                if (_valueType == typeof(OnOffEnum) && _isLinked) {
                    _value = ToggleOnOff((OnOffEnum)value);
                } else {
                    _value = value;
                }
                _displayValue = _value;
                // While the ramping flag is set the value is only remembered; UpdateRamp writes it
                // to RawValue once the ramp times out, so values set mid-ramp do not override the
                // ramped value.
                if (!_ramping) {
                    RawValue = _value;
                }
            }
        }

        public float? FloatValue {
            get {
                return _floatValue;
            }
            // Assigning here pushes the normalized value back into RawValue through SyncRawValue;
            // _displayValue is untouched, so ValueText keeps showing the last display value.
            set {
                _floatValue = value;
                SyncRawValue();
            }
        }

        public string Label => _label;

        public LayerEntry Backup => _backup;

        public Type ValueType => _valueType;
        public bool IsLinked => _isLinked;
        public Sheet.StepMode Unit => _unit;

        /// <summary>
        /// Float entries store the nullable float as it is; enum entries scale it back to a
        /// position; entries of other types, such as string and int, keep their raw value
        /// unchanged.
        /// </summary>
        private void SyncRawValue() {
            if (_valueType == typeof(float)) {
                _rawValue = _floatValue;
                return;
            }
            if (_valueType.IsEnum) {
                Array _array = Enum.GetValues(_valueType);
                // The scale is the underlying value of the member at an index counted back from
                // the end; ReadFloatValue divides by a count derived from the member count, so the
                // two are inverses only when member values run contiguously from zero and the two
                // KeyFactory offsets agree.
                float _maximumIndex = (int)_array.GetValue(_array.Length - KeyFactory.GetInt32(27384));
                // Convert.ToInt32 on the boxed product rounds to the nearest integer with halves
                // to even: with a scale of 4, 0.6 gives 2.4 and position 2, and 0.625 gives 2.5
                // and also position 2; a null _floatValue makes the product null, which converts
                // to 0.
                _rawValue = Convert.ToInt32(_floatValue * _maximumIndex);
            }
        }

        /// <summary>
        /// Returns a KeyFactory default for types that are neither float nor enum, such as the int
        /// used by Color and UsbChannel; a float entry returns its raw value unchanged, and an enum
        /// entry returns its position divided by a count derived from the member count.
        /// </summary>
        public float ReadFloatValue() {
            float _value = KeyFactory.GetSingle(27388);
            if (_valueType == typeof(float)) {
                _value = (float)_rawValue;
            } else if (_valueType.IsEnum) {
                Array _array = Enum.GetValues(_valueType);
                // Example: position 3 with a divisor of 6 gives 0.5. Convert.ToInt32 accepts the
                // boxed enum or a boxed int, and a null raw value converts to 0.
                _value = (float)Convert.ToInt32(_rawValue) / (float)(_array.Length - KeyFactory.GetInt32(27392));
            }
            return _value;
        }

        public int? Bank { get => _bank; }

        /// <summary>
        /// The parameters of the four sections ChannelSync lays out on the knobs: gate,
        /// compressor, equalizer band and preamp.
        /// </summary>
        static LayerEntry() {
            _gateParameters = new[] { ChannelParameterKind.GateOn, ChannelParameterKind.GateThreshold, ChannelParameterKind.GateMode, ChannelParameterKind.GateRange, ChannelParameterKind.GateAttack, ChannelParameterKind.GateHold, ChannelParameterKind.GateRelease };
            _compressorParameters = new[] { ChannelParameterKind.CompOn, ChannelParameterKind.CompThreshold, ChannelParameterKind.CompRatio, ChannelParameterKind.CompKnee, ChannelParameterKind.CompAttack, ChannelParameterKind.CompGain, ChannelParameterKind.CompRelease };
            _eqBandParameters = new[] { ChannelParameterKind.EqType, ChannelParameterKind.EqFrequency, ChannelParameterKind.EqGain, ChannelParameterKind.EqQ };
            _preampParameters = new[] { ChannelParameterKind.Gain, ChannelParameterKind.PhaseInvert, ChannelParameterKind.Delay };
        }

        /// <summary>
        /// These properties return the same array instances each time, so writing into a returned
        /// array changes it for every caller.
        /// </summary>
        public static ChannelParameterKind[] GateParameters => _gateParameters;
        public static ChannelParameterKind[] CompressorParameters => _compressorParameters;
        public static ChannelParameterKind[] EqBandParameters => _eqBandParameters;
        public static ChannelParameterKind[] PreampParameters => _preampParameters;

        /// <summary>
        /// Each of these factories fixes layer and parameter kind to KeyFactory values and passes
        /// only the argument that kind's setup reads; the public constructor then configures step,
        /// label, type and range as usual.
        /// </summary>
        public static LayerEntry CreateForAutomixNumber(ChannelRules pRules, AutomixGroup pAutomixNumber) {
            return new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27396), null, null, (ChannelParameterKind)KeyFactory.GetInt32(27400), null, pAutomixNumber, null);
        }

        public static LayerEntry CreateForAutomixGroup(ChannelRules pRules, ControladorVirtual.AutomixGroupsEnum pAutomixGroup) {
            return new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27404), null, null, (ChannelParameterKind)KeyFactory.GetInt32(27408), null, null, pAutomixGroup);
        }

        public static LayerEntry CreateDefault(ChannelRules pRules) {
            return new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27412), null, null, (ChannelParameterKind)KeyFactory.GetInt32(27416), null, null, null);
        }

        /// <summary>
        /// Uses the private constructor so the data value and index are in place before
        /// ConfigureParameter reads _dataValue.Value and _dataIndex.Value, which the public
        /// constructor never sets; _unit and _step keep their defaults on this path.
        /// </summary>
        public static LayerEntry CreateWithIndex(ChannelRules pRules, int pDataValue, ChannelParameterKind pParameter, int? pDataIndex) {
            LayerEntry _entry = new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27420), pParameter) {
                _dataValue = pDataValue,
                _dataIndex = pDataIndex
            };
            _entry.ConfigureParameter();
            _entry.ConfigureRange();
            return _entry;
        }

        /// <summary>
        /// CreateForChannel and CreateForChannelLayer differ only in the layer and parameter
        /// KeyFactory values they pass.
        /// </summary>
        public static LayerEntry CreateForChannel(ChannelRules pRules, ControladorVirtual.CanalesEnum pChannel) {
            return new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27424), pChannel, null, (ChannelParameterKind)KeyFactory.GetInt32(27428), null, null, null);
        }

        public static LayerEntry CreateForChannelLayer(ChannelRules pRules, ControladorVirtual.CanalesEnum pChannel) {
            return new LayerEntry(pRules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(27432), pChannel, null, (ChannelParameterKind)KeyFactory.GetInt32(27436), null, null, null);
        }

        /// <summary>
        /// Every listed case assigns both bounds before computing the increment, which
        /// SetIncrementFromRange needs; kinds not listed leave bounds and increment unset.
        /// </summary>
        private void ConfigureRange() {
            switch (_parameter) {
                case ChannelParameterKind.Fader:
                    _minimum = KeyFactory.GetSingle(27440);
                    _maximum = KeyFactory.GetSingle(27444);
                    // Entries off layer zero, off one KeyFactory layer and not on one KeyFactory
                    // channel get one step count; matching any of those three gives the other
                    // count.
                    if ((int)_layer != KeyFactory.GetInt32(27448) && (int)_layer != 0 && _channel != (ControladorVirtual.CanalesEnum)KeyFactory.GetInt32(27452)) {
                        SetIncrementFromSteps(KeyFactory.GetInt32(27460));
                    } else {
                        SetIncrementFromSteps(KeyFactory.GetInt32(27456));
                    }
                    // When this flag is set, ComputeDisplayNumber formats fader values through the
                    // shared interpolator instead of the linear mapping.
                    _interpolated = KeyFactory.GetInt32(27464) != 0;
                    _decimals = KeyFactory.GetInt32(27468);
                    break;
                case ChannelParameterKind.BusSend:
                    _minimum = KeyFactory.GetSingle(27472);
                    int _model = (int)_rules.MixerModel;
                    // && binds tighter than ||, so this reads: model equals a KeyFactory value, or
                    // model is zero and the bank comparison result equals a KeyFactory value and a
                    // bank is present. A null bank makes GetValueOrDefault return 0 but fails
                    // HasValue, so for model zero the bank test fails and the choice rests on the
                    // first clause alone.
                    if (_model == KeyFactory.GetInt32(27476) ||
                        _model == 0 && (_bank.GetValueOrDefault() > KeyFactory.GetInt32(27480) ? 1 : 0) == KeyFactory.GetInt32(27484) && _bank.HasValue) {
                        _maximum = KeyFactory.GetSingle(27488);
                    } else {
                        _maximum = KeyFactory.GetSingle(27492);
                    }
                    SetIncrementFromRange(KeyFactory.GetSingle(27496));
                    _decimals = KeyFactory.GetInt32(27500);
                    break;
                case ChannelParameterKind.Gain:
                    _minimum = KeyFactory.GetSingle(27504);
                    _maximum = KeyFactory.GetSingle(27508);
                    SetIncrementFromRange(KeyFactory.GetSingle(27512));
                    _decimals = KeyFactory.GetInt32(27516);
                    break;
                case ChannelParameterKind.Pan:
                    _minimum = KeyFactory.GetSingle(27520);
                    _maximum = KeyFactory.GetSingle(27524);
                    SetIncrementFromRange(KeyFactory.GetSingle(27528));
                    break;
                case ChannelParameterKind.Delay:
                    _minimum = KeyFactory.GetSingle(27532);
                    _maximum = KeyFactory.GetSingle(27536);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27540));
                    // When _logarithmic is set, ComputeDisplayNumber maps the normalized value
                    // exponentially between the bounds instead of linearly, which needs a non-zero
                    // minimum because it divides by it.
                    _logarithmic = KeyFactory.GetInt32(27544) != 0;
                    break;
                case ChannelParameterKind.GateRelease:
                    _minimum = KeyFactory.GetSingle(27548);
                    _maximum = KeyFactory.GetSingle(27552);
                    SetIncrementFromRange(KeyFactory.GetSingle(27556));
                    _decimals = KeyFactory.GetInt32(27560);
                    break;
                case ChannelParameterKind.GateRange:
                    _minimum = KeyFactory.GetSingle(27564);
                    _maximum = KeyFactory.GetSingle(27568);
                    SetIncrementFromRange(KeyFactory.GetSingle(27572));
                    _decimals = KeyFactory.GetInt32(27576);
                    break;
                case ChannelParameterKind.GateThreshold:
                    _minimum = KeyFactory.GetSingle(27580);
                    _maximum = KeyFactory.GetSingle(27584);
                    SetIncrementFromRange(KeyFactory.GetSingle(27588));
                    _decimals = KeyFactory.GetInt32(27592);
                    break;
                case ChannelParameterKind.GateAttack:
                    _minimum = KeyFactory.GetSingle(27596);
                    _maximum = KeyFactory.GetSingle(27600);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27604));
                    // ValueText stops at the first key above the magnitude, so later pairs are
                    // reached only if the keys are listed in ascending order.
                    _decimalThresholds = new Dictionary<int, int> {
                        { KeyFactory.GetInt32(27608), KeyFactory.GetInt32(27612) },
                        { KeyFactory.GetInt32(27616), KeyFactory.GetInt32(27620) },
                        { KeyFactory.GetInt32(27624), KeyFactory.GetInt32(27628) }
                    };
                    _logarithmic = KeyFactory.GetInt32(27632) != 0;
                    break;
                case ChannelParameterKind.GateHold:
                    _minimum = KeyFactory.GetSingle(27636);
                    _maximum = KeyFactory.GetSingle(27640);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27644));
                    _decimals = KeyFactory.GetInt32(27648);
                    break;
                case ChannelParameterKind.CompThreshold:
                    _minimum = KeyFactory.GetSingle(27652);
                    _maximum = KeyFactory.GetSingle(27656);
                    SetIncrementFromRange(KeyFactory.GetSingle(27660));
                    _decimals = KeyFactory.GetInt32(27664);
                    break;
                case ChannelParameterKind.CompKnee:
                    _minimum = KeyFactory.GetSingle(27668);
                    _maximum = KeyFactory.GetSingle(27672);
                    SetIncrementFromRange(KeyFactory.GetSingle(27676));
                    _decimalThresholds = new Dictionary<int, int> {
                        { KeyFactory.GetInt32(27680), KeyFactory.GetInt32(27684) },
                        { KeyFactory.GetInt32(27688), KeyFactory.GetInt32(27692) }
                    };
                    break;
                case ChannelParameterKind.CompGain:
                    _minimum = KeyFactory.GetSingle(27696);
                    _maximum = KeyFactory.GetSingle(27700);
                    SetIncrementFromRange(KeyFactory.GetSingle(27704));
                    _decimals = KeyFactory.GetInt32(27708);
                    break;
                case ChannelParameterKind.CompAttack:
                    _minimum = KeyFactory.GetSingle(27712);
                    _maximum = KeyFactory.GetSingle(27716);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27720));
                    _decimalThresholds = new Dictionary<int, int> {
                        { KeyFactory.GetInt32(27724), KeyFactory.GetInt32(27728) },
                        { KeyFactory.GetInt32(27732), KeyFactory.GetInt32(27736) },
                        { KeyFactory.GetInt32(27740), KeyFactory.GetInt32(27744) }
                    };
                    _logarithmic = KeyFactory.GetInt32(27748) != 0;
                    break;
                case ChannelParameterKind.CompRelease:
                    _minimum = KeyFactory.GetSingle(27752);
                    _maximum = KeyFactory.GetSingle(27756);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27760));
                    _decimals = KeyFactory.GetInt32(27764);
                    _logarithmic = KeyFactory.GetInt32(27768) != 0;
                    break;
                case ChannelParameterKind.EqGain:
                    _minimum = KeyFactory.GetSingle(27772);
                    _maximum = KeyFactory.GetSingle(27776);
                    SetIncrementFromRange(KeyFactory.GetSingle(27780));
                    _decimalThresholds = new Dictionary<int, int> {
                        { KeyFactory.GetInt32(27784), KeyFactory.GetInt32(27788) },
                        { KeyFactory.GetInt32(27792), KeyFactory.GetInt32(27796) }
                    };
                    break;
                case ChannelParameterKind.EqFrequency:
                    _minimum = KeyFactory.GetSingle(27800);
                    _maximum = KeyFactory.GetSingle(27804);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27808));
                    _logarithmic = KeyFactory.GetInt32(27812) != 0;
                    // _isFrequency switches ValueText to its split frequency formatting instead of
                    // the decimal format string.
                    _isFrequency = KeyFactory.GetInt32(27816) != 0;
                    break;
                case ChannelParameterKind.EqQ:
                    _minimum = KeyFactory.GetSingle(27820);
                    _maximum = KeyFactory.GetSingle(27824);
                    SetIncrementFromSteps(KeyFactory.GetInt32(27828));
                    _logarithmic = KeyFactory.GetInt32(27832) != 0;
                    _decimalThresholds = new Dictionary<int, int> {
                        { KeyFactory.GetInt32(27836), KeyFactory.GetInt32(27840) },
                        { KeyFactory.GetInt32(27844), KeyFactory.GetInt32(27848) }
                    };
                    break;
            }
        }

        /// <summary>
        /// Converts an amount in range units into normalized units. Example: a range from -10 to 10
        /// and an amount of 0.5 gives 0.5 / 20 = 0.025 per step. Both bounds must already be set,
        /// since .Value on a null bound throws InvalidOperationException.
        /// </summary>
        private void SetIncrementFromRange(float pAmount) {
            _increment = pAmount / (_maximum.Value - _minimum.Value);
        }

        /// <summary>
        /// The increment is a KeyFactory numerator divided by the step count less a KeyFactory
        /// offset; the bounds play no part, so the step size does not change when the range does.
        /// </summary>
        private void SetIncrementFromSteps(int pSteps) {
            _increment = KeyFactory.GetSingle(27852) / (pSteps - KeyFactory.GetInt32(27856));
        }

        /// <summary>
        /// The ramping flag and its timestamp are updated before the value check, so they change
        /// even when nothing moves; only entries that already have a normalized value are moved.
        /// </summary>
        public void RampUp(int pSteps) {
            _ramping = KeyFactory.GetInt32(27860) != 0;
            _rampTimestamp = ZenbeviaUtils.Utils.UnixTimestampMS;

            if (_floatValue.HasValue) {
                if (_valueType.IsEnum) {
                    // In continuous mode the normalized value moves by _step per step and is
                    // capped at an upper KeyFactory bound before SyncRawValue turns it back into a
                    // position.
                    if (_continuousEnums) {
                        float _val = _floatValue.Value + _step * pSteps;
                        if (_val > KeyFactory.GetSingle(27864)) {
                            _val = KeyFactory.GetSingle(27868);
                        }
                        _floatValue = _val;
                        SyncRawValue();
                        return;
                    }
                    // Otherwise the raw position moves by one fixed KeyFactory amount whatever
                    // pSteps is, and only while it is below a limit counted back from the member
                    // count; _floatValue is not recomputed, so FloatValue keeps its old value
                    // until RawValue is next assigned.
                    int _position = Convert.ToInt32(_rawValue);
                    Array _array = Enum.GetValues(_valueType);
                    if (_position < _array.Length - KeyFactory.GetInt32(27872)) {
                        _position += KeyFactory.GetInt32(27876);
                    }
                    _rawValue = _position;
                    return;
                }
                float _value = _floatValue.Value;
                // Example: an increment of 0.025 and pSteps of 4 raise 0.5 to 0.6. Only the upper
                // bound is checked here, so pSteps is expected to be positive.
                _value += _increment * pSteps;
                if (_value > KeyFactory.GetSingle(27880)) {
                    _value = KeyFactory.GetSingle(27884);
                }
                _floatValue = _value;
                SyncRawValue();
            }
        }

        /// <summary>
        /// Mirrors RampUp: it subtracts instead of adding and clamps at a lower KeyFactory bound;
        /// the whole-position enum branch steps down only while the position is above a KeyFactory
        /// limit.
        /// </summary>
        public void RampDown(int pSteps) {
            _ramping = KeyFactory.GetInt32(27888) != 0;
            _rampTimestamp = ZenbeviaUtils.Utils.UnixTimestampMS;

            if (_floatValue.HasValue) {
                if (_valueType.IsEnum) {
                    if (_continuousEnums) {
                        float _val = _floatValue.Value - _step * pSteps;
                        if (_val < KeyFactory.GetSingle(27892)) {
                            _val = KeyFactory.GetSingle(27896);
                        }
                        _floatValue = _val;
                        SyncRawValue();
                        return;
                    }
                    int _position = Convert.ToInt32(_rawValue);
                    if (_position > KeyFactory.GetInt32(27900)) {
                        _position -= KeyFactory.GetInt32(27904);
                    }
                    _rawValue = _position;
                    return;
                }
                float _value = _floatValue.Value;
                // Example: 0.6 with an increment of 0.025 and pSteps of 4 falls back to 0.5; only
                // the lower bound is checked, so pSteps is expected to be positive.
                _value -= _increment * pSteps;
                if (_value < KeyFactory.GetSingle(27908)) {
                    _value = KeyFactory.GetSingle(27912);
                }
                _floatValue = _value;
                SyncRawValue();
            }
        }

        /// <summary>
        /// Call this repeatedly with the current time from the same millisecond clock that RampUp
        /// and RampDown use. Once more than the timeout has passed since the last ramp call, the
        /// ramp ends and the last stored display value, already inverted for linked entries, is
        /// written to RawValue. If this is never called, values received after a ramp never reach
        /// RawValue.
        /// </summary>
        public void UpdateRamp(long pNow) {
            if (_ramping) {
                // The comparison is strict, so exactly the timeout elapsed still counts as
                // ramping. Assigning through the RawValue property rather than the field also
                // refreshes _floatValue from the held display value.
                if (pNow - _rampTimestamp > KeyFactory.GetInt32(27916)) {
                    _ramping = KeyFactory.GetInt32(27920) != 0;
                    RawValue = _displayValue;
                }
            }
        }

        /// <summary>
        /// Each case reads .Value of the fields its kind needs, so a missing channel, band index,
        /// bank, automix number or group, or data value throws InvalidOperationException here;
        /// kinds with no case leave _label and _valueType null.
        /// </summary>
        private void ConfigureParameter() {
            switch (_parameter) {
                case ChannelParameterKind.Name:
                    Name(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Color:
                    Color(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Fader:
                    Fader(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Solo:
                    Solo(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Mute:
                    Mute(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Pan:
                    Pan(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.BusSend:
                    BusSend(_bank.Value);
                    break;
                case ChannelParameterKind.Gain:
                    Gain(_channel.Value);
                    break;
                case ChannelParameterKind.GateThreshold:
                    GateThreshold(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateAttack:
                    GateAttack(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateMode:
                    GateMode(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateOn:
                    GateOn(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateRange:
                    GateRange(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateHold:
                    GateHold(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.GateRelease:
                    GateRelease(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompGain:
                    CompGain(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompKnee:
                    CompKnee(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompAttack:
                    CompAttack(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompOn:
                    CompOn(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompRatio:
                    CompRatio(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompRelease:
                    CompRelease(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.CompThreshold:
                    CompThreshold(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.EqFrequency:
                    EqFrequency(_layer, _channel.Value, _index.Value);
                    break;
                case ChannelParameterKind.EqGain:
                    EqGain(_layer, _channel.Value, _index.Value);
                    break;
                case ChannelParameterKind.EqType:
                    EqType(_layer, _channel.Value, _index.Value);
                    break;
                case ChannelParameterKind.EqQ:
                    EqQ(_layer, _channel.Value, _index.Value);
                    break;
                case ChannelParameterKind.AutomixEnable:
                    AutomixEnable(_automixNumber.Value);
                    break;
                case ChannelParameterKind.AutomixGroupOn:
                    AutomixGroupOn(_automixGroup.Value);
                    break;
                case ChannelParameterKind.FxType:
                    FxType(_dataValue.Value);
                    break;
                case ChannelParameterKind.FxParameter:
                    FxParameter(_dataValue.Value, _dataIndex.Value);
                    break;
                case ChannelParameterKind.PhaseInvert:
                    PhaseInvert(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.Delay:
                    Delay(_layer, _channel.Value);
                    break;
                case ChannelParameterKind.InputSource:
                    InputSource(_channel.Value);
                    break;
                case ChannelParameterKind.UsbChannel:
                    UsbChannel(_channel.Value);
                    break;
                case ChannelParameterKind.UsbRouting:
                    UsbRouting();
                    break;
            }
        }

        /// <summary>
        /// The label is a prefix naming the channel or layer followed by pName; when no branch sets
        /// a prefix, null + pName concatenates to pName alone, and a model matching neither tested
        /// value gets no prefix in the model-dependent branches.
        /// </summary>
        private string BuildLabel(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, string pName) {
            string _prefix = null;
            LayerGroup _group;
            int? _number;
            // ClassifyLayer supplies the group and, for numbered groups, the number that the aux,
            // effect and matrix formats use.
            ClassifyLayer(pLayer, out _group, out _number);
            int _model = (int)_rules.MixerModel;
            switch (_group) {
                case LayerGroup.Input:
                    // Input channels are recognised by value for two specific channels and
                    // otherwise by the start of the enum member name, so renaming members of the
                    // channel enum changes which branch a channel falls into.
                    if ((int)pChannel == 0) {
                        if (_model == 0) {
                            _prefix = Messages.Get(111316);
                        } else if (_model == KeyFactory.GetInt32(27924)) {
                            _prefix = Messages.Get(111325);
                        }
                    } else if ((int)pChannel == KeyFactory.GetInt32(27928)) {
                        if (_model == 0) {
                            _prefix = Messages.Get(111344);
                        }
                    } else if (pChannel.ToString().StartsWith(Messages.Get(110129))) {
                        if (_model == KeyFactory.GetInt32(27932)) {
                            // Numbers count from the start of each channel block: the channel
                            // value minus the block's base plus a KeyFactory offset; with a base
                            // of 10 and an offset of 1, value 12 would become 3.
                            _number = (int)pChannel - KeyFactory.GetInt32(27936) + KeyFactory.GetInt32(27940);
                            _prefix = string.Format(Messages.Get(111363), _number);
                        }
                    } else if (pChannel.ToString().StartsWith(Messages.Get(111392))) {
                        if (_model == 0) {
                            _number = (int)pChannel - KeyFactory.GetInt32(27944) + KeyFactory.GetInt32(27948);
                            _prefix = string.Format(Messages.Get(111397), _number);
                        } else if (_model == KeyFactory.GetInt32(27952)) {
                            _number = (int)pChannel - KeyFactory.GetInt32(27956) + KeyFactory.GetInt32(27960);
                            _prefix = string.Format(Messages.Get(111416), _number);
                        }
                    } else if (pChannel.ToString().StartsWith(Messages.Get(111220))) {
                        _number = (int)pChannel - KeyFactory.GetInt32(27964) + KeyFactory.GetInt32(27968);
                        _prefix = string.Format(Messages.Get(111445), _number);
                    } else {
                        _number = (int)pChannel - KeyFactory.GetInt32(27972) + KeyFactory.GetInt32(27976);
                        _prefix = string.Format(Messages.Get(111464), _number);
                    }
                    break;
                // Only channel zero of the main group gets a prefix; other main channels are
                // labelled with pName alone.
                case LayerGroup.Main:
                    if ((int)pChannel == 0) {
                        _prefix = Messages.Get(111487);
                    }
                    break;
                case LayerGroup.Aux:
                    _prefix = string.Format(Messages.Get(111504), _number);
                    break;
                case LayerGroup.Effect:
                    if (_model == 0) {
                        _prefix = string.Format(Messages.Get(111529), _number);
                    } else if (_model == KeyFactory.GetInt32(27980)) {
                        _prefix = string.Format(Messages.Get(111548), _number);
                    }
                    break;
                case LayerGroup.Matrix:
                    if (_model == 0) {
                        _prefix = string.Format(Messages.Get(111573), _number);
                    } else if (_model == KeyFactory.GetInt32(27984)) {
                        // On this model matrix labels reuse the effect format, with the number
                        // shifted by a KeyFactory offset.
                        _prefix = string.Format(Messages.Get(111548), KeyFactory.GetInt32(27988) + _number);
                    }
                    break;
            }
            return _prefix + pName;
        }

        /// <summary>
        /// Kinds that assign _rawValue during setup start with a KeyFactory on/off state, but the
        /// field is set directly, so _floatValue stays null and ramps do nothing until RawValue is
        /// assigned through the property; kinds such as Delay start with a null raw value.
        /// </summary>
        private void PhaseInvert(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(111598));
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(27992);
        }

        private void Delay(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(111621));
            _valueType = typeof(float);
        }

        /// <summary>
        /// One KeyFactory layer gets a label numbered from the channel alone; otherwise a suffix is
        /// chosen from the layer, shared by layer zero, one KeyFactory layer and channel zero, and
        /// appended to the fader name.
        /// </summary>
        private void Fader(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            LayerGroup _group;
            int? _number;
            ClassifyLayer(pLayer, out _group, out _number);
            if ((int)pLayer == KeyFactory.GetInt32(27996)) {
                _label = string.Format(Messages.Get(111642), (int)pChannel - KeyFactory.GetInt32(28000) + KeyFactory.GetInt32(28004));
            } else {
                string _suffix;
                if ((int)pLayer == 0 || (int)pLayer == KeyFactory.GetInt32(28008) || (int)pChannel == 0) {
                    _suffix = Messages.Get(111671);
                } else if ((int)pLayer == KeyFactory.GetInt32(28012)) {
                    _suffix = Messages.Get(111682);
                } else {
                    // Other layers are numbered relative to a reference layer through the rules'
                    // layer numbering: layer number 7 with a reference of 5 and an offset of 1
                    // would give 3.
                    _number = _rules.GetLayerNumber(pLayer) - _rules.GetLayerNumber((ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28016)) + KeyFactory.GetInt32(28020);
                    _suffix = string.Format(Messages.Get(111695), _number);
                }
                // For a non-zero channel the label is built against a fixed KeyFactory layer, so
                // its prefix comes from the channel rather than from the layer the fader sits on.
                if ((int)pChannel != 0) {
                    pLayer = (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28024);
                }
                _label = BuildLabel(pLayer, pChannel, Messages.Get(111720) + _suffix);
            }
            _valueType = typeof(float);
        }

        private void Mute(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            // Mute is the only kind in this class that assigns _isLinked, so it is the one whose
            // incoming display values can pass through ToggleOnOff.
            _isLinked = KeyFactory.GetInt32(28028) != 0;
            if ((int)pLayer == KeyFactory.GetInt32(28032)) {
                _label = string.Format(Messages.Get(111729), (int)pChannel - KeyFactory.GetInt32(28036) + KeyFactory.GetInt32(28040));
            } else {
                _label = BuildLabel(pLayer, pChannel, Messages.Get(111752));
            }
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(28044);
        }

        private void Pan(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(109878));
            _valueType = typeof(float);
        }

        private void Name(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(111765));
            _valueType = typeof(string);
        }

        private void Color(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(111788));
            _valueType = typeof(int);
        }

        /// <summary>
        /// Two independent checks pick the label by mixer model; any other model leaves _label
        /// null.
        /// </summary>
        private void BusSend(int pBank) {
            if ((int)_rules.MixerModel == 0) {
                _label = string.Format(Messages.Get(111813), pBank);
            }
            if ((int)_rules.MixerModel == KeyFactory.GetInt32(28048)) {
                _label = string.Format(Messages.Get(111854), pBank);
            }
            _valueType = typeof(float);
        }

        /// <summary>
        /// Gain receives no layer: its label is built against a fixed KeyFactory layer per model,
        /// and a model matching neither test leaves _label null.
        /// </summary>
        private void Gain(ControladorVirtual.CanalesEnum pChannel) {
            if ((int)_rules.MixerModel == 0) {
                _label = BuildLabel((ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28052), pChannel, Messages.Get(111897));
            } else if ((int)_rules.MixerModel == KeyFactory.GetInt32(28056)) {
                _label = BuildLabel((ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28060), pChannel, Messages.Get(111926));
            }
            _valueType = typeof(float);
        }

        /// <summary>
        /// The label carries a position number: for channel zero it comes from a per-group table,
        /// shifted by the group's number for effect, matrix and aux; for other channels from a
        /// per-layer table plus the channel's position. Example: a group offset of 20 and number 3
        /// with a KeyFactory base of 1 gives 22.
        /// </summary>
        private void Solo(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            int _found = 0;
            LayerGroup _group;
            int? _number;
            ClassifyLayer(pLayer, out _group, out _number);
            int? _position = null;
            Dictionary<LayerGroup, int> _groupOffsets = null;
            Dictionary<ControladorVirtual.CapasCanalesEnum, int> _layerOffsets = null;
            if ((int)_rules.MixerModel == 0) {
                _groupOffsets = new Dictionary<LayerGroup, int> {
                    { (LayerGroup)KeyFactory.GetInt32(28064), KeyFactory.GetInt32(28068) },
                    { (LayerGroup)KeyFactory.GetInt32(28072), KeyFactory.GetInt32(28076) },
                    { (LayerGroup)KeyFactory.GetInt32(28080), KeyFactory.GetInt32(28084) }
                };
                _layerOffsets = new Dictionary<ControladorVirtual.CapasCanalesEnum, int> {
                    { (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28088), KeyFactory.GetInt32(28092) },
                    { (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28096), KeyFactory.GetInt32(28100) }
                };
            } else if ((int)_rules.MixerModel == KeyFactory.GetInt32(28104)) {
                _groupOffsets = new Dictionary<LayerGroup, int> {
                    { (LayerGroup)KeyFactory.GetInt32(28108), KeyFactory.GetInt32(28112) },
                    { (LayerGroup)KeyFactory.GetInt32(28116), KeyFactory.GetInt32(28120) },
                    { (LayerGroup)KeyFactory.GetInt32(28124), KeyFactory.GetInt32(28128) },
                    { (LayerGroup)KeyFactory.GetInt32(28132), KeyFactory.GetInt32(28136) },
                    { (LayerGroup)KeyFactory.GetInt32(28140), KeyFactory.GetInt32(28144) }
                };
                _layerOffsets = new Dictionary<ControladorVirtual.CapasCanalesEnum, int> {
                    { (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28148), KeyFactory.GetInt32(28152) },
                    { (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28156), KeyFactory.GetInt32(28160) }
                };
            }
            if ((int)pChannel == 0) {
                // A group missing from the table, or no table for this model, leaves _position
                // null, and string.Format renders a null argument as an empty string.
                if (_groupOffsets != null && _groupOffsets.TryGetValue(_group, out _found)) {
                    switch (_group) {
                        case LayerGroup.Input:
                        case LayerGroup.Main:
                            _position = _found;
                            break;
                        case LayerGroup.Effect:
                        case LayerGroup.Matrix:
                        case LayerGroup.Aux:
                            _position = _found + _number.Value - KeyFactory.GetInt32(28164);
                            break;
                    }
                }
            } else if (_layerOffsets != null) {
                int _offset;
                // One KeyFactory layer counts channels by enum value; other layers use a fixed
                // table entry and the rules' channel numbering.
                if ((int)pLayer == KeyFactory.GetInt32(28168)) {
                    _offset = _layerOffsets[pLayer];
                    _position = _offset + (int)pChannel - KeyFactory.GetInt32(28172);
                } else {
                    _offset = _layerOffsets[(ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28176)];
                    _position = _offset + _rules.GetChannelNumber(pChannel) - KeyFactory.GetInt32(28180);
                }
            }
            _label = string.Format(Messages.Get(111949), _position);
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(28184);
        }

        /// <summary>
        /// The gate and compressor setups differ only in label text and value type; they are
        /// public, so calling one after construction overwrites _label and _valueType without
        /// touching the range or current value.
        /// </summary>
        public void GateOn(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(111990));
            _valueType = typeof(OnOffEnum);
        }

        public void GateRelease(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112005));
            _valueType = typeof(float);
        }

        public void GateRange(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112022));
            _valueType = typeof(float);
        }

        public void GateMode(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112043));
            _valueType = typeof(GateModeEnum);
        }

        public void GateThreshold(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112062));
            _valueType = typeof(float);
        }

        public void GateAttack(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112085));
            _valueType = typeof(float);
        }

        public void GateHold(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel(pLayer, pChannel, Messages.Get(112104));
            _valueType = typeof(float);
        }

        /// <summary>
        /// Inserts a fixed section prefix between the channel prefix and the parameter name; the
        /// compressor kinds use it, while the gate kinds pass their name straight to BuildLabel.
        /// </summary>
        private string BuildSectionLabel(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, string pName) {
            return BuildLabel(pLayer, pChannel, Messages.Get(112129) + pName);
        }

        public void CompOn(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112138));
            _valueType = typeof(OnOffEnum);
        }

        public void CompThreshold(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112143));
            _valueType = typeof(float);
        }

        public void CompRatio(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112150));
            _valueType = typeof(CompresorRatioEnum);
        }

        public void CompKnee(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112161));
            _valueType = typeof(float);
        }

        public void CompGain(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112172));
            _valueType = typeof(float);
        }

        public void CompAttack(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112185));
            _valueType = typeof(float);
        }

        public void CompRelease(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildSectionLabel(pLayer, pChannel, Messages.Get(112194));
            _valueType = typeof(float);
        }

        /// <summary>
        /// Formats the entry's band index, as passed to the constructor, into a band prefix placed
        /// before the parameter name.
        /// </summary>
        private string BuildBandLabel(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, int pIndex, string pName) {
            return BuildLabel(pLayer, pChannel, string.Format(Messages.Get(112209), pIndex) + pName);
        }

        public void EqType(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, int pIndex) {
            _label = BuildBandLabel(pLayer, pChannel, pIndex, Messages.Get(112224));
            _valueType = typeof(EqualizerModeEnum);
        }

        public void EqGain(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, int pIndex) {
            _label = BuildBandLabel(pLayer, pChannel, pIndex, Messages.Get(112233));
            _valueType = typeof(float);
        }

        public void EqFrequency(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, int pIndex) {
            _label = BuildBandLabel(pLayer, pChannel, pIndex, Messages.Get(111135));
            _valueType = typeof(float);
        }

        public void EqQ(ControladorVirtual.CapasCanalesEnum pLayer, ControladorVirtual.CanalesEnum pChannel, int pIndex) {
            _label = BuildBandLabel(pLayer, pChannel, pIndex, Messages.Get(9678));
            _valueType = typeof(float);
        }

        /// <summary>
        /// The shown number is the automix number's enum value plus a KeyFactory offset.
        /// </summary>
        private void AutomixEnable(AutomixGroup pAutomixNumber) {
            _label = string.Format(Messages.Get(112236), (int)pAutomixNumber + KeyFactory.GetInt32(28188));
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(28192);
        }

        private void AutomixGroupOn(ControladorVirtual.AutomixGroupsEnum pAutomixGroup) {
            // The label uses the enum member name, so renaming members of the automix group enum
            // changes the text.
            _label = string.Format(Messages.Get(112269), pAutomixGroup.ToString());
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(28196);
        }

        /// <summary>
        /// Effect entries are keyed by data value and, for parameters, data index instead of a
        /// channel; only CreateWithIndex sets those fields.
        /// </summary>
        private void FxType(int pDataValue) {
            _label = string.Format(Messages.Get(112314), pDataValue);
            _valueType = typeof(ControladorVirtual.TiposEfectosEnum);
        }

        private void FxParameter(int pDataValue, int pDataIndex) {
            _label = string.Format(Messages.Get(112339), pDataValue, pDataIndex);
            _valueType = typeof(float);
        }

        private void InputSource(ControladorVirtual.CanalesEnum pChannel) {
            _label = BuildLabel((ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28200), pChannel, Messages.Get(112376));
            _valueType = typeof(ModoCanalADUSBEnum);
        }

        /// <summary>
        /// On the second model the number is the channel's position relative to a fixed KeyFactory
        /// channel in the rules' numbering; a model matching neither test leaves _label null.
        /// </summary>
        private void UsbChannel(ControladorVirtual.CanalesEnum pChannel) {
            if ((int)_rules.MixerModel == 0) {
                _label = BuildLabel((ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28204), pChannel, Messages.Get(112401));
            } else if ((int)_rules.MixerModel == KeyFactory.GetInt32(28208)) {
                int _number = _rules.GetChannelNumber(pChannel) - _rules.GetChannelNumber((ControladorVirtual.CanalesEnum)KeyFactory.GetInt32(28212));
                _label = string.Format(Messages.Get(112426), _number);
            }
            _valueType = typeof(int);
        }

        /// <summary>
        /// Makes this entry an on/off switch and attaches a second int entry as _backup; the
        /// private constructor keeps the backup from running ConfigureParameter, so its label, type
        /// and raw value are only the ones set here and its _floatValue stays null.
        /// </summary>
        private void UsbRouting() {
            _label = Messages.Get(112461);
            _valueType = typeof(OnOffEnum);
            _rawValue = (OnOffEnum)KeyFactory.GetInt32(28216);
            LayerEntry _entry = new LayerEntry(_rules, (ControladorVirtual.CapasCanalesEnum)KeyFactory.GetInt32(28220), (ChannelParameterKind)KeyFactory.GetInt32(28224));
            _entry._label = Messages.Get(112484);
            _entry._valueType = typeof(int);
            _entry._rawValue = KeyFactory.GetInt32(28228);
            _backup = _entry;
        }

        /// <summary>
        /// Tests run in order: two member-name prefixes, a numeric range, one single value, then a
        /// fallback group, so a layer matching a name prefix never reaches the numeric test. The
        /// number is the layer value minus the group's base plus an offset, and is null for the
        /// last two groups.
        /// </summary>
        private void ClassifyLayer(ControladorVirtual.CapasCanalesEnum pLayer, out LayerGroup pGroup, out int? pNumber) {
            string _name = pLayer.ToString();
            if (_name.StartsWith(Messages.Get(112521))) {
                pGroup = (LayerGroup)KeyFactory.GetInt32(28232);
                pNumber = (int)pLayer - KeyFactory.GetInt32(28236) + KeyFactory.GetInt32(28240);
                return;
            }
            if (_name.StartsWith(Messages.Get(111392))) {
                pGroup = (LayerGroup)KeyFactory.GetInt32(28244);
                pNumber = (int)pLayer - KeyFactory.GetInt32(28248) + KeyFactory.GetInt32(28252);
                return;
            }
            if ((int)pLayer >= KeyFactory.GetInt32(28256) && (int)pLayer <= KeyFactory.GetInt32(28260)) {
                pGroup = (LayerGroup)KeyFactory.GetInt32(28264);
                pNumber = (int)pLayer - KeyFactory.GetInt32(28268) + KeyFactory.GetInt32(28272);
                return;
            }
            if ((int)pLayer == KeyFactory.GetInt32(28276)) {
                pGroup = (LayerGroup)KeyFactory.GetInt32(28280);
                pNumber = null;
                return;
            }
            pGroup = (LayerGroup)KeyFactory.GetInt32(28284);
            pNumber = null;
        }

        /// <summary>
        /// Only the one compared value maps to the first result; every other value, including
        /// undefined casts, maps to the second.
        /// </summary>
        public static OnOffEnum ToggleOnOff(OnOffEnum pOnOffEnum) {
            OnOffEnum _retv;

            if ((int)pOnOffEnum == KeyFactory.GetInt32(28288)) {
                _retv = (OnOffEnum)KeyFactory.GetInt32(28292);
            } else {
                _retv = (OnOffEnum)KeyFactory.GetInt32(28296);
            }
            return _retv;
        }

        /// <summary>
        /// Chooses a fixed message by the parameter kind's position relative to a KeyFactory base;
        /// the four band positions append _index and so need it set, and position zero or any
        /// unlisted position returns an empty string. Positions 3 and 10, 6 and 13, 7 and 14, and 8
        /// and 15 each share one message.
        /// </summary>
        public string ChannelName {
            get {
                string _retv = "";
                ChannelParameterKind _parameterKind = Parameter;
                int _number;
                switch ((int)_parameterKind - KeyFactory.GetInt32(28300)) {
                    case 1:
                        _retv = Messages.Get(111203);
                        break;
                    case 3:
                        _retv = Messages.Get(112528);
                        break;
                    case 5:
                        _retv = Messages.Get(112541);
                        break;
                    case 4:
                        _retv = Messages.Get(112550);
                        break;
                    case 6:
                        _retv = Messages.Get(112561);
                        break;
                    case 7:
                        _retv = Messages.Get(112574);
                        break;
                    case 8:
                        _retv = Messages.Get(112583);
                        break;
                    case 10:
                        _retv = Messages.Get(112528);
                        break;
                    case 12:
                        _retv = Messages.Get(112590);
                        break;
                    case 11:
                        _retv = Messages.Get(112601);
                        break;
                    case 13:
                        _retv = Messages.Get(112561);
                        break;
                    case 14:
                        _retv = Messages.Get(112574);
                        break;
                    case 15:
                        _retv = Messages.Get(112583);
                        break;
                    case 19:
                        _number = _index.Value;
                        _retv = Messages.Get(112612) + _number.ToString();
                        break;
                    case 16:
                        _number = _index.Value;
                        _retv = Messages.Get(112623) + _number.ToString();
                        break;
                    case 17:
                        _number = _index.Value;
                        _retv = Messages.Get(112634) + _number.ToString();
                        break;
                    case 18:
                        _number = _index.Value;
                        _retv = Messages.Get(112645) + _number.ToString();
                        break;
                    case 0:
                        break;
                }
                return _retv;
            }
        }

        /// <summary>
        /// Maps the normalized display value into the range logarithmically, through the
        /// interpolator or linearly, checked in that order. Log example: minimum 20, maximum 20000
        /// and value 0.5 give 20 × 1000^0.5 ≈ 632.5. Linear example: -10 to 10 at 0.75 gives 5. The
        /// display value must be a boxed float.
        /// </summary>
        private float ComputeDisplayNumber() {
            float _retv;
            if (_logarithmic) {
                double _minimumValue = _minimum.Value;
                double _ratio = _maximum.Value / _minimum.Value;
                _retv = (float)(_minimumValue * Math.Pow(_ratio, (float)_displayValue));
            } else if (_interpolated) {
                _retv = _interpolator.InterpolateAtLevel((float)_displayValue);
            } else {
                _retv = _minimum.Value + (_maximum.Value - _minimum.Value) * (float)_displayValue;
            }
            return _retv;
        }

        /// <summary>
        /// Formats _displayValue, not RawValue, so during a ramp it shows the last value received
        /// rather than the ramped one; value types other than on/off, float and enum, such as
        /// string and int, give an empty string.
        /// </summary>
        public string ValueText {
            get {
                string _retv = "";
                // The on/off cast needs a non-null boxed OnOffEnum; null throws
                // NullReferenceException here, outside the try block used for enums.
                if (_valueType == typeof(OnOffEnum)) {
                    if ((int)(OnOffEnum)_displayValue == KeyFactory.GetInt32(28304)) {
                        _retv = Messages.Get(112656);
                    } else {
                        _retv = Messages.Get(112661);
                    }
                } else if (_valueType == typeof(float)) {
                    // Float text needs both bounds and a display value; if any of them is missing
                    // the result is an empty string.
                    if (_minimum.HasValue) {
                        if (_maximum.HasValue && _displayValue != null) {
                            float _value = ComputeDisplayNumber();
                            // Convert.ToInt32 rounds the magnitude, so 9.6 counts as 10. The loop
                            // writes the _decimals field, so the count persists: a later value
                            // below the first key keeps the count chosen last time.
                            if (_decimalThresholds != null) {
                                int _magnitude = Convert.ToInt32(Math.Abs(_value));
                                foreach (KeyValuePair<int, int> _threshold in _decimalThresholds) {
                                    if (_magnitude < _threshold.Key) {
                                        break;
                                    }
                                    _decimals = _threshold.Value;
                                }
                            }
                            // Values under a KeyFactory threshold use one invariant-culture
                            // format; larger ones are rounded and split by integer division and
                            // remainder, so with divisors of 1000 and 100 the value 2450 would
                            // give 2 and 4. That split branch formats with the current culture.
                            if (_isFrequency) {
                                if (_value < KeyFactory.GetSingle(28308)) {
                                    _retv = string.Format(CultureInfo.InvariantCulture, Messages.Get(112668), _value);
                                } else {
                                    int _rounded = Convert.ToInt32(_value);
                                    _retv = string.Format(Messages.Get(112683), _rounded / KeyFactory.GetInt32(28320), _rounded % KeyFactory.GetInt32(28324) / KeyFactory.GetInt32(28328));
                                }
                            } else {
                                // The format string is two fixed messages around a run of one
                                // repeated character whose length is _decimals, so _decimals sets
                                // the printed precision and zero gives no run.
                                string _format = string.Concat(Messages.Get(112704), new string((char)KeyFactory.GetInt32(28332), _decimals), Messages.Get(14175));
                                _retv = string.Format(CultureInfo.InvariantCulture, _format, _value);
                            }
                            // One KeyFactory kind rewrites exact text matches to other messages,
                            // replaces a leading prefix, or otherwise appends a suffix; kind zero
                            // swaps the text for a fixed message when the value is below a
                            // KeyFactory threshold.
                            if ((int)Parameter == KeyFactory.GetInt32(28344)) {
                                if (_retv == Messages.Get(1335)) {
                                    _retv = Messages.Get(112715);
                                } else if (_retv == Messages.Get(112720)) {
                                    _retv = Messages.Get(112729);
                                } else if (_retv == Messages.Get(5024)) {
                                    _retv = Messages.Get(112732);
                                } else if (_retv.StartsWith(Messages.Get(40654))) {
                                    _retv = _retv.Replace(Messages.Get(40654), Messages.Get(7530));
                                } else {
                                    _retv = _retv + Messages.Get(112735);
                                }
                            } else if ((int)_parameter == 0) {
                                if (_value < KeyFactory.GetSingle(28348)) {
                                    _retv = Messages.Get(112738);
                                }
                            }
                        }
                    }
                } else if (_valueType.IsEnum) {
                    // A null display value converts to 0, the first member; gate and equalizer
                    // modes print member names and print undefined positions as numbers, while the
                    // ratio switch leaves undefined positions empty. Conversion failures are
                    // caught and return an empty string.
                    try {
                        ChannelParameterKind _parameterKind = Parameter;
                        if ((int)_parameterKind == KeyFactory.GetInt32(28352)) {
                            _retv = ((GateModeEnum)Convert.ToInt32(_displayValue)).ToString();
                        } else if ((int)_parameterKind == KeyFactory.GetInt32(28356)) {
                            switch ((CompresorRatioEnum)Convert.ToInt32(_displayValue)) {
                                case CompresorRatioEnum.Ratio_1_1:
                                    _retv = Messages.Get(112747);
                                    break;
                                case CompresorRatioEnum.Ratio_1_3:
                                    _retv = Messages.Get(112754);
                                    break;
                                case CompresorRatioEnum.Ratio_1_5:
                                    _retv = Messages.Get(112761);
                                    break;
                                case CompresorRatioEnum.Ratio_2_0:
                                    _retv = Messages.Get(112768);
                                    break;
                                case CompresorRatioEnum.Ratio_2_5:
                                    _retv = Messages.Get(112775);
                                    break;
                                case CompresorRatioEnum.Ratio_3_0:
                                    _retv = Messages.Get(112782);
                                    break;
                                case CompresorRatioEnum.Ratio_4_0:
                                    _retv = Messages.Get(112789);
                                    break;
                                case CompresorRatioEnum.Ratio_5_0:
                                    _retv = Messages.Get(112796);
                                    break;
                                case CompresorRatioEnum.Ratio_7_0:
                                    _retv = Messages.Get(112803);
                                    break;
                                case CompresorRatioEnum.Ratio_10:
                                    _retv = Messages.Get(112810);
                                    break;
                                case CompresorRatioEnum.Ratio_20:
                                    _retv = Messages.Get(112815);
                                    break;
                                case CompresorRatioEnum.Ratio_100:
                                    _retv = Messages.Get(5024);
                                    break;
                            }
                        } else if ((int)_parameterKind == KeyFactory.GetInt32(28360)) {
                            _retv = ((EqualizerModeEnum)Convert.ToInt32(_displayValue)).ToString();
                        }
                    } catch (Exception) {
                    }
                }
                return _retv;
            }
        }
    }
}

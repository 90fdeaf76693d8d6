/*
 * Small helper objects used by ChannelSync to match, filter and track channel data. Most of them
 * are single-method predicates over one field that must be set before the method runs. The
 * matchers and filters compare routes, layer entries or channel/int pairs against that stored
 * value. ChannelBinding follows a float stream and a millisecond timestamp to decide whether input
 * stays enabled. SyncCache gathers stateless predicates and projections, and ContinuationClosure
 * and OnCompleted are task callbacks that hand control back to ChannelSync. Many thresholds and
 * flags are read from NumericConstants at each call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Holders {
    internal partial class ChannelSync {
        /// <summary>
        /// Controller must be assigned before ShouldForward runs, because its device name is read
        /// without a null check.
        /// </summary>
        private sealed class ControllerMatchFilter
        {
            public Core.Modelo.ControladorMIDI Controller;

            internal bool ShouldForward(Core.Modelo.Mapeado mapping)
            {
                // A mapping from this controller's device forwards only when its action key starts
                // with a slice of a table string. The slice's start and trimmed length both come
                // from NumericConstants. Mappings from other devices get a fixed constant answer
                // that ignores the mapping.
                if (string.Equals(mapping.Control.IdDispositivo, Controller.NombreDispositivo))
                {
                    return mapping.Accion.Key.StartsWith(
                        StringTable.Get(43099).Substring(NumericConstants.GetInt32(33216),
                            StringTable.Get(43099).Length - NumericConstants.GetInt32(33220)));
                }
                return NumericConstants.GetInt32(33224) != 0;
            }
        }

        /// <summary>
        /// Per-channel record with one LayerEntry slot for each message kind. Index and Channel are
        /// nullable, and the matchers below treat a missing Channel differently.
        /// </summary>
        internal class ChannelRoute
        {
            public int? Index;
            public EvbeRo.ControladorVirtual.CanalesEnum? Channel;
            public LayerEntry NoteOn;
            public LayerEntry NoteOff;
            public LayerEntry ControlChange;
            public LayerEntry PitchBend;
            public LayerEntry Aftertouch;
            public LayerEntry ProgramChange;
        }

        private sealed class ElapsedChecker
        {
            /// <summary>
            /// Reference time, in the same units as LayerEntry.Timestamp, against which entries are
            /// judged.
            /// </summary>
            public long LastEventTime;

            internal bool IsStale(LayerEntry entry)
            {
                // An active entry is stale when the gap exceeds a constant threshold; for example,
                // LastEventTime 5000 and Timestamp 4200 give a gap of 800 to compare. Inactive
                // entries get a fixed constant answer whatever their time.
                return (entry.Active ? (LastEventTime - entry.Timestamp > NumericConstants.GetInt32(33228)) : NumericConstants.GetInt32(33232) != 0);
            }
        }

        /// <summary>
        /// Decides from successive float samples whether the stream stays Enabled, and keeps a
        /// timestamp for a time window. LastValue is read but never assigned in this class.
        /// </summary>
        internal class ChannelBinding
        {
            public bool Enabled;
            public float? LastValue;
            public float? PreviousValue;
            public long? Timestamp;

            public ChannelBinding()
            {
                this.Enabled = NumericConstants.GetInt32(33196) != 0;
            }

            public void CaptureTimestamp()
            {
                // Unix milliseconds, the same clock that IsWithinWindow reads.
                this.Timestamp = new long?(ZenbeviaUtils.Utils.UnixTimestampMS);
            }

            public bool IsWithinWindow()
            {
                bool result;
                if (this.Timestamp.HasValue)
                {
                    long? elapsed;
                    long limit;
                    long now = ZenbeviaUtils.Utils.UnixTimestampMS;
                    long? stamp = this.Timestamp;
                    // Elapsed is now minus the stamp, so stamp 1000 and now 1250 give 250, which
                    // must be strictly below the constant limit. The HasValue term also keeps a
                    // null elapsed from passing.
                    elapsed = (stamp.HasValue ? new long?(now - stamp.GetValueOrDefault()) : default(long?));
                    limit = NumericConstants.GetInt32(33172);
                    result = elapsed.GetValueOrDefault() < limit & elapsed.HasValue;
                }
                else
                {
                    // With no captured timestamp, the answer is a fixed constant.
                    result = NumericConstants.GetInt32(33176) != 0;
                }
                return result;
            }

            public void Update(float value)
            {
                if (this.Enabled)
                {
                    // A value within a small constant tolerance of LastValue settles the result at
                    // once, with a null LastValue counting as 0.
                    bool result = Math.Abs(this.LastValue.GetValueOrDefault() - value) < NumericConstants.GetSingle(33180);
                    if (!result)
                    {
                        // The crossing check needs an earlier sample; without one, result stays
                        // false.
                        if (this.PreviousValue.HasValue)
                        {
                            float? previous = this.PreviousValue;
                            float? last = this.LastValue;
                            bool crossedBelow = false;
                            // Downward case: previous was above LastValue and value has dropped
                            // below it, for example previous 0.8, last 0.5, value 0.3. The outcome
                            // is a constant rather than a literal true.
                            if (previous.GetValueOrDefault() > last.GetValueOrDefault() & (previous.HasValue & last.HasValue))
                            {
                                last = this.LastValue;
                                crossedBelow = value < last.GetValueOrDefault() & last.HasValue;
                            }
                            int crossed;
                            if (crossedBelow)
                            {
                                crossed = NumericConstants.GetInt32(33188);
                            }
                            else
                            {
                                previous = this.PreviousValue;
                                last = this.LastValue;
                                // The mirror case, upward past LastValue. Example: previous 0.2,
                                // last 0.5, value 0.7 gives crossed 1. A value that turns back
                                // before reaching LastValue gives 0.
                                if (previous.GetValueOrDefault() < last.GetValueOrDefault() & (previous.HasValue & last.HasValue))
                                {
                                    last = this.LastValue;
                                    crossed = value > last.GetValueOrDefault() & last.HasValue ? 1 : 0;
                                }
                                else
                                {
                                    // Equal or missing previous and last values give a constant
                                    // outcome.
                                    crossed = NumericConstants.GetInt32(33184);
                                }
                            }
                            result = crossed != 0;
                        }
                    }
                    // Enabled becomes whether result equals a constant-coded flag. Once Enabled is
                    // false, later calls do nothing, not even recording PreviousValue.
                    this.Enabled = (result ? 1 : 0) == NumericConstants.GetInt32(33192);
                    this.PreviousValue = new float?(value);
                }
            }
        }

        /// <summary>
        /// ExpectedSlots.Channel must hold a value, because .Value throws otherwise. A route with a
        /// null Channel never matches.
        /// </summary>
        private sealed class ChannelMatcher
        {
            public ChannelSync.ChannelRoute ExpectedSlots;

            internal bool MatchesChannel(ChannelSync.ChannelRoute route)
            {
                EvbeRo.ControladorVirtual.CanalesEnum? channel = route.Channel;
                EvbeRo.ControladorVirtual.CanalesEnum expected = this.ExpectedSlots.Channel.Value;
                return channel.GetValueOrDefault() == expected & channel.HasValue;
            }
        }

        private sealed class ChannelEqualityMatcher
        {
            public LayerEntry Event;

            internal bool ChannelMatches(ChannelSync.ChannelRoute route)
            {
                // A route with a null Channel compares as the enum's default value. Event.Channel
                // must hold a value, or .Value throws.
                EvbeRo.ControladorVirtual.CanalesEnum channel = route.Channel.GetValueOrDefault();
                EvbeRo.ControladorVirtual.CanalesEnum? expected = this.Event.Channel;
                return channel == expected.Value;
            }
        }

        private sealed class ListMembershipFilter
        {
            public List<ChannelParameterKind> Candidates;

            internal bool ContainsSource(LayerEntry entry)
            {
                // Uses the list's default equality on ChannelParameterKind, and Candidates must be
                // assigned first.
                return this.Candidates.Contains(entry.Parameter);
            }
        }

        internal class ChannelSlot
        {
            public string Label;
            public byte Code;
        }

        private sealed class ContinuationClosure
        {
            public LayerEntry Event;
            public ChannelSync Owner;

            /// <summary>
            /// Does not look at the task's status or result. It only passes the captured Event to
            /// the owner's ProcessControlChange, so both fields must be set before the callback
            /// fires.
            /// </summary>
            internal void OnMappingComplete(Task task)
            {
                this.Owner.ProcessControlChange(this.Event);
            }
        }

        /// <summary>
        /// Empty is a shared instance. The nine static delegate fields have the same signatures as
        /// the nine instance methods below. Each TipoControladoraMIDI check compares the enum's
        /// integer value with its own constant.
        /// </summary>
        [Serializable]
        internal sealed class SyncCache
        {
            public static readonly ChannelSync.SyncCache Empty = new ChannelSync.SyncCache();
            public static Func<Sheet, Sheet> Identity;
            public static Func<ControlHandler, bool> IsNoteOnMessage;
            public static Func<LayerEntry, bool> IsActiveEvent;
            public static Func<ControlHandler, bool> IsNoteOffMessage;
            public static Func<KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int>, EvbeRo.ControladorVirtual.CanalesEnum> ChannelFromPair;
            public static Func<Sheet, Sheet> PassThrough;
            public static Func<Sheet, Sheet> Unchanged;
            public static Func<ControlHandler, bool> IsControlChangeMessage;
            public static Func<ControlHandler, bool> IsPitchBendMessage;

            public SyncCache()
            {
            }

            internal Sheet ReturnSame(Sheet value)
            {
                return value;
            }

            internal bool IsNoteOnType(ControlHandler handler)
            {
                return (int)handler.Settings.TipoControladoraMIDI == NumericConstants.GetInt32(33200);
            }

            internal bool IsActive(LayerEntry entry)
            {
                return entry.Active;
            }

            internal bool IsNoteOffType(ControlHandler handler)
            {
                return (int)handler.Settings.TipoControladoraMIDI == NumericConstants.GetInt32(33204);
            }

            internal EvbeRo.ControladorVirtual.CanalesEnum GetChannel(KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> pair)
            {
                // Projects a channel/int pair onto its channel key.
                return pair.Key;
            }

            internal Sheet PassThroughValue(Sheet item)
            {
                return item;
            }

            internal Sheet PassThroughItem(Sheet item)
            {
                return item;
            }

            internal bool IsControlChangeType(ControlHandler handler)
            {
                return (int)handler.Settings.TipoControladoraMIDI == NumericConstants.GetInt32(33208);
            }

            internal bool IsPitchBendType(ControlHandler handler)
            {
                return (int)handler.Settings.TipoControladoraMIDI == NumericConstants.GetInt32(33212);
            }
        }

        private sealed class KeyChannelFilter
        {
            public int? ExpectedChannelId;

            internal bool MatchesKeyChannel(KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> pair)
            {
                // Matches on the pair's int value, not its channel key. ExpectedChannelId must be
                // set, as .Value throws when it is null.
                return pair.Value == this.ExpectedChannelId.Value;
            }
        }

        private void OnCompleted(Task task)
        {
            // Task callback that re-runs Initialize without checking the task's outcome.
            this.Initialize();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Holders {
    internal partial class ChannelSync {
        private sealed class ControllerMatchFilter
        {
            public Core.Modelo.ControladorMIDI Controller;

            /// <summary>
            /// Forwarding is decided by the parameter test below only when the mapping's control
            /// key equals the controller's. All other mappings get the fixed result.
            /// </summary>
            internal bool ShouldForward(Core.Modelo.Mapeado mapping)
            {
                if (StringEqualityChecker.Invoke(MidiControlKey.Call
                    (ControlCaster.Call
                    (mapping)), 
                    Marker046.Call(Controller)))
                {
                    return StaticHolder026.Call
                    (Marker016.Call
                    (Marker052.Call
                    (mapping)), SingletonHolder81.Invoke(StringTable.Get(43099), NumericConstants.GetInt32(33216),
                        LengthAccess.Invoke(StringTable.Get(43099)) - NumericConstants.GetInt32(33220)));
                }
                return NumericConstants.GetInt32(33224) != 0;
            }
        }

        /// <summary>
        /// One LayerEntry per MIDI message kind for a single channel. Index and Channel may be
        /// unset.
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
            public long LastEventTime;

            internal bool IsStale(LayerEntry entry)
            {
                // Inactive entries never depend on time. Active entries are stale only when the
                // gap from LastEventTime to entry.Timestamp strictly exceeds the threshold.
                return (entry.Active ? (LastEventTime - entry.Timestamp > NumericConstants.GetInt32(33228)) : NumericConstants.GetInt32(33232) != 0);
            }
        }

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
                this.Timestamp = new long?(InstanceHolder252.Invoke());
            }

            public bool IsWithinWindow()
            {
                bool result;
                // With no captured timestamp, the fixed fallback decides the result instead of a
                // time comparison.
                if (NullableLongCheck.Invoke(ref this.Timestamp))
                {
                    long? elapsed;
                    long limit;
                    long now = InstanceHolder252.Invoke();
                    long? stamp = this.Timestamp;
                    elapsed = (NullableLongCheck.Invoke(ref stamp) ? new long?(now - BeaconHolder.Invoke(ref stamp)) : default(long?));
                    limit = NumericConstants.GetInt32(33172);
                    // A strict less-than, so an elapsed time equal to the limit falls outside the
                    // window.
                    result = BeaconHolder.Invoke(ref elapsed) < limit & NullableLongCheck.Invoke(ref elapsed);
                }
                else
                {
                    result = NumericConstants.GetInt32(33176) != 0;
                }
                return result;
            }

            /// <summary>
            /// Tracks whether incoming values have moved through LastValue, using PreviousValue to
            /// tell the direction of travel.
            /// </summary>
            public void Update(float value)
            {
                if (this.Enabled)
                {
                    // The new value counts as settled when it lies within the threshold of
                    // LastValue; otherwise the checks below decide.
                    bool result = DefaultHolder77.Invoke(NullableFloatValue.Invoke(ref this.LastValue) - value) < NumericConstants.GetSingle(33180);
                    if (!result)
                    {
                        if (NullableFloatCheck.Invoke(ref this.PreviousValue))
                        {
                            float? previous = this.PreviousValue;
                            float? last = this.LastValue;
                            bool crossedBelow = false;
                            // Movement from PreviousValue down toward LastValue, then past it.
                            // Example: previous 0.8, last 0.5, value 0.3 sets crossedBelow.
                            if (StaticHolder107.Invoke(ref previous) > StaticHolder107.Invoke(ref last) & (NullableFloatCheck.Invoke(ref previous) & NullableFloatCheck.Invoke(ref last)))
                            {
                                last = this.LastValue;
                                crossedBelow = value < StaticHolder107.Invoke(ref last) & NullableFloatCheck.Invoke(ref last);
                            }
                            int flag;
                            if (crossedBelow)
                            {
                                flag = NumericConstants.GetInt32(33188);
                            }
                            else
                            {
                                previous = this.PreviousValue;
                                last = this.LastValue;
                                // The mirror case, upward past LastValue. Example: previous 0.2,
                                // last 0.5, value 0.7 gives flag 1. A value that turns back before
                                // reaching LastValue gives 0.
                                if (StaticHolder107.Invoke(ref previous) < StaticHolder107.Invoke(ref last) & (NullableFloatCheck.Invoke(ref previous) & NullableFloatCheck.Invoke(ref last)))
                                {
                                    last = this.LastValue;
                                    flag = value > StaticHolder107.Invoke(ref last) & NullableFloatCheck.Invoke(ref last) ? 1 : 0;
                                }
                                else
                                {
                                    flag = NumericConstants.GetInt32(33184);
                                }
                            }
                            result = flag != 0;
                        }
                    }
                    // Enabled is rewritten on every call while enabled. Once it turns false, later
                    // calls change neither Enabled nor PreviousValue.
                    this.Enabled = (result ? 1 : 0) == NumericConstants.GetInt32(33192);
                    // Only PreviousValue advances here. LastValue is the reference the movement is
                    // measured against and is not changed by Update.
                    this.PreviousValue = new float?(value);
                }
            }
        }

        private sealed class ChannelMatcher
        {
            public ChannelSync.ChannelRoute ExpectedSlots;

            internal bool MatchesChannel(ChannelSync.ChannelRoute route)
            {
                EvbeRo.ControladorVirtual.CanalesEnum? channel = route.Channel;
                EvbeRo.ControladorVirtual.CanalesEnum expected = SingletonHolder76.Invoke(ref this.ExpectedSlots.Channel);
                // Uses & rather than &&, so both operands are always evaluated.
                return SharedHolder48.Invoke(ref channel) == expected & DefaultHolder722.Invoke(ref channel);
            }
        }

        private sealed class ChannelEqualityMatcher
        {
            public LayerEntry Event;

            /// <summary>
            /// Compares the route's channel with the channel carried by the event being matched.
            /// </summary>
            internal bool ChannelMatches(ChannelSync.ChannelRoute route)
            {
                EvbeRo.ControladorVirtual.CanalesEnum channel = SharedHolder48.Invoke(ref route.Channel);
                EvbeRo.ControladorVirtual.CanalesEnum? expected = this.Event.Channel;
                return (channel == SingletonHolder76.Invoke(ref expected) ? true : false);
            }
        }

        private sealed class ListMembershipFilter
        {
            public List<ChannelParameterKind> Candidates;

            /// <summary>
            /// Matching is by the entry's Parameter only; channel and controller play no part.
            /// </summary>
            internal bool ContainsSource(LayerEntry entry)
            {
                return (ListContains.Call(this.Candidates, entry.Parameter) ? true : false);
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
            /// The task is not inspected, so the event is processed even if the task faulted or was
            /// canceled.
            /// </summary>
            internal void OnMappingComplete(Task task)
            {
                this.Owner.ProcessControlChange(this.Event);
            }
        }

        [Serializable]
        internal sealed class SyncCache
        {
            public static readonly ChannelSync.SyncCache Empty = SyncCacheFactory.Invoke();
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
                return (int)StaticHolder091.Call(handler.Settings) == NumericConstants.GetInt32(33200);
            }

            internal bool IsActive(LayerEntry entry)
            {
                return entry.Active;
            }

            internal bool IsNoteOffType(ControlHandler handler)
            {
                return (int)StaticHolder091.Call(handler.Settings) == NumericConstants.GetInt32(33204);
            }

            internal EvbeRo.ControladorVirtual.CanalesEnum GetChannel(KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> pair)
            {
                KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> current = pair;
                return SingletonHolder97.Invoke(ref current);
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
                return (int)StaticHolder091.Call(handler.Settings) == NumericConstants.GetInt32(33208);
            }

            internal bool IsPitchBendType(ControlHandler handler)
            {
                return (int)StaticHolder091.Call(handler.Settings) == NumericConstants.GetInt32(33212);
            }
        }

        private sealed class KeyChannelFilter
        {
            public int? ExpectedChannelId;

            /// <summary>
            /// Only the pair's integer value is compared. The channel key is ignored.
            /// </summary>
            internal bool MatchesKeyChannel(KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> pair)
            {
                KeyValuePair<EvbeRo.ControladorVirtual.CanalesEnum, int> current = pair;
                return PairValueGetter.Invoke(ref current) == StaticHolder037.Invoke(ref this.ExpectedChannelId);
            }
        }

        /// <summary>
        /// Initialize runs whatever the outcome of the finished task.
        /// </summary>
        private void OnCompleted(Task task)
        {
            this.Initialize();
        }
    }
}

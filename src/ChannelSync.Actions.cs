/*
 * Takes one incoming action, finds which key it matches, and changes the synchronizer's channel
 * layer, bank, effect layer, device index or current channel, toggles a worker, or sends a control
 * value to the device session. ApplyAction works in stages. A first key table marks the action
 * handled, and a second table runs only when the first falls through. A refresh step then compares
 * the layer state with snapshots taken at entry, and view-specific navigation runs on whichever
 * view is current. The finally block computes a cached maximum light delay and decides whether the
 * processing flag is reset now or left for a delayed OnCompleted continuation.
 */
namespace Holders
{
    using Core.Modelo;
    using EvbeRo.ControladorVirtual;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    internal partial class ChannelSync
    {
        /// <summary>
        /// Every stage reads and writes the shared fields channelLayer, effectLayer, deviceIndex
        /// and processing. A later stage therefore sees what earlier stages changed, and the order
        /// of stages matters. Exceptions thrown anywhere in the dispatch are caught and dropped, so
        /// any stage after the throwing point is skipped, but the finally block still runs.
        /// </summary>
        private void ApplyAction(Accion accion)
        {
            CapasCanalesEnum? previousChannelLayer = null;
            CapasEfectosEnum? previousEffectLayer = null;
            // Declared outside the try so that the second table's cache lookup can write it
            // through an out argument.
            LayerEntry entry = null;
            // These two snapshots are taken before the try so the finally block can compare them
            // even if the dispatch throws early. startBank is the layer index, not deviceIndex.
            CapasCanalesEnum startChannelLayer = this.channelLayer;
            int startBank = this.GetCurrentLayerIndex();
            try
            {
                // The processing flag is set from a pooled constant as soon as dispatch starts. It
                // is reset from another pooled constant in the finally block, unless a delayed
                // continuation is scheduled there.
                this.processing = ConstantPool.GetInt(26488) != 0;
                int index;
                // Only the fall-through else of the first table reassigns handled. Every matched
                // key in that table keeps the initial value, and the second table runs only when
                // the final value is false.
                bool handled = (byte) ConstantPool.GetInt(26492) != 0;
                // Snapshots for the refresh step after the two tables. A change in channelLayer,
                // effectLayer or deviceIndex between here and there decides which refresh runs.
                previousChannelLayer = this.channelLayer;
                previousEffectLayer = this.effectLayer;
                int previousEffectBank = this.deviceIndex;
                string tipo = accion.Key;
                if (tipo == StringPool.Get(43265))
                {
                    // The upper bound is the layer's position minus a pooled offset. If
                    // GetLayerPosition returns P, the bank can only move up while the current
                    // index is below P minus that offset.
                    if (this.GetCurrentLayerIndex() < this.GetLayerPosition(this.channelLayer) - ConstantPool.GetInt(26496))
                    {
                        this.IncrementLayerValue();
                        this.OnBankChanged();
                        // Increment first, then raise the bank change, then reapply the channel
                        // bindings so they are built for the new bank.
                        this.ApplyChannelBindings();
                    }
                }
                else if (tipo == StringPool.Get(43246))
                {
                    // Lower bound for stepping down. At or below the pooled minimum the key does
                    // nothing.
                    if (this.GetCurrentLayerIndex() > ConstantPool.GetInt(26500))
                    {
                        this.DecrementLayerValue();
                        this.OnBankChanged();
                        this.ApplyChannelBindings();
                    }
                }
                else if (tipo == StringPool.Get(43311))
                {
                    this.StepChannelDown();
                }
                else if (tipo == StringPool.Get(43286))
                {
                    this.StepChannelUp();
                }
                else if (Accion.TryParseSuffixedKey(tipo, StringPool.Get(43118), out index))
                {
                    // Both stay null unless a branch below assigns them. SetCurrentChannel is
                    // called with whatever they hold at the end.
                    CanalesEnum? channel = null;
                    CapasCanalesEnum? layer = null;
                    // A visible layer takes channels from the rules' camera ordering, paged by
                    // stepCount. Otherwise the channel comes from the layer's bound routes, paged
                    // by a wider width.
                    if (this.channelRules.IsLayerVisible(this.channelLayer))
                    {
                        List<CanalesEnum> cameraChannels = this.channelRules.ChannelOrder;
                        // A slot below stepCount maps into the camera list. A slot exactly equal
                        // to stepCount selects a fixed pooled channel. Any larger slot leaves
                        // channel null.
                        if ((index - ConstantPool.GetInt(26504)) < this.stepCount)
                        {
                            // Slot plus bank times stepCount. For example, with an offset-adjusted
                            // slot of 3, bank 2 and stepCount 8, the position is 3 + 16 = 19.
                            int position = (index - ConstantPool.GetInt(26508)) + (this.GetCurrentLayerIndex() * this.stepCount);
                            // A position past the end of the camera list clears the channel, and
                            // SetCurrentChannel is still called with null.
                            if (position < cameraChannels.Count)
                            {
                                channel = cameraChannels[position];
                            }
                            else
                            {
                                channel = null;
                            }
                        }
                        else if ((index - ConstantPool.GetInt(26512)) == this.stepCount)
                        {
                            channel = (CanalesEnum) ConstantPool.GetInt(26516);
                        }
                    }
                    else
                    {
                        List<ChannelRoute> routes = this.channelBindings[this.channelLayer];
                        // Each bank here is stepCount plus a pooled extra wide. With stepCount 8
                        // and an extra of 1, bank 2 and slot 3 give position 3 + 2 * 9 = 21.
                        int position = (index - ConstantPool.GetInt(26520)) + (this.GetCurrentLayerIndex() * (this.stepCount + ConstantPool.GetInt(26524)));
                        // Positions past the end, and null routes, leave both channel and layer
                        // null.
                        if (position < routes.Count)
                        {
                            ChannelRoute route = routes[position];
                            if (route != null)
                            {
                                // Routes whose NoteOn layer equals the pooled value are skipped
                                // entirely, so their channel is not selected.
                                if (((int) route.NoteOn.Layer) != ConstantPool.GetInt(26528))
                                {
                                    channel = route.Channel;
                                    CanalesEnum? selected = channel;
                                    CanalesEnum layerChannel = (CanalesEnum) ConstantPool.GetInt(26532);
                                    // The route's own layer is used only when its channel is one
                                    // specific pooled channel. Every other channel is paired with
                                    // a fixed pooled layer.
                                    if (selected == layerChannel)
                                    {
                                        layer = route.NoteOn.Layer;
                                    }
                                    else
                                    {
                                        layer = (CapasCanalesEnum) ConstantPool.GetInt(26536);
                                    }
                                }
                            }
                        }
                    }
                    this.SetCurrentChannel(channel, layer);
                }
                else if (tipo == StringPool.Get(43444))
                {
                    // These keys assign the effect layer and device index directly. The change is
                    // picked up later by comparison with the snapshots, which triggers
                    // RefreshLayers.
                    this.effectLayer = (CapasEfectosEnum) ConstantPool.GetInt(26540);
                    this.deviceIndex = ConstantPool.GetInt(26544);
                }
                else if (tipo == StringPool.Get(43518))
                {
                    this.effectLayer = (CapasEfectosEnum) ConstantPool.GetInt(26548);
                    this.deviceIndex = ConstantPool.GetInt(26552);
                }
                else if (tipo == StringPool.Get(43502))
                {
                    this.effectLayer = (CapasEfectosEnum) ConstantPool.GetInt(26556);
                    this.deviceIndex = ConstantPool.GetInt(26560);
                }
                else if (tipo == StringPool.Get(43453))
                {
                    // These keys go through SetCurrentLayer instead of assigning effectLayer here.
                    // Any refresh still depends on the comparison after the tables.
                    this.SetCurrentLayer((CapasEfectosEnum) ConstantPool.GetInt(26564));
                }
                else if (tipo == StringPool.Get(43481))
                {
                    this.SetCurrentLayer((CapasEfectosEnum) ConstantPool.GetInt(26568));
                }
                else if (tipo == StringPool.Get(43462))
                {
                    this.SetCurrentLayer((CapasEfectosEnum) ConstantPool.GetInt(26572));
                }
                else if (tipo == StringPool.Get(43539))
                {
                    this.effectLayer = (CapasEfectosEnum) ConstantPool.GetInt(26576);
                    this.deviceIndex = ConstantPool.GetInt(26580);
                }
                else
                {
                    // Reached only when no key above matched. Reassigning handled here is what
                    // lets the second table run.
                    handled = (byte) ConstantPool.GetInt(26584) != 0;
                }

                if (!handled)
                {
                    if (tipo == StringPool.Get(43509))
                    {
                        // Resets channel layer, effect layer and device index together, so both
                        // refresh conditions below may be met. The channel-layer branch takes
                        // priority.
                        this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26588);
                        this.effectLayer = (CapasEfectosEnum) ConstantPool.GetInt(26592);
                        this.deviceIndex = ConstantPool.GetInt(26596);
                    }
                    else if (tipo == StringPool.Get(43598))
                    {
                        this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26600);
                    }
                    else if (Accion.TryParseSuffixedKey(tipo, StringPool.Get(43583), out index))
                    {
                        // The target layer is a pooled base plus the parsed index minus a pooled
                        // offset. Pressing the key whose target is already active switches to a
                        // fixed pooled layer, so repeating the same key alternates between the
                        // two.
                        CapasCanalesEnum target = (CapasCanalesEnum) ((ConstantPool.GetInt(26604) + index) - ConstantPool.GetInt(26608));
                        if (this.channelLayer == target)
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26612);
                        }
                        else
                        {
                            this.channelLayer = target;
                        }
                    }
                    else if (Accion.TryParseSuffixedKey(tipo, StringPool.Get(43570), out index))
                    {
                        // Same toggle pattern as the previous key family, but with its own base,
                        // offset and fallback layer.
                        CapasCanalesEnum target = (CapasCanalesEnum) ((ConstantPool.GetInt(26616) + index) - ConstantPool.GetInt(26620));
                        if (this.channelLayer == target)
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26624);
                        }
                        else
                        {
                            this.channelLayer = target;
                        }
                    }
                    else if (Accion.TryParseSuffixedKey(tipo, StringPool.Get(43657), out index))
                    {
                        // A third toggle family. Only its pooled base, offset and fallback differ.
                        CapasCanalesEnum target = (CapasCanalesEnum) ((ConstantPool.GetInt(26628) + index) - ConstantPool.GetInt(26632));
                        if (this.channelLayer == target)
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26636);
                        }
                        else
                        {
                            this.channelLayer = target;
                        }
                    }
                    else if (tipo == StringPool.Get(43633))
                    {
                        // If the current layer equals one pooled value it is set to a second,
                        // otherwise to a third. Which layers these are is fixed by the pool, not
                        // by the current state.
                        if (((int) this.channelLayer) == ConstantPool.GetInt(26640))
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26644);
                        }
                        else
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26648);
                        }
                    }
                    else if (tipo == StringPool.Get(43642))
                    {
                        if (((int) this.channelLayer) == ConstantPool.GetInt(26652))
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26656);
                        }
                        else
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26660);
                        }
                    }
                    else if (tipo == StringPool.Get(43613))
                    {
                        if (((int) this.channelLayer) == ConstantPool.GetInt(26664))
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26668);
                        }
                        else
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26672);
                        }
                    }
                    else if (tipo == StringPool.Get(43626))
                    {
                        if (((int) this.channelLayer) == ConstantPool.GetInt(26676))
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26680);
                        }
                        else
                        {
                            this.channelLayer = (CapasCanalesEnum) ConstantPool.GetInt(26684);
                        }
                    }
                    else if (Accion.TryParseSuffixedKey(tipo, StringPool.Get(43415), out index))
                    {
                        // The parsed index is shifted by a pooled offset and then checked only
                        // against the upper end of controlEntries. Null workers are skipped.
                        index -= ConstantPool.GetInt(26688);
                        if (index < this.controlEntries.Count)
                        {
                            ChannelWorker efecto = this.controlEntries[index];
                            if (efecto != null)
                            {
                                efecto.Toggle();
                            }
                        }
                    }
                    else
                    {
                        // The settings cache is consulted first. The keyed dictionary is tried
                        // only when the cache yields nothing.
                        this.channelSettingsCache.TryGetValue(accion.Key, out entry);
                        if (entry == null)
                        {
                            this.channelSettingsByKey.TryGetValue(accion.Key, out entry);
                        }
                        // For one pooled action type the entry's on/off state is flipped before it
                        // is sent. Action type zero resends the stored value unchanged. Other
                        // types, or a missing entry, send nothing.
                        if ((entry != null) && (((int) accion.TipoAccion) == ConstantPool.GetInt(26692)))
                        {
                            entry.RawValue = LayerEntry.ToggleOnOff((LayerEntry.OnOffEnum) entry.RawValue);
                            this.deviceSession.SendControlValue(entry);
                        }
                        else if ((entry != null) && (accion.TipoAccion == 0))
                        {
                            this.deviceSession.SendControlValue(entry);
                        }
                    }
                }

                // A channel layer change takes priority. It runs the layer-changed handler and
                // refreshes the tags. Only when the channel layer is unchanged does an effect
                // layer or effect bank change lead to a RefreshLayers call, and it uses different
                // flags.
                if (this.channelLayer != previousChannelLayer)
                {
                    // Mappings are applied before the layer refresh, and the channel bindings are
                    // rebuilt afterwards so they use the refreshed state.
                    this.ApplyMappings();
                    this.RefreshLayers(ConstantPool.GetInt(26696) != 0, ConstantPool.GetInt(26700) != 0);
                    this.ApplyChannelBindings();
                }
                else
                {
                    if ((this.effectLayer != previousEffectLayer) || (this.deviceIndex != previousEffectBank))
                    {
                        this.RefreshLayers(ConstantPool.GetInt(26704) != 0, ConstantPool.GetInt(26708) != 0);
                    }
                }

                // View navigation runs after the refresh, whether or not either table handled the
                // key. A controller view is checked before a mixer view, and at most one of them
                // reacts.
                ControllerView controllerView = this.currentView as ControllerView;
                if (controllerView != null)
                {
                    string viewAction = accion.Key;
                    if (viewAction == StringPool.Get(43692))
                    {
                        controllerView.SelectPrevCanal();
                    }
                    else if (viewAction == StringPool.Get(43818))
                    {
                        controllerView.SelectNextCanal();
                    }
                    else if (viewAction == StringPool.Get(43727))
                    {
                        controllerView.SelectPrevTab();
                    }
                    else if (viewAction == StringPool.Get(43789))
                    {
                        controllerView.SelectNextTab();
                    }
                    else if (viewAction == StringPool.Get(43843))
                    {
                        controllerView.SelectPrevPage();
                    }
                    else if (viewAction == StringPool.Get(43758))
                    {
                        controllerView.SelectNextPage();
                    }
                }
                else
                {
                    // The mixer view has its own key set, separate from the controller's. Keys
                    // matching neither set leave the view untouched.
                    MixerView mixerView = this.currentView as MixerView;
                    if (mixerView != null)
                    {
                        string viewAction = accion.Key;
                        if (viewAction == StringPool.Get(43874))
                        {
                            mixerView.SelectPrevCanal();
                        }
                        else if (viewAction == StringPool.Get(43907))
                        {
                            mixerView.SelectNextItem();
                        }
                        else if (viewAction == StringPool.Get(43938))
                        {
                            mixerView.SelectNextPage();
                        }
                        else if (viewAction == StringPool.Get(43967))
                        {
                            mixerView.SelectNextTab();
                        }
                        else if (viewAction == StringPool.Get(43994))
                        {
                            mixerView.ScrollUp();
                        }
                        else if (viewAction == StringPool.Get(44025))
                        {
                            mixerView.ScrollDown();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // While no maximum delay is cached, each call scans the sources. Only enabled
                // light assignments with mode zero and a delay value take part. If none qualifies,
                // the cache stays empty and the scan repeats on the next call.
                if (!this.maxDelay.HasValue)
                {
                    foreach (var item in this.configuration.Sources)
                    {
                        LightAssignment light = item as LightAssignment;
                        if (light != null)
                        {
                            if (light.Config.Mode == 0)
                            {
                                if (light.Config.Enabled)
                                {
                                    if (light.Timing.Delay.HasValue)
                                    {
                                        // The first qualifying delay is compared against a pooled
                                        // default, because the cache has no value yet. After that
                                        // it is compared against the largest delay seen so far.
                                        if (this.maxDelay.GetValueOrDefault(ConstantPool.GetInt(26712)) < light.Timing.Delay.Value)
                                        {
                                            this.maxDelay = new int?(light.Timing.Delay.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                bool delayed = false;
                // Only a change of channel layer or bank since entry can trigger the delay.
                // Effect-layer or device-index changes alone reset processing at once.
                if ((this.channelLayer != startChannelLayer) || (this.GetCurrentLayerIndex() != startBank))
                {
                    // A cached delay at or below the pooled threshold, or no cached delay at all,
                    // skips scheduling, and processing is reset immediately.
                    if (this.maxDelay.GetValueOrDefault() > ConstantPool.GetInt(26716))
                    {
                        // Not awaited, so this method returns before the delay ends and
                        // OnCompleted runs later as a continuation.
                        Task.Delay(this.maxDelay.GetValueOrDefault()).ContinueWith(new Action<Task>(this.OnCompleted));
                        delayed = true;
                    }
                }
                if (!delayed)
                {
                    // When a delay was scheduled this reset is skipped, and processing keeps its
                    // value from the start of dispatch while the delay runs.
                    this.processing = ConstantPool.GetInt(26720) != 0;
                }
            }
        }
    }
}

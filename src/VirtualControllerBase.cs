/*
 * Turns incoming control-message addresses into channel, layer and effect selections on a
 * listener, for one mixer. Create picks a model-specific subclass whose ParseMessage splits an
 * address, using the shared ParseChannelLayer and ParseEffectLayer helpers. Start subscribes
 * OnEntryReceived to the sender, which queues addresses under a lock, while a background
 * ProcessLoop drains the queue. ProcessLoop forwards only routing that differs from the last one
 * remembered, then reactivates the gate on the UI dispatcher.
 */
using EvbeRo.ControladorVirtual;
using EvbeRo.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Holders {
internal abstract class VirtualControllerBase {
protected ChannelRules Rules;
protected MixerDevice Mixer;
private ChannelListener listener;
private ProgressWindow gate;
private ControlSender sender;
/// <summary>
/// The last routing sent to the listener; a repeated value is not forwarded again.
/// </summary>
private CanalesEnum? lastChannel;
private CapasCanalesEnum? lastLayer;
private CapasEfectosEnum? lastEffect;
private List<string> pendingMessages;
private bool running;
private Thread worker;
private bool enabled;
protected abstract void ParseMessage(string message, out CanalesEnum? channel, out CapasCanalesEnum? layer, out CapasEfectosEnum? effect);
public bool IsEnabled {
get {
return enabled;
}
set {
enabled = value;
}
}
/// <summary>
/// Clearing these makes the next message be forwarded even if it repeats the previous routing.
/// </summary>
public void ResetLastRouting() {
lastChannel = null;
lastLayer = null;
lastEffect = null;
}
internal ProgressWindow Gate {
get {
return gate;
}
set {
gate = value;
}
}
public MixerDevice MixerDevice {
get {
return Mixer;
}
set {
Mixer = value;
}
}
protected VirtualControllerBase(ChannelRules rules, MixerDevice mixer, ChannelListener channelListener) {
enabled = true;
sender = new ControlSender(rules, true, mixer.DireccionIP);
Rules = rules;
Mixer = mixer;
listener = channelListener;
}
/// <summary>
/// Returns null for any model other than XAIR and X32.
/// </summary>
public static VirtualControllerBase Create(MixerDevice mixer, ChannelListener channelListener) {
VirtualControllerBase controller = null;
ChannelRules rules = ((VirtualControllerMap)AppConfig.Profile).MixerChannelRules[mixer.Modelo];
if (mixer.Modelo == ModeloMezcladorDigitalEnum.XAIR) {
controller = new XAirCommandParser(rules, mixer, channelListener);
} else if (mixer.Modelo == ModeloMezcladorDigitalEnum.X32) {
controller = new X32CommandParser(rules, mixer, channelListener);
}
return controller;
}
public void Start() {
enabled = true;
// The list must exist before the sender starts, because OnEntryReceived locks and adds to it.
pendingMessages = new List<string>();
running = true;
worker = new Thread(ProcessLoop);
worker.IsBackground = true;
worker.Start();
sender.EntryReceived += new EventHandler<EntryEventArgs>(OnEntryReceived);
sender.Start();
}
private void ProcessLoop() {
while (running) {
try {
string message = null;
// The receive thread adds under the same lock.
lock (pendingMessages) {
int count = pendingMessages.Count;
if (count > 0) {
// Only the newest address is handled: with three queued, index 2 is taken and all three are
// removed.
message = pendingMessages[count - 1];
pendingMessages.RemoveRange(0, count);
}
}
if (message != null) {
if (enabled) {
CanalesEnum? channel;
CapasCanalesEnum? layer;
CapasEfectosEnum? effect;
ParseMessage(message, out channel, out layer, out effect);
bool changed = false;
bool layerChanged = false;
// An IndexProgramChange effect never selects a channel; a layer is selected only for ProgramChange
// or Canal15.
bool selectChannel = effect != CapasEfectosEnum.IndexProgramChange;
bool selectLayer = effect == CapasEfectosEnum.ProgramChange || channel == CanalesEnum.Canal15;
if (selectLayer && layer.HasValue && layer != lastLayer) {
gate.DeshabilitarDeactivated = true;
changed = true;
lastLayer = layer;
listener.SelectLayer(layer.Value);
layerChanged = true;
}
// Canal15 is sent again after a layer change even when it equals lastChannel.
if ((selectChannel && channel.HasValue && channel != lastChannel) || (layerChanged && channel == CanalesEnum.Canal15)) {
if (changed) {
// Leaves 50 ms between a layer selection and the following channel selection.
Thread.Sleep(50);
}
gate.DeshabilitarDeactivated = true;
changed = true;
lastChannel = channel;
listener.SetChannelPan(layer.GetValueOrDefault(), channel.Value);
}
else if (effect.HasValue && channel.HasValue && channel != lastChannel) {
gate.DeshabilitarDeactivated = true;
changed = true;
lastChannel = channel;
listener.SetLevel(layer.GetValueOrDefault(), channel.Value, false);
}
if (effect.HasValue && effect != lastEffect) {
gate.DeshabilitarDeactivated = true;
changed = true;
lastEffect = effect;
listener.SelectEffect(effect.Value);
}
if (changed) {
// After any change, waits 100 ms, then queues UpdateGate on the UI thread, since the gate belongs
// to the UI.
Thread.Sleep(100);
Application.Current.Dispatcher.BeginInvoke(new Action(UpdateGate), new object[0]);
}
}
}
}
catch (Exception) {
}
// An exception from one message is caught, so the loop keeps polling every 10 ms until Stop clears
// running.
Thread.Sleep(10);
}
}
private void UpdateGate() {
IsEnabled = true;
gate.DeshabilitarDeactivated = true;
gate.Reactivate();
}
public void Stop() {
IsEnabled = false;
running = false;
if (worker != null) {
worker.Abort();
worker = null;
}
sender.EntryReceived -= new EventHandler<EntryEventArgs>(OnEntryReceived);
sender.Stop();
}
/// <summary>
/// Addresses that arrive while disabled are dropped, not queued.
/// </summary>
private void OnEntryReceived(object source, EntryEventArgs args) {
if (!enabled) {
return;
}
lock (pendingMessages) {
pendingMessages.Add(args.Message.Address);
}
}
/// <summary>
/// Never returns null: without a matching first keyword and a numeric second part, it gives the
/// default layer and leaves parts untouched.
/// </summary>
protected CapasCanalesEnum? ParseChannelLayer(ref string[] parts) {
CapasCanalesEnum? layer;
layer = null;
int number = default;
if (parts.Length >= 2) {
if (parts[0] == Messages.Get(109817)) {
if (int.TryParse(parts[1], out number)) {
if (Mixer.Modelo == ModeloMezcladorDigitalEnum.XAIR) {
// The number is 1-based: "3" becomes index 2, and the two consumed parts are removed from the
// caller's array.
CapasCanalesXAIREnum xairLayer = (CapasCanalesXAIREnum)(number - 1);
layer = ChannelRules.FromXairLayer(xairLayer);
}
else {
layer = (CapasCanalesEnum)(number - 1);
}
parts = parts.Skip(2).ToArray();
}
}
}
if (!layer.HasValue) {
layer = default(CapasCanalesEnum);
}
return layer;
}
/// <summary>
/// The first part picks the branch; one branch compares the whole rejoined address and another
/// needs a second part. Returns null when nothing matches or parts is empty.
/// </summary>
protected CapasEfectosEnum? ParseEffectLayer(string[] parts) {
CapasEfectosEnum? effect;
effect = null;
string joined = string.Join(Messages.Get(28033), parts);
if (parts.Length >= 1) {
string keyword = parts[0];
if (keyword == Messages.Get(109824)) {
effect = CapasEfectosEnum.ProgramChange;
}
else if (keyword == Messages.Get(109833)) {
effect = CapasEfectosEnum.ControlChange;
}
else if (keyword == Messages.Get(109838)) {
effect = CapasEfectosEnum.PitchBend;
}
else if (keyword == Messages.Get(109817)) {
if (joined == Messages.Get(109878)) {
effect = CapasEfectosEnum.IndexProgramChange;
}
else if (joined == Messages.Get(109893)) {
effect = CapasEfectosEnum.DeltaIndexProgramChange;
}
}
else if (keyword == Messages.Get(109845)) {
if (parts.Length >= 2) {
if (string.Equals(parts[1], Messages.Get(109912))) {
effect = CapasEfectosEnum.DeltaProgramChange;
}
else if (parts[1] == Messages.Get(109917)) {
effect = CapasEfectosEnum.DeltaChannelPressure;
}
else if (parts[1] == Messages.Get(109932)) {
effect = CapasEfectosEnum.DeltaPitchBend;
}
}
}
else if (keyword == Messages.Get(109858)) {
effect = CapasEfectosEnum.DeltaSongPosition;
}
else if (keyword == Messages.Get(109869)) {
effect = CapasEfectosEnum.DeltaSongSelect;
}
}
return effect;
}
}
}

/*
 * Starts and stops a channel synchronizer. Start resets the layer and channel fields, rebuilds the
 * per-label channel-state table and creates one ChannelWorker slot per bus. It then launches a
 * background thread running RunWorker, hooks the device-session and configuration events, and
 * pushes the initial state and bindings out. Stop undoes this: it aborts the thread, shuts down
 * and clears the workers, detaches the handlers and stops the session. Stop reads controlEntries,
 * so it expects Start to have run first.
 */
using System.Collections.Generic;
using System.Threading;
using EvbeRo.ControladorVirtual;

namespace Holders
{
  internal partial class ChannelSync
  {
    private void BuildChannelStates()
    {
      // When disabled, the previous table is left in place, including a null one if it was never
      // built.
      if (!enabled) {
        return;
      }
      channelStatesByName = new Dictionary<string, ChannelSync.ChannelBinding>();
      int labelIndex = NumericConstants.Get(25604);
      int settingsIndex = NumericConstants.Get(25608);

      // labelIndex is not reset per controller, so labels keep counting across all controllers in
      // configuration order.
      while (settingsIndex < configSource.ControladoresMIDI.Count)
      {
        MidiControllerSettings settings = (MidiControllerSettings)configSource.ControladoresMIDI[settingsIndex];
        int controlIndex = NumericConstants.Get(25612);

        while (controlIndex < settings.NumeroFaders) {
          // A controller gets the first key only if it has no encoders, and the second key only if
          // its faders are not motorized. A controller with both gets no entries.
          if (!settings.Encoders) {
            string firstKey = string.Format(StringTable.Get(43229), labelIndex);
            // Indexer assignment lets a repeated key overwrite its entry instead of throwing.
            channelStatesByName[firstKey] = new ChannelSync.ChannelBinding();
          }
          if (!settings.FadersMotorizados) {
            string secondKey = string.Format(StringTable.Get(43099), labelIndex);
            channelStatesByName[secondKey] = new ChannelSync.ChannelBinding();
          }
          labelIndex += NumericConstants.Get(25616);
          controlIndex += NumericConstants.Get(25620);
        }
        settingsIndex += NumericConstants.Get(25624);
      }
    }

    private void ResetChannelStates() {
      if (enabled) {
        // The keys are copied into a list first, because assigning through the indexer while
        // enumerating Keys directly would invalidate that enumerator.
        System.Collections.Generic.List<string>.Enumerator keyEnumerator = new List<string>(channelStatesByName.Keys).GetEnumerator();
        try {
          while (keyEnumerator.MoveNext()) {
            string key = keyEnumerator.Current;
            ChannelSync.ChannelBinding binding = new ChannelSync.ChannelBinding();
            binding.Enabled = NumericConstants.Get(25628) != 0;
            // Clearing LastValue leaves the binding with no remembered value.
            binding.LastValue = default(System.Nullable<float>);
            channelStatesByName[key] = binding;
          } } finally { keyEnumerator.Dispose();
        }
      }
    }

    public void Start() {
      labelNames = new List<string>();
      channelLayer = configSource.CapaFadersInicial;
      effectLayer = configSource.FuncionKnobsInicial;
      channelOffsets = new Dictionary<CapasCanalesEnum, int>();
      deviceIndex = NumericConstants.Get(25632);
      channel = (EvbeRo.ControladorVirtual.CanalesEnum)NumericConstants.Get(25636);
      BuildChannelStates();
      RaiseChanged();
      isRunning = NumericConstants.Get(25640) != 0;
      controlEntries = new List<ChannelWorker>();
      // One slot is added per bus even when lookup fails, so the index in controlEntries matches
      // the bus number. Missing mappings or sources leave a null slot.
      for (int bus = NumericConstants.Get(25644); bus < channelRules.BusCount; bus += NumericConstants.Get(25656)) {
        ChannelWorker channelWorker = null;
        string controlName = string.Format(StringTable.Get(43415), bus + NumericConstants.Get(25648));
        Core.Modelo.Mapeado mapping = default(Core.Modelo.Mapeado);
        if (channelControls.TryGetValue(controlName, out mapping)) {
          ValueControlBase control = null;
          // The worker is built only when the mapped device id resolves to a non-null source.
          if (configuration.SourcesByName.TryGetValue(mapping.Control.IdDispositivo, out control) && control != null)
          {
            channelWorker = new ChannelWorker(deviceSession, bus + NumericConstants.Get(25652), control, mapping.Control);
          }
        }
        controlEntries.Add(channelWorker);
      }

      System.Threading.ThreadStart workerStart = new System.Threading.ThreadStart(RunWorker);
      worker = new Thread(workerStart);
      worker.IsBackground = NumericConstants.Get(25660) != 0;
      worker.Start();

      // Handlers are attached before deviceSession.Start, so events raised once the session starts
      // reach them.
      deviceSession.EntryReceived += new System.EventHandler<EntryEventArgs>(OnEntryReceived);
      deviceSession.ValuesChanged += new System.EventHandler<ChannelSettingsEventArgs>(OnValuesChanged);
      deviceSession.Start();

      PrepareChannels();
      configuration.ValueChanged += OnControlValueChanged;

      ApplyState(NumericConstants.Get(25664) != 0);
      ApplyMappings();
      RefreshLayers(NumericConstants.Get(25668) != 0, NumericConstants.Get(25672) != 0);
      ApplyChannelBindings();
      // The listener is optional. The sleep separates the effect selection from the pan command
      // sent after it.
      if (channelListener != null) {
        channelListener.SelectEffect(effectLayer);
        Thread.Sleep(NumericConstants.Get(25676));
        channelListener.SetChannelPan(channelLayer, channel);
      }
      SendEffectLabel();
    }

    public void Stop() {
      if (worker != null) {
        worker.Abort();
      }
      isRunning = NumericConstants.Get(25680) != 0;
      System.Collections.Generic.List<ChannelWorker>.Enumerator entryEnumerator = controlEntries.GetEnumerator();
      try {
        while (entryEnumerator.MoveNext()) {
          ChannelWorker entry = entryEnumerator.Current;
          // Null slots left by Start for unmapped buses are skipped.
          if (entry != null) {
            entry.Shutdown();
          }
        } } finally { entryEnumerator.Dispose();
      }
      controlEntries.Clear();

      // Removing a freshly created delegate works because delegate equality compares the target
      // and method, not the instance.
      deviceSession.EntryReceived -= new System.EventHandler<EntryEventArgs>(OnEntryReceived);
      deviceSession.ValuesChanged -= new System.EventHandler<ChannelSettingsEventArgs>(OnValuesChanged);
      deviceSession.Stop();
      configuration.ValueChanged -= OnControlValueChanged;
    }
  }
}

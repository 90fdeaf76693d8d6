namespace Holders
{
  internal partial class ChannelSync
  {
    private void BuildPageMap()
    {
      // When disabled, the existing map is left untouched.
      if (!enabled) {
        return;
      }
      // The map is replaced on each build, so keys from earlier builds are dropped.
      channelStatesByName = BindingMapFactory.Invoke();
      int labelIndex = NumericConstants.Get(25604);
      int settingsIndex = NumericConstants.Get(25608);

      while (settingsIndex < StaticHolder012.Call(InstanceHolder124.Call(configSource)))
      {
        MidiControllerSettings settings = (MidiControllerSettings)(object)FlagCatalog.Call(InstanceHolder124.Call(configSource), settingsIndex);
        int controlIndex = NumericConstants.Get(25612);

        while (controlIndex < HandleCatalog.Call(settings)) {
          // Each control adds up to two keys, one for each flag that is false.
          if (!InstanceHolder119.Call(settings)) {
            string firstKey = StringFormatter.Invoke(StringTable.Get(43229), (object)labelIndex);
            StateMapSetter.Call(channelStatesByName, firstKey, new ChannelSync.ChannelBinding());
          }
          if (!InstanceHolder48.Call(settings)) {
            string secondKey = StringFormatter.Invoke(StringTable.Get(43099), (object)labelIndex);
            StateMapSetter.Call(channelStatesByName, secondKey, new ChannelSync.ChannelBinding());
          }
          // The label index runs across all controllers without resetting, so each control gets a
          // distinct label even when neither key is added for it.
          labelIndex += NumericConstants.Get(25616);
          controlIndex += NumericConstants.Get(25620);
        }
        settingsIndex += NumericConstants.Get(25624);
      }
    }

    private void LoadPageEntries() {
      if (enabled) {
        System.Collections.Generic.List<string>.Enumerator keyEnumerator = KeyListEnumeratorGetter.Call(InstanceHolder110.Invoke(StateKeysGetter.Call(channelStatesByName)));
        try {
          while (KeyEnumeratorMoveNext.Invoke(ref keyEnumerator)) {
            string key = KeyEnumeratorCurrent.Invoke(ref keyEnumerator);
            // Every existing key gets a fresh binding, so state held under that key is discarded
            // while the key set stays the same.
            ChannelSync.ChannelBinding binding = new ChannelSync.ChannelBinding();
            binding.Enabled = NumericConstants.Get(25628) != 0;
            binding.LastValue = default(System.Nullable<float>);
            StateMapSetter.Call(channelStatesByName, key, binding);
          } } finally { keyEnumerator.Dispose();
        }
      }
    }

    public void Start() {
      labelNames = Holders.ListFactory.Create();
      channelLayer = ChannelLayerGetter.Call(configSource);
      effectLayer = StaticHolder079.Call(configSource);
      channelOffsets = SingletonHolder1010.Invoke();
      deviceIndex = NumericConstants.Get(25632);
      channel = (EvbeRo.ControladorVirtual.CanalesEnum)NumericConstants.Get(25636);
      BuildPageMap();
      RaiseChanged();
      isRunning = NumericConstants.Get(25640) != 0;
      controlEntries = Insignia.Invoke();
      for (int bus = NumericConstants.Get(25644); bus < channelRules.BusCount; bus += NumericConstants.Get(25656)) {
        ChannelWorker channelWorker = null;
        string controlName = StringFormatter.Invoke(StringTable.Get(43415), (object)(bus + NumericConstants.Get(25648)));
        Core.Modelo.Mapeado mapping = default(Core.Modelo.Mapeado);
        if (DictionaryTryGet.Call(channelControls, controlName, ref mapping)) {
          ValueControlBase control = null;
          if (InstanceHolder117.Call(configuration.SourcesByName, MidiControlKey.Call(ControlCaster.Call(mapping)), ref control) && control != null)
          {
            channelWorker = new ChannelWorker(deviceSession, bus + NumericConstants.Get(25652), control, ControlCaster.Call(mapping));
          }
        }
        // A null worker is added for unmapped buses, so list positions stay aligned with bus
        // numbers.
        NoteCatalog.Call(controlEntries, channelWorker);
      }

      System.Threading.ThreadStart workerStart = new System.Threading.ThreadStart(RunWorker);
      worker = InstanceHolder572.Invoke(workerStart);
      InstanceHolder33.Call(worker, NumericConstants.Get(25660) != 0);
      Marker082.Call(worker);

      // Handlers are attached before the session starts so that early entries reach them.
      deviceSession.EntryReceived += new System.EventHandler<EntryEventArgs>(OnEntryReceived);
      deviceSession.ValuesChanged += new System.EventHandler<ChannelSettingsEventArgs>(OnValuesChanged);
      deviceSession.Start();

      PrepareChannels();
      configuration.ValueChanged += OnControlValueChanged;

      ApplyState(NumericConstants.Get(25664) != 0);
      ApplyMappings();
      RefreshLayers(NumericConstants.Get(25668) != 0, NumericConstants.Get(25672) != 0);
      ApplyChannelBindings();
      if (channelListener != null) {
        channelListener.SetEffectLayer(effectLayer);
        DelayHelper.Invoke(NumericConstants.Get(25676));
        channelListener.SetChannelLayer(channelLayer, channel);
      }
      SendEffectLabel();
    }

    public void Stop() {
      if (worker != null) {
        InstanceHolder97.Call(worker);
      }
      isRunning = NumericConstants.Get(25680) != 0;
      System.Collections.Generic.List<ChannelWorker>.Enumerator entryEnumerator = WorkerEnumeratorGetter.Call(controlEntries);
      try {
        while (SingletonHolder062.Invoke(ref entryEnumerator)) {
          ChannelWorker entry = SingletonHolder46.Invoke(ref entryEnumerator);
          // Null entries come from buses that had no mapping or control in Start.
          if (entry != null) {
            entry.Shutdown();
          }
        } } finally { entryEnumerator.Dispose();
      }
      SharedHolder822.Call(controlEntries);

      // Removing a new delegate instance works because delegate removal matches on target and
      // method.
      deviceSession.EntryReceived -= new System.EventHandler<EntryEventArgs>(OnEntryReceived);
      deviceSession.ValuesChanged -= new System.EventHandler<ChannelSettingsEventArgs>(OnValuesChanged);
      deviceSession.Stop();
      configuration.ValueChanged -= OnControlValueChanged;
    }
  }
}

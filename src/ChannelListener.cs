using EvbeRo.ControladorVirtual;

namespace Holders
{
    /// <summary>
    /// Drives the mixer's own editor program (DigitalMixer) so that it shows the layer and channel
    /// chosen on the controller (ChannelSync) or touched on the mixer (VirtualControllerBase).
    /// X32ChannelListener and XAirChannelListener write the sends of their mixer model; every
    /// per-model table is indexed by modelIndex, which Connect picks.
    /// </summary>
    internal abstract class ChannelListener
    {
        protected DigitalMixer mixer;
        protected int modelIndex;
        protected int[] rangeByModel;
        protected int[] baseByModel;
        protected int[] refreshValueByModel;
        protected int[] ScaleXrange;
        protected double levelScale;
        protected double levelRatio;
        protected int levelOffset;

        public abstract bool Connect();
        public abstract void SetLevel(CapasCanalesEnum layer, CanalesEnum channel, bool force);
        public abstract void SetChannelPan(CapasCanalesEnum layer, CanalesEnum channel);
        public abstract void SelectLayer(CapasCanalesEnum layer);

        /// <summary>Neither editor has a send for effects or presets, so these send nothing.</summary>
        public virtual void SelectEffect(CapasEfectosEnum effect)
        {
        }

        public virtual void LoadPresets(CapasCanalesEnum layer)
        {
        }

        protected void SendMessage(int first, int second)
        {
            mixer.Send(first, second);
        }

        protected bool TryReadRange(out int? first, out int? second)
        {
            return mixer.TryGetCoordinates(out first, out second);
        }
    }
}

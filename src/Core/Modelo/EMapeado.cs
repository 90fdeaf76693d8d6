namespace Core.Modelo
{
    /// <summary>
    /// How a controller's messages are mapped (ControladorMIDI.EMapeado). LayerConfiguration picks
    /// the source class by it: the default, continuous values, is a plain MIDI source.
    /// </summary>
    public enum EMapeado
    {
        MDegradadoContinuoMIDI,
        MSysexMIDI,
        MProgramaMIDI,
        MPitchBendMIDI
    }
}

using System.Xml.Serialization;

namespace Core.Modelo
{
    // Enumeración para tipos de controladora MIDI
    public enum TiposControladorasMIDIEnum
    {
        /// <summary>
        /// Members are stored by name when serialized with XmlSerializer, so renaming one breaks
        /// saved settings that use the old name.
        /// </summary>
        MackieControl,
        MidiGenerico,
        ControladorVirtual,
        // Controller types whose message kinds the trigger dialog (MidiConfigWindow) locks.
        GenericoSintetizadorNS7,
        Synthesizer
    }

    // Enumeración para modelos de controladora MIDI
    public enum ModelosControladoresMIDIEnum
    {
        /// <summary>
        /// Order and names matter: XML serialization writes the member name, and the numeric value
        /// follows declaration order, so insert new models only at the end.
        /// </summary>
        MackieControlGenerico,
        BCF2000,
        PlatoformM,
        PlatformMPlus,
        PlatformX,
        PlatformXPlus,
        QConProG2,
        QConProG2EX,
        QConProX,
        QConProXS,
        XTouchMini,  // X-Touch Mini soporta Modo MIDI/HUI (siempre y cuando no esté conectado en modo MCU). En modo MCU no reconoce ningun mensaje de Mackie Control de entrada y tampoco recibe del software.
        XTouchCompact, // X-Touch Compact soporta Modo MIDI/HUI (siempre y cuando no esté conectado en modo MCU). En modo MCU no reconoce ningun mensaje de Mackie Control de entrada y tampoco recibe del software.
        XTouch,
        XTouchExtender,
        Yamaha01X,
        MIDIGenerico,
        Nanokontrol,
        Nanokontrol2,
        nanokontrolStudio,
        IControls,
        APC40,
        APC40MK2,
        APCMini,
        BCR2000,
        DigidesignCommand8,
        TrackOn,
        MCUXTPOWERED,
    };

    // Tipos de mensajes MIDI
    public enum TiposMensajesMIDIEnum
    {
        /// <summary>
        /// Only these three MIDI message kinds are modeled; any other message kind has no member
        /// here.
        /// </summary>
        ControlChange,
        NoteOnOff,
        PitchBend
    }

    // Zonas de una controladora
    public enum ZonasControladoresEnum
    {
        FaderBank,
        Buttons
    }

}

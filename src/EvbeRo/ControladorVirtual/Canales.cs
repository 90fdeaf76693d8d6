using System.Xml.Serialization;
using System.Windows.Controls; // ListView
using System.Windows;
using System.Windows.Media;
using System.Reflection; // Informacion sobre Asm
using System.Diagnostics; // USado para stopwatch. Solo para pruebas de rendimiento
using System.Runtime.CompilerServices;
using EvbeRo.Modelo;
using Core.Modelo;

namespace EvbeRo.ControladorVirtual
{
    // Grupos de automix
    internal enum AutomixGroupsEnum
    {
        /// <summary>
        /// Internal, so it is not visible outside this assembly.
        /// </summary>
        X,
        Y
    }

    // Enumeración para posibles layouts. En X32 (y clones) usualmente se cablean todas las entradas a capas. Las salidas van en LR. El resto de capas son una posibilidad.
    public enum CapasCanalesEnum
    {
        /// <summary>
        /// LR is the first member and so the default value (0) for any unset field of this type.
        /// </summary>
        LR,                
        Bus1,
        Bus2,
        Bus3,
        Bus4,
        Bus5,
        Bus6,
        Bus7,
        Bus8,
        Bus9,
        Bus10,
        Bus11,
        Bus12,
        FX1,
        FX2,
        FX3,
        FX4,
        DCAs,
        DCAsFX,
        CustomLayout1,
        CustomLayout2,
        Matrix,
        /// <summary>
        /// Matrix and Matrix1 to Matrix6 are separate members; Matrix is not an alias of Matrix1.
        /// </summary>
        Matrix1,
        Matrix2,
        Matrix3, 
        Matrix4, 
        Matrix5,
        Matrix6,
        /// <summary>
        /// Serialized by name, so renaming any layer breaks stored layouts that reference it.
        /// </summary>
        MC                // Mixing/Monitoring
    }

    // Lista de todos los canales posibles. Se agregaron cosas que no están en los X32/M32. 
    [XmlType("Channel")]
    public enum CanalesEnum
    {
        /// <summary>
        /// Master is value 0 and therefore the default for unset channel fields.
        /// </summary>
        Master,
        Canal1,
        Canal2,
        Canal3,
        Canal4,
        Canal5,
        Canal6,
        Canal7,
        Canal8,
        Canal9,
        Canal10,
        Canal11,
        Canal12,
        Canal13,
        Canal14,
        Canal15,
        Canal16,
        Canal17,
        Canal18,
        Canal19,
        Canal20,
        Canal21,
        Canal22,
        Canal23,
        Canal24,
        Canal25,
        Canal26,
        Canal27,
        Canal28,
        Canal29,
        Canal30,
        Canal31,
        Canal32,
        /// <summary>
        /// Aux (singular) sits before Aux1 to Aux8 and matches the single Aux of CanalesXAIREnum;
        /// it is not an alias of Aux1.
        /// </summary>
        Aux,
        Aux1,
        Aux2,
        Aux3,
        Aux4,
        Aux5,
        Aux6,
        Aux7,
        Aux8,
        FX1L,
        FX1R,
        FX2L,
        FX2R,
        FX3L,
        FX3R,
        FX4L,
        FX4R,
        /// <summary>
        /// FX1 to FX4 here are separate from the FX1L/FX1R pairs above; they match the mono FX
        /// entries of CanalesXAIREnum.
        /// </summary>
        FX1,
        FX2,
        FX3,
        FX4,
        MasterBus1,
        MasterBus2,
        MasterBus3,
        MasterBus4,
        MasterBus5,
        MasterBus6,
        MasterBus7,
        MasterBus8,
        MasterBus9,
        MasterBus10,
        MasterBus11,
        MasterBus12,
        MasterFX1,
        MasterFX2,
        MasterFX3,
        MasterFX4,
        MasterMainLR,
        DCA1,
        DCA2,
        DCA3,
        DCA4,
        DCA5,
        DCA6,
        DCA7,
        DCA8,
        MasterMatrix1,
        MasterMatrix2,
        MasterMatrix3,
        MasterMatrix4,
        MasterMatrix5,
        MasterMatrix6,
        MasterMC,
        /// <summary>
        /// Blank is last; adding channels before it shifts its numeric value, though XML by name is
        /// unaffected.
        /// </summary>
        Blank,
    }

    // Canales muy específicos del X32.
    public enum CanalesX32Enum
    {
        Master,
        Canal1,
        Canal2,
        Canal3,
        Canal4,
        Canal5,
        Canal6,
        Canal7,
        Canal8,
        Canal9,
        Canal10,
        Canal11,
        Canal12,
        Canal13,
        Canal14,
        Canal15,
        Canal16,
        Canal17,
        Canal18,
        Canal19,
        Canal20,
        Canal21,
        Canal22,
        Canal23,
        Canal24,
        Canal25,
        Canal26,
        Canal27,
        Canal28,
        Canal29,
        Canal30,
        Canal31,
        Canal32,
        Aux1,
        Aux2,
        Aux3,
        Aux4,
        Aux5,
        Aux6,
        Aux7,
        Aux8,
        FX1L,
        FX1R,
        FX2L,
        FX2R,
        FX3L,
        FX3R,
        FX4L,
        FX4R,
        MasterBus1,
        MasterBus2,
        MasterBus3,
        MasterBus4,
        MasterBus5,
        MasterBus6,
        MasterBus7,
        MasterBus8,
        MasterBus9,
        MasterBus10,
        MasterBus11,
        MasterBus12,
        MasterFX1,
        MasterFX2,
        MasterFX3,
        MasterFX4,
        MasterMainLR,
        DCA1,
        DCA2,
        DCA3,
        DCA4,
        DCA5,
        DCA6,
        DCA7,
        DCA8,
        MasterMatrix1,
        MasterMatrix2,
        MasterMatrix3,
        MasterMatrix4,
        MasterMatrix5,
        MasterMatrix6,
        MasterMC,
        Blank,
    }

    // Canales pertenecientes a los X-AIR (funciona igual que la X32 pero tiene otro juego de canales)
    public enum CanalesXAIREnum
    {
        Master,
        Canal1,
        Canal2,
        Canal3,
        Canal4,
        Canal5,
        Canal6,
        Canal7,
        Canal8,
        Canal9,
        Canal10,
        Canal11,
        Canal12,
        Canal13,
        Canal14,
        Canal15,
        Canal16,
        Aux,
        FX1,
        FX2,
        FX3,
        FX4,
        MasterBus1,
        MasterBus2,
        MasterBus3,
        MasterBus4,
        MasterBus5,
        MasterBus6,
        MasterFX1,
        MasterFX2,
        MasterFX3,
        MasterFX4,
        MasterMainLR,
        DCA1,
        DCA2,
        DCA3,
        DCA4,
        Blank,
    }

    // Capas de las XAIR
    public enum CapasCanalesXAIREnum
    {
        LR,
        Bus1,
        Bus2,
        Bus3,
        Bus4,
        Bus5,
        Bus6,
        FX1,
        FX2,
        FX3,
        FX4,
        DCAs,
        DCAsFX,
        CustomLayout1,
        CustomLayout2
    }

    // Algunas de estas capas se renombrarán de acuerdo a la página (tipo) de controlador virtual que se seleccione.
    public enum CapasEfectosEnum
    {
        /// <summary>
        /// Gain is value 0 and the default for unset fields of this type.
        /// </summary>
        Gain,
        Gate,
        Compresor, // Usado tambien en MIDI Genérico
        Ecualizador,
        Pan,
        PreampHPF,
        FadersToKnobs,
        /// <summary>
        /// Level is a separate member, not a shared value with any other, so code matching on it
        /// must list it explicitly.
        /// </summary>
        Level, // Alias de Volumen. Lo uso en MIDI Genérico sólo por compatibilidad con otros métodos que ya tenía desarrolados, y usaban el encoder level. 
        // Effect layers VirtualControllerBase.ParseEffectLayer reads from a mixer address.
        ProgramChange,
        ControlChange,
        PitchBend,
        IndexProgramChange,
        DeltaIndexProgramChange,
        DeltaProgramChange,
        DeltaChannelPressure,
        DeltaPitchBend,
        DeltaSongPosition,
        DeltaSongSelect,
        // No effect layer; never offered as a choice in the configuration dialog.
        Desactivados
    }

    // Tipos de efectos básicos
    internal enum TiposEfectosEnum
    {
        /// <summary>
        /// Internal; names are matched as plain members, with several entries marked as placeholder
        /// mappings in their comments.
        /// </summary>
        HallReverb,
        Ambience,
        RichPlateReverb,
        RoomReverb,
        ChamberReverb,
        PlateReverb,
        VintageReverb,
        VintageRoom,
        GatedReverb,
        ReverseReverb,
        StereoDelay,
        ThreeTapDelay,
        RhythmDelay,
        StereoChorus,
        StereoFlanger,
        StereoPhaser,
        DimensionalChorus,
        MoodFilter, // Modulate (por ahora)
        RotarySpeaker,
        TremoloPanner,
        Suboctaver, // Harmonize (por ahora)
        DelayPlusChamber,
        ChorusPlusChamber,
        FlangerPlusChamber,
        DelayPlusChorus,
        DelayPlusFlanger,
        ModulationDelay, // Doble delay (por ahora)
        DualGraphicsEq,
        StereoGraphicsEq,
        DualTrueq,
        StereoTrueq,
        DualDeesser,
        StereoDeesser,
        StereoXtecEQ1,
        DualXtecEQ1,
        StereoXtecEQ5,
        DualXtecEQ5,
        WaveDesigner,
        PrecisionLimiter,
        StereoCombinator,
        DualCombinator,
        StereoFairCompressor,
        MSFairCompressor,
        DualFairCompressor,
        StereoLeisureCompressor,
        DualLeisureCompressor,
        StereoUltimoCompressor,
        DualUltimoCompressor,
        DualEnhancer,
        StereoEnhancer,
        DualExciter,
        StereoExciter,
        StereoImager,
        EdisonEX1,
        SoundMaxer,
        DualGuitarAmp,
        StereoGuitarAmp,
        DualTubeStage,
        StereoTubeStage,
        DualPitchShifter,
        StereoPitchShifter
    }
}

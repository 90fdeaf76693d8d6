namespace Holders
{
    /// <summary>
    /// The mixer parameter a LayerEntry stands for. LayerEntry switches on offsets from a base
    /// member, so the order matters: the gate and compressor blocks run in step, then the four EQ
    /// band parameters.
    /// </summary>
    internal enum ChannelParameterKind
    {
        Fader,
        Pan,
        Gain,
        GateOn,
        GateThreshold,
        GateMode,
        GateRange,
        GateAttack,
        GateHold,
        GateRelease,
        CompOn,
        CompThreshold,
        CompRatio,
        CompKnee,
        CompAttack,
        CompGain,
        CompRelease,
        EqFrequency,
        EqGain,
        EqType,
        EqQ,
        Name,
        Color,
        Solo,
        Mute,
        BusSend,
        PhaseInvert,
        Delay,
        InputSource,
        UsbChannel,
        UsbRouting,
        AutomixEnable,
        AutomixGroupOn,
        FxType,
        FxParameter
    }

    /// <summary>
    /// Number of an automix slot, counted from 0 (cast from int).
    /// </summary>
    internal enum AutomixGroup
    {
    }

    /// <summary>
    /// The kind of layer a channel strip belongs to (LayerEntry labels and solo positions).
    /// </summary>
    internal enum LayerGroup
    {
        Input,
        Main,
        Aux,
        Effect,
        Matrix
    }
}

/*
 * Drives MIDI input end to end: a Configuracion with MIDI on and the keyboard off is wrapped in a
 * LayerConfiguration and validated. Messages are then fed through named input ports while every
 * ValueChanged event is collected. Feedback goes to an output port named after the input plus
 * "-out". Its Sent log accumulates, so later checks skip what was already there. Each test uses
 * its own port names because ports are fetched through static Get calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Modelo;
using Holders;
using Xunit;

public class InputsTests
{
    private static ControladorMIDI Controller(string port, EMapeado mapping = EMapeado.MDegradadoContinuoMIDI, bool feedback = false)
    {
        return new ControladorMIDI { Nombre = port, NombreDispositivo = port, NombreDispositivoSalida = port + "-out", TipoControladoraMIDI = TiposControladorasMIDIEnum.MidiGenerico, EMapeado = mapping, EsControlMIDI = feedback };
    }

    private static LayerConfiguration Layers(params ControladorMIDI[] controllers)
    {
        var cfg = new Configuracion { HabTeclado = false, HabMIDI = true };
        cfg.ControladoresMIDI.AddRange(controllers);
        return new LayerConfiguration(cfg);
    }

    /// <summary>
    /// Subscribes before validating, and fails the test at once if TryValidate returns false.
    /// </summary>
    private static List<ValueControlBase.ValueChangedEventArgs> Start(LayerConfiguration layers)
    {
        var got = new List<ValueControlBase.ValueChangedEventArgs>();
        layers.ValueChanged += (s, e) => got.Add(e);
        Assert.True(layers.TryValidate());
        return got;
    }

    private static void Send(string port, MidiMessageKind kind, int channel, int data, int value)
    {
        MidiInputPort.Get(port).Receive(new MidiMessage(kind, (MidiChannel)channel, data, value));
    }

    private static (MidiMessageKind, int, int) Of(MidiMessage m)
    {
        return (m.Kind, m.Data, m.Value);
    }

    private static ControlMIDI Note(int channel, int note, int? bank = null)
    {
        return new ControlMIDI { TipoMensajeMIDI = TiposMensajesMIDIEnum.NoteOnOff, Canal = channel, Direccion = note, Shift = bank };
    }

    [Fact]
    public void MidiMessageComesOutAsAControlWhoseKeyFindsItsSourceAndLightsGoToTheOutputPort()
    {
        var layers = Layers(Controller("h5-cc", feedback: true));
        var got = Start(layers);
        // CC number 7 on channel 2 with value 100 must arrive as one control event carrying 100.
        Send("h5-cc", MidiMessageKind.ControlChange, 2, 7, 100);
        var e = Assert.Single(got);
        var control = Assert.IsType<ControlMIDI>(e.Control);
        var source = (ControlHandler)layers.SourcesByName[control.IdDispositivo];
        // Applying the control as on sends its light: a CC 7 message at the full value 127 on the
        // output port.
        source.ApplyControl(control, true);
        layers.Refresh();
        // After Refresh, this second message with value 50 is expected to raise no further event.
        Send("h5-cc", MidiMessageKind.ControlChange, 2, 7, 50);

        Assert.Single(got);
        // The expected key embeds the port name, number 7, the message kind and channel 2.
        Assert.Equal("ControlMIDI_h5-cc_7ControlChange_2_0", control.GetDeviceKey());
        Assert.Equal(100, e.Valor);
        Assert.Equal((MidiMessageKind.ControlChange, 7, 127), Of(Assert.Single(MidiOutputPort.Get("h5-cc-out").Sent)));
    }

    [Fact]
    public void ControlNotBoundToAPageKeepsItsChannelWhilePagingIsOn()
    {
        var layers = Layers(Controller("h5-page"));
        layers.PagingEnabled = true;
        // The binding is for note 90 on channel 0, so the note 60 messages below belong to no
        // page.
        layers.BindControlToSlot(Note(0, 90), 1);
        var got = Start(layers);
        Send("h5-page", MidiMessageKind.NoteOn, 3, 60, 127);
        // NoteOff is reported as 0 whatever its velocity, here 64.
        Send("h5-page", MidiMessageKind.NoteOff, 3, 60, 64);

        Assert.Equal(new[] { 127, 0 }, got.Select(e => e.Valor));
        Assert.All(got, e => Assert.Equal(3, ((ControlMIDI)e.Control).Canal));
    }

    [Fact]
    public void EachControllerGetsTheSourceItsMappingNames()
    {
        var layers = Layers(Controller("h5-sx", EMapeado.MSysexMIDI, true), Controller("h5-pc", EMapeado.MProgramaMIDI, true),
            Controller("h5-pb", EMapeado.MPitchBendMIDI), Controller("h5-fb", feedback: true), Controller("h5-in"));

        var types = new[] { "h5-sx", "h5-pc", "h5-pb", "h5-fb", "h5-in" }.Select(n => layers.SourcesByName[n].GetType());
        // Sysex and program mappings pick their own sources, and so does pitch bend even without
        // feedback. The default mapping gives ControlMidiSource with feedback and ControlHandler
        // without.
        Assert.Equal(new[] { typeof(SysexPatchUploader), typeof(ProgramSource), typeof(PitchBendSource), typeof(ControlMidiSource), typeof(ControlHandler) }, types);
    }

    [Fact]
    public void ProgramChangesAndPitchBendComeOutAsValues()
    {
        var layers = Layers(Controller("h5-prog", EMapeado.MProgramaMIDI), Controller("h5-bend", EMapeado.MPitchBendMIDI));
        var got = Start(layers);
        Send("h5-prog", MidiMessageKind.ProgramChange, 1, 12, 0);
        // 16383, the largest 14-bit bend, must come out as 127, the 7-bit maximum. Program 12
        // comes out as 12 but typed as ControlChange.
        Send("h5-bend", MidiMessageKind.PitchBend, 0, 0, 16383);
        layers.Refresh();

        Assert.Equal(new[] { 12, 127 }, got.Select(e => e.Valor));
        Assert.Equal(new[] { TiposMensajesMIDIEnum.ControlChange, TiposMensajesMIDIEnum.PitchBend }, got.Select(e => ((ControlMIDI)e.Control).TipoMensajeMIDI).ToArray());
    }

    [Fact]
    public void LightsGoOutForTheActiveBankAndComeBackWhenItIsShown()
    {
        var layers = Layers(Controller("h5-led", feedback: true));
        Start(layers);
        var surface = (ControlHandler)layers.SourcesByName["h5-led"];
        surface.ApplyControl(Note(0, 10), true);
        // The second control belongs to bank 1, so while Slot is unchanged only note 10's light is
        // sent.
        surface.ApplyControl(Note(0, 11, 1), true);
        var shown = MidiOutputPort.Get("h5-led-out").Sent.ToList();
        // Switching to slot 1 must send exactly one message, the light of note 11.
        surface.Slot = 1;
        var sent = MidiOutputPort.Get("h5-led-out").Sent.Skip(shown.Count).ToList();
        layers.Refresh();

        Assert.Equal((MidiMessageKind.NoteOn, 10, 127), Of(Assert.Single(shown)));
        Assert.Equal((MidiMessageKind.NoteOn, 11, 127), Of(Assert.Single(sent)));
    }
}

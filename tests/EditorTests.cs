using Core.Modelo;
using Holders;
using Xunit;

public class EditorTests
{
    [Fact]
    public void LearnBindsDiscreteActionsOnPressAndValueActionsOnAnyMove()
    {
        var button = new Mapeado(new Accion { Key = "Mute1", TipoAccion = PhaseKind.Pulsador }, null);
        var fader = new Mapeado(new Accion { Key = "Volume1", TipoAccion = PhaseKind.Valor }, null);
        var control = new ControlMIDI { IdDispositivo = "d1", Direccion = 16 };

        Assert.False(MappingRules.TryAssign(button, control, 0));
        Assert.Null(button.Control);
        Assert.True(MappingRules.TryAssign(button, control, 127));
        Assert.Same(control, button.Control);
        Assert.True(MappingRules.TryAssign(fader, control, 0));
        Assert.Same(control, fader.Control);
    }
}

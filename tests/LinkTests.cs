using System.Runtime.Serialization;
using Core.Modelo;
using Holders;
using Xunit;

public class LinkTests
{
    // ControlSender's constructor needs a ChannelRules, whose tables are hidden; the scaling reads none of them.
    private static readonly ControlSender Sender = (ControlSender)FormatterServices.GetUninitializedObject(typeof(ControlSender));

    [Fact]
    public void ScalesBetweenTheMidiRangeAndZeroToOne()
    {
        var control = new ControlMIDI { ValorMin = 10, ValorMax = 110 };
        Assert.Equal(35, Sender.GetScaledValue(control, 0.25f));
        Assert.Equal(0.25f, Sender.GetNormalizedValue(control, 35), 5);
        control.ValorMax = null;
        Assert.Equal(10, Sender.GetScaledValue(control, 0.25f));
    }
}

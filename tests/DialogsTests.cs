using Holders;
using Xunit;

public class DialogsTests
{
    [Fact]
    public void ConfigurationDialogTextsAreReadFromTheEmbeddedResource()
    {
        // The channel count and the channel limit are formatted into these texts.
        Assert.Contains("{0}", LanguageResourceHelper.Get("LID_SVAL_CanalesAsignados"));
        Assert.Contains("{0}", LanguageResourceHelper.Get("LID_SVAL_Error24"));
    }
}

using System.Collections.Generic;
using Holders;
using Xunit;

public class ConfigTests
{
    private static ActionCollection NewCollection(out CatalogTexts catalog, out TableTexts table)
    {
        catalog = new CatalogTexts();
        table = new TableTexts();
        return new ActionCollection(new Dictionary<TextTableKey, ITextTable> { { TextTableKey.Catalog, catalog }, { TextTableKey.Table, table } });
    }

    [Fact]
    public void LoadingALanguageSwitchesTheTextTableAndRaisesTheEvent()
    {
        ActionCollection actions = NewCollection(out CatalogTexts catalog, out TableTexts table);
        int raised = 0;
        ConfigChangedHandler handler = (sender, e) => raised++;
        ActionCollection.GuardadoCambiado += handler;
        try
        {
            ActionCollection.Load("Table");
            Assert.Same(table.Textos, actions.Texts);
            // An empty setting keeps the language and still refreshes the texts.
            ActionCollection.Initialize("");
            Assert.Same(table.Textos, actions.Textos);
            ActionCollection.Load("Catalog");
            Assert.Same(catalog.Textos, actions.Labels);
            Assert.Equal(3, raised);
        }
        finally
        {
            ActionCollection.GuardadoCambiado -= handler;
        }
    }

    [Fact]
    public void EditorTextsAreReadFromTheEmbeddedResource()
    {
        ActionCollection actions = NewCollection(out _, out _);
        Assert.Contains("|", actions.ResourceManager.GetString("ObdaVia.ArchivosConfiguracion"));
    }

    [Fact]
    public void ValueReceivedForAFaderFollowsIntoFloatValue()
    {
        var entry = new LayerEntry(null, EvbeRo.ControladorVirtual.CapasCanalesEnum.LR, EvbeRo.ControladorVirtual.CanalesEnum.Canal1, null, ChannelParameterKind.Fader);
        entry.DisplayValue = 0.25f;
        Assert.Equal(0.25f, entry.FloatValue);
    }
}

/*
 * Tests the language text tables, editor texts read from the embedded resource, and a fader entry
 * that mirrors its displayed value. NewTables registers one catalog table and one table under
 * their keys, and the static Load selects one of them by name.
 */
using System.Collections.Generic;
using Holders;
using Xunit;

public class ConfigTests
{
    private static TextTables NewTables(out CatalogTexts catalog, out TableTexts table)
    {
        catalog = new CatalogTexts();
        table = new TableTexts();
        return new TextTables(new Dictionary<TextTableKey, ITextTable> { { TextTableKey.Catalog, catalog }, { TextTableKey.Table, table } });
    }

    [Fact]
    public void LoadingALanguageSwitchesTheTextTableAndRaisesTheEvent()
    {
        TextTables tables = NewTables(out CatalogTexts catalog, out TableTexts table);
        int raised = 0;
        ConfigChangedHandler handler = (sender, e) => raised++;
        // ConfigurationChanged is static, so the handler is removed in finally to keep it from
        // counting Load calls made by other tests.
        TextTables.ConfigurationChanged += handler;
        try
        {
            TextTables.Load("Table");
            Assert.Same(table.Textos, tables.Textos);
            // An empty setting keeps the language and still refreshes the texts.
            TextTables.Load("");
            Assert.Same(table.Textos, tables.Textos);
            TextTables.Load("Catalog");
            Assert.Same(catalog.Textos, tables.Textos);
            // Each of the three Load calls, the empty one included, raises the event once.
            Assert.Equal(3, raised);
        }
        finally
        {
            TextTables.ConfigurationChanged -= handler;
        }
    }

    [Fact]
    public void EditorTextsAreReadFromTheEmbeddedResource()
    {
        TextTables tables = NewTables(out _, out _);
        Assert.Contains("|", tables.ResourceManager.GetString("ObdaVia.ArchivosConfiguracion"));
    }

    [Fact]
    public void ValueReceivedForAFaderFollowsIntoFloatValue()
    {
        var entry = new LayerEntry(null, EvbeRo.ControladorVirtual.CapasCanalesEnum.LR, EvbeRo.ControladorVirtual.CanalesEnum.Canal1, null, ChannelParameterKind.Fader);
        // Fader is the kind under test: 0.25 set through DisplayValue must read back unchanged
        // from FloatValue.
        entry.DisplayValue = 0.25f;
        Assert.Equal(0.25f, entry.FloatValue);
    }
}

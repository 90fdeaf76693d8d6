/*
 * Checks the stage model: a DeviceProfile round trip through an XML file, detection of controls
 * mapped to more than one action, and ConfiguracionXR helpers that prune mappings and count
 * virtual controller channels. Mapeado pairs an action key with a control. GetDeviceKey serves as
 * a control's identity when saved and loaded mappings are compared and when conflicts are
 * reported.
 */
using System.Collections.Generic;
using System.IO;
using Core.Modelo;
using Holders;
using Xunit;

public class ModelTests
{
    private static Mapeado Map(string action, Control control)
    {
        return new Mapeado(new Accion { Key = action }, control);
    }

    private static ControlMIDI Cc(string device, int number, int? max)
    {
        return new ControlMIDI { IdDispositivo = device, TipoMensajeMIDI = TiposMensajesMIDIEnum.ControlChange, Canal = 1, Direccion = number, ValorMax = max };
    }

    [Fact]
    public void DeviceProfileSavesAndLoadsConfigurations()
    {
        // A random folder under the temp path keeps runs apart, and it is deleted recursively at
        // the end of the test.
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "stages.xml");
        // Both profiles get the same type list, covering the derived stage, controller and control
        // types that appear in the saved data.
        var types = new[] { typeof(ConfiguracionXR), typeof(MidiControllerSettings), typeof(ControlMIDI), typeof(ControlTeclado), typeof(ControlXBox) };
        var controller = new MidiControllerSettings { Nombre = "Surface", NombreDispositivo = "Surface In", NombreDispositivoSalida = "Surface Out", Modelo = ModelosControladoresMIDIEnum.XTouch, Color = "#FFFF0000", NumeroFaders = 9 };
        var stage = new ConfiguracionXR { Nombre = "Stage A", ModeloMezclador = EvbeRo.Modelo.ModeloMezcladorDigitalEnum.X32 };
        stage.ControladoresMIDI.Add(controller);
        stage.Mapeados.Add(Map("Mute3", Cc(controller.NombreDispositivo, 16, 127)));
        stage.Mapeados.Add(Map("Solo3", new ControlTeclado { PulsadoShift = true }));
        var saved = new DeviceProfile(file, typeof(Configuraciones), types);
        saved.Add(stage);
        saved.Add(new Configuracion { Nombre = "Stage B" });
        // Refresh runs before Save, and the second stage is a plain Configuracion, so the file
        // mixes base and derived stages.
        saved.Refresh();
        saved.Save();

        var loaded = new DeviceProfile(file, typeof(Configuraciones), types);
        // RequiresNewFile stays true until Load runs, even though the file now exists.
        Assert.True(loaded.RequiresNewFile);
        loaded.Load();

        Assert.False(loaded.RequiresNewFile);
        Assert.Equal(new[] { "Stage A", "Stage B" }, loaded.Configurations.ConvertAll(c => c.Nombre));
        var back = Assert.IsType<ConfiguracionXR>(loaded.Configurations[0]);
        Assert.Equal(EvbeRo.Modelo.ModeloMezcladorDigitalEnum.X32, back.ModeloMezclador);
        var backController = Assert.IsType<MidiControllerSettings>(Assert.Single(back.ControladoresMIDI));
        // The controller's Id must survive the round trip, along with its device names, model and
        // fader count.
        Assert.Equal(controller.Id, backController.Id);
        Assert.Equal(("Surface In", "Surface Out"), (backController.NombreDispositivo, backController.NombreDispositivoSalida));
        Assert.Equal(ModelosControladoresMIDIEnum.XTouch, backController.Modelo);
        Assert.Equal(9, backController.NumeroFaders);
        Assert.Equal(2, back.Mapeados.Count);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(stage.Mapeados[i].Accion.Key, back.Mapeados[i].Accion.Key);
            // Mappings match by action key and by device key, covering both the MIDI and the
            // keyboard control.
            Assert.Equal(stage.Mapeados[i].Control.GetDeviceKey(), back.Mapeados[i].Control.GetDeviceKey());
        }
        Directory.Delete(Path.GetDirectoryName(file), true);
    }

    [Fact]
    public void GetConflictingControlsReportsAControlMappedTwice()
    {
        var stage = new Configuracion();
        stage.Mapeados.Add(Map("Mute1", Cc("d1", 20, 127)));
        // Same device, number, channel and ValorMax as the first mapping, so the pair conflicts.
        // Its key is listed once and the call returns false.
        stage.Mapeados.Add(Map("Solo1", Cc("d1", 20, 127)));
        stage.Mapeados.Add(Map("Rec1", Cc("d1", 21, 127)));

        List<string> repeated;
        Assert.False(stage.GetConflictingControls(out repeated));
        Assert.Equal(new[] { Cc("d1", 20, 127).GetDeviceKey() }, repeated);
    }

    [Fact]
    public void GetConflictingControlsPassesCleanConfigurationAndSplitValues()
    {
        // The same CC control may trigger two actions at different values.
        var stage = new Configuracion();
        stage.Mapeados.Add(Map("Mute1", Cc("d1", 20, 127)));
        // Only ValorMax differs from the line above, 127 against 0, and the expected result treats
        // this as no conflict.
        stage.Mapeados.Add(Map("Solo1", Cc("d1", 20, 0)));
        stage.Mapeados.Add(Map("Rec1", Cc("d2", 20, 127)));
        // A mapping with no control must not make the check fail.
        stage.Mapeados.Add(Map("Rec2", null));

        List<string> repeated;
        Assert.True(stage.GetConflictingControls(out repeated));
        Assert.Empty(repeated);
    }
}

/// <summary>
/// Stage builds three MIDI controllers: two virtual ones with 8 and 4 faders and a generic one with
/// 16, which the helper methods must tell apart by type.
/// </summary>
public class ConfiguracionXRTests
{
    private static MidiControllerSettings Surface(TiposControladorasMIDIEnum type, int faders, ModelosControladoresMIDIEnum model)
    {
        return new MidiControllerSettings { TipoControladoraMIDI = type, NumeroFaders = faders, Modelo = model };
    }

    private static ConfiguracionXR Stage()
    {
        var stage = new ConfiguracionXR();
        stage.ControladoresMIDI.Add(Surface(TiposControladorasMIDIEnum.ControladorVirtual, 8, ModelosControladoresMIDIEnum.XTouch));
        stage.ControladoresMIDI.Add(Surface(TiposControladorasMIDIEnum.MidiGenerico, 16, ModelosControladoresMIDIEnum.Nanokontrol));
        stage.ControladoresMIDI.Add(Surface(TiposControladorasMIDIEnum.ControladorVirtual, 4, ModelosControladoresMIDIEnum.TrackOn));
        return stage;
    }

    [Fact]
    public void PruneInvalidMappingsDropsControlsOfUnknownDevices()
    {
        var stage = Stage();
        // The generic controller is named "nano" and the plain ControladorMIDI added next is named
        // "plain", so mappings naming either device survive.
        stage.ControladoresMIDI[1].NombreDispositivo = "nano";
        stage.ControladoresMIDI.Add(new ControladorMIDI { NombreDispositivo = "plain" });
        var known = new Mapeado(new Accion { Key = "Mute1" }, new ControlMIDI { IdDispositivo = "nano" });
        var plain = new Mapeado(new Accion { Key = "Mute4" }, new ControlMIDI { IdDispositivo = "plain" });
        var keyboard = new Mapeado(new Accion { Key = "Mute2" }, new ControlTeclado());
        var removed = new Mapeado(new Accion { Key = "Mute3" }, new ControlMIDI { IdDispositivo = "gone" });
        stage.Mapeados.AddRange(new[] { known, keyboard, removed, plain });

        stage.PruneInvalidMappings();

        Assert.NotNull(known.Control);
        Assert.NotNull(plain.Control);
        Assert.NotNull(keyboard.Control);
        // A control naming a device that no controller has is set to null while its mapping stays,
        // so the count is still 4. Keyboard controls are left as they are.
        Assert.Null(removed.Control);
        Assert.Equal(4, stage.Mapeados.Count);
    }

    [Fact]
    public void CalculateChannelTotalSumsVirtualControllerFadersLessOne()
    {
        // The virtual controllers' faders add up to 8 + 4 = 12. The expected total is one less,
        // 11, and the generic 16-fader unit adds nothing.
        Assert.Equal(11, Stage().CalculateChannelTotal());
    }

    [Fact]
    public void ControllerIdsAndModelsListOnlyVirtualControllers()
    {
        var stage = Stage();
        // A plain ControladorMIDI typed as virtual, with no faders or model set, is expected to
        // change neither the counts, the total nor the model list.
        stage.ControladoresMIDI.Add(new ControladorMIDI { TipoControladoraMIDI = TiposControladorasMIDIEnum.ControladorVirtual });

        Assert.Equal(new[] { 8, 4 }, stage.GetControllerChannelCounts());
        Assert.Equal(11, stage.CalculateChannelTotal());
        Assert.Equal(new List<ModelosControladoresMIDIEnum> { ModelosControladoresMIDIEnum.XTouch, ModelosControladoresMIDIEnum.TrackOn }, stage.GetControllerModels());
    }
}

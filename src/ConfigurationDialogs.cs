using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// The configuration dialog's texts (LID_SVAL_*), read from Resources/Configuracion.resx.
    /// </summary>
    internal static class LanguageResourceHelper
    {
        private static readonly ResourceManager textos = new ResourceManager("EvbeRo.Resources.Configuracion", typeof(LanguageResourceHelper).Assembly);

        public static string Get(string clave)
        {
            return textos.GetString(clave);
        }
    }

    /// <summary>
    /// The help window of the configuration dialog: a document, like DocumentWindow and InfoWindow.
    /// </summary>
    public class VentanaAyuda : Window
    {
        public VentanaAyuda(Window owner)
        {
            Owner = owner;
            Title = "Ayuda";
            Width = 500;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            RichTextBox documento = new RichTextBox { IsReadOnly = true, Margin = new Thickness(10) };
            Content = documento;
            FlowDocumentLoader.LoadRichText(documento, "Ayuda de la configuración.");
        }
    }

    /// <summary>
    /// One choice of the controller panels' port combos: the first combo lists the input ports, the
    /// second the output ports, and choosing in the first selects the port of the same device name
    /// in the second.
    /// </summary>
    public class MidiOption
    {
        public MidiOption(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public override string ToString()
        {
            return Key;
        }

        public static readonly List<MidiOption> InputOptions = MidiInputPort.Names.Select(k => new MidiOption(k)).ToList();

        public static readonly List<MidiOption> OutputOptions = MidiOutputPort.Names.Select(k => new MidiOption(k)).ToList();
    }
}

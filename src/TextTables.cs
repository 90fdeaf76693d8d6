using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;

namespace Holders
{
    /// <summary>
    /// Selects one of the two text tables (CatalogTexts, TableTexts).
    /// </summary>
    public enum TextTableKey
    {
        Catalog,
        Table
    }

    /// <summary>
    /// One table of numbered interface texts.
    /// </summary>
    public interface ITextTable
    {
        Dictionary<int, string> Textos { get; set; }
    }

    public class ConfigChangedEventArgs : EventArgs
    {
    }

    public delegate void ConfigChangedHandler(object sender, ConfigChangedEventArgs e);

    /// <summary>
    /// Holds the text tables by key. Load picks the current table for every collection and raises
    /// ConfigurationChanged, so that whatever shows these texts refreshes.
    /// </summary>
    public class TextTables
    {
        private static TextTableKey current;
        private static ResourceManager resourceManager;
        private readonly Dictionary<TextTableKey, ITextTable> tables;

        public TextTables(Dictionary<TextTableKey, ITextTable> tables)
        {
            this.tables = tables;
        }

        public static event ConfigChangedHandler ConfigurationChanged;

        /// <summary>
        /// A name that is no key (an empty setting, for one) keeps the current table. Either way
        /// the event is raised.
        /// </summary>
        public static void Load(string name)
        {
            TextTableKey key;
            if (Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(TextTableKey), key))
            {
                current = key;
            }

            ConfigurationChanged?.Invoke(null, new ConfigChangedEventArgs());
        }

        public Dictionary<int, string> Textos
        {
            get { return tables[current].Textos; }
        }

        public Permisos Permisos
        {
            get { return Permisos.Instance; }
        }

        /// <summary>
        /// The editor's menu and message texts (Resources/ObdaVia.resx).
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("EvbeRo.Resources.ObdaVia", typeof(TextTables).Assembly);
                }
                return resourceManager;
            }
        }
    }

    /// <summary>
    /// Reads a table value as the visibility it stands for.
    /// </summary>
    public class Permisos
    {
        internal static readonly Permisos Instance = new Permisos();

        public Visibility GetVisibility(int value)
        {
            return (Visibility)value;
        }
    }

    internal static class TextosExtensions
    {
        public static string ObtenerTexto(this Dictionary<int, string> textos, int key)
        {
            return textos[key];
        }
    }
}

/*
 * Builds a per-instance lookup from integer keys to texts. Each row of a fixed number table
 * becomes one entry, with the key from KeyFactory.GetKey and the text from Messages.GetText, and
 * the finished dictionary is exposed through Textos.
 */
namespace Holders
{
    internal class CatalogTexts : ITextTable
    {
        /// <summary>
        /// Each row is a pair: column 0 feeds KeyFactory.GetKey and column 1 feeds
        /// Messages.GetText. Several rows share a column 1 value, so one text can sit under several
        /// keys.
        /// </summary>
        private static readonly int[,] Entries =
        {
            { 6112, 20946 }, { 6116, 21402 }, { 6120, 21515 }, { 6124, 21540 },
            { 6128, 21565 }, { 6132, 21598 }, { 6136, 22686 }, { 6140, 22719 },
            { 6144, 22859 }, { 6148, 22686 }, { 6152, 22892 }, { 6156, 22909 },
            { 6160, 22968 }, { 6164, 23037 }, { 6168, 23080 }, { 6172, 23139 },
            { 6176, 23377 }, { 6180, 23502 }, { 6184, 23818 }, { 6188, 23853 },
            { 6192, 23987 }, { 6196, 24022 }, { 6200, 24081 }, { 6204, 24094 },
            { 6208, 24111 }, { 6212, 24168 }, { 6216, 24239 }, { 6220, 24332 },
            { 6224, 24417 }, { 6228, 24589 }, { 6232, 24725 }, { 6236, 24736 },
            { 6240, 24745 }, { 6244, 24784 }, { 6248, 24843 }, { 6252, 22892 },
            { 6256, 24858 }, { 6260, 24905 }, { 6264, 24932 }, { 6268, 24239 },
            { 6272, 24979 }, { 6276, 25046 }, { 6280, 25133 }, { 6284, 25156 },
            { 6288, 25298 }, { 6292, 25564 }, { 6296, 25587 }, { 6300, 21565 },
            { 6304, 26015 }, { 6308, 24081 }, { 6312, 26157 }, { 6316, 26218 },
            { 6320, 26295 }, { 6324, 26973 }, { 6328, 27022 }, { 6332, 27135 },
            { 6336, 27289 }, { 6340, 27777 }, { 6344, 24081 }
        };

        private System.Collections.Generic.Dictionary<int, string> textos;

        internal CatalogTexts()
        {
            var texts = new System.Collections.Generic.Dictionary<int, string>();
            // GetLength(0) counts rows, which is 59 here.
            for (int i = 0; i < Entries.GetLength(0); i++)
            {
                // Indexer assignment overwrites rather than throws, so if two rows produced the
                // same key, the later row's text would win.
                texts[KeyFactory.GetKey(Entries[i, 0])] = Messages.GetText(Entries[i, 1]);
            }
            // The dictionary is stored only after every row is filled. If a lookup call throws,
            // the constructor fails and no partial table is kept.
            Textos = texts;
        }

        /// <summary>
        /// The setter replaces the whole dictionary as given, with no checks, including null.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> Textos
        {
            get { return textos; }
            set { textos = value; }
        }
    }
}

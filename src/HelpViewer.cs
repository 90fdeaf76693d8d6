using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Holders
{
    /// <summary>
    /// Shows the editor's help for what is selected in the box it is attached to.
    /// </summary>
    public static class HelpViewer
    {
        public enum Topic
        {
            Introduction,
            GroupFill,
            Fill,
            NoSelection,
            KeyboardControl,
            Knob,
            PrimaryAction,
            SecondaryAction,
            ControlSurface,
            ConfigurationLoaded
        }

        /// <summary>
        /// Every Topic needs an entry here, because Show looks topics up with the indexer and a
        /// missing one throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Topic, string> texts = new Dictionary<Topic, string>
        {
            { Topic.Introduction, "Elija un modo de relleno y mueva los controles que quiera asignar." },
            { Topic.GroupFill, "Relleno por equipo: cada control que mueva se asigna al siguiente elemento del grupo." },
            { Topic.Fill, "Relleno: cada control que mueva se asigna al siguiente elemento libre." },
            { Topic.NoSelection, "Seleccione un elemento para ver o cambiar su asignación." },
            { Topic.KeyboardControl, "Botón de grabación: pulse la tecla o el control que lo activa." },
            { Topic.Knob, "Knob: mueva el control que lo gobierna." },
            { Topic.PrimaryAction, "Acción principal del knob: pulse el botón que la dispara." },
            { Topic.SecondaryAction, "Acción secundaria del knob: pulse el botón que la dispara." },
            { Topic.ControlSurface, "Botón o fader: mueva el control que lo gobierna." },
            { Topic.ConfigurationLoaded, "Configuración cargada. Seleccione un elemento o elija un modo de relleno." }
        };

        /// <summary>
        /// There is one box for the whole program. Attach must run before Show or Clear, and
        /// attaching again moves all help to the new box.
        /// </summary>
        private static RichTextBox box;

        public static void Attach(RichTextBox target)
        {
            box = target;
            // Read-only stops the user from editing the help, while the program can still replace
            // Document.
            box.IsReadOnly = true;
        }

        public static void Show(Topic topic)
        {
            // Each call replaces the whole document, so only one topic shows at a time.
            box.Document = new FlowDocument(new Paragraph(new Run(texts[topic])));
        }

        public static void Clear()
        {
            // An empty document rather than null, so the box always holds a document.
            box.Document = new FlowDocument();
        }
    }
}

/*
 * Owned window titled Información that loads a fixed line of application information into
 * DocumentBox through FlowDocumentLoader.LoadRichText.
 */
namespace Holders {
    using System.Windows;

    public partial class DocumentWindow : Window {

        public DocumentWindow() {
            InitializeComponent();
        }

        public DocumentWindow(Window owner) : this() {
            this.Owner = owner;
            this.Title = "Información";
            string texto = "Información de la aplicación.";
            FlowDocumentLoader.LoadRichText(DocumentBox, texto);
        }
    }
}

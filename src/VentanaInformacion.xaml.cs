/*
 * Owned window titled Información that passes a short fixed text to
 * FlowDocumentLoader.LoadRichText to fill ContentBox.
 */
namespace Holders {
    using System.Windows;

    public partial class InfoWindow : Window {

        public InfoWindow() {
            InitializeComponent();
        }

        public InfoWindow(Window owner) : this() {
            this.Owner = owner;
            this.Title = "Información";
            string texto = "Información.";
            FlowDocumentLoader.LoadRichText(ContentBox, texto);
        }
    }
}

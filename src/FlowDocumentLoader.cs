using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Holders
{
    public class FlowDocumentLoader
    {
        /// <summary>
        /// The text passes through HtmlToXamlConverter.TransformXml before parsing. It must then be
        /// XAML with a FlowDocument root, otherwise the cast yields null.
        /// </summary>
        public static void LoadRichText(RichTextBox richTextBox,
            string text)
        {
            text = HtmlToXamlConverter.TransformXml(text,
                KeyFactory.GetValue(5576) != 0);
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text));

            try
            {
                FlowDocument document = XamlReader.Load(memoryStream) as FlowDocument;
                richTextBox.Document = document;
                richTextBox.ScrollToHome();
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
            }
        }
    }
}

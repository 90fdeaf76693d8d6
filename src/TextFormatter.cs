using System.Globalization;
using System.Text;

namespace Holders
{
    /// <summary>
    /// Text for the surfaces' displays, which show plain letters: accents are dropped, and a
    /// missing text is empty.
    /// </summary>
    internal static class TextFormatter
    {
        public static string Normalize(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char letter in (text ?? string.Empty).Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(letter) != UnicodeCategory.NonSpacingMark)
                {
                    result.Append(letter);
                }
            }
            return result.ToString();
        }
    }
}

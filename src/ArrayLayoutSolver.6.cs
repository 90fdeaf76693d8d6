using System;
using System.ComponentModel;
using System.Windows;
using System.Xml;
namespace Holders
{
    public static partial class ArrayLayoutSolver
    {
        /// <summary>
        /// Writes one attribute from four edge texts, using the shortest form the values allow.
        /// </summary>
        private static void WriteThickness(System.Xml.XmlElement element, string attributeName, string leftText, string rightText, string topText, string bottomText)
        {
            string value;
            double left;
            TryParseSeconds(leftText, out left);
            double right;
            TryParseSeconds(rightText, out right);
            double top;
            TryParseSeconds(topText, out top);
            double bottom;
            TryParseSeconds(bottomText, out bottom);
            left = SharedHolder49.Invoke(left, KeyFactory.GetDouble(5112));
            right = SharedHolder49.Invoke(right, KeyFactory.GetDouble(5120));
            top = SharedHolder49.Invoke(top, KeyFactory.GetDouble(5128));
            bottom = SharedHolder49.Invoke(bottom, KeyFactory.GetDouble(5136));
            // Short forms need opposite edges to match, compared after the SharedHolder49 step
            // rather than as raw text.
            if (left == right && top == bottom)
            {
                if (left == top)
                {
                    // All four equal: one value, e.g. edges 5,5,5,5 give 5.
                    value = SwitchCatalog.Invoke(ref left);
                }
                else
                {
                    // Horizontal value, then separator, then vertical, e.g. 4,4,2,2 give 4 and 2.
                    value = JoinHolder.Invoke(left, Messages.Get(13930), top);
                }
            }
            else
            {
                // The full form orders edges left, top, right, bottom, not the parameter order.
                object[] parts = new object[KeyFactory.GetInt32(5144)];
                parts[KeyFactory.GetInt32(5148)] = left;
                parts[KeyFactory.GetInt32(5152)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5156)] = top;
                parts[KeyFactory.GetInt32(5160)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5164)] = right;
                parts[KeyFactory.GetInt32(5168)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5172)] = bottom;
                value = SharedHolder55.Invoke(parts);
            }

            SharedHolder1042.Execute(element, attributeName, value);
        }

        private static void WriteConvertibleProperty(System.Xml.XmlElement element, System.Windows.DependencyProperty property, string value)
        {
            TypeConverter converter = DefaultHolder03.Invoke(Marker087.Execute(property));
            // A failed conversion lands in the empty catch, so the attribute is left out and
            // saving goes on.
            try
            {
                if (Marker069.Execute(converter, value) != null)
                {
                    // The original text is written, not the converted value.
                    SharedHolder1042.Execute(element, NameHolder.Execute(property), value);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

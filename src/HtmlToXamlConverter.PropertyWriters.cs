/*
 * Writes attributes onto an XmlElement for XAML output. WriteThickness turns four edge length
 * texts into one attribute, using a shorter form when opposite edges match.
 * WriteConvertibleProperty writes a dependency property's text only when the property type's
 * converter accepts it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml;
namespace Holders
{
    public static partial class HtmlToXamlConverter
    {
        private static void WriteThickness(System.Xml.XmlElement element, string attributeName, string leftText, string rightText, string topText, string bottomText)
        {
            string value;
            double left;
            TryParseLength(leftText, out left);
            double right;
            TryParseLength(rightText, out right);
            double top;
            TryParseLength(topText, out top);
            double bottom;
            TryParseLength(bottomText, out bottom);
            // Each parsed edge is raised to at least a floor from KeyFactory.GetDouble, so the
            // equality tests below compare these clamped values.
            left = Math.Max(left, KeyFactory.GetDouble(5112));
            right = Math.Max(right, KeyFactory.GetDouble(5120));
            top = Math.Max(top, KeyFactory.GetDouble(5128));
            bottom = Math.Max(bottom, KeyFactory.GetDouble(5136));
            // Short forms need opposite edges to match, compared after the Math.Max step
            // rather than as raw text.
            if (left == right && top == bottom)
            {
                // When all four edges are equal, a single invariant-culture number is written; for
                // example, four edges of 4 give "4".
                if (left == top)
                {
                    value = left.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // With left equal to right and top equal to bottom, the attribute is left,
                    // then the Messages separator, then top; for example, 2 and 5 give 2,
                    // separator, 5.
                    value = string.Concat(left, Messages.Get(13930), top);
                }
            }
            else
            {
                // The array size and each slot index come from KeyFactory, so the final order of
                // the edges and separators depends on those indices.
                object[] parts = new object[KeyFactory.GetInt32(5144)];
                parts[KeyFactory.GetInt32(5148)] = left;
                parts[KeyFactory.GetInt32(5152)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5156)] = top;
                parts[KeyFactory.GetInt32(5160)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5164)] = right;
                parts[KeyFactory.GetInt32(5168)] = Messages.Get(13930);
                parts[KeyFactory.GetInt32(5172)] = bottom;
                value = string.Concat(parts);
            }

            element.SetAttribute(attributeName, value);
        }

        private static void WriteConvertibleProperty(System.Xml.XmlElement element, System.Windows.DependencyProperty property, string value)
        {
            // The converter is chosen from the property's CLR type, so the same text can be valid
            // for one property and rejected for another.
            TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
            try
            {
                // The attribute, named after the property, is written only when conversion returns
                // non-null; any conversion exception is swallowed, so invalid text just leaves it
                // unset.
                if (converter.ConvertFromInvariantString(value) != null)
                {
                    element.SetAttribute(property.Name, value);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

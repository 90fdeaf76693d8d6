/*
 * Reads style text, length strings and query-like text into usable values for converting HTML to
 * XAML, and writes optional trace lines. FindKeyValue splits text into entries and entries into
 * name/value parts, matching names without regard to case. TryParseLength chooses a unit branch by
 * suffix, parses the number with invariant culture and scales it, calling itself once to get a
 * scale factor. CopyElementAttributes sets fixed attributes on a target and copies one value from
 * the source. QueryStringParser strips set substrings, splits the text into pairs and fills a
 * dictionary.
 */
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using System.Xml;

namespace Holders
{
    public static partial class HtmlToXamlConverter
    {
        /// <summary>
        /// Returns the trimmed value of the first entry whose trimmed, upper-cased name equals the
        /// upper-cased key, or null when the text is null or no entry matches.
        /// </summary>
        private static string FindKeyValue(string text, string key)
        {
            if (text != null)
            {
                // Upper-casing the key once here lets each entry name be compared after only its
                // own ToUpper call.
                key = key.ToUpper();
                char[] entrySeparators = new char[KeyFactory.GetInt32(5356)];
                entrySeparators[KeyFactory.GetInt32(5360)] = (char) KeyFactory.GetInt32(5364);
                string[] entries = text.Split(entrySeparators);
                for (int index = KeyFactory.GetInt32(5368); index < entries.Length; index += KeyFactory.GetInt32(5396))
                {
                    string entry = entries[index];
                    char[] pairSeparators = new char[KeyFactory.GetInt32(5372)];
                    pairSeparators[KeyFactory.GetInt32(5376)] = (char) KeyFactory.GetInt32(5380);
                    string[] parts = entry.Split(pairSeparators);
                    // Entries that do not split into exactly the expected number of parts are
                    // skipped, so an entry whose value holds the pair separator is never matched.
                    if (parts.Length == KeyFactory.GetInt32(5384))
                    {
                        if (parts[KeyFactory.GetInt32(5388)].Trim().ToUpper() == key)
                        {
                            return parts[KeyFactory.GetInt32(5392)].Trim();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the parsed length through the out parameter; when the text is null, length keeps
        /// its starting value.
        /// </summary>
        private static bool TryParseLength(string text, out double length)
        {
            length = KeyFactory.GetDouble(5400);
            if (text != null)
            {
                // The same ToUpper transform is applied to the lookup key and to entry
                // names, so comparisons are made on transformed forms on both sides.
                text = text.Trim().ToUpper();
                // Suffixes are tested in order and only the first match applies, so the later
                // branches and the plain-number parse run only when the earlier suffixes are
                // absent.
                if (text.EndsWith(Messages.Get(5229)))
                {
                    // Substring throws when the text is shorter than the configured offsets, so
                    // very short text ends in an exception rather than a false return.
                    text = text.Substring(KeyFactory.GetInt32(5408), text.Length - KeyFactory.GetInt32(5412));
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                    {
                        // A parsed number in this unit is converted by multiplying and dividing by
                        // two fixed constants; a failed parse takes the fallback value instead.
                        length = length * KeyFactory.GetDouble(5416) / KeyFactory.GetDouble(5424);
                    }
                    else
                    {
                        length = KeyFactory.GetDouble(5432);
                    }
                }
                else if (text.EndsWith(Messages.Get(1330)))
                {
                    text = text.Substring(KeyFactory.GetInt32(5440), text.Length - KeyFactory.GetInt32(5444));
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                    {
                        length = KeyFactory.GetDouble(5448);
                    }
                }
                else if (text.EndsWith(Messages.Get(5249)))
                {
                    text = text.Substring(KeyFactory.GetInt32(5456), text.Length - KeyFactory.GetInt32(5460));
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                    {
                        length = KeyFactory.GetDouble(5464);
                    }
                    double factor = KeyFactory.GetDouble(5472);
                    // The factor comes from parsing a fixed string through this same method; an
                    // out argument is assigned on every path, so the value set just above is
                    // always replaced.
                    TryParseLength(Messages.Get(14004), out factor);
                    // The parsed number is divided by a constant and then scaled by that factor.
                    length = factor * (length / KeyFactory.GetDouble(5480));
                }
                else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                {
                    length = KeyFactory.GetDouble(5488);
                }
            }

            // Success depends only on the final length value passed through double.IsNaN.
            // Fallback values assigned after failed parses therefore also decide the result.
            return (double.IsNaN(length) ? 1 : 0) == KeyFactory.GetInt32(5496);
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private static string PassThrough(string value)
        {
            return value;
        }

        /// <summary>
        /// Writes two fixed attributes on the target, then copies a value looked up from the source
        /// only when that lookup is not null.
        /// </summary>
        private static void CopyElementAttributes(XmlElement source, XmlElement target)
        {
            target.SetAttribute(Messages.Get(6268), Messages.Get(14031));
            target.SetAttribute(Messages.Get(6299), Messages.Get(14046));
            string value = FindNodeValue(source, Messages.Get(13085));
            if (value != null)
            {
                target.SetAttribute(Messages.Get(6574), value);
            }
        }
    }

    /// <summary>
    /// Writes trace lines only while the static enabled flag is true; a bool field starts as false.
    /// </summary>
    internal class EventReporter
    {
        private static bool enabled;

        static EventReporter()
        {
        }

        public static void Report(string message)
        {
            if (enabled)
            {
                // The line joins, in order, the managed thread id, a separator, a millisecond Unix
                // timestamp, the same separator and the message.
                object[] parts = new object[KeyFactory.GetInt32(5500)];
                parts[KeyFactory.GetInt32(5504)] = Thread.CurrentThread.ManagedThreadId.ToString();
                parts[KeyFactory.GetInt32(5508)] = Messages.Get(5878);
                parts[KeyFactory.GetInt32(5512)] = ZenbeviaUtils.Utils.UnixTimestampMS;
                parts[KeyFactory.GetInt32(5516)] = Messages.Get(5878);
                parts[KeyFactory.GetInt32(5520)] = message;
                Trace.WriteLine(string.Concat(parts));
            }
        }
    }

    internal class QueryStringParser
    {
        private static void AddPair(Dictionary<string, string> result, string pair)
        {
            char[] separators = new char[KeyFactory.GetInt32(5524)];
            separators[KeyFactory.GetInt32(5528)] = (char) KeyFactory.GetInt32(5532);
            string[] parts = pair.Split(separators);
            if (parts.Length == KeyFactory.GetInt32(5536))
            {
                // A pair is added only when neither part is null or empty.
                if (!string.IsNullOrEmpty(parts[KeyFactory.GetInt32(5540)]))
                {
                    if (!string.IsNullOrEmpty(parts[KeyFactory.GetInt32(5544)]))
                    {
                        // Assigning through the indexer means a later pair with the same name
                        // overwrites an earlier one instead of throwing.
                        result[parts[KeyFactory.GetInt32(5548)]] = parts[KeyFactory.GetInt32(5552)];
                    }
                }
            }
        }

        /// <summary>
        /// A null query throws on the first Replace call; an empty query yields an empty
        /// dictionary.
        /// </summary>
        internal static Dictionary<string, string> Parse(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The three substrings are removed wherever they occur, including inside names and
            // values.
            query = query.Replace(Messages.Get(1365), "").Replace(Messages.Get(14172), "").Replace(Messages.Get(14175), "");
            char[] separators = new char[KeyFactory.GetInt32(5556)];
            separators[KeyFactory.GetInt32(5560)] = (char) KeyFactory.GetInt32(5564);
            string[] pairs = query.Split(separators);
            for (int index = KeyFactory.GetInt32(5568); index < pairs.Length; index += KeyFactory.GetInt32(5572))
            {
                string pair = pairs[index];
                AddPair(result, pair);
            }

            return result;
        }
    }
}

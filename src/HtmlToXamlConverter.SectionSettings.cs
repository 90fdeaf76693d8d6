/*
 * Works out the settings in force for one XML element by starting from a copy of the settings it
 * inherits and layering on entries chosen by its tag name and then by StyleCollector.
 * MergeSectionSettings returns the combined table and also hands back, through its out parameter,
 * only the entries added for this element. The inherited table is read but never changed, so a
 * caller can reuse it for sibling elements.
 */
namespace Holders
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    public static partial class HtmlToXamlConverter
    {
        /// <summary>
        /// inheritedSettings must not be null, because GetEnumerator is called on it directly and
        /// would throw a NullReferenceException.
        /// </summary>
        private static Hashtable MergeSectionSettings(XmlElement element, Hashtable inheritedSettings, out Hashtable sectionSettings, StyleSheet styleSheet, List<XmlElement> elements)
        {
            // Copying into a fresh table keeps the caller's inherited table unchanged while this
            // element's entries are added.
            Hashtable merged = new Hashtable();
            IDictionaryEnumerator enumerator = inheritedSettings.GetEnumerator();
            while (enumerator.MoveNext())
            {
                merged[enumerator.Key] = enumerator.Value;
            }

            // Upper-casing the local name lets one comparison per tag match it however its case is
            // written; the comparisons themselves are exact string equality.
            string name = element.LocalName.ToUpper();
            sectionSettings = new Hashtable();

            // Only the first branch whose tag matches runs; a tag that matches no branch adds
            // nothing here and leaves sectionSettings empty until the style step.
            if (name == Messages.GetString(9637)
                || name == Messages.GetString(4938)
                || name == Messages.GetString(5239))
            {
                sectionSettings[Messages.GetString(81)] = Messages.GetString(4938);
            }
            else if (name == Messages.GetString(9584)
                || name == Messages.GetString(4987)
                || name == Messages.GetString(9715)
                || name == Messages.GetString(9630))
            {
                sectionSettings[Messages.GetString(102)] = Messages.GetString(4987);
            }
            else if (name == Messages.GetString(9735)
                || name == Messages.GetString(5422))
            {
                sectionSettings[Messages.GetString(13100)] = Messages.GetString(1524);
            }
            else if (name == Messages.GetString(30))
            {
                string nodeValue = FindNodeValue(element, Messages.GetString(227));
                // The value is stored only when FindNodeValue finds one, so an element without it
                // keeps whatever was inherited under that key.
                if (nodeValue != null)
                {
                    sectionSettings[Messages.GetString(227)] = nodeValue;
                }
            }
            else if (name == Messages.GetString(9684)
                || name == Messages.GetString(9862))
            {
                // This branch sets three entries at once, unlike most branches, which set one.
                sectionSettings[Messages.GetString(39)] = Messages.GetString(13933);
                sectionSettings[Messages.GetString(62)] = Messages.GetString(13956);
                sectionSettings[Messages.GetString(352)] = Messages.GetString(13963);
            }
            else if (name == Messages.GetString(9745))
            {
                sectionSettings[Messages.GetString(535)] = Messages.GetString(13972);
            }
            else if (name == Messages.GetString(9827))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(13977);
            }
            else if (name == Messages.GetString(9832))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(13986);
            }
            else if (name == Messages.GetString(9837))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(13995);
            }
            else if (name == Messages.GetString(9842))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(14004);
            }
            else if (name == Messages.GetString(9847))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(14013);
            }
            else if (name == Messages.GetString(9852))
            {
                sectionSettings[Messages.GetString(62)] = Messages.GetString(14022);
            }
            else if (name == Messages.GetString(9902))
            {
                sectionSettings[Messages.GetString(1368)] = Messages.GetString(5252);
            }
            else if (name == Messages.GetString(9857))
            {
                sectionSettings[Messages.GetString(1368)] = Messages.GetString(5287);
            }
            else if (name == Messages.GetString(9970))
            {
                // These three lookups are stored without a null check, so a null result is written
                // too and, in the merge below, replaces any inherited value under that key.
                sectionSettings[Messages.GetString(13341)] = FindNodeValue(element, Messages.GetString(13341));
                sectionSettings[Messages.GetString(425)] = FindNodeValue(element, Messages.GetString(425));
                sectionSettings[Messages.GetString(436)] = FindNodeValue(element, Messages.GetString(436));
            }

            // Collect receives sectionSettings after the tag-based entries are written, so any
            // entry it stores under an existing key takes the place of that entry.
            StyleCollector.Collect(element, name, styleSheet, sectionSettings, elements);

            // Later writes win: if the inherited table has key K = a and sectionSettings has K =
            // b, merged ends with K = b, while keys found in only one table pass through
            // unchanged.
            enumerator = sectionSettings.GetEnumerator();
            while (enumerator.MoveNext())
            {
                merged[enumerator.Key] = enumerator.Value;
            }
            return merged;
        }
    }
}

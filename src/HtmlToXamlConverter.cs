/*
 * Converts an XML string into a new element tree and returns it as markup text. TransformXml loads
 * the input and builds a StyleSheet from it. It creates a root element under the namespace set by
 * the static constructor, then passes the root, the source, the StyleSheet, a fresh Hashtable and
 * a list to TransformNode. For non-device output the result then goes through ResolveTarget, and a
 * final attribute is set before the text is returned. FindNodeValue and StripWrapper are helpers
 * for reading and unwrapping attribute values.
 */
namespace Holders {
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml;

    public static partial class HtmlToXamlConverter {
        private static XmlElement fragmentElement;
        private static List<string> preservedNames;
        public static string Text01;
        public static string Text02;
        public static string Text03;
        public static string Text04;
        public static string Text05;
        public static string Text06;
        public static string Text07;
        public static string Text08;
        public static string Text09;
        public static string Text10;
        public static string Text11;
        public static string Text12;
        public static string Text13;
        public static string Text14;
        public static string Text15;
        public static string Text16;
        public static string Text17;
        public static string Text18;
        public static string Text19;
        public static string Text20;
        public static string Text21;
        public static string Text22;
        public static string Text23;
        public static string Text24;
        public static string Text25;
        public static string Text26;
        public static string Text27;
        public static string Text28;
        public static string Text29;
        public static string Text30;
        public static string Text31;
        public static string Text32;
        public static string Text33;
        public static string Text34;
        public static string Text35;
        public static string Text36;
        public static string Text37;
        public static string Text38;
        public static string Text39;
        public static string Text40;
        public static string Text41;
        public static string Text42;
        public static string Text43;
        public static string Text44;
        public static string Text45;
        public static string Text46;
        public static string Text47;
        public static string Text48;
        public static string Text49;
        public static string Text50;
        public static string Text51;
        public static string Text52;
        public static string Text53;
        public static string Text54;
        public static string Text55;
        public static string Text56;
        public static string Text57;
        public static string Text58;
        public static string Text59;
        public static string Text60;
        private static string namespaceUri;

        /// <summary>
        /// Runs once, before the class is first used. The preserved-name list holds the same two
        /// message keys that TransformXml uses for its device and non-device root names, plus two
        /// others, so either root name is always among the preserved names.
        /// </summary>
        static HtmlToXamlConverter() {
            List<string> names = new List<string>();
            names.Add(Messages.Get(5897));
            names.Add(Messages.Get(7327));
            names.Add(Messages.Get(7355));
            names.Add(Messages.Get(7234));
            preservedNames = names;
            namespaceUri = Messages.Get(14057);
        }

        public static string TransformXml(string xml, bool isDevice) {
            XmlElement source = XmlLoader.Load(xml);
            string rootName = isDevice ? Messages.Get(5897) : Messages.Get(7234);
            // The root is created unparented in its own new XmlDocument, so each call's output has
            // a separate owner document.
            XmlElement result = (new XmlDocument()).CreateElement(null, rootName, namespaceUri);
            StyleSheet styleSheet = new StyleSheet(source);
            List<XmlElement> collected = new List<XmlElement>(KeyFactory.Get(4084));
            // fragmentElement is static and shared by every call. It is cleared here, before
            // TransformNode runs, so no element left from an earlier call is seen.
            fragmentElement = null;
            TransformNode(result, source, new Hashtable(), styleSheet, collected);
            if (!isDevice) {
                // ResolveTarget may hand back a different element, and result is replaced by it,
                // so non-device output is whatever that call returns.
                result = ResolveTarget(result);
            }
            // The attribute is set after ResolveTarget, so it lands on the element that is
            // actually serialized rather than one that was replaced.
            result.SetAttribute(Messages.Get(12739), Messages.Get(12758));
            return result.OuterXml;
        }

        /// <summary>
        /// Looks up an attribute by local name without regard to case and returns the first match's
        /// value, or null when none matches. A null name throws at ToUpper. Prefixes are not
        /// compared, so attributes that differ only in namespace prefix both match.
        /// </summary>
        public static string FindNodeValue(XmlElement element, string name) {
            // Both this name and each child name below go through ToUpper, so both sides
            // are compared in the same form.
            name = name.ToUpper();
            int index = KeyFactory.Get(4088);
            // The scan starts at one KeyFactory value and steps by another, so which attributes
            // are checked depends on those two values.
            while (index < element.Attributes.Count) {
                if (element.Attributes[index].LocalName.ToUpper() == name) {
                    return element.Attributes[index].Value;
                }
                index += KeyFactory.Get(4092);
            }
            return null;
        }

        /// <summary>
        /// Removes one pair of wrapper markers and trims what remains inside. The same marker must
        /// both open and close the value, and a null value throws at StartsWith.
        /// </summary>
        internal static string StripWrapper(string value) {
            // && binds tighter than ||, so each marker is tested as a start-and-end pair. A value
            // that starts with one marker and ends with the other is left as it is.
            if (value.StartsWith(Messages.Get(1365)) && value.EndsWith(Messages.Get(1365)) || value.StartsWith(Messages.Get(12775)) && value.EndsWith(Messages.Get(12775))) {
                value = value.Substring(KeyFactory.Get(4096), value.Length - KeyFactory.Get(4100)).Trim();
            }
            // Values without a wrapper come back untouched, including any surrounding whitespace.
            return value;
        }
    }
}

/*
 * Converts a parsed HTML subtree into XAML-namespace elements appended under a target parent.
 * MergeSection looks for a child element that ReservedNameChecks.IsBlock accepts: without one it
 * hands the source to MergeParagraph, with one it hands each child to TransformNode.
 * MergeParagraph, AppendMergedElement and MergeDelimitedElement follow one pattern:
 * MergeSectionSettings splits settings into the element's own and its children's, ApplySettings
 * writes the element's, and every child goes through MergeInline. MergeInline dispatches on the
 * upper-cased local name and keeps elementStack balanced around nested calls, while comments
 * update the shared static fragmentElement through TrackFragmentMarker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Holders
{
   public static partial class HtmlToXamlConverter
   {
      private static void MergeSection(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         bool hasElement = KeyFactory.GetInt(4328) != 0;
         XmlNode currentChild;
         for (currentChild = source.FirstChild; currentChild != null; currentChild = currentChild.NextSibling)
         {
            if (currentChild is XmlElement)
            {
               // The scan stops at the first child element whose name IsBlock accepts.
               if (ReservedNameChecks.IsBlock(((XmlElement)currentChild).LocalName.ToUpper()))
               {
                  hasElement = KeyFactory.GetInt(4332) != 0;
                  break;
               }
            }
         }

         if (!hasElement)
         {
            MergeParagraph(parent, source, settings, styleSheet, elementStack);
            return;
         }

         Hashtable elementSettings;
         Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
         XmlElement target = parent.OwnerDocument.CreateElement(null, Messages.Get(7234), HtmlToXamlConverter.namespaceUri);
         // When ApplySettings writes no attribute, the wrapper is dropped and children land
         // directly in parent. The check after the loop then keeps the unused wrapper out of the
         // tree.
         ApplySettings(target, elementSettings, KeyFactory.GetInt(4336) != 0);
         if (!target.HasAttributes)
         {
            target = parent;
         }

         XmlNode currentChild2;
         // TransformNode returns the node it finished on, and the loop resumes at that node's next
         // sibling, so one call can consume several siblings. A null return ends the loop instead
         // of throwing on NextSibling.
         for (currentChild2 = source.FirstChild; currentChild2 != null; currentChild2 = currentChild2 != null ? currentChild2.NextSibling : null)
         {
            currentChild2 = TransformNode(target, currentChild2, childSettings, styleSheet, elementStack);
         }

         if (target != parent)
         {
            parent.AppendChild(target);
         }

      }
      private static void MergeParagraph(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         Hashtable elementSettings;
         // The child settings, not the incoming ones, are passed on to every child, so values
         // applied here reach nested inline content.
         Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
         XmlElement xmlElement = parent.OwnerDocument.CreateElement(null, Messages.Get(7182), HtmlToXamlConverter.namespaceUri);
         ApplySettings(xmlElement, elementSettings, KeyFactory.GetInt(4340) != 0);
         XmlNode currentChild;
         for (currentChild = source.FirstChild; currentChild != null; currentChild = currentChild.NextSibling)
         {
            MergeInline(xmlElement, currentChild, childSettings, styleSheet, elementStack);
         }

         parent.AppendChild(xmlElement);
      }
      /// <summary>
      /// Returns the last sibling it consumed, or null when node is null or is itself an element
      /// that IsBlock accepts. The block element that stops the walk is never assigned to the
      /// return value.
      /// </summary>
      private static XmlNode MergeImplicitParagraph(XmlElement parent, XmlNode node, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         XmlElement xmlElement = parent.OwnerDocument.CreateElement(null, Messages.Get(7182), HtmlToXamlConverter.namespaceUri);
         XmlNode xmlNode = null;
         XmlNode nextSibling;
         // Walks siblings from node until an element that IsBlock accepts, which is left for
         // the caller.
         for (; node != null; node = nextSibling)
         {
            if (node is XmlComment)
            {
               // Comments here are tracked with a null parent, so they can clear the fragment
               // element but never set it.
               TrackFragmentMarker((XmlComment)node, null);
            }
            else if (node is XmlText)
            {
               // Text whose trimmed length does not exceed the KeyFactory threshold is skipped,
               // but it still counts as consumed in the returned node.
               if (node.Value.Trim().Length > KeyFactory.GetInt(4344))
               {
                  AppendTrimmedText(xmlElement, node.Value);
               }
            }
            else if (node is XmlElement)
            {
               if (ReservedNameChecks.IsBlock(((XmlElement)node).LocalName.ToUpper()))
               {
                  break;
               }

               MergeInline(xmlElement, (XmlElement)node, settings, styleSheet, elementStack);
            }

            xmlNode = node;
            // The next sibling is read after processing. MergeInline only builds new nodes under
            // xmlElement and leaves node where it is, so the walk is not disturbed.
            nextSibling = node.NextSibling;
         }

         // The new element is attached only if something was appended to it. A run made only of
         // comments and skipped text therefore leaves parent unchanged but still advances the
         // returned node.
         if (xmlElement.FirstChild != null)
         {
            parent.AppendChild(xmlElement);
         }

         return xmlNode;
      }
      private static void MergeInline(XmlElement parent, XmlNode node, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         if (node is XmlComment)
         {
            TrackFragmentMarker((XmlComment)node, parent);
            return;
         }

         if (node is XmlText)
         {
            AppendTrimmedText(parent, node.Value);
            return;
         }

         if (node is XmlElement)
         {
            XmlElement xmlElement = (XmlElement)node;
            // Elements outside the namespace returned by Messages.Get are dropped together with
            // their whole subtree, and they are never pushed onto elementStack.
            if (xmlElement.NamespaceURI != Messages.Get(8182))
            {
               return;
            }

            string elementName = xmlElement.LocalName.ToUpper();
            // The element is pushed before dispatch, so nested MergeSectionSettings calls can see
            // it on elementStack. An element that matches no branch is pushed and removed again
            // but produces no output, and its children are lost.
            elementStack.Add(xmlElement);
            if (elementName == Messages.Get(9542))
            {
               AppendMergedElement(parent, xmlElement, settings, styleSheet, elementStack);
            }
            else if (elementName == Messages.Get(9970))
            {
               MergeImage(parent, xmlElement, settings, styleSheet, elementStack);
            }
            else if (elementName == Messages.Get(9942) || elementName == Messages.Get(9965))
            {
               AppendOptionalTextChild(parent, elementName);
            }
            else if (ReservedNameChecks.IsInline(elementName) || ReservedNameChecks.IsBlock(elementName))
            {
               AppendMergedElement(parent, xmlElement, settings, styleSheet, elementStack);
            }

            // The removal index is counted back from Count by a KeyFactory value and runs after
            // every branch, undoing the Add above.
            elementStack.RemoveAt(elementStack.Count - KeyFactory.GetInt(4348));
         }
      }
      private static void AppendMergedElement(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         // The first scan only picks the wrapper name. The second loop sends every child, block
         // elements included, through MergeInline, so block content ends up nested inside an
         // inline wrapper.
         bool hasStructuralChild = KeyFactory.GetInt(4352) != 0;
         for (XmlNode xmlNode = source.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
         {
            if (xmlNode is XmlElement)
            {
               string xmlNodeElementName = ((XmlElement)xmlNode).LocalName.ToUpper();
               // Any structural child (inline, block or one of the three named elements)
               // selects the other wrapper name.
               if (!ReservedNameChecks.IsInline(xmlNodeElementName) && !ReservedNameChecks.IsBlock(xmlNodeElementName) && xmlNodeElementName != Messages.Get(9970) && xmlNodeElementName != Messages.Get(9942) && xmlNodeElementName != Messages.Get(9965))
               {
                  continue;
               }

               hasStructuralChild = KeyFactory.GetInt(4356) != 0;
               break;
            }
         }

         string wrapperName = hasStructuralChild ? Messages.Get(7116) : Messages.Get(7109);
         Hashtable elementSettings;
         Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
         XmlElement xmlElement = parent.OwnerDocument.CreateElement(null, wrapperName, HtmlToXamlConverter.namespaceUri);
         ApplySettings(xmlElement, elementSettings, KeyFactory.GetInt(4360) != 0);
         for (XmlNode xmlNode2 = source.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
         {
            MergeInline(xmlElement, xmlNode2, childSettings, styleSheet, elementStack);
         }

         parent.AppendChild(xmlElement);
      }
      private static void AppendTrimmedText(XmlElement target, string text)
      {
         // Control characters are removed in place. After each removal, i is moved back by a
         // KeyFactory amount before the loop's own step, so the scan continues against the
         // shortened string. Because char.IsControl accepts tabs and line breaks, those are
         // removed too rather than turned into spaces.
         for (int i = KeyFactory.GetInt(4364); i < text.Length; i += KeyFactory.GetInt(4376))
         {
            if (char.IsControl(text[i]))
            {
               string originalText = text;
               int index = i;
               i = index - KeyFactory.GetInt(4368);
               text = originalText.Remove(index, KeyFactory.GetInt(4372));
            }
         }

         // The character replacement runs after control characters are removed, so it cannot bring
         // one back. Only a result longer than the KeyFactory threshold becomes a text node.
         text = text.Replace((char)KeyFactory.GetInt(4380), (char)KeyFactory.GetInt(4384));
         if (text.Length > KeyFactory.GetInt(4388))
         {
            target.AppendChild(target.OwnerDocument.CreateTextNode(text));
         }

      }
      private static void MergeDelimitedElement(XmlElement parent, XmlElement source, Hashtable settings, StyleSheet styleSheet, List<XmlElement> elementStack)
      {
         // If FindNodeValue finds no value, the element is merged like any other inline element.
         string text = FindNodeValue(source, Messages.Get(12859));
         if (text == null)
         {
            AppendMergedElement(parent, source, settings, styleSheet, elementStack);
            return;
         }

         Hashtable elementSettings;
         Hashtable childSettings = MergeSectionSettings(source, settings, out elementSettings, styleSheet, elementStack);
         XmlElement xmlElement = parent.OwnerDocument.CreateElement(null, Messages.Get(12868), HtmlToXamlConverter.namespaceUri);
         ApplySettings(xmlElement, elementSettings, KeyFactory.GetInt(4392) != 0);
         char[] separators = new char[KeyFactory.GetInt(4396)];
         separators[KeyFactory.GetInt(4400)] = (char)KeyFactory.GetInt(4404);
         // The first trimmed part becomes one attribute. The second attribute is set only when the
         // split yields exactly the part count given by KeyFactory, so extra separators leave it
         // unset.
         string[] parts = text.Split(separators);
         if (parts.Length != 0 && parts[KeyFactory.GetInt(4408)].Trim().Length > KeyFactory.GetInt(4412))
         {
            xmlElement.SetAttribute(Messages.Get(12887), parts[KeyFactory.GetInt(4416)].Trim());
         }

         if (parts.Length == KeyFactory.GetInt(4420) && parts[KeyFactory.GetInt(4424)].Trim().Length > KeyFactory.GetInt(4428))
         {
            xmlElement.SetAttribute(Messages.Get(12910), parts[KeyFactory.GetInt(4432)].Trim());
         }

         for (XmlNode xmlNode = source.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
         {
            MergeInline(xmlElement, xmlNode, childSettings, styleSheet, elementStack);
         }

         parent.AppendChild(xmlElement);
      }
      private static void TrackFragmentMarker(XmlComment comment, XmlElement parent)
      {
         // This marker always replaces the fragment element, even with null.
         if (comment.Value == Messages.Get(12931))
         {
            // Passing null here clears any element recorded earlier. MergeImplicitParagraph relies
            // on this, because it calls with a null parent.
            fragmentElement = parent;
            return;
         }

         // The second marker only fills an empty slot, so once an element is recorded it keeps it.
         // A null parent can never set it.
         if (comment.Value == Messages.Get(12958) && fragmentElement == null && parent != null)
         {
            fragmentElement = parent;
         }

      }
   }
}

/*
 * Routes each node of a parsed HTML tree to a merge routine chosen by node kind and element name,
 * comparing the uppercased local name against strings from Messages. Comments go to
 * TrackFragmentMarker, text goes to MergeImplicitParagraph, and elements are matched in order
 * against groups of names. Each element that passes the namespace check is added to the shared
 * element stack before its merge call and trimmed from it afterwards, so merge routines can see
 * the current ancestry.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;

namespace Holders
{
	public static partial class HtmlToXamlConverter
	{
		/// <summary>
		/// Routes one node by kind. The result replaces the node only for text and for keys that go
		/// through MergeTable or MergeImplicitParagraph. Other nodes come back as given.
		/// </summary>
		private static XmlNode TransformNode(XmlElement _parent, XmlNode _node, Hashtable _settings, StyleSheet _style_sheet, List<XmlElement> _element_stack)
		{
			if (_node is XmlComment)
			{
				TrackFragmentMarker((XmlComment)_node, null);
			}
			else
			{
				if (_node is XmlText)
				{
					_node = MergeImplicitParagraph(_parent, _node, _settings, _style_sheet, _element_stack);
				}
				else
				{
					if (_node is XmlElement)
					{
						XmlElement _element = (XmlElement)_node;
						string _key = _element.LocalName;
						// Elements outside this namespace return here, before the stack push, so
						// there is no matching removal to make.
						if (_element.NamespaceURI != Messages.Get(8182))
						{
							return _element;
						}
						_element_stack.Add(_element);
						// KeyMatchesAny uses exact string equality, so the key is uppercased
						// before any comparison.
						_key = _key.ToUpper();
						if (KeyMatchesAny(_key, 8173, 9766, 9806, 9818, 9862, 9745, 9775, 5573, 9790))
						{
							MergeSection(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						else if (KeyMatchesAny(_key, 9491, 9827, 9832, 9837, 9842, 9847, 9852, 12778, 9880, 9476, 9813, 9481, 9897))
						{
							MergeParagraph(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						else if (KeyMatchesAny(_key, 9857, 9902, 9799, 4597))
						{
							MergeList(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						else if (KeyMatchesAny(_key, 9486))
						{
							_node = MergeTable(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						else if (KeyMatchesAny(_key, 9970))
						{
							MergeImage(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						else if (!KeyMatchesAny(_key, 9869, 16, 10003, 10070, 10202, 10176))
						{
							_node = MergeImplicitParagraph(_parent, _element, _settings, _style_sheet, _element_stack);
						}
						// Runs after every branch, including the no-op one, keeping pushes and
						// removals paired.
						_element_stack.RemoveAt(_element_stack.Count - KeyFactory.Get(4324));
					}
				}
			}
			return _node;
		}
		/// <summary>
		/// Returns true at the first equal string; an empty id list gives false.
		/// </summary>
		private static bool KeyMatchesAny(string _key, params int[] _message_ids)
		{
			foreach (int _message_id in _message_ids)
			{
				if (_key == Messages.Get(_message_id))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Always appends one element; a matching _name adds a text node and a second element,
		/// leaving three children.
		/// </summary>
		private static void AppendOptionalTextChild(XmlElement _parent, string _name)
		{
			XmlElement _element = _parent.OwnerDocument.CreateElement(null, Messages.Get(12795), namespaceUri);
			_parent.AppendChild(_element);
			if (_name == Messages.Get(9965))
			{
				XmlText _text = _parent.OwnerDocument.CreateTextNode(Messages.Get(12814));
				_parent.AppendChild(_text);
				_element = _parent.OwnerDocument.CreateElement(null, Messages.Get(12795), namespaceUri);
				_parent.AppendChild(_element);
			}
		}
	}
}

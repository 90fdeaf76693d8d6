using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace Holders {

	/// <summary>
	/// The style rules read from the document's style elements.
	/// </summary>
	internal class StyleSheet {

		// Helper class.
		private class StyleRule {
			public string Key;			  // From.
			public string Value;			  // To, if any.
			public StyleRule(string from, string to) {
				Key  = from;
				Value = to;
			}
		}

		private List<StyleRule> rules = null;

		public StyleSheet(XmlElement element) {
			if (element != null) {
				LoadElement(element);
			}
		}

		public void LoadElement(XmlElement element) {
			// Elements matching the first name are ignored whole; those matching the second are parsed
			// as rule text, and others are walked.
			if (element.LocalName.ToUpper() != Messages.cf05c16bbbb368e3bf42decd475542c05(5859)) {
				if (element.LocalName.ToUpper() != Messages.cf05c16bbbb368e3bf42decd475542c05(16)) {
					// Children are loaded in document order, so rules further down add later
					// rules and win in FindMatchingValue.
					for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling) {
						if (child is XmlElement) {
							LoadElement((XmlElement)child);
						}
					}
				} else {
					var text = new StringBuilder();
					for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling) {
						// Rules may sit in comments as well as text; these are joined into one
						// buffer before parsing.
						if (child is XmlText || child is XmlComment) {
							text.Append(CleanText(child.Value));
						}
					}

					// Later rules will apply later.
					int pos = KeyFactory.c035b4ff836bed9af58c1348e95092974(1712);
					while (pos < text.Length) {
						int start = pos;
						// Scan to the separator. On the marker character, skip to its closing
						// character and restart the From text after it.
						while (pos < text.Length && text[pos] != KeyFactory.c035b4ff836bed9af58c1348e95092974(1736)) {
							if (text[pos] == KeyFactory.c035b4ff836bed9af58c1348e95092974(1716)) {
								for (; pos < text.Length && text[pos] != KeyFactory.c035b4ff836bed9af58c1348e95092974(1724); pos += KeyFactory.c035b4ff836bed9af58c1348e95092974(1720)) ;
								start = pos + KeyFactory.c035b4ff836bed9af58c1348e95092974(1728);
							}
							pos += KeyFactory.c035b4ff836bed9af58c1348e95092974(1732);
						}
						// Trailing text with no separator adds no entry.
						if (pos < text.Length) {
							int separator = pos;
							// The To text runs up to the terminator or the end of the buffer.
							while (pos < text.Length && text[pos] != KeyFactory.c035b4ff836bed9af58c1348e95092974(1744)) {
								pos += KeyFactory.c035b4ff836bed9af58c1348e95092974(1740);
							}

							// Only pairs whose span passes this length check become rules.
							if (pos - separator > KeyFactory.c035b4ff836bed9af58c1348e95092974(1748)) {
								// Got a From, To pair.
								AddRules(text.ToString(start, separator - start), text.ToString(separator + KeyFactory.c035b4ff836bed9af58c1348e95092974(1752), pos - separator - KeyFactory.c035b4ff836bed9af58c1348e95092974(1756)));
							}

							// Step past the terminator only when one was found, so pos never
							// passes text.Length by more than one step.
							if (pos < text.Length) {
								pos += KeyFactory.c035b4ff836bed9af58c1348e95092974(1760);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursive. Text from the opening marker through its closing marker is dropped and the
		/// joining string put in its place. An opening marker with no close truncates the value
		/// there.
		/// </summary>
		private string CleanText(string value) {
			int start = value.IndexOf(Messages.cf05c16bbbb368e3bf42decd475542c05(5868));
			if (start < KeyFactory.c035b4ff836bed9af58c1348e95092974(1764)) {
				return value;
			}
			int end = value.IndexOf(Messages.cf05c16bbbb368e3bf42decd475542c05(5873), start + KeyFactory.c035b4ff836bed9af58c1348e95092974(1768));
			if (end < KeyFactory.c035b4ff836bed9af58c1348e95092974(1772)) {
				return value.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1776), start);
			}
			return string.Concat(value.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1780), start), Messages.cf05c16bbbb368e3bf42decd475542c05(5878),
				CleanText(value.Substring(end + KeyFactory.c035b4ff836bed9af58c1348e95092974(1784))));
		}

		/// <summary>
		/// Pairs with an empty From or To after cleanup add nothing. rules stays null until the
		/// first accepted pair.
		/// </summary>
		public void AddRules(string from, string to) {
			from = from.Trim().ToUpper();
			to = to.Trim().ToUpper();
			if (from.Length == 0 || to.Length == 0) {
				return;
			}
			if (rules == null) {
				rules = new List<StyleRule>();
			}

			// Add the rule(s).
			char[] separators = new char[KeyFactory.c035b4ff836bed9af58c1348e95092974(1788)];
			separators[KeyFactory.c035b4ff836bed9af58c1348e95092974(1792)] = (char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1796);
			// Each non-empty part of From becomes its own entry sharing the same To, in order.
			// Duplicates are kept, and the newest is found first.
			string[] parts = from.Split(separators);
			for (int i = KeyFactory.c035b4ff836bed9af58c1348e95092974(1800); i < parts.Length; i += KeyFactory.c035b4ff836bed9af58c1348e95092974(1808)) {
				string part = parts[i].Trim();
				if (part.Length > KeyFactory.c035b4ff836bed9af58c1348e95092974(1804)) {
					rules.Add(new StyleRule(part, to));
				}
			}
		}

		/// <summary>
		/// Returns the To value of the newest entry whose From matches the last of the given elements,
		/// or null if none matches.
		/// </summary>
		public string FindMatchingValue(string key, List<XmlElement> elements) {
			// With no rules loaded, every lookup returns null.
			if (rules != null) {
				// Reverse order; newest rules override.
				for (int i = rules.Count - KeyFactory.c035b4ff836bed9af58c1348e95092974(1812); i >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1840); i -= KeyFactory.c035b4ff836bed9af58c1348e95092974(1836)) {
					char[] separators = new char[KeyFactory.c035b4ff836bed9af58c1348e95092974(1816)];
					separators[KeyFactory.c035b4ff836bed9af58c1348e95092974(1820)] = (char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1824);
					// Only the last segment of the stored Key is tested.
					string[] parts = rules[i].Key.Split(separators);
					int last = parts.Length - KeyFactory.c035b4ff836bed9af58c1348e95092974(1828);
					string part = parts[last].Trim();
					// The element is picked by counting back from the end of elements, so the list
					// must be long enough or the indexer throws.
					if (Matches(part, elements[elements.Count - KeyFactory.c035b4ff836bed9af58c1348e95092974(1832)])) {
						return rules[i].Value;
					}
				}
			}
			return null;
		}

		// Returns true if the entry with the given value for From
		// matches the given element.
		private bool Matches(string from, XmlElement element) {
			if (from.Length == 0) {
				return KeyFactory.c035b4ff836bed9af58c1348e95092974(1844) != 0;
			}

			// The first marker takes precedence. When both appear, the second is not looked for in
			// its own right.
			int firstMarker = from.IndexOf((char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1848));
			int secondMarker = from.IndexOf((char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1852));
			string firstMarkerPart = null;
			string secondMarkerPart = null;
			string namePart = null;
			if (firstMarker >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1856)) {
				if (firstMarker > KeyFactory.c035b4ff836bed9af58c1348e95092974(1860)) {
					namePart = from.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1864), firstMarker);
				}
				firstMarkerPart = from.Substring(firstMarker + KeyFactory.c035b4ff836bed9af58c1348e95092974(1868));
			} else if (secondMarker >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1872)) {
				if (secondMarker > KeyFactory.c035b4ff836bed9af58c1348e95092974(1876)) {
					namePart = from.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1880), secondMarker);
				}
				secondMarkerPart = from.Substring(secondMarker + KeyFactory.c035b4ff836bed9af58c1348e95092974(1884));
			} else {
				namePart = from;
			}

			// Each part that is present is tested in turn, and the first that differs returns at once.
			if (namePart != null) {
				if (namePart != element.LocalName) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1888) != 0;
				}
			}

			if (secondMarkerPart != null) {
				if (HtmlToXamlConverter.FindNodeValue(element, Messages.cf05c16bbbb368e3bf42decd475542c05(5881)) != secondMarkerPart) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1892) != 0;
				}
			}

			if (firstMarkerPart != null) {
				if (HtmlToXamlConverter.FindNodeValue(element, Messages.cf05c16bbbb368e3bf42decd475542c05(5886)) != firstMarkerPart) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1896) != 0;
				}
			}

			return KeyFactory.c035b4ff836bed9af58c1348e95092974(1900) != 0;
		}

	}
}

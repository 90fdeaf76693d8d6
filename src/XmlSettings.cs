using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace Holders {

	/// <summary>
	/// Shared state and logic for a Find&Replace.
	/// </summary>
	internal class XmlSettings {

		// Helper class.
		private class ConfigEntry {
			public string Key;			  // From.
			public string Value;			  // To, if any.
			public ConfigEntry(string from, string to) {
				Key  = from;
				Value = to;
			}
		}

		private List<ConfigEntry> entries = null;

		public XmlSettings(XmlElement element) {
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
					// entries and win in FindMatchingValue.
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

					// Later entries will apply later.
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

							// Only pairs whose span passes this length check become entries.
							if (pos - separator > KeyFactory.c035b4ff836bed9af58c1348e95092974(1748)) {
								// Got a From, To pair.
								AddEntries(text.ToString(start, separator - start), text.ToString(separator + KeyFactory.c035b4ff836bed9af58c1348e95092974(1752), pos - separator - KeyFactory.c035b4ff836bed9af58c1348e95092974(1756)));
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
			int e = value.IndexOf(Messages.cf05c16bbbb368e3bf42decd475542c05(5868));
			if (e < KeyFactory.c035b4ff836bed9af58c1348e95092974(1764)) {
				return value;
			}
			int am = value.IndexOf(Messages.cf05c16bbbb368e3bf42decd475542c05(5873), e + KeyFactory.c035b4ff836bed9af58c1348e95092974(1768));
			if (am < KeyFactory.c035b4ff836bed9af58c1348e95092974(1772)) {
				return value.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1776), e);
			}
			return string.Concat(value.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1780), e), Messages.cf05c16bbbb368e3bf42decd475542c05(5878),
				CleanText(value.Substring(am + KeyFactory.c035b4ff836bed9af58c1348e95092974(1784))));
		}

		/// <summary>
		/// Pairs with an empty From or To after cleanup add nothing. Entries stay null until the
		/// first accepted pair.
		/// </summary>
		public void AddEntries(string from, string to) {
			from = from.Trim().ToUpper();
			to = to.Trim().ToUpper();
			if (from.Length == 0 || to.Length == 0) {
				return;
			}
			if (entries == null) {
				entries = new List<ConfigEntry>();
			}

			// Add the entry(s).
			string source = from;
			char[] separators = new char[KeyFactory.c035b4ff836bed9af58c1348e95092974(1788)];
			separators[KeyFactory.c035b4ff836bed9af58c1348e95092974(1792)] = (char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1796);
			// Each non-empty part of From becomes its own entry sharing the same To, in order.
			// Duplicates are kept, and the newest is found first.
			string[] parts = source.Split(separators);
			for (int i = KeyFactory.c035b4ff836bed9af58c1348e95092974(1800); i < parts.Length; i += KeyFactory.c035b4ff836bed9af58c1348e95092974(1808)) {
				string part = parts[i].Trim();
				if (part.Length > KeyFactory.c035b4ff836bed9af58c1348e95092974(1804)) {
					entries.Add(new ConfigEntry(part, to));
				}
			}
		}

		/// <summary>
		/// Returns the To value of the newest entry whose From matches the last of the given elements,
		/// or null if none matches.
		/// </summary>
		public string FindMatchingValue(string key, List<XmlElement> elements) {
			// With no entries loaded, every lookup returns null.
			if (entries != null) {
				// Reverse order; newest entries override.
				for (int e = entries.Count - KeyFactory.c035b4ff836bed9af58c1348e95092974(1812); e >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1840); e -= KeyFactory.c035b4ff836bed9af58c1348e95092974(1836)) {
					char[] separators = new char[KeyFactory.c035b4ff836bed9af58c1348e95092974(1816)];
					separators[KeyFactory.c035b4ff836bed9af58c1348e95092974(1820)] = (char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1824);
					// Only the last segment of the stored Key is tested.
					string[] parts = entries[e].Key.Split(separators);
					int last = parts.Length - KeyFactory.c035b4ff836bed9af58c1348e95092974(1828);
					string part = parts[last].Trim();
					// The element is picked by counting back from the end of elements, so the list
					// must be long enough or the indexer throws.
					if (Matches(part, elements[elements.Count - KeyFactory.c035b4ff836bed9af58c1348e95092974(1832)])) {
						return entries[e].Value;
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
			int e = from.IndexOf((char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1848));
			int am = from.IndexOf((char)KeyFactory.c035b4ff836bed9af58c1348e95092974(1852));
			string an = null;
			string ao = null;
			string ap = null;
			if (e >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1856)) {
				if (e > KeyFactory.c035b4ff836bed9af58c1348e95092974(1860)) {
					ap = from.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1864), e);
				}
				an = from.Substring(e + KeyFactory.c035b4ff836bed9af58c1348e95092974(1868));
			} else if (am >= KeyFactory.c035b4ff836bed9af58c1348e95092974(1872)) {
				if (am > KeyFactory.c035b4ff836bed9af58c1348e95092974(1876)) {
					ap = from.Substring(KeyFactory.c035b4ff836bed9af58c1348e95092974(1880), am);
				}
				ao = from.Substring(am + KeyFactory.c035b4ff836bed9af58c1348e95092974(1884));
			} else {
				ap = from;
			}

			// Each part that is present is tested in turn, and the first that differs returns at once.
			if (ap != null) {
				if (ap != element.LocalName) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1888) != 0;
				}
			}

			if (ao != null) {
				if (HtmlToXamlConverter.FindNodeValue(element, Messages.cf05c16bbbb368e3bf42decd475542c05(5881)) != ao) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1892) != 0;
				}
			}

			if (an != null) {
				if (HtmlToXamlConverter.FindNodeValue(element, Messages.cf05c16bbbb368e3bf42decd475542c05(5886)) != an) {
					return KeyFactory.c035b4ff836bed9af58c1348e95092974(1896) != 0;
				}
			}

			return KeyFactory.c035b4ff836bed9af58c1348e95092974(1900) != 0;
		}

	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using calriRa.Core;

namespace calriRa.Helpers
{
    /// <summary>
    /// Static helpers for reading and writing culture-suffixed attributes (name_culture), merging
    /// menu XML and building XPath literals.
    /// </summary>
    public static class XmlHelpers
    {

        /// <summary>
        /// Produces an XPath literal equal to the value if possible; if not, produces
        /// an XPath expression that will match the value.
        /// 
        /// Note that this function will produce very long XPath expressions if a value
        /// contains a long run of double quotes.
        /// </summary>
        /// <param name="value">The value to match.</param>
        /// <returns>If the value contains only single or double quotes, an XPath
        /// literal equal to the value.  If it contains both, an XPath expression,
        /// using concat(), that evaluates to the value.</returns>
        public static string XPathLiteral(string value)
        {
            // if the value contains only single or double quotes, construct
            // an XPath literal
            if (!value.Contains("\""))
            {
                // Only reached when the value has no double quote, so wrapping it in double quotes
                // is a valid XPath literal even if it contains single quotes.
                return "\"" + value + "\"";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            // if the value contains both single and double quotes, construct an
            // expression that concatenates all non-double-quote substrings with
            // the quotes, e.g.:
            //
            //     concat("foo", '"', "bar")
            StringBuilder sb = new StringBuilder();
            sb.Append("concat(");
            // Splitting on the double quote leaves empty pieces where quotes are adjacent or at
            // either end; those pieces are skipped, and each split point emits a quoted '"' item.
            // Example: a"b'c gives concat("a", '"', "b'c").
            string[] arrSubStrings = value.Split('\"');
            for (int i = 0; i < arrSubStrings.Length; i++)
            {
                // needComma is true after the first piece, or once a piece has been written, so
                // the '"' item is never preceded by a stray leading comma.
                bool needComma = (i > 0);
                if (arrSubStrings[i] != "")
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append("\"");
                    sb.Append(arrSubStrings[i]);
                    sb.Append("\"");
                    needComma = true;
                }
                if (i < arrSubStrings.Length - 1)
                {
                    if (needComma)
                    {
                        sb.Append(", ");
                    }
                    sb.Append("'\"'");
                }

            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Try to get an attribute from the referred XmlElement and all it's parents recursive
        /// </summary>
        /// <param name="xElement">The element to query</param>
        /// <param name="name">The name of the attribute to retrieve</param>
        /// <returns>The attribute or an empty string if it was not found</returns>
        public static string GetAttributeRecursive(XmlElement xElement, string name)
        {
            var attribute = xElement.GetAttribute(name);
            // Whitespace-only values count as missing, so the search continues to the parent; the
            // walk stops at the document node because that is not an XmlElement.
            if (!string.IsNullOrWhiteSpace(attribute)) return attribute;
            var parent = xElement.ParentNode as XmlElement;
            if (parent != null) return GetAttributeRecursive(parent, name);
            return "";
        }

        /// <summary>
        /// Gets an attribute of the culture. If the culture does not exist it will try to use
        /// the two letter iso account. If both do not exist it will try to use an unnamed attribute.
        /// If there is none it will try to get the first attribute it can find that consists of
        /// the name and a single suffix. If there is none it will return an empty string.
        /// </summary>
        /// <param name="xElement">The element to examine</param>
        /// <param name="name">The name of the attribute without suffix e.g.: "vrx_text"</param>
        /// <param name="culture">The culture of the attribute</param>
        /// <returns>The value of the attribute or an empty string if it doesn't exist</returns>
        public static string GetAttributeInCulture(XmlElement xElement, string name, CultureInfo culture)
        {
            // A null culture prefers the bare name; otherwise the order is full culture name (e.g.
            // vrx_text_de-DE), then two-letter language (vrx_text_de), then the bare name, then
            // any single-suffix variant.
            if (culture == null && xElement.HasAttribute(name)) return xElement.GetAttribute(name);
            if (culture != null && xElement.HasAttribute(name + "_" + culture.Name)) return xElement.GetAttribute(name + "_" + culture.Name);
            if (culture != null && xElement.HasAttribute(name + "_" + culture.TwoLetterISOLanguageName))
                return xElement.GetAttribute(name + "_" + culture.TwoLetterISOLanguageName);
            if (xElement.HasAttribute(name)) return xElement.GetAttribute(name);
            foreach(XmlAttribute xAttribute in xElement.Attributes)
            {
                string xAtr = xAttribute.Name;
                if (xAtr.StartsWith(name + "_", StringComparison.Ordinal))
                {
                    // Only names with exactly one suffix after the base name qualify, so
                    // "vrx_text_de" does for "vrx_text" but "vrx_text_de_x" does not.
                    string[] parts = xAtr.Substring(name.Length).Split('_');
                    if (parts.Length == 2)
                    {
                        return xAttribute.Value;
                    }
                        
                }
                   
            }
                
            return "";
        }

        public static void RenameAttribute(XmlElement xElement, string oldName, string newName)
        {
            if (!xElement.HasAttribute(oldName)) return;
            var attribute = xElement.Attributes[oldName];
            var newAttribute = xElement.OwnerDocument.CreateAttribute(newName);
            newAttribute.Value = attribute.Value;
            // Inserting the copy right after the old attribute before removing it keeps the
            // attribute's position in the element's attribute order.
            xElement.Attributes.InsertAfter(newAttribute, attribute);
            xElement.RemoveAttributeNode(attribute);
        }

        /// <summary>
        /// Returns the attribute in the current UI culture
        /// </summary>
        /// <param name="xElement">The element to examine</param>
        /// <param name="name">The name of the attribute without suffix e.g.: "vrx_text"</param>
        /// <returns>The value of the attribute or an empty string if it doesn't exist</returns>
        public static string GetAttributeInCurrentCulture(XmlElement xElement, string name)
        {
            return GetAttributeInCulture(xElement, name, UiHelpers.CurrentCulture);
        }

        public static Dictionary<CultureInfo, string> GetAttributeInAllCultures(XmlElement xElement, string name)
        {
            Dictionary<CultureInfo, string> attributes = new Dictionary<CultureInfo, string>();
            foreach (XmlAttribute xAttribute in xElement.Attributes)
            {
                string xAtr = xAttribute.Name;
                // The bare name maps to the invariant culture; the first occurrence wins, and an
                // "_en" attribute also maps there only if the bare one has not been seen first.
                if (xAtr == name && !attributes.ContainsKey(CultureInfo.InvariantCulture))
                {
                    attributes.Add(CultureInfo.InvariantCulture, xAttribute.Value);
                    continue;
                }
                if (xAtr.StartsWith(name + "_", StringComparison.Ordinal))
                {
                    // Split after the base name, which may itself contain '_': "_de" gives "", "de".
                    string[] parts = xAtr.Substring(name.Length).Split('_');
                    if (parts.Length == 2)
                    {
                        try
                        {
                            // Suffixes that are not valid culture names throw and are silently
                            // skipped.
                            var currentCulture = new CultureInfo(parts[1]);
                            if (currentCulture.Name == "en" && !attributes.ContainsKey(CultureInfo.InvariantCulture)) attributes.Add(CultureInfo.InvariantCulture, xAttribute.Value);
                            else if (!attributes.ContainsKey(currentCulture)) attributes.Add(currentCulture, xAttribute.Value);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            return attributes;
        }

        public static void RemoveAttributeInAllCultures(XmlElement xElement, string name)
        {
            // Iterates backwards because removals shrink the attribute collection; going forward
            // would skip the attribute after each removed one.
            for (int i = xElement.Attributes.Count; i > 0; i--)
            {
                var attribute = xElement.Attributes[i - 1];
                string xAtr = attribute.Name;
                if (xAtr == name)
                {
                    xElement.RemoveAttribute(xAtr);
                    continue;
                }
                if (xAtr.StartsWith(name + "_", StringComparison.Ordinal))
                {
                    string[] parts = xAtr.Substring(name.Length).Split('_');
                    if (parts.Length == 2)
                    {
                        try
                        {
                            var currentCulture = new CultureInfo(parts[1]);
                            // Removes every single-suffix attribute whose suffix parses as a
                            // culture; unparsable suffixes are left in place.
                            if (currentCulture != CultureInfo.InvariantCulture) xElement.RemoveAttribute(xAtr);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }

        public static void SetAttributeInCurrentCulture(XmlElement xElement, string name, string value)
        {
            SetAttributeInCulture(xElement, name, value, UiHelpers.CurrentCulture);
        }

        public static void SetAttributeInCulture(XmlElement xElement, string name, string value, CultureInfo culture)
        {
            // English and invariant values are written to the bare name, mirroring
            // GetAttributeInAllCultures, which reads "en" back as invariant.
            if (culture == null || culture == CultureInfo.InvariantCulture || culture.Name == "en") xElement.SetAttribute(name, value);
            else xElement.SetAttribute(name + "_" + culture.Name, value);
        }

        public static void SetAttributeInAllCultures(XmlElement xElement, string name, Dictionary<CultureInfo, string> values)
        {
            foreach (KeyValuePair<CultureInfo, string> keyValuePair in values)
            {
                SetAttributeInCulture(xElement, name, keyValuePair.Value, keyValuePair.Key);
            }
        }

        
        private static void MergeXmlElements(XmlElement xElementDst, XmlElement xElementSrc)
        {
            CombineAttributes(xElementDst, xElementSrc);
            foreach (var xElemSrc in xElementSrc.ChildNodes.OfType<XmlElement>())
            {
                XmlElement xElemDst = null;
                foreach (XmlElement xDst in xElementDst.ChildNodes.OfType<XmlElement>())
                {
                    if (xDst.Name == xElemSrc.Name)
                    {
                        xElemDst = xDst;
                        // When several siblings share the tag name, the first attribute's value is
                        // used to tell them apart; a mismatch continues the search, and if no
                        // sibling matches, the source element is added as a new one.
                        if (xDst.ParentNode.SelectNodes(xDst.Name).Count > 1 && xElemDst.Attributes.Count > 0 && xElemSrc.Attributes.Count > 0)
                        {
                            //Not best way to check if an element is already contained, but it's the easiest way to distuingish them
                            var nameDst = xElemDst.Attributes[0].Value;
                            var nameSrc = xElemSrc.Attributes[0].Value;
                            if (nameDst != nameSrc)
                            {
                                xElemDst = null;
                                continue;
                            }
                        }
                        break;
                    }
                }
                if (xElemDst == null)
                {
                    // Children with no counterpart in the destination are copied in, also from
                    // another document.
                    xElementDst.AppendChild(xElementDst.OwnerDocument.ImportNode(xElemSrc, true));
                    continue;
                }
                // Attributes of the matched child are overwritten by the source, then its children
                // are merged recursively.
                CombineAttributes(xElemDst, xElemSrc);
                MergeXmlElements(xElemDst, xElemSrc);
            }
        }

        /// <summary>
        /// Merges both menus into a new one without affecting the original
        /// </summary>
        /// <param name="xElementDst">The main element</param>
        /// <param name="xElementSrc">The menu to merge in</param>
        /// <returns>A modified clone of xElementDst</returns>
        public static XmlElement MergeXmlElementsCloned(XmlElement xElementDst, XmlElement xElementSrc)
        {
            if (xElementDst == null) return null;
            var resultElement = (XmlElement)xElementDst.Clone();
            if (xElementSrc != null)
            {
                var clonedSrc = (XmlElement)xElementSrc.Clone();
                // Both sides are cloned so neither input tree is modified by the merge.
                MergeXmlElements(resultElement, clonedSrc);
            }
            return resultElement;
        }

        /// <summary>
        /// Combines the attributes of both elements
        /// </summary>
        /// <param name="xElementDst">The first element</param>
        /// <param name="xElementSrc">The second element</param>
        public static void CombineAttributes(XmlElement xElementDst, XmlElement xElementSrc)
        {
            if (xElementSrc == null) return;
            foreach (XmlAttribute xAttribute in xElementSrc.Attributes)
            {
                xElementDst.SetAttribute(xAttribute.Name, xAttribute.Value);
            }
        }

        public static SortedDictionary<int, string> GetIndexedAttributes(XmlElement xMenu, string name)
        {
            SortedDictionary<int, string> attributes = new SortedDictionary<int, string>();
            foreach (XmlAttribute xAttribute in xMenu.Attributes)
            {
                // The name is inserted into the pattern unescaped, so regex metacharacters in it
                // take effect. A duplicate index such as "x01" and "x1" makes Add throw.
                var match = Regex.Match(xAttribute.Name, "^" + name + "(\\d+)$");
                if(match.Success)
                {
                    attributes.Add(int.Parse(match.Groups[1].Value), xAttribute.Value);
                }
            }
            return attributes;
        }

        private static void MergeSpecial(XmlElement xStandard, XmlElement xElementSrc, string element)
        {
            // Every direct child with the given tag name receives all attributes of xElementSrc.
            foreach (XmlElement child in xStandard.ChildNodes.OfType<XmlElement>().Where(child => child.Name == element))
            {
                XmlHelpers.CombineAttributes(child, xElementSrc);
            }
        }

        public static XmlElement MergeSpecialCloned(XmlElement xStandard, XmlElement xElementSrc, string element)
        {
            var cloned = (XmlElement)xStandard.Clone();
            MergeSpecial(cloned, xElementSrc, element);
            return cloned;
        }
    }
}

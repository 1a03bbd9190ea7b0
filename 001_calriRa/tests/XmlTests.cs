/*
 * Tests XmlHelpers and SafeXmlDocument through their results. The tests cover culture-suffixed
 * attribute names, merging of two element trees, XPath string literals, and loading and saving a
 * file below Paths.Customization. Each test builds its input with TestHelpers.Element, so no
 * document is shared between tests. The last test writes real files into the customization folder,
 * which is shared state, and test parallelization is switched off for the assembly.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using calriRa.Core;
using calriRa.Helpers;
using Xunit;

namespace calriRa.Tests
{
    public class XmlTests
    {
        [Fact]
        public void GetAttributeInCulture_FallsBackFromCultureToLanguageToBareNameToAnySuffix()
        {
            var menu = TestHelpers.Element("<menu label_de-AT='Servus' label_de='Hallo' label='Hello' />");
            var onlyFrench = TestHelpers.Element("<menu label_fr='Bonjour' />");

            Assert.Equal("Servus", XmlHelpers.GetAttributeInCulture(menu, "label", new CultureInfo("de-AT")));
            // No label_de-CH attribute exists, so the lookup falls back to the language part: de
            // gives "Hallo".
            Assert.Equal("Hallo", XmlHelpers.GetAttributeInCulture(menu, "label", new CultureInfo("de-CH")));
            // Neither label_fr-FR nor label_fr exists, so the bare label is taken.
            Assert.Equal("Hello", XmlHelpers.GetAttributeInCulture(menu, "label", new CultureInfo("fr-FR")));
            Assert.Equal("Hello", XmlHelpers.GetAttributeInCulture(menu, "label", null));
            // en-US matches no suffix and there is no bare label, so any suffixed form is taken,
            // here label_fr.
            Assert.Equal("Bonjour", XmlHelpers.GetAttributeInCulture(onlyFrench, "label", new CultureInfo("en-US")));
            // A name with no attribute in any form gives an empty string, not null.
            Assert.Equal("", XmlHelpers.GetAttributeInCulture(onlyFrench, "text", null));
        }

        [Fact]
        public void EnglishIsWrittenToTheBareName_AndReadBackAsInvariant()
        {
            var menu = TestHelpers.Element("<menu />");

            // English is written to the bare name, while other cultures keep their full name, as
            // the expected OuterXml shows with label_de-DE.
            XmlHelpers.SetAttributeInCulture(menu, "label", "Hello", new CultureInfo("en"));
            XmlHelpers.SetAttributeInCulture(menu, "label", "Hallo", new CultureInfo("de-DE"));
            var all = XmlHelpers.GetAttributeInAllCultures(TestHelpers.Element("<menu label_en='Hi' label_de='Hallo' label_xx-bad='?' />"), "label");

            Assert.Equal("<menu label=\"Hello\" label_de-DE=\"Hallo\" />", menu.OuterXml);
            // label_en is read back under the invariant culture, the key that English is stored
            // under.
            Assert.Equal("Hi", all[CultureInfo.InvariantCulture]);
            // Looking up with a new CultureInfo works because CultureInfo equality compares
            // culture names, not instances.
            Assert.Equal("Hallo", all[new CultureInfo("de")]);
        }

        [Fact]
        public void CultureAttributes_OfABaseNameWithAnUnderscore_AreReadAndRemoved()
        {
            // The base name itself holds an underscore. vrx_other shares the vrx_ prefix but is no
            // culture form of vrx_text, so it must survive the removal.
            var menu = TestHelpers.Element("<menu vrx_text='Hello' vrx_text_de='Hallo' vrx_text_fr-FR='Bonjour' vrx_other='x' />");

            var all = XmlHelpers.GetAttributeInAllCultures(menu, "vrx_text");
            XmlHelpers.RemoveAttributeInAllCultures(menu, "vrx_text");

            Assert.Equal(new[] { "Hello", "Hallo", "Bonjour" }, new[] { all[CultureInfo.InvariantCulture], all[new CultureInfo("de")], all[new CultureInfo("fr-FR")] });
            Assert.Equal("<menu vrx_other=\"x\" />", menu.OuterXml);
        }

        [Fact]
        public void MergeXmlElementsCloned_MergesSameNamedSiblingsByTheirFirstAttribute()
        {
            var main = TestHelpers.Element("<menu><item id='a' x='1' /><item id='b' x='2' /></menu>");
            // Item b matches by its first attribute, id='b': its x changes to 3 and it gains the
            // sub child. Item c and extra have no match and are appended, and the root's color
            // attribute is added.
            var changes = TestHelpers.Element("<menu color='red'><item id='b' x='3'><sub /></item><item id='c' x='4' /><extra /></menu>");

            var merged = XmlHelpers.MergeXmlElementsCloned(main, changes);

            Assert.Equal("<menu color=\"red\"><item id=\"a\" x=\"1\" /><item id=\"b\" x=\"3\"><sub /></item><item id=\"c\" x=\"4\" /><extra /></menu>", merged.OuterXml);
            // The merge works on clones, so the main element is unchanged.
            Assert.Equal("<menu><item id=\"a\" x=\"1\" /><item id=\"b\" x=\"2\" /></menu>", main.OuterXml);
        }

        [Fact]
        public void XPathLiteral_MatchesValuesWithEitherOrBothQuoteKinds()
        {
            var navigator = new XmlDocument().CreateNavigator();
            // The values cover only single quotes, only double quotes, both kinds, and both kinds
            // with consecutive double quotes.
            foreach (string value in new[] { "it's", "say \"hi\"", "\"it's\"", "a\"b'c\"\"d" })
            {
                // Evaluating the literal inside string() must give back the exact value.
                Assert.Equal(value, navigator.Evaluate("string(" + XmlHelpers.XPathLiteral(value) + ")"));
            }
            // "a\"b'c" is split at the double quote: "a" goes in double quotes, the double quote
            // itself in single quotes, and "b'c" in double quotes, all joined by concat.
            Assert.Equal("concat(\"a\", '\"', \"b'c\")", XmlHelpers.XPathLiteral("a\"b'c"));
        }

        [Fact]
        public void SafeXmlDocument_KnowsItsPathBelowCustomization_SavesThere_AndFetchesNoEntities()
        {
            string folder = Path.Combine(Paths.Customization, "Menus");
            string file = Path.Combine(folder, "menu.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "secret.txt"), "secret");
            // The DTD declares an external entity that points to secret.txt beside the menu file.
            // The assertion below checks that its text never reaches the document.
            File.WriteAllText(file, "<!DOCTYPE menu [<!ENTITY e SYSTEM 'secret.txt'>]><menu>&e;</menu>");

            var document = new SafeXmlDocument();
            document.Load(file);
            document.DocumentElement.SetAttribute("saved", "yes");
            // Save without a path writes back to the loaded file, as the check of the file's text
            // confirms.
            document.Save();

            Assert.Equal(file, document.Path);
            // RelativePath is the part of the path below Paths.Customization and keeps its leading
            // separator.
            Assert.Equal(Path.DirectorySeparatorChar + Path.Combine("Menus", "menu.xml"), document.RelativePath);
            Assert.DoesNotContain("secret", document.DocumentElement.InnerText);
            Assert.Contains("saved=\"yes\"", File.ReadAllText(file));
            // A document that was never loaded reports an empty Path.
            Assert.Equal("", new SafeXmlDocument().Path);
        }
    }
}

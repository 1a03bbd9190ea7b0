using System;
using System.Globalization;
using System.IO;
using System.Xml;
using calriRa.Helpers;

namespace calriRa.Core
{
    /// <summary>
    /// The user's settings: attributes of the settings element in User.xml in Paths.User, e.g.
    /// &lt;user&gt;&lt;settings favoritesFolder="..." markAsReadUponMoving="false" /&gt;&lt;/user&gt;.
    /// A missing or unreadable value gives the caller's default; every Write saves the file.
    /// </summary>
    public static class Settings
    {
        private static SafeXmlDocument document;

        private static XmlElement SettingsElement => document.SelectSingleNode("/user/settings") as XmlElement;

        /// <summary>
        /// Loads User.xml once, or again with reload (after a restore); a missing file is created.
        /// </summary>
        public static void Initialize(bool reload)
        {
            if (document != null && !reload) return;

            string path = Path.Combine(Paths.User, "User.xml");
            document = new SafeXmlDocument();
            try
            {
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Paths.User);
                    File.WriteAllText(path, "<user><settings /></user>");
                }
                document.Load(path);
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
        }

        public static string Read(string name, string defaultValue)
        {
            Initialize(false);
            XmlAttribute attribute = SettingsElement?.GetAttributeNode(name);
            return attribute != null ? attribute.Value : defaultValue;
        }

        public static bool Read(string name, bool defaultValue)
        {
            return bool.TryParse(Read(name, defaultValue: null), out bool value) ? value : defaultValue;
        }

        public static int Read(string name, int defaultValue)
        {
            return int.TryParse(Read(name, defaultValue: null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static void Write(string name, string value)
        {
            Initialize(false);
            SettingsElement.SetAttribute(name, value);
            document.Save();
        }
    }
}

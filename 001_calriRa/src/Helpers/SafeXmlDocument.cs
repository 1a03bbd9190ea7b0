/*
 * An XML document that exposes its load location as a local file path, with the customization
 * folder prefix cut off when the path is longer than that prefix, and can save back there.
 */
using System;
using System.Xml;

namespace calriRa.Helpers
{
    public class SafeXmlDocument : XmlDocument
    {
        public string Path
        {
            get { return string.IsNullOrWhiteSpace(BaseURI) ? "" : new Uri(BaseURI).LocalPath; }
        }
        public string RelativePath
        {
            get {
                if (Path.StartsWith(Core.Paths.Customization, StringComparison.Ordinal) && Path.Length > Core.Paths.Customization.Length)
                    return Path.Substring(Core.Paths.Customization.Length);
                return Path;
            }
        }
        public SafeXmlDocument()
        {
            // With no resolver, loading does not fetch external DTDs or entities.
            XmlResolver = null;
        }
        public void Save()
        {
            Save(Path);
        }
    }
}

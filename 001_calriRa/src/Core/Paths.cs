using System;
using System.IO;

namespace calriRa.Core
{
    /// <summary>
    /// The add-in's folders, without a trailing separator. User data, logs and customizations
    /// live under the user's application data in "calriRa".
    /// </summary>
    public static class Paths
    {
        private static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "calriRa");

        public static string Program => Path.GetDirectoryName(typeof(Paths).Assembly.Location);

        public static string User => Path.Combine(Root, "User");

        public static string Logs => Path.Combine(Root, "Logs");

        public static string Customization => Path.Combine(Root, "Customization");

        public static string Temp => Path.Combine(Path.GetTempPath(), "calriRa");

        public static string ErrorLog => Path.Combine(Logs, "ErrorLog.txt");
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using calriRa.Helpers;
using calriRa.Modules;

namespace calriRa.Core
{
    /// <summary>
    /// The license of this user. No key is kept here: Initialize asks the license server named by
    /// the setting "licenseServer" about HashedUserName, and only its plain answer "yes" makes the
    /// license valid. No server, no answer or any other answer leaves it invalid.
    /// </summary>
    public static class LicenseManager
    {
        private static readonly ResourceManager resources = new ResourceManager("calriRa.Resources.Core.LicenseManager", typeof(LicenseManager).Assembly);

        public static string UserName => Environment.UserName;

        public static string HashedUserName
        {
            get
            {
                using (var sha = SHA256.Create())
                {
                    return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(UserName)).Select(b => b.ToString("x2")));
                }
            }
        }

        public static bool LicenseValid { get; private set; }

        public static void Initialize()
        {
            LicenseValid = false;
            string server = Settings.Read("licenseServer", "");
            if (string.IsNullOrWhiteSpace(server)) return;

            try
            {
                var request = WebRequest.Create(server + "?user=" + Uri.EscapeDataString(HashedUserName));
                request.Timeout = 10000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    LicenseValid = reader.ReadToEnd().Trim() == "yes";
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
        }

        /// <summary>
        /// The license gate of ribbon commands and shortcuts: a module runs when it allows
        /// unlicensed use or the license is valid; otherwise the user is told and it does not run.
        /// </summary>
        public static bool Allows(Module module)
        {
            if (module.AllowUnlicensed || LicenseValid) return true;
            UiHelpers.ShowWarning(resources.GetString("LicenseInvalid"));
            return false;
        }
    }
}

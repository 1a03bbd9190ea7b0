/*
 * Loads the ribbon XML layouts embedded in the assembly, one per Outlook ribbon id, scans them to
 * register commands and their modules, and forwards refresh requests to the live ribbon.
 * Initialize must run once before LoadCommands, because LoadCommands reads RibbonXml and a second
 * Initialize call would throw on the duplicate keys passed to Dictionary.Add. RibbonUI is assigned
 * from outside this class, and until it is set the invalidate methods do nothing.
 */
using calriRa.Core;
using calriRa.Helpers;
using Microsoft.Office.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace calriRa.Ribbon
{
    public static class RibbonManager
    {
        /// <summary>
        /// Maps an Outlook ribbon id such as "Microsoft.Outlook.Mail.Read" to its raw layout XML; a
        /// layout that failed to load is stored as an empty string.
        /// </summary>
        public static Dictionary<string, string> RibbonXml = new Dictionary<string, string>();
        public static IRibbonUI RibbonUI { get; set; }

        public static bool SingleLineRibbon
        {
            get
            {
                // A missing value under an existing key yields the default 0, while a missing key
                // or a non-integer value ends up null after the cast, so both read as false.
                var value = Registry.GetValue(
                    @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\" + OutlookHelpers.RegVersion + @"\Outlook\Preferences",
                    "EnableSingleLineRibbon", 0) as int?;
                return (value == 1);
            }
        }

        public static void Initialize()
        {
            RibbonXml.Add("Microsoft.Outlook.Explorer", LoadXml("Ribbon_Explorer.xml"));
            RibbonXml.Add("Microsoft.Outlook.Mail.Read", LoadXml("Ribbon_MailRead.xml"));
            RibbonXml.Add("Microsoft.Outlook.Mail.Compose", LoadXml("Ribbon_MailCompose.xml"));
            RibbonXml.Add("Microsoft.Outlook.Appointment", LoadXml("Ribbon_Appointment.xml"));
        }

        private static string LoadXml(string name)
        {
            try
            {
                // The manifest resource name is the file name prefixed with "calriRa.", for
                // example "calriRa.Ribbon_Explorer.xml"; if no such resource exists, the null
                // stream makes the reader throw, which is logged below.
                using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("calriRa." + name))
                using (var resourceReader = new StreamReader(resourceStream))
                {
                    return resourceReader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                UiHelpers.LogError("Error loading ribbon xml for " + name);
                UiHelpers.LogError(e);
            }
            return "";
        }

        public static void LoadCommands()
        {
            foreach (var kv in RibbonXml)
            {
                var doc = new XmlDocument();
                doc.LoadXml(kv.Value);
                // local-name() matches elements whatever namespace prefix the layout uses for the
                // customUI schema.
                var root = doc.SelectSingleNode("/*[local-name()='customUI']") as XmlElement;
                foreach (XmlElement element in root.SelectNodes(".//*[local-name()='button' or local-name()='toggleButton' or local-name()='control']"))
                {
                    var id = element.GetAttribute("id");
                    var tag = element.GetAttribute("tag");
                    try
                    {
                        // Only ids in the add-in's own "calriRa." namespace become commands;
                        // built-in and other ids in the same layout are skipped.
                        if (id.StartsWith("calriRa.", StringComparison.Ordinal))
                        {
                            var command = new Command(id, tag);
                            // The same command can appear in several layouts, so it is added once,
                            // and the module for its class is looked up only the first time that
                            // class is seen.
                            if (!Globals.AllCommands.Contains(command)) Globals.AllCommands.Add(command);
                            if (!Globals.AllModules.ContainsKey(command.Class))
                                Globals.AllModules.Add(command.Class, Globals.GetModuleByClassName(command.Class));
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing element is logged with its markup and layout key, and the scan
                        // carries on with the next element.
                        UiHelpers.LogError("Error loading command " + element.OuterXml + " for " + kv.Key);
                        UiHelpers.LogError(e);
                    }
                }
            }
        }

        public static void Invalidate()
        {
            // Invalidate asks Office to re-query callbacks for every control, InvalidateControl
            // for one custom id, and InvalidateControlMso for one built-in control.
            if (RibbonUI != null) RibbonUI.Invalidate();
        }

        public static void InvalidateControl(string controlId)
        {
            if (RibbonUI != null) RibbonUI.InvalidateControl(controlId);
        }

        public static void InvalidateControlMso(string controlId)
        {
            if (RibbonUI != null) RibbonUI.InvalidateControlMso(controlId);
        }
    }
}

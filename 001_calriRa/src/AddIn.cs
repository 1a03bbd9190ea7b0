using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using calriRa.Core;
using calriRa.Helpers;
using calriRa.Model;
using calriRa.Ribbon;
using calriRa.Shortcuts;
using Exception = System.Exception;

namespace calriRa
{
    /// <summary>
    /// The COM add-in that Outlook loads. OnConnection sets up the add-in's parts; the ribbon calls
    /// back by the names its XML gives (OnLoad, OnAction, GetLabel, ...) and every call goes through
    /// Command to the module that owns the control.
    /// </summary>
    [ComVisible(true)]
    [Guid("6E0C3E5B-8D1A-4F8B-9C55-2B7A1D4E9F30")]
    [ProgId("calriRa.AddIn")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class AddIn : IDTExtensibility2, IRibbonExtensibility
    {
        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            try
            {
                Globals.AddIn = this;
                Globals.OlApp = (Application)Application;
                Globals.NameSpace = Globals.OlApp.GetNamespace("MAPI");
                Settings.Initialize(false);
                LicenseManager.Initialize();
                Globals.RecentFolderEntryID = Settings.Read("recentFolder", defaultValue: null);
                Globals.Session = new Session(Globals.OlApp);
                // The ribbon layouts are loaded once, also when the add-in connects again.
                if (RibbonManager.RibbonXml.Count == 0) RibbonManager.Initialize();
                RibbonManager.LoadCommands();
                Globals.ShortcutManager = new ShortcutManager();
                Globals.ShortcutManager.InstallHook();
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            if (Globals.ShortcutManager != null)
            {
                Globals.ShortcutManager.RemoveHook();
                Globals.ShortcutManager = null;
            }
            Globals.Dispose();
            // The modules hold the events of this connection; a new one loads them anew.
            Globals.AllModules.Clear();
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        public string GetCustomUI(string RibbonID)
        {
            return RibbonManager.RibbonXml.TryGetValue(RibbonID, out string xml) ? xml : "";
        }

        #region Ribbon callbacks

        /// <summary>
        /// The module that owns the control, and the control's command.
        /// </summary>
        private static Modules.Module GetModule(IRibbonControl control, out Command command)
        {
            command = new Command(control.Id, control.Tag);
            return Globals.GetModuleByControlId(control.Id);
        }

        public void OnLoad(IRibbonUI ribbonUI)
        {
            RibbonManager.RibbonUI = ribbonUI;
        }

        /// <summary>
        /// Runs the command behind the license gate.
        /// </summary>
        public void OnAction(IRibbonControl control)
        {
            var module = GetModule(control, out Command command);
            if (module != null && LicenseManager.Allows(module)) module.Execute(command.Id, control, command.Tag);
        }

        /// <summary>
        /// Toggles go to the module, which applies the license gate itself.
        /// </summary>
        public void OnActionToggle(IRibbonControl control, bool pressed)
        {
            GetModule(control, out Command command)?.OnActionToggle(command.Id, pressed, command.Tag, control);
        }

        public string GetLabel(IRibbonControl control)
        {
            return GetModule(control, out Command command)?.GetLabel(command.Id, command.Tag, control) ?? "";
        }

        public Bitmap GetImage(IRibbonControl control)
        {
            return GetModule(control, out Command command)?.GetImage(command.Id, command.Tag, control);
        }

        public bool GetVisible(IRibbonControl control)
        {
            return GetModule(control, out Command command)?.GetVisible(command.Id, command.Tag, control) ?? false;
        }

        public bool GetPressed(IRibbonControl control)
        {
            return GetModule(control, out Command command)?.GetPressed(command.Id, command.Tag, control) ?? false;
        }

        #endregion
    }
}

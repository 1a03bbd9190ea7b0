/*
 * Holds the add-in's process-wide static state: the Outlook application and namespace handles, the
 * session and database, the recent folder entry ID, and registries of types, assemblies, modules
 * and commands. Modules are resolved by class name or by a control ID, and are either read from
 * the module dictionary or built by reflection from the add-in's own assembly or a separate DLL.
 * Dispose tears the state down, disposing the database and session before releasing the COM
 * handles.
 */
using calriRa.Model;
using calriRa.Modules;
using calriRa.Shortcuts;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using Module = calriRa.Modules.Module;

namespace calriRa.Core
{
    public static class Globals
    {
        #region Addin

        public static AddIn AddIn { get; set; }

        public static ShortcutManager ShortcutManager { get; set; }

        public static Application OlApp { get; set; }

        public static NameSpace NameSpace { get; set; }

        #endregion

        #region Modules

        private static List<Type> allTypes = new List<Type>();

        private static Dictionary<string, Assembly> allAssemblies = new Dictionary<string, Assembly>();

        private static Dictionary<string, Module> allModules = new Dictionary<string, Module>();

        private static List<Command> allCommands = new List<Command>();

        public static List<Command> AllCommands => allCommands;

        public static List<Type> AllTypes => allTypes;

        public static Dictionary<string, Assembly> AllAssemblies => allAssemblies;

        public static Dictionary<string, Module> AllModules => allModules;

        public static Session Session { get; set; }

        public static Database Database { get; set; }

        #endregion

        #region Session

        public static string RecentFolderEntryID { get; set; }

        #endregion

        public static Module GetModuleByClassName(string className)
        {
            Module module = null;
            // Only an exact key match in allModules returns an existing instance; on a miss a new
            // module is built each call, and nothing here adds it to the dictionary.
            if (allModules.TryGetValue(className, out module))
            {
                return module;
            }
            else
            {
                try
                {
                    // A dotted name such as "Foo.Bar" loads Foo.dll from Paths.Program, creates
                    // type Foo.Modules.Bar.Bar and reads resources from
                    // Foo.Resources.Modules.Bar.Bar. A name with two or more dots fails the length
                    // check, so null is returned.
                    if (className.Contains("."))
                    {
                        string[] moduleInfo = className.Split('.');
                        if (moduleInfo.Length == 2)
                        {
                            Assembly asm = Assembly.LoadFrom(System.IO.Path.Combine(Paths.Program, moduleInfo[0] + ".dll"));
                            var type = asm.GetType(string.Format("{0}.Modules.{1}.{1}", moduleInfo[0], moduleInfo[1]));
                            module = (Module)Activator.CreateInstance(type);
                            module.ResourceManager = new ResourceManager(asm.GetType(string.Format("{0}.Resources.Modules.{1}.{1}", moduleInfo[0], moduleInfo[1])));
                        }
                    }
                    else
                    {
                        // With a null assembly name, Activator looks in the calling assembly, so a
                        // plain name like "Calendar" becomes calriRa.Modules.Calendar.Calendar.
                        module = (Module)Activator.CreateInstance((string)null, string.Format("calriRa.Modules.{0}.{0}", className)).Unwrap();
                        module.ResourceManager = new ResourceManager(Type.GetType(string.Format("calriRa.Resources.Modules.{0}.{0}", className)));
                    }
                }
                catch (System.Exception ex)
                {
                    calriRa.Helpers.UiHelpers.LogError(ex);
                    // A module whose resources failed to load is not handed out.
                    module = null;
                }
                return module;
            }
        }

        public static Module GetModuleByControlId(string controlId)
        {
            Module module = null;
            // The first and last segments are dropped and the middle is rejoined: "x.Foo.Bar.btn"
            // yields "Foo.Bar", and "x.Calendar.btn" yields "Calendar". IDs with two or fewer
            // segments return null.
            string[] idParts = controlId.Split('.');
            if (idParts.Length > 2)
            {
                string moduleName = string.Join(".", idParts.Skip(1).Take(idParts.Length - 2));
                module = GetModuleByClassName(moduleName);
            }
            return module;
        }

        public static void Dispose()
        {
            if (Database != null)
            {
                Database.Dispose();
                Database = null;
            }
            if (Session != null)
            {
                Session.Dispose();
                Session = null;
            }
            if (NameSpace != null)
            {
                // Release failures are ignored so the reference is still cleared and the OlApp
                // release still runs.
                try
                {
                    Marshal.ReleaseComObject(NameSpace);
                }
                catch { }
                NameSpace = null;
            }
            if (OlApp != null)
            {
                try
                {
                    Marshal.ReleaseComObject(OlApp);
                }
                catch { }
                // Every handle is nulled after release, so a second call to Dispose does nothing.
                OlApp = null;
            }
        }
    }
}

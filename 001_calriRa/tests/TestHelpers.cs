using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using OutlookHost;

// The add-in keeps its state in statics (Globals, Settings), as in Outlook's one process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace calriRa.Tests
{
    internal static class TestHelpers
    {
        /// <summary>
        /// A new add-in connected to the stand-in Outlook (or the given one), as Outlook connects
        /// it at start.
        /// </summary>
        public static AddIn Connect(Microsoft.Office.Interop.Outlook.Application application = null)
        {
            var addIn = new AddIn();
            Array custom = new object[0];
            addIn.OnConnection(application ?? new OutlookApplication(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
            return addIn;
        }

        public static void Disconnect(AddIn addIn)
        {
            Array custom = new object[0];
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        public static XmlElement Element(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        /// <summary>
        /// Runs the action and answers each window that it shows, as the user would: answer gets
        /// the window, or it is closed. Returns the windows that showed.
        /// </summary>
        public static List<Form> WithDialogs(Action action, Action<Form> answer = null)
        {
            var shown = new List<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !shown.Contains(f)).ToList())
                    {
                        shown.Add(form);
                        if (answer != null) answer(form);
                        else form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }
    }
}

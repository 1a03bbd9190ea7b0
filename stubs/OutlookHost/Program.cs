// Stand-in for Outlook, the program that loads the add-in: it connects calriRa.AddIn to the
// stand-in application, shows the buttons of one ribbon and calls the add-in back by the names
// the ribbon XML gives, as Office does. Usage: OutlookHost.exe [ribbon id]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using Microsoft.Office.Core;
using calriRa.Core;

namespace OutlookHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string ribbonId = args.Length > 0 ? args[0] : "Microsoft.Outlook.Explorer";
            var addIn = new calriRa.AddIn();
            Array custom = new object[0];
            addIn.OnConnection(new OutlookApplication(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
            using (var window = new RibbonWindow(addIn, addIn.GetCustomUI(ribbonId)))
            {
                window.Text = "Outlook (stand-in) - " + ribbonId;
                System.Windows.Forms.Application.Run(window);
            }
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// The window of the ribbon; no explorer or inspector is open here.
        /// </summary>
        public dynamic Context => null;
    }

    /// <summary>
    /// One button per ribbon control; labels, images, visibility and pressed state come from the
    /// add-in's callbacks, clicks go to onAction, and key presses go to the shortcut manager as the
    /// keyboard hook would hand them on.
    /// </summary>
    public class RibbonWindow : Form, IRibbonUI
    {
        private readonly object addIn;
        private readonly Dictionary<string, KeyValuePair<XmlElement, ButtonBase>> controls = new Dictionary<string, KeyValuePair<XmlElement, ButtonBase>>();

        public RibbonWindow(object addIn, string ribbonXml)
        {
            this.addIn = addIn;
            ClientSize = new Size(720, 240);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(panel);

            var document = new XmlDocument();
            document.LoadXml(ribbonXml);
            Call(document.DocumentElement.GetAttribute("onLoad"), this);
            foreach (XmlElement element in document.SelectNodes("//*[local-name()='button' or local-name()='toggleButton']"))
            {
                var control = new RibbonControl { Id = element.GetAttribute("id"), Tag = element.GetAttribute("tag") };
                ButtonBase button = element.LocalName == "toggleButton" ? new CheckBox { Appearance = Appearance.Button } : (ButtonBase)new Button();
                button.AutoSize = true;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
                button.Tag = control;
                button.Click += (sender, e) =>
                {
                    if (button is CheckBox toggle) Call(element.GetAttribute("onAction"), control, toggle.Checked);
                    else Call(element.GetAttribute("onAction"), control);
                };
                controls.Add(control.Id, new KeyValuePair<XmlElement, ButtonBase>(element, button));
                panel.Controls.Add(button);
            }
            ((IRibbonUI)this).Invalidate();
        }

        private object Call(string callback, params object[] args)
        {
            if (string.IsNullOrEmpty(callback)) return null;
            try
            {
                return addIn.GetType().GetMethod(callback).Invoke(addIn, args);
            }
            catch (TargetInvocationException ex)
            {
                // Office drops what a callback throws.
                Console.Error.WriteLine(callback + ": " + ex.InnerException);
                return null;
            }
        }

        private void Update(XmlElement element, ButtonBase button)
        {
            button.Text = element.HasAttribute("getLabel") ? Call(element.GetAttribute("getLabel"), button.Tag) as string : element.GetAttribute("label");
            button.Image = Call(element.GetAttribute("getImage"), button.Tag) as Image;
            button.Visible = !element.HasAttribute("getVisible") || Call(element.GetAttribute("getVisible"), button.Tag) as bool? == true;
            if (button is CheckBox toggle) toggle.Checked = Call(element.GetAttribute("getPressed"), button.Tag) as bool? == true;
        }

        void IRibbonUI.Invalidate()
        {
            foreach (var control in controls.Values) Update(control.Key, control.Value);
        }

        void IRibbonUI.InvalidateControl(string ControlID)
        {
            if (controls.TryGetValue(ControlID, out var control)) Update(control.Key, control.Value);
        }

        void IRibbonUI.InvalidateControlMso(string ControlID)
        {
            // No built-in Office controls are shown here.
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return (Globals.ShortcutManager != null && Globals.ShortcutManager.ProcessKey(keyData)) || base.ProcessCmdKey(ref msg, keyData);
        }
    }
}

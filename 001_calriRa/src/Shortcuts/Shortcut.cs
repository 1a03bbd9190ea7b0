/*
 * Models a keyboard shortcut (Ctrl, Alt, Shift plus one key) bound to a command, which is either a
 * PPT command named by IdMso or an EE command named by Module, Id and an optional Tag. A Shortcut
 * is built from an XML element, from a command string, or from explicit parts. ParseKey turns key
 * text into a Keys value, and KeyToString and FormatShortcut turn it back, writing fixed English
 * modifier names for XML and localized names for display. Labels come from Outlook command bars
 * for PPT shortcuts and from Globals.AllCommands for the rest. Equality and hashing look only at
 * the key combination, never at the command.
 */
using calriRa.Core;
using calriRa.Helpers;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace calriRa.Shortcuts
{
    public class Shortcut
    {
        /// <summary>
        /// When true, FormatShortcut yields "" whatever the modifier and key fields hold.
        /// </summary>
        public bool Empty { get; set; }
        public bool Ctrl { get; set; }
        public bool Alt { get; set; }
        public bool Shift { get; set; }
        public Keys Key { get; set; }
        /// <summary>
        /// Display form of Key alone, without modifiers; Keys.D5 gives "5".
        /// </summary>
        public string KeyString { get => KeyToString(Key); }

        public string Module {  get; private set; }
        public string Id { get; private set; }
        public string IdMso { get; private set; }
        public string Tag { get; private set; }
        public ShortcutType Type { get; private set; }

        /// <summary>
        /// PPT returns IdMso alone; otherwise "Module.Id", with "_Tag" appended when a tag is set,
        /// so Module "A", Id "B", Tag "c" gives "A.B_c", which the single-string constructor splits
        /// back into the same parts.
        /// </summary>
        public string Command
        {
            get
            {
                if (Type == ShortcutType.PPT)
                {
                    return IdMso;
                }
                else if (!string.IsNullOrWhiteSpace(Tag))
                {
                    return string.Format("{0}.{1}_{2}", Module, Id, Tag);
                }
                else
                {
                    return string.Format("{0}.{1}", Module, Id);
                }
            }
        }

        /// <summary>
        /// Uses localized modifier names from the resource manager, for display only.
        /// </summary>
        public string Text => this.FormatShortcut(Empty, false);

        /// <summary>
        /// Uses fixed English modifier names in Ctrl, Alt, Shift order, the form the XML
        /// constructor's pattern reads back.
        /// </summary>
        public string Xml => this.FormatShortcut(Empty, true);

        public string Label
        {
            get
            {
                // The label is looked up through the first Outlook explorer's command bars; a
                // missing explorer or any exception is logged and the getter falls through to
                // return "".
                if (Type == ShortcutType.PPT)
                {
                    Microsoft.Office.Interop.Outlook.Explorers exps = null;
                    Microsoft.Office.Interop.Outlook.Explorer exp = null;
                    Microsoft.Office.Core.CommandBars bars = null;
                    try
                    {
                        exps = Globals.OlApp.Explorers;
                        if (exps.Count > 0)
                        {
                            exp = exps[1];
                            bars = exp.CommandBars;
                            // The finally block still runs after this return, so the COM
                            // references are released before the label reaches the caller.
                            return bars.GetLabelMso(IdMso);
                        }
                        else
                        {
                            UiHelpers.LogError("Shortcut.Label: No explorer");
                        }
                    }
                    catch (Exception e)
                    {
                        UiHelpers.LogError(e);
                    }
                    finally
                    {
                        // discard references to com objects
                        if (bars != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(bars);
                        if (exp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(exp);
                        if (exps != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(exps);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(Module) && !string.IsNullOrWhiteSpace(Id))
                {
                    // Module is compared with the command's Class, and Tag must match exactly,
                    // including an empty tag.
                    var cmd = Globals.AllCommands.FirstOrDefault(c => c.Class == Module && c.Id == Id && c.Tag == Tag);
                    if (cmd != null)
                    {
                        return cmd.Label;
                    }
                }

                return "";
            }
        }

        public Shortcut(XmlElement xShortcut)
        {
            Module = xShortcut.GetAttribute("module");
            Id = xShortcut.GetAttribute("id");
            Tag = xShortcut.GetAttribute("tag");
            IdMso = xShortcut.GetAttribute("idMso");
            // Any non-blank idMso attribute makes this a PPT shortcut; otherwise it is EE.
            Type = string.IsNullOrWhiteSpace(IdMso) ? ShortcutType.EE : ShortcutType.PPT;
            string shortcut = xShortcut.GetAttribute("shortcut");

            // Modifiers are recognised only in Ctrl, Alt, Shift order and group 4 takes the rest:
            // "Ctrl+Shift+F5" sets Ctrl and Shift with Key F5, while "Shift+Ctrl+A" sets no
            // modifiers and passes the whole text to ParseKey, which yields Keys.None. An empty
            // attribute also matches, giving Keys.None with Empty left false.
            var m = Regex.Match(shortcut, @"^(Ctrl\+)?(Alt\+)?(Shift\+)?(.*)$");
            if (m.Success)
            {
                Ctrl = m.Groups[1].Success;
                Alt = m.Groups[2].Success;
                Shift = m.Groups[3].Success;
                Key = ParseKey(m.Groups[4].Value);
            }
            else
            {
                // Empty is set only when the pattern fails to match.
                Empty = true;
            }
        }
        /// <summary>
        /// Reverses KeyToString: symbols and arrows map back to their keys, text starting with a
        /// digit gets a "D" prefix so "5" becomes Keys.D5, and other text is parsed
        /// case-insensitively as a Keys name, so "f5" gives Keys.F5. Text that parses as no name
        /// leaves Keys.None, since TryParse sets the out value to its default on failure.
        /// </summary>
        private Keys ParseKey(string keyString)
        {
            Keys key;
            if (keyString.Length == 0)
            {
                return Keys.None;
            }
            else
            {   // special cases
                if (keyString == "+") key = Keys.Add;
                else if (keyString == "-") key = Keys.Subtract;
                else if (keyString == ".") key = Keys.OemPeriod;
                else if (keyString == ",") key = Keys.Oemcomma;
                else if (keyString == "←") key = Keys.Left;
                else if (keyString == "→") key = Keys.Right;
                else if (keyString == "↑") key = Keys.Up;
                else if (keyString == "↓") key = Keys.Down;
                else if (char.IsDigit(keyString, 0)) Enum.TryParse("D" + keyString, true, out key);
                else Enum.TryParse(keyString, true, out key);
                return key;
            }
        }

        public Shortcut(string module, string id, string tag, bool ctrl, bool alt, bool shift, string key)
        {
            Module = module;
            Id = id;
            Ctrl = ctrl;
            Alt = alt;
            Shift = shift;
            Key = ParseKey(key);
            Type = ShortcutType.EE;
            // A null tag becomes "" so Command and the Label lookup see an empty tag.
            Tag = tag ?? "";
            Empty = false;
        }

        public Shortcut(string idMso, bool ctrl, bool alt, bool shift, string key)
        {
            IdMso = idMso;
            Ctrl = ctrl;
            Alt = alt;
            Shift = shift;
            Key = ParseKey(key);
            Type = ShortcutType.PPT;
            Empty = false;
            Tag = "";
        }

        /// <summary>
        /// One dot-free part becomes a PPT IdMso; two parts are Module and Id; three join the first
        /// two as Module, so "A.B.C_t" gives Module "A.B", Id "C", Tag "t". More parts give Unknown
        /// with Module and Id null. Empty is true because no key is given.
        /// </summary>
        public Shortcut(string command)
        {
            string[] s = command.Split('.');
            if (s.Length == 1)
            {
                IdMso = s[0];
                Type = ShortcutType.PPT;
            }
            else if (s.Length == 2)
            {
                Module = s[0];
                Id = s[1];
                Type = ShortcutType.EE;
            }
            else if (s.Length == 3)
            {
                Module = string.Join(".", s[0], s[1]);
                Id = s[2];
                Type = ShortcutType.EE;
            }
            else
            {
                Type = ShortcutType.Unknown;
            }

            Empty = true;

            // Id keeps the text before the first underscore and Tag takes the piece after it.
            if (Id != null && Id.Contains("_"))
            {
                string[] ss = Id.Split('_');
                Id = ss[0];
                Tag = ss[1];
            }
            else
            {
                Tag = "";
            }
        }

        /// <summary>
        /// The command text is parsed first, then the key fields are set and Empty is cleared.
        /// </summary>
        public Shortcut(string command, bool ctrl, bool alt, bool shift, Keys key) : this(command)
        {
            Ctrl = ctrl;
            Alt = alt;
            Shift = shift;
            Key = key;
            Empty = false;
        }
        private string FormatShortcut(bool empty, bool xml)
        {
            return FormatShortcut(Ctrl, Alt, Shift, Key, empty, xml);
        }

        public static string FormatShortcut(bool ctrl, bool alt, bool shift, Keys key, bool empty, bool xml)
        {
            // Keys.None renders as "" even when Empty is false.
            if (empty || key == Keys.None)
            {
                return "";
            }
            else
            {
                var sb = new StringBuilder();
                if (ctrl)
                {
                    sb.Append(xml ? "Ctrl" : resources.GetString("Ctrl"));
                    sb.Append("+");
                }
                if (alt)
                {
                    sb.Append(xml ? "Alt" : resources.GetString("Alt"));
                    sb.Append("+");
                }
                if (shift)
                {
                    sb.Append(xml ? "Shift" : resources.GetString("Shift"));
                    sb.Append("+");
                }
                // A number-pad digit is shown as its digit but written to XML by its name, as the
                // digit alone reads back as the top-row key.
                sb.Append(xml && key >= Keys.NumPad0 && key <= Keys.NumPad9 ? key.ToString() : KeyToString(key));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Digit keys drop their name prefix: "D7" loses one character and "NumPad7" loses six,
        /// both giving "7".
        /// </summary>
        public static string KeyToString(Keys key)
        {
            if (key == Keys.Add) return "+";
            else if (key == Keys.Subtract) return "-";
            else if (key == Keys.OemPeriod) return ".";
            else if (key == Keys.Oemcomma) return ",";
            else if (key == Keys.Left) return "←";
            else if (key == Keys.Right) return "→";
            else if (key == Keys.Up) return "↑";
            else if (key == Keys.Down) return "↓";
            else if (key >= Keys.D0 && key <= Keys.D9) return key.ToString().Substring(1);
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9) return key.ToString().Substring(6);
            else return key.ToString();
        }

        /// <summary>
        /// Only modifiers and key are compared, so shortcuts for different commands with the same
        /// combination are equal; the runtime types must match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if(GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                Shortcut sc = (Shortcut)obj;
                return sc.Ctrl == Ctrl && sc.Alt == Alt && sc.Shift == Shift && sc.Key == Key;
            }
        }

        /// <summary>
        /// Hashes the same four fields Equals compares, so equal shortcuts get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 17;
                hash *= 23 + Convert.ToInt32(Ctrl);
                hash *= 23 + Convert.ToInt32(Alt);
                hash *= 23 + Convert.ToInt32(Shift);
                hash *= 23 + (int)Key;
                return hash;
            }
        }
        #region Fields

        /// <summary>
        /// Supplies the localized modifier names used by Text.
        /// </summary>
        static System.Resources.ResourceManager resources = Resources.Shortcuts.Shortcut.ResourceManager;

        #endregion

    }
}

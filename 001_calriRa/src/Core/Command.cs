using System.Linq;
using System.Text.RegularExpressions;

namespace calriRa.Core
{
    /// <summary>
    /// A ribbon command of the add-in. "calriRa.Admin.OpenErrorLog" gives Class "Admin" and Id
    /// "OpenErrorLog", "calriRa.Ext.Mail.Send" gives Class "Ext.Mail" and Id "Send". A trailing
    /// "-N" marks a copy of the same command in another place ("VIPDraft-1", "VIPDraft-2") and is
    /// not part of the Id.
    /// </summary>
    public class Command
    {
        public string Class { get; private set; }
        public string Id { get; private set; }
        public string Tag { get; private set; }

        public string Label
        {
            get
            {
                var module = Globals.GetModuleByClassName(Class);
                return module != null ? module.GetLabel(Id, Tag) : "";
            }
        }

        public Command(string controlId, string tag)
        {
            // Same split as Globals.GetModuleByControlId: the first and last parts are dropped
            // to give the class.
            string[] idParts = controlId.Split('.');
            Class = string.Join(".", idParts.Skip(1).Take(idParts.Length - 2));
            Id = Regex.Replace(idParts.Last(), @"-\d+$", "");
            Tag = tag ?? "";
        }

        public override bool Equals(object obj)
        {
            var command = obj as Command;
            return command != null && command.Class == Class && command.Id == Id && command.Tag == Tag;
        }

        public override int GetHashCode()
        {
            return (Class + "." + Id + "_" + Tag).GetHashCode();
        }
    }
}

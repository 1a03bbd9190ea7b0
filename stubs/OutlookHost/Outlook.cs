// Stand-in for Outlook, the program that loads the add-in: an application with one store of a few
// empty folders and no open windows or items; a new mail that the add-in displays is printed. It
// lets the add-in start and run every path that does not hold an Outlook item; it is not Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public class OutlookApplication : Application
    {
        private readonly OutlookNameSpace nameSpace = new OutlookNameSpace();

        public Explorers Explorers { get; } = new OutlookExplorers();

        public Inspectors Inspectors { get; } = new OutlookInspectors();

        public string Version => "16.0.0.0";

#pragma warning disable 67 // no item is ever sent here
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
#pragma warning restore 67

        /// <summary>
        /// No explorer or inspector is open.
        /// </summary>
        public dynamic ActiveWindow() => null;

        public dynamic CreateItem(OlItemType ItemType)
        {
            return ItemType == OlItemType.olMailItem ? new OutlookMail() : throw new NotSupportedException("The stand-in Outlook makes only mails.");
        }

        public NameSpace GetNamespace(string Type) => nameSpace;
    }

    public class OutlookNameSpace : NameSpace
    {
        private readonly OutlookFolder root = new OutlookFolder(@"\\Outlook", OlItemType.olMailItem,
            new OutlookFolder(@"\\Outlook\Inbox", OlItemType.olMailItem),
            new OutlookFolder(@"\\Outlook\Sent Items", OlItemType.olMailItem),
            new OutlookFolder(@"\\Outlook\Calendar", OlItemType.olAppointmentItem));

        public Folders Folders => new OutlookFolders { root };

        public Folder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
        {
            return root.All().FirstOrDefault(f => f.EntryID == EntryIDFolder) ?? throw new COMException("The folder was not found.");
        }
    }

    /// <summary>
    /// A folder is known by its path, which is also its entry id.
    /// </summary>
    public class OutlookFolder : Folder
    {
        private readonly OutlookFolder[] children;

        public OutlookFolder(string folderPath, OlItemType defaultItemType, params OutlookFolder[] children)
        {
            FolderPath = folderPath;
            DefaultItemType = defaultItemType;
            this.children = children;
        }

        public string EntryID => FolderPath;
        public string StoreID => "Outlook";
        public string FolderPath { get; }
        public OlItemType DefaultItemType { get; }
        public Folders Folders => new OutlookFolders(children);

        public IEnumerable<OutlookFolder> All() => new[] { this }.Concat(children.SelectMany(c => c.All()));
    }

    public class OutlookFolders : List<OutlookFolder>, Folders
    {
        public OutlookFolders(params OutlookFolder[] folders) : base(folders)
        {
        }
    }

    /// <summary>
    /// A new mail. Display shows it the way the explorer.exe stand-in shows a folder: on standard
    /// output.
    /// </summary>
    public class OutlookMail : MailItem
    {
        public string To { get; set; }
        public string CC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public Attachments Attachments { get; } = new OutlookAttachments();
        public Recipients Recipients => null;
        public PropertyAccessor PropertyAccessor { get; set; }
        public Folder SaveSentMessageFolder { get; set; }

        public void Save()
        {
        }

        public void Display(object Modal)
        {
            Console.WriteLine("Outlook mail: " + Subject);
            Console.WriteLine("To: " + To);
            Console.WriteLine("CC: " + CC);
            foreach (string path in (OutlookAttachments)Attachments) Console.WriteLine("Attachment: " + path);
        }
    }

    /// <summary>
    /// An attachment is known by the path of its file.
    /// </summary>
    public class OutlookAttachments : List<string>, Attachments
    {
        public Attachment Add(object Source)
        {
            base.Add((string)Source);
            return null;
        }
    }

    public class OutlookExplorers : Explorers
    {
        public int Count => 0;
        public Explorer this[object Index] => throw new IndexOutOfRangeException();
#pragma warning disable 67 // no explorer is ever opened here
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
#pragma warning restore 67
        public IEnumerator GetEnumerator() => Enumerable.Empty<Explorer>().GetEnumerator();
    }

    public class OutlookInspectors : Inspectors
    {
#pragma warning disable 67 // no inspector is ever opened here
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
#pragma warning restore 67
        public IEnumerator GetEnumerator() => Enumerable.Empty<Inspector>().GetEnumerator();
    }
}

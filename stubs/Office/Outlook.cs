// Stand-in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook), which no registry
// here serves: only the types and members the add-in calls. VARIANT members are dynamic, as
// embedded interop types give them.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Only two item types are declared here, with Outlook's values. Outlook's OlItemType also has
    /// contact, task, note and other kinds.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3
    }

    public enum OlMeetingRecipientType
    {
        olOrganizer = 0,
        olRequired = 1,
        olOptional = 2,
        olResource = 3
    }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ExplorerEvents_10_InlineResponseEventHandler(object Item);
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public interface Application
    {
        dynamic ActiveWindow();
        dynamic CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        string Version { get; }
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    public interface NameSpace
    {
        Folders Folders { get; }
        Folder GetFolderFromID(string EntryIDFolder, object EntryIDStore);
    }

    public interface Explorer
    {
        Folder CurrentFolder { get; set; }
        dynamic ActiveInlineResponse { get; }
        dynamic ActiveInlineResponseWordEditor { get; }
        Selection Selection { get; }
        CommandBars CommandBars { get; }
        event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
    }

    public interface Explorers : IEnumerable
    {
        int Count { get; }
        Explorer this[object Index] { get; }
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface Inspector
    {
        dynamic CurrentItem { get; }
        dynamic WordEditor { get; }
    }

    public interface Inspectors : IEnumerable
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        dynamic this[object Index] { get; }
    }

    public interface Folder
    {
        string EntryID { get; }
        string StoreID { get; }
        string FolderPath { get; }
        OlItemType DefaultItemType { get; }
        Folders Folders { get; }
    }

    public interface Folders : IEnumerable
    {
        int Count { get; }
    }

    public interface MailItem
    {
        string To { get; set; }
        string CC { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        Attachments Attachments { get; }
        Recipients Recipients { get; }
        PropertyAccessor PropertyAccessor { get; }
        Folder SaveSentMessageFolder { get; set; }
        void Save();
        void Display(object Modal);
    }

    public interface AppointmentItem
    {
        Recipients Recipients { get; }
        void Save();
    }

    public interface Attachments
    {
        /// <summary>
        /// Only the source is taken here, while Outlook's Attachments.Add also takes optional type,
        /// position and display-name arguments.
        /// </summary>
        Attachment Add(object Source);
    }

    public interface Attachment
    {
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient Add(string Name);
        void Remove(int Index);
        bool ResolveAll();
    }

    public interface Recipient
    {
        string Name { get; }
        int Type { get; set; }
        PropertyAccessor PropertyAccessor { get; }
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
    }
}

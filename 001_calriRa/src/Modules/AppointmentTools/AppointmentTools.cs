/*
 * Reorders the attendees of the active appointment so that they appear alphabetically within the
 * required, optional and resource groups. SortRecipients saves the item and reads each recipient
 * into a per-type list of "name¦address" strings. If every recipient was read, it empties the
 * recipient collection and hands the sorted lists to AddRecipients, which adds the entries back
 * with their type. It then resolves the recipients and saves again. Every Recipient, the
 * collection and the item are released as COM objects in finally blocks.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace calriRa.Modules.AppointmentTools
{
    public class AppointmentTools : Module
    {
        public override void Execute(string id, object sender, string tag)
        {
            switch (id)
            {
                case "SortRecipients":
                    SortRecipients();
                    break;

                default:
                    break;
            }
        }

        private void SortRecipients()
        {
            AppointmentItem oAppt = null;
            Recipients rcps = null;

            try
            {
                oAppt = Helpers.OutlookHelpers.GetActiveAppointmentItem();

                if (oAppt != null)
                {
                    // Persists the item before its recipient collection is read and rebuilt.
                    oAppt.Save();

                    rcps = oAppt.Recipients;

                    List<string> reqList = new List<string>();   // olRequired
                    List<string> optList = new List<string>();   // olOptional
                    List<string> resList = new List<string>();   // olResource
                    bool unreadable = false;

                    foreach (Recipient rcp in rcps)
                    {
                        try
                        {
                            // Reads the recipient address through a MAPI proptag schema property.
                            // A null or blank result leaves only the display name.
                            string smtpAddress = Helpers.OutlookHelpers.GetStringProperty(rcp, "http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                            // The display name comes first, so sorting orders by name.
                            // AddRecipients later re-adds using the part after the ¦. For example,
                            // "Bob¦addrB" sorts under B and is re-added as addrB, while a
                            // recipient without an address is stored and re-added as "Bob".
                            smtpAddress = !string.IsNullOrWhiteSpace(smtpAddress) ? "¦" + smtpAddress : "";

                            switch (rcp.Type)
                            {
                                case (int)OlMeetingRecipientType.olRequired:
                                    reqList.Add(rcp.Name + smtpAddress);
                                    break;

                                case (int)OlMeetingRecipientType.olOptional:
                                    optList.Add(rcp.Name + smtpAddress);
                                    break;

                                case (int)OlMeetingRecipientType.olResource:
                                    resList.Add(rcp.Name + smtpAddress);
                                    break;

                                default:
                                    break;
                            }
                        }
                        catch(System.Exception ex)
                        {
                            Helpers.UiHelpers.LogError(ex);
                            unreadable = true;
                        }
                        finally
                        {
                            // Every enumerated Recipient is a separate COM reference, so it is
                            // released on each pass even when reading it failed.
                            Marshal.ReleaseComObject(rcp);
                        }
                    }

                    // An attendee that could not be read would be removed and never added back,
                    // so the list is left as it is.
                    if (unreadable) return;

                    // The default string comparer is culture-sensitive, so each group is ordered
                    // by the display names at the start of the entries.
                    reqList.Sort();
                    optList.Sort();
                    resList.Sort();

                    // The collection is 1-based and shrinks with every Remove, so deleting from
                    // the last index down keeps each index valid. Counting upward would skip items
                    // and eventually pass the end.
                    for (int i = rcps.Count; i > 0; i--)
                    {
                        rcps.Remove(i);
                    }

                    // Adding the groups in this order places all required attendees first, then
                    // optional attendees, then resources, each group in its sorted order.
                    AddRecipients(rcps, reqList, OlMeetingRecipientType.olRequired);
                    AddRecipients(rcps, optList, OlMeetingRecipientType.olOptional);
                    AddRecipients(rcps, resList, OlMeetingRecipientType.olResource);

                    // Resolves the re-added names and addresses against the address book before
                    // the item is saved again.
                    rcps.ResolveAll();

                    oAppt.Save();
                }

            }
            catch(System.Exception ex)
            {
                Helpers.UiHelpers.LogError(ex);
            }
            finally
            {
                // Released in finally so that the item and collection references are freed even
                // after an error or the early return.
                if (rcps != null) Marshal.ReleaseComObject(rcps);
                if (oAppt != null) Marshal.ReleaseComObject(oAppt);
            }
        }

        private void AddRecipients(Recipients rcps, List<string> list, OlMeetingRecipientType type)
        {
            foreach (string entry in list)
            {
                // Last() yields the address when a separator is present and the whole entry, which
                // is the name, when it is not.
                string nameOrAddress = entry.Split('¦').Last();

                Recipient rcp = null;

                try
                {
                    rcp = rcps.Add(nameOrAddress);

                    // The type is set after Add. If either call throws, the error is logged and
                    // the loop moves on to the next entry.
                    rcp.Type = (int)type;
                }
                catch(System.Exception ex)
                {
                    Helpers.UiHelpers.LogError(ex);
                }
                finally
                {
                    // Skipped when Add threw, because no recipient reference was obtained.
                    if (rcp != null) Marshal.ReleaseComObject(rcp);
                }
            }
        }
    }
}

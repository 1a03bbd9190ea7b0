/*
 * Adds compose commands for Outlook mail drafts: sorting recipients, plus two per-draft flags,
 * move-after-sending and VIP draft, which are kept as named MAPI properties on the item. Ribbon
 * clicks arrive through Execute or OnActionToggle. These change the active draft and then
 * invalidate the ribbon controls. The ribbon then calls GetPressed, which reads the flags back
 * from the draft shown in the control's explorer or inspector. The send hook reads the same flags:
 * a VIP draft is refused, a move-after-sending draft opens the SmartMove dialog, and both flags
 * are removed before the message goes out. COM objects obtained here are released in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using calriRa.Core;
using calriRa.Helpers;
using calriRa.Model;
using calriRa.Modules.SmartMove;
using calriRa.Ribbon;
using Exception = System.Exception;

namespace calriRa.Modules.ComposeTools
{
    public class ComposeTools : Module
    {
        /// <summary>
        /// Subscribes to send, inline-response and new-inspector events, so the send checks run for
        /// each outgoing item and the toggle buttons refresh whenever another draft appears.
        /// </summary>
        public ComposeTools()
        {
            Globals.OlApp.ItemSend += OlApp_ItemSend;
            Globals.Session.ExplorerInlineResponse += Session_ExplorerInlineResponse;
            Globals.Session.InspectorsNewInspector += Session_InspectorsNewInspector;
        }

        /// <summary>
        /// Runs before Outlook sends an item, and setting cancel to true stops the send. Only
        /// MailItems are checked. Any error is logged without cancelling, so a failure here lets
        /// the message go out.
        /// </summary>
        private void OlApp_ItemSend(object item, ref bool cancel)
        {
            try
            {
                if (item is MailItem mailItem)
                {
                    // A draft marked VIP cannot be sent: the user is warned and the send is
                    // cancelled, and the flag stays on the draft.
                    if (OutlookHelpers.GetBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroVIPDraft") == true)
                    {
                        UiHelpers.ShowWarning(ResourceManager.GetString("VIPDraft_Warning"));
                        cancel = true;
                        return;
                    }

                    // For a draft marked to move after sending, the SmartMove dialog is shown for
                    // this one item with true as its second argument. Cancelling that dialog
                    // cancels the send as well.
                    if (OutlookHelpers.GetBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending") == true)
                    {
                        List<object> items = new List<object>();
                        items.Add(mailItem);

                        using (var smartMoveForm = new SmartMoveForm(items, true))
                        {
                            if (smartMoveForm.ShowDialog(OutlookHelpers.GetActiveIWin32Window()) == DialogResult.Cancel)
                            {
                                cancel = true;
                                return;
                            }
                        }
                    }

                    // Both markers are deleted only once the send is going ahead, so the sent
                    // message carries neither flag. On the cancelled paths above they stay on the
                    // draft.
                    OutlookHelpers.DeleteProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroVIPDraft");
                    OutlookHelpers.DeleteProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending");
                }                
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                // The item passed in by the event is released here whatever happened above.
                Marshal.ReleaseComObject(item);
            }
        }
        
        /// <summary>
        /// Dispatches ribbon button ids; an id not listed does nothing.
        /// </summary>
        public override void Execute(string id, object sender, string tag)
        {
            switch (id)
            {
                case "SortRecipients":
                    SortRecipients();
                    break;

                case "MoveAfterSending":
                    ToggleMoveAfterSending();
                    break;

                case "VIPDraft":
                    ToggleVIPDraft();
                    break;
            }
        }

        /// <summary>
        /// Reorders the active draft's recipients alphabetically within To, Cc and Bcc by reading
        /// them all out, removing them all and adding them back sorted. The draft is saved both
        /// before reading and after rebuilding.
        /// </summary>
        private void SortRecipients()
        {
            MailItem mailItem = null;
            Recipients rcps = null;
            
            try
            {
                mailItem = OutlookHelpers.GetActiveMailItem();
                               
                if (mailItem != null)
                {
                    mailItem.Save();
                    rcps = mailItem.Recipients;

                    List<string> toList = new List<string>();
                    List<string> ccList = new List<string>();
                    List<string> bccList = new List<string>();
                    bool unreadable = false;

                    foreach (Recipient rcp in rcps)
                    {
                        try
                        {
                            // Each entry is stored as the display name, then '¦' and the value of
                            // this MAPI property when it is not blank. Sorting therefore orders by
                            // name while keeping the address for the re-add. A recipient without
                            // an address is kept as its name alone.
                            string smtpAddress = OutlookHelpers.GetStringProperty(rcp, "http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                            smtpAddress = !string.IsNullOrWhiteSpace(smtpAddress) ? "¦" + smtpAddress : "";
                            
                            // Only To, Cc and Bcc entries are collected into the three lists.
                            switch (rcp.Type)
                            {
                                case (int)OlMailRecipientType.olTo:
                                    toList.Add(rcp.Name + smtpAddress);
                                    break;

                                case (int)OlMailRecipientType.olCC:
                                    ccList.Add(rcp.Name + smtpAddress);
                                    break;

                                case (int)OlMailRecipientType.olBCC:
                                    bccList.Add(rcp.Name + smtpAddress);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            UiHelpers.LogError(ex);
                            unreadable = true;
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(rcp);
                        }
                    }

                    // A recipient that could not be read would be removed and never added back,
                    // so the list is left as it is.
                    if (unreadable) return;

                    toList.Sort();
                    ccList.Sort();
                    bccList.Sort();

                    // Removal runs from Count down to 1 because the collection is 1-based and each
                    // removal shifts later indices down. With 3 recipients it removes index 3,
                    // then 2, then 1.
                    for (int i = rcps.Count; i > 0; i--)
                    {
                        rcps.Remove(i);
                    }

                    AddRecipients(rcps, toList, OlMailRecipientType.olTo);
                    AddRecipients(rcps, ccList, OlMailRecipientType.olCC);
                    AddRecipients(rcps, bccList, OlMailRecipientType.olBCC);

                    // ResolveAll matches the re-added names or addresses against the address books
                    // before the draft is saved.
                    rcps.ResolveAll();
                    mailItem.Save();
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                if (rcps != null) Marshal.ReleaseComObject(rcps);
                if (mailItem != null) Marshal.ReleaseComObject(mailItem);
            }
        }

        /// <summary>
        /// Re-adds each entry with the given type, in list order. Split('¦').Last() takes the
        /// address part from "Name¦address" and the whole string from "Name" when there is no
        /// separator. A recipient that fails to add is logged, and the rest are still added.
        /// </summary>
        private void AddRecipients(Recipients rcps, List<string> list, OlMailRecipientType type)
        {
            foreach (string entry in list)
            {
                string nameOrAddress = entry.Split('¦').Last();
                Recipient rcp = null;

                try
                {
                    rcp = rcps.Add(nameOrAddress);
                    rcp.Type = (int)type;
                }
                catch (Exception ex)
                {
                    UiHelpers.LogError(ex);
                }
                finally
                {
                    if (rcp != null) Marshal.ReleaseComObject(rcp);
                }
            }
        }

        /// <summary>
        /// Flips the move-after-sending flag on the active draft. The ribbon buttons are refreshed
        /// afterwards even when no draft was found or the change failed, so they show whatever
        /// state is stored.
        /// </summary>
        private void ToggleMoveAfterSending()
        {
            MailItem mailItem = null;
                        
            try
            {
                mailItem = OutlookHelpers.GetActiveMailItem();

                if (mailItem != null)
                {
                    OutlookHelpers.ToggleBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending");
                    OutlookHelpers.InvalidateDraft(mailItem);
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                if (mailItem != null) Marshal.ReleaseComObject(mailItem);
            }

            InvalidateMoveAfterSending();
        }

        private void InvalidateMoveAfterSending()
        {
            // Invalidating makes the ribbon call GetPressed again for each of the two control ids
            // of this command.
            RibbonManager.InvalidateControl("calriRa.ComposeTools.MoveAfterSending-1");
            RibbonManager.InvalidateControl("calriRa.ComposeTools.MoveAfterSending-2");
        }

        /// <summary>
        /// Same steps as ToggleMoveAfterSending, applied to the VIP draft flag that OlApp_ItemSend
        /// uses to block sending.
        /// </summary>
        private void ToggleVIPDraft()
        {
            MailItem mailItem = null;

            try
            {
                mailItem = OutlookHelpers.GetActiveMailItem();

                if (mailItem != null)
                {
                    OutlookHelpers.ToggleBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroVIPDraft");
                    OutlookHelpers.InvalidateDraft(mailItem);
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                if (mailItem != null) Marshal.ReleaseComObject(mailItem);
            }

            InvalidateVIPDraft();
        }

        private void InvalidateVIPDraft()
        {
            RibbonManager.InvalidateControl("calriRa.ComposeTools.VIPDraft-1");
            RibbonManager.InvalidateControl("calriRa.ComposeTools.VIPDraft-2");
        }

        /// <summary>
        /// A new inline reply may show a different draft, so both toggles are refreshed to read its
        /// flags.
        /// </summary>
        private void Session_ExplorerInlineResponse(object sender, ExplorerInlineResponseEventArgs e)
        {
            InvalidateMoveAfterSending();
            InvalidateVIPDraft();
        }

        private void Session_InspectorsNewInspector(object sender, InspectorsNewInspectorEventArgs e)
        {
            // A newly opened inspector gets the same refresh, which also lets GetPressed apply the
            // always-move default to its draft.
            InvalidateMoveAfterSending();
            InvalidateVIPDraft();
        }
        
        /// <summary>
        /// Reports the toggle state for the draft in the window that owns the control: the inline
        /// reply for an explorer, or the current item for an inspector. Ids other than the two
        /// toggles, a missing draft or an error all give false.
        /// </summary>
        public override bool GetPressed(string id, string tag = null, object control = null)
        {
            if (id != "MoveAfterSending" && id != "VIPDraft") return false;
            
            object explorerOrInspector = null;
            MailItem mailItem = null;

            try
            {
                if (control is IRibbonControl ribbonControl)
                {
                    explorerOrInspector = ribbonControl.Context;

                    if (explorerOrInspector is Explorer explorer)
                    {
                        mailItem = explorer.ActiveInlineResponse;
                    }
                    else if (explorerOrInspector is Inspector inspector)
                    {
                        mailItem = inspector.CurrentItem;
                    }
                }

                if (mailItem != null)
                {
                    switch (id)
                    {
                        case "MoveAfterSending":
                            bool? mas = OutlookHelpers.GetBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending", null);
                            // When the draft has no flag yet and the alwaysMoveAfterSending
                            // setting is on, the default is written onto the draft, so both the
                            // button and the send check see it. Once the flag exists, even as
                            // false, the setting no longer applies. For example, a new draft with
                            // the setting on shows pressed and is moved on send unless the user
                            // untoggles it.
                            if (mas == null && Settings.Read("alwaysMoveAfterSending", false))
                            {
                                OutlookHelpers.SetBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending", true);
                                OutlookHelpers.InvalidateDraft(mailItem);
                                return true;
                            }
                            return mas ?? false;

                        case "VIPDraft":
                            return OutlookHelpers.GetBoolProperty(mailItem, "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroVIPDraft");
                    }
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                if (mailItem != null) Marshal.ReleaseComObject(mailItem);
                // The control's context window is released as well as the draft.
                if (explorerOrInspector != null) Marshal.ReleaseComObject(explorerOrInspector);
            }

            return false;
        }

        public override void OnActionToggle(string id, bool pressed, string tag = null, object control = null)
        {
            // Without a valid license the toggle is not applied. Invalidating the control makes
            // the ribbon ask GetPressed again, so the button shows the stored state instead of the
            // clicked one.
            if (!LicenseManager.LicenseValid)
            {
                RibbonManager.InvalidateControl(((IRibbonControl)control).Id);
                return;
            }

            switch (id)
            {
                case "MoveAfterSending":
                    ToggleMoveAfterSending();
                    break;

                case "VIPDraft":
                    ToggleVIPDraft();
                    break;
            }
        }
    }
}

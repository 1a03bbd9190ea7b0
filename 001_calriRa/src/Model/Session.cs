/*
 * Session hooks Outlook's Explorers and Inspectors collections when it is built and keeps them
 * until Dispose. Each explorer, whether open at start or opened later, gets its own lambda on
 * InlineResponse that raises ExplorerInlineResponse with the item. New inspectors are raised
 * unchanged as InspectorsNewInspector. The handler dictionary is the state shared with Dispose,
 * which walks it to unhook and release each explorer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using calriRa.Helpers;

namespace calriRa.Model
{
    public class ExplorerInlineResponseEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public ExplorerInlineResponseEventArgs(object item)
        {
            Item = item;
        }
    }

    public class InspectorsNewInspectorEventArgs : EventArgs
    {
        public Inspector Inspector { get; private set; }

        public InspectorsNewInspectorEventArgs(Inspector inspector)
        {
            Inspector = inspector;
        }
    }

    /// <summary>
    /// Passes Outlook's window events on to the modules: an inline response opened in any explorer,
    /// also one opened later, and a new inspector. Dispose unhooks them all.
    /// </summary>
    public class Session : IDisposable
    {
        private Explorers explorers;
        private Inspectors inspectors;
        /// <summary>
        /// Dispose can remove only the delegate that was added; a new lambda with the same body
        /// would not unsubscribe, so each one is kept here per explorer.
        /// </summary>
        private readonly Dictionary<Explorer, ExplorerEvents_10_InlineResponseEventHandler> explorerHandlers = new Dictionary<Explorer, ExplorerEvents_10_InlineResponseEventHandler>();

        public event EventHandler<ExplorerInlineResponseEventArgs> ExplorerInlineResponse;

        public event EventHandler<InspectorsNewInspectorEventArgs> InspectorsNewInspector;

        public Session(Application application)
        {
            explorers = application.Explorers;
            inspectors = application.Inspectors;
            // Explorers already open when the session starts are hooked the same way as ones
            // opened later.
            foreach (Explorer explorer in explorers)
            {
                Explorers_NewExplorer(explorer);
            }
            explorers.NewExplorer += Explorers_NewExplorer;
            inspectors.NewInspector += Inspectors_NewInspector;
        }

        private void Explorers_NewExplorer(Explorer explorer)
        {
            ExplorerEvents_10_InlineResponseEventHandler handler = item => ExplorerInlineResponse?.Invoke(this, new ExplorerInlineResponseEventArgs(item));
            explorer.InlineResponse += handler;
            // Each explorer is hooked once, because Add throws for a key that is already present.
            explorerHandlers.Add(explorer, handler);
        }

        private void Inspectors_NewInspector(Inspector inspector)
        {
            InspectorsNewInspector?.Invoke(this, new InspectorsNewInspectorEventArgs(inspector));
        }

        public void Dispose()
        {
            foreach (var kv in explorerHandlers)
            {
                // The handler is removed before the explorer is released, while the COM object can
                // still be used.
                kv.Key.InlineResponse -= kv.Value;
                OutlookHelpers.Release(kv.Key);
            }
            explorerHandlers.Clear();
            // Fields are set to null after release, so a second Dispose skips these steps.
            if (explorers != null)
            {
                explorers.NewExplorer -= Explorers_NewExplorer;
                OutlookHelpers.Release(explorers);
                explorers = null;
            }
            if (inspectors != null)
            {
                inspectors.NewInspector -= Inspectors_NewInspector;
                OutlookHelpers.Release(inspectors);
                inspectors = null;
            }
        }
    }
}

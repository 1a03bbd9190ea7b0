// Stand-in for the Office core interop assembly (Microsoft.Office.Core), which no registry here
// serves: only the members the add-in calls. VARIANT members are dynamic, as embedded interop
// types give them.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
        void InvalidateControlMso(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        dynamic Context { get; }
        string Tag { get; }
    }

    public interface CommandBars
    {
        string GetLabelMso(string idMso);
        void ExecuteMso(string idMso);
    }
}

using System.Drawing;
using System.Resources;

namespace calriRa.Modules
{
    /// <summary>
    /// Base of every module. The ribbon and the shortcuts call a module with the command id, e.g.
    /// "OpenErrorLog" of "calriRa.Admin.OpenErrorLog"; labels and images come from the module's
    /// resources as "{id}_Label" and "{id}_Image".
    /// </summary>
    public abstract class Module
    {
        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Modules run only with a valid license unless they allow otherwise.
        /// </summary>
        public bool AllowUnlicensed { get; set; } = false;

        public bool AllowShortcuts { get; set; } = true;

        public abstract void Execute(string id, object sender, string tag);

        public virtual string GetLabel(string id, string tag = null, object control = null)
        {
            return ResourceManager.GetString(id + "_Label");
        }

        /// <summary>
        /// Null when the module has no image for the id.
        /// </summary>
        public virtual Bitmap GetImage(string id, string tag = null, object control = null)
        {
            return ResourceManager.GetObject(id + "_Image") as Bitmap;
        }

        public virtual bool GetVisible(string id, string tag = null, object control = null)
        {
            return true;
        }

        public virtual bool GetPressed(string id, string tag = null, object control = null)
        {
            return false;
        }

        public virtual void OnActionToggle(string id, bool pressed, string tag = null, object control = null)
        {
            Execute(id, control, tag);
        }
    }
}

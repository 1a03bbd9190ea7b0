// Test data: a module of the extension library Ext.dll, known to the add-in as "Ext.Mail".
namespace Ext.Modules.Mail
{
    public class Mail : calriRa.Modules.Module
    {
        public override void Execute(string id, object sender, string tag)
        {
        }
    }
}

namespace Ext.Resources.Modules.Mail
{
    internal class Mail
    {
    }
}

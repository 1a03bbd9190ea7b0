/*
 * Wraps a Redemption attachment and copies its file name at construction into a separately
 * settable FileName, beside two caller-set flags.
 */
using calriRa.Core;
using calriRa.Helpers;
using Redemption;

namespace calriRa.Model
{
    public class Attachment
    {
        public RDOAttachment RDOAttachment { get; private set; }

        public string FileName { get; set; }

        public bool FileExists { get; set; }

        public bool Replace { get; set; }

        public Attachment(RDOAttachment att)
        {
            RDOAttachment = att;
            FileName = att.FileName;
        }
    }
}

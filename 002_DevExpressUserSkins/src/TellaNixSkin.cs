/*
 * Exposes two fixed pairs of strings through a class that holds no state.
 */
namespace DevExpress.UserSkins
{
    public class TellaNixSkin
    {
        public TellaNixSkin()
        {

        }

        /// <summary>
        /// Each read builds a new array, so callers may change it without affecting later reads.
        /// </summary>
        public string[] SkinInfo1 { get { return new string[2] { "calriRa", "calrira." }; } }
        public string[] SkinInfo2 { get { return new string[2] { "calriRa_borderless", "calrira_borderless." }; } }
    }
}

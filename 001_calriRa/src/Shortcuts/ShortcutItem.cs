/*
 * Holds one entry of a command tree, linked to its parent through ParentID, with a label, an image
 * index and an optional Shortcut. Equality and hashing use only ID, so two items with the same ID
 * are one key in a set or dictionary.
 */
namespace calriRa.Shortcuts
{
    public class ShortcutItem
    {
        public string ID { get; set; }
        public string ParentID { get; set; }
        public int ImageIndex { get; set; }
        public string Label { get; set; }

        public Shortcut Shortcut { get; set; }

        /// <summary>
        /// Display text of the shortcut, or "" when the item has none.
        /// </summary>
        public string Keys => this.Shortcut != null ? this.Shortcut.Text : "";

        public ShortcutItem(string id, string parentId, int imageIndex, string label, Shortcut shortcut = null)
        {
            ID = id;
            ParentID = parentId;
            ImageIndex = imageIndex;
            Label = label;
            if (shortcut != null)
            {
                this.Shortcut = shortcut;
            }
            else if (id != "OL" && id != "EE")
            {
                this.Shortcut = new Shortcut(id);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (obj == this)
            {
                return true;
            }
            else if (obj.GetType() != GetType())
            {
                return false;
            }
            else
            {
                // The type is already checked, so the cast always succeeds and the typed overload
                // decides.
                return Equals(obj as ShortcutItem);
            }
        }

        public bool Equals(ShortcutItem other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                // Label, ParentID and Shortcut play no part in equality.
                return other.ID == ID;
            }
        }

        /// <summary>
        /// Equal items give the same hash, so an item is one key in a dictionary or set.
        /// </summary>
        public override int GetHashCode()
        {
            return ID == null ? 0 : ID.GetHashCode();
        }
    }
}

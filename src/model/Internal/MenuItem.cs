/*
 * Menu entry for binding: separators get a different text colour and no icon, while other entries
 * get the icon and the other colour.
 */
namespace Belvara.model.Internal
{
    public class MenuItem
    {
        public int ItemId { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public bool IsSeparator { get; set; }
        public bool IsNotSeparator => !this.IsSeparator;

        public string TextColor => !this.IsSeparator ? "#212121" : "#757575";

        public bool IconVisible => !IsSeparator;
    }
}

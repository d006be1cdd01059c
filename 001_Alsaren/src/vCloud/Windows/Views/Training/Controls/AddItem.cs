using System.Windows.Controls;

namespace vCloud.Windows.Views.Training.Controls
{
    /// <summary>
    /// ListBoxItem for Adding new Item
    /// </summary>
    public class AddItem : ListBoxItem
    {
        /// <summary>
        /// A separate type, so the style in BackgroundSelectView can attach its click handler to
        /// the add tile only.
        /// </summary>
        public AddItem()
        {
        }
    }
}

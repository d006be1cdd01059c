/*
 * Code-behind for a search bar control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for BasicDataSharedSearchBar.xaml
    /// </summary>
    public partial class BasicDataSharedSearchBar : UserControl
    {
        #region Constructors

        public BasicDataSharedSearchBar()
        {
            InitializeComponent();
        }

        #endregion
    }
}

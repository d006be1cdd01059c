/*
 * Code-behind for the parameter items control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// Interaction logic for ParameterItems.xaml
    /// </summary>
    public partial class ParameterItems : UserControl
    {
        #region Constructors

        public ParameterItems()
        {
            InitializeComponent();
        }

        #endregion
    }
}

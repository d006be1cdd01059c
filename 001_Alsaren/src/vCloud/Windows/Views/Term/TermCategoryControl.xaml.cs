namespace vCloud.Windows.Views.Term
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TermCategoryControl.xaml
    /// </summary>
    public partial class TermCategoryControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermCategoryControl" /> class.
        /// </summary>
        public TermCategoryControl()
        {
            // The control only builds its XAML-defined content; its behaviour comes from the
            // bindings.
            this.InitializeComponent();
        }
    }
}

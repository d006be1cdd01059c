namespace vCloud.Windows.Views.Term
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TermItemDescriptionControl.xaml
    /// </summary>
    public partial class TermItemDescriptionControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermItemDescriptionControl" /> class.
        /// </summary>
        public TermItemDescriptionControl()
        {
            // The control only builds its XAML-defined content; its behaviour comes from the
            // bindings.
            this.InitializeComponent();
        }
    }
}

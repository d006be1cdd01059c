namespace vCloud.Windows.Views.Term
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TermItemEditControl.xaml
    /// </summary>
    public partial class TermItemEditControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermItemEditControl" /> class.
        /// </summary>
        public TermItemEditControl()
        {
            // The control only builds its XAML-defined content; its behaviour comes from the
            // bindings.
            this.InitializeComponent();
        }
    }
}

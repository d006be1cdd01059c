namespace vCloud.Windows.Views.Term
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TermItemCreateControl.xaml.
    /// </summary>
    public partial class TermItemCreateControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermItemCreateControl" /> class.
        /// </summary>
        public TermItemCreateControl()
        {
            // The control only builds its XAML-defined content; its behaviour comes from the
            // bindings.
            this.InitializeComponent();
        }
    }
}

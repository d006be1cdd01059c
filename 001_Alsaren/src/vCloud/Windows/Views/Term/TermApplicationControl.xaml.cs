namespace vCloud.Windows.Views.Term
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TermApplicationControl.xaml
    /// </summary>
    public partial class TermApplicationControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermApplicationControl" /> class.
        /// </summary>
        public TermApplicationControl()
        {
            // The control only builds its XAML-defined content; its behaviour comes from the
            // bindings.
            this.InitializeComponent();
        }
    }
}

using System.Windows;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// 从备选人员中添加人员
    /// </summary>
    public partial class AddAssistantWindow
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="AddAssistantWindow" /> class.
        /// </summary>
        public AddAssistantWindow()
            : base(true, null)
        {
            // The dialog for picking assistants to add from the candidate people.
            this.InitializeComponent();

            // Only the header acts as the drag area for this window.
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }
    }
}

/*
 * Indicator control whose only logic runs after InitializeComponent: when the current language
 * string is exactly "Chinese", TextBlockNomal gets a margin of 60 on the left and 30 on the right.
 */
namespace vCloud.Windows.Views.Training.Controls
{
    using System.Windows.Controls;
    using Alsaren.IUS.Common.Utilities;

    /// <summary>
    /// Interaction logic for ChatAreaIndicator.xaml
    /// </summary>
    public partial class ChatAreaIndicator : UserControl
    {
        public ChatAreaIndicator()
        {
            InitializeComponent();
            if (TranslateHelper.CurrentLanguage=="Chinese")
            {
                this.TextBlockNomal.Margin = new System.Windows.Thickness(60,0,30,0);
            }
        }
    }
}

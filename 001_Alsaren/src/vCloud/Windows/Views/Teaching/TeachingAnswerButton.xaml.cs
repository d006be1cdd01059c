/*
 * Code-behind for an answer button control that does nothing beyond loading its XAML in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.XunFeiAudio;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for TeachingAnswerButton.xaml
    /// </summary>
    public partial class TeachingAnswerButton : UserControl
    {
        public TeachingAnswerButton()
        {
            InitializeComponent();
        }
    }
}

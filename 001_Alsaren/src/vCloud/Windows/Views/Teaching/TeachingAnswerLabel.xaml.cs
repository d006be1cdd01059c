/*
 * Code-behind for an answer label control that does nothing beyond loading its XAML in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.XunFeiAudio;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for TeachingAnswerLabel.xaml
    /// </summary>
    public partial class TeachingAnswerLabel : UserControl
    {
        public TeachingAnswerLabel()
        {
            InitializeComponent();
        }
    }
}

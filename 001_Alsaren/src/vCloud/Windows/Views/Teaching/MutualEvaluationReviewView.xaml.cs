/*
 * Modal window for reviewing a mutual evaluation; it passes true to the ModalWindow base
 * constructor and only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// MutualEvaluationReviewView.xaml 的交互逻辑
    /// </summary>
    public partial class MutualEvaluationReviewView : ModalWindow
    {
        public MutualEvaluationReviewView() : base(true)
        {
            InitializeComponent();
        }
    }
}

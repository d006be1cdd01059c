/*
 * Modal window showing a mutual evaluation result; it passes true to the ModalWindow base
 * constructor and only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// MutualEvaluationResultView.xaml 的交互逻辑
    /// </summary>
    public partial class MutualEvaluationResultView : ModalWindow
    {
        public MutualEvaluationResultView() : base(true)
        {
            InitializeComponent();
        }
    }
}

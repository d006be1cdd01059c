/*
 * Code-behind for a XAML panel whose constructor does nothing beyond loading its markup.
 */
namespace Alsaren.Presentation.Shell.FourD.CommonPanel
{
    /// <summary>
    /// SpinLablesOnPortable.xaml 的交互逻辑
    /// </summary>
    public partial class SpinLablesOnPortable
    {
        public SpinLablesOnPortable()
        {
            this.InitializeComponent();
        }
    }
}

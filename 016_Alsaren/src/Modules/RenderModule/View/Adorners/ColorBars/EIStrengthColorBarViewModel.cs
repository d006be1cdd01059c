using System.Diagnostics.CodeAnalysis; using Alsaren.Models.Adorners.ColorBars;
namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// view model for <see cref="EIStrengthColorBar"/>
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class EIStrengthColorBarViewModel : ColorBarViewModel<EIStrengthColorBar>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIStrengthColorBarViewModel"/> class.
        /// </summary>
        /// <param name="colorBar">The color bar.</param>
        public EIStrengthColorBarViewModel(EIStrengthColorBar colorBar)
            : base(colorBar)
        {
        }
    }
}

using System.Diagnostics.CodeAnalysis;using Alsaren.Models.Adorners.ColorBars;

namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// view model for <see cref="TissueColorBar"/>
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class TissueColorBarViewModel : ColorBarViewModel<TissueColorBar>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TissueColorBarViewModel"/> class.
        /// </summary>
        /// <param name="colorBar">The color bar.</param>
        public TissueColorBarViewModel(TissueColorBar colorBar)
            : base(colorBar)
        {
        }
    }
}

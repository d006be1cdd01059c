using System.Diagnostics.CodeAnalysis; using Alsaren.Models.Adorners.ColorBars; using Alsaren.Infrastructure.Utilities;
namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// view model for <see cref="FlowColorBar"/>
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class FlowColorBarViewModel : ColorBarViewModel<FlowColorBar>
    {
        /// <summary>
        /// Gets the max text.
        /// </summary>
        public string Max
        {
            get { return Adorner.Max; }
        }

        /// <summary>
        /// Gets the min text.
        /// </summary>
        public string Min
        {
            get { return Adorner.Min; }
        }

        /// <summary>
        /// Gets the unit description.
        /// </summary>
        public string Unit
        {
            // The unit enum is shown through its description text.
            get { return Adorner.Unit.GetDescription(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowColorBarViewModel"/> class.
        /// </summary>
        /// <param name="colorBar">the model.</param>
        public FlowColorBarViewModel(FlowColorBar colorBar)
            : base(colorBar)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="viewPortChanged">if set to <c>true</c> [view port changed].</param>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // The base update raises Origin, Bounds and Fill first, then the text properties
            // follow.
            base.OnUpdate(viewPortChanged);

            RaisePropertyChanged(() => Max);
            RaisePropertyChanged(() => Min);
            RaisePropertyChanged(() => Unit);
        }
    }
}

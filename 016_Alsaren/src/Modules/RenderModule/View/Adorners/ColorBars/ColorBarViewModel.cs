using System.Diagnostics.CodeAnalysis; using System.Windows; using System.Windows.Media; 
using Alsaren.Models.Adorners.ColorBars;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// View model for <see cref="ColorBar"/>
    /// </summary>
    /// <typeparam name="T">The type of the color bar.</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public abstract class ColorBarViewModel<T> : SychroAdornerViewModel<T>
        where T : ColorBar
    {
        /// <summary>
        /// Gets the fill.
        /// </summary>
        public Brush Fill
        {
            // These properties read straight through to the model, so they only reach bindings
            // when OnUpdate raises their change notifications.
            get { return Adorner.Fill; }
        }

        /// <summary>
        /// Gets the rectangle.
        /// </summary>
        public Rect Bounds
        {
            get { return Adorner.Bounds; }
        }


        /// <summary>
        /// Gets the origin.
        /// </summary>
        public Point Origin
        {
            get { return Adorner.Origin; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBarViewModel{T}"/> class.
        /// </summary>
        /// <param name="colorBar">color bar.</param>
        protected ColorBarViewModel(T colorBar)
            : base(colorBar,null)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="viewPortChanged">if set to <c>true</c> [view port changed].</param>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // Every update notifies all three properties, because the model may have changed any
            // of them and the values are not cached here.
            RaisePropertyChanged(() => Origin);
            RaisePropertyChanged(() => Bounds);
            RaisePropertyChanged(() => Fill);
        }
    }
}

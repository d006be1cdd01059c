namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// View for <see cref="EIStrengthColorBar"/>.
    /// </summary>
    public class EIStrengthColorBarView: ColorBarView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIStrengthColorBarView"/> class.
        /// </summary>
        public EIStrengthColorBarView()
        {
        }
    }
}

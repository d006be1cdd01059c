namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{ 
    /// <summary>
    /// View for <see cref="TissueColorBar"/>.
    /// </summary>
    public class TissueColorBarView: ColorBarView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TissueColorBarView"/> class.
        /// </summary>
        public TissueColorBarView() 
        {
        }
    }
}

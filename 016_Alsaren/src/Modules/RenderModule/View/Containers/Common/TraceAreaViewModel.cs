/*
 * Trace area of a visual view: it builds on VisualAreaViewModel, ignores hit tests, and prefixes
 * the base mode name with a fixed run of spaces.
 */
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    using Alsaren.Modules.RenderModule.View.Adorners;

    /// <summary> TraceAreaViewModel </summary>
    public class TraceAreaViewModel : VisualAreaViewModel
    {
        #region Constructor

        public TraceAreaViewModel(VisualViewModel owner)
            : base(owner)
        {
            IsHitTestVisible = false;
        }

        #endregion //end of constructor

        protected override string GetModeName()
        {
            return string.Format("                                         {0}", base.GetModeName());
        }
    }
}

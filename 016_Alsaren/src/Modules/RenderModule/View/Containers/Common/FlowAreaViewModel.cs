/*
 * Tissue area view model variant whose mode name is the base class's mode name with a fixed run of
 * spaces in front.
 */
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public class FlowAreaViewModel : TissueAreaViewModel
    {
        public FlowAreaViewModel(VisualViewModel owner)
            : base(owner)
        {
        }

        protected override string GetModeName()
        {
            return string.Format("                     {0}", base.GetModeName());
        }
    }
} 

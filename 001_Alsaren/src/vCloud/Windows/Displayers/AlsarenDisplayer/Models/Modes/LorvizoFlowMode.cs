using System.Linq;
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoFlowMode : LorvizoMode, IFlow
    {
        /// <summary>
        /// Flow的VisualArea
        /// </summary>
        private readonly IVisualArea _visualArea;

        /// <summary>
        /// Always false in this mode.
        /// </summary>
        public bool SynchroWithCF { get; private set; }

        public LorvizoFlowMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
            SynchroWithCF = false;
            // Needs a tissue area already on the visual, so the tissue mode must be built first.
            // Without one, _visualArea stays null and Dispose has nothing to remove.
            var visualArea = (LorvizoTissueArea)(Visual.VisualAreas.FirstOrDefault(x => x is LorvizoTissueArea));
            if (visualArea != null)
            {
                // The flow area is built on top of the tissue area and shares its geometry.
                _visualArea = new LorvizoFlowArea(visualArea);
                this.Visual.VisualAreas.Add(_visualArea);
            }
        }

        /// <inheritdoc /> 
        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Flow;
        }

        /// <exclude />
        public override void Dispose()
        {
            if (_visualArea == null)
            {
                return;
            }
            _visualArea.Adorners.Clear();
            ((LorvizoFlowArea)_visualArea).Dispose();
            this.Visual.VisualAreas.Remove(_visualArea);
        }
    }
}

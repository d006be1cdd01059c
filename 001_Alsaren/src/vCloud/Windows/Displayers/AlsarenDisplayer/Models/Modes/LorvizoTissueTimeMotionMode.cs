/*
 * Tissue time-motion mode that adds a LorvizoTimeMotionArea with seconds on X and millimetres on
 * Y, where the Doppler mode uses cm/s. It reports ModeTypeEnum.TissueTM, and Dispose clears,
 * disposes and removes the area.
 */
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Infrastructure.Enums;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoTissueTimeMotionMode : LorvizoMode, ITissueTimeMotion
    {
        /// <summary>
        /// 组织时间运动图的VisualArea
        /// </summary>
        private readonly IVisualArea _visualArea;

        public LorvizoTissueTimeMotionMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
            // The cast throws if the visual does not implement ILorvizoReplayVisual.
            _visualArea = new LorvizoTimeMotionArea((ILorvizoReplayVisual)this.Visual, Unit.s, Unit.mm);
            this.Visual.VisualAreas.Add(_visualArea);
        }

        /// <inheritdoc /> 
        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.TissueTM;
        }

        /// <exclude />
        public override void Dispose()
        {
            _visualArea.Adorners.Clear();
            ((LorvizoTimeMotionArea)_visualArea).Dispose();
            this.Visual.VisualAreas.Remove(_visualArea);
        }
    }
}

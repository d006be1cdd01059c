/*
 * Builds the Doppler mode. Its constructor creates a time-motion area with seconds on X and cm/s
 * on Y, then adds it to the visual's area list. Dispose clears that area's adorners, disposes it
 * and removes it, so the area's life is tied to the mode. The mode reports itself as
 * ModeTypeEnum.Doppler.
 */
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.vCloud.Common.Vid2.Visuals;
using Alsaren.Infrastructure.Enums;
using Unit = Alsaren.Infrastructure.Enums.Unit;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoDopplerMode : LorvizoMode, IDopplerTimeMotion
    {
        /// <summary>
        /// 声速线的VisualArea
        /// </summary>
        private readonly IVisualArea _visualArea;

        public LorvizoDopplerMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
            // Doppler trace: time along X, velocity in cm/s along Y. The visual must implement
            // ILorvizoReplayVisual.
            _visualArea = new LorvizoTimeMotionArea((ILorvizoReplayVisual)this.Visual, Unit.s, Unit.cms);
            this.Visual.VisualAreas.Add(_visualArea);
        }

        /// <inheritdoc /> 
        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Doppler;
        }

        /// <exclude />
        public override void Dispose()
        {
            // Teardown runs in this order: clear adorners, dispose the area, then remove it. The
            // base Dispose is not called, but the LorvizoMode version is empty, so nothing is
            // skipped.
            _visualArea.Adorners.Clear();
            ((LorvizoTimeMotionArea)_visualArea).Dispose();
            this.Visual.VisualAreas.Remove(_visualArea);
        }
    }
}

/*
 * Tissue mode that adds a LorvizoTissueArea to the visual when constructed and removes it on
 * Dispose. A flow mode built afterwards on the same visual finds this area and attaches its flow
 * area to it. TViewOn starts false and is only stored here.
 */
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using Alsaren.vCloud.Common.Vid2.Visuals;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoTissueMode : LorvizoMode, ITissue
    {
        /// <summary>
        /// 组织的VisualArea
        /// </summary>
        private readonly IVisualArea _visualArea;

        /// <summary>
        /// 是否打开了TVew
        /// </summary>
        /// <value> true if [TView on]; otherwise, false.</value>
        public bool TViewOn { get; set; }

        public LorvizoTissueMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {        
            TViewOn = false;
            // The visual must implement ILorvizoReplayVisual, or the cast throws.
            _visualArea = new LorvizoTissueArea((ILorvizoReplayVisual)this.Visual);
            this.Visual.VisualAreas.Add(_visualArea);
        }

        /// <inheritdoc />         
        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Tissue;
        }

        /// <exclude />
        public override void Dispose()
        {
            // Adorners are cleared before the area is disposed and removed. The empty base Dispose
            // is not called.
            _visualArea.Adorners.Clear();
            ((LorvizoTissueArea)_visualArea).Dispose();
            this.Visual.VisualAreas.Remove(_visualArea);
        }
    }
}

using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    ///     Define the TM visual area.
    /// </summary>
    public class TimeMotionArea : VisualArea<TimeMotionViewPort>
    {
        public int Index;

        /// <summary>
        ///     Initial a TM area along with its original tissue area.
        /// </summary>
        /// <param name="index">And adorner identify index</param>
        public TimeMotionArea(IVisual visual,int index=0)
            : base(visual)
        {
            Index = index;
            ViewPort = new TimeMotionViewPort(this);
            VisualAreaType = VisualAreaTypeEnum.TimeMotion;
            // Index 0 keeps the plain type name as Id; other indexes append the number, e.g. index
            // 2 gives "TimeMotionArea2".
            if (index!=0)
            {
               Id+= index.ToString();
            }
        }
        
        protected override void OnModeChanged()
        {
            // The area type follows the mode and must be set before the base raises ModeChanged so
            // handlers see the new type.
            if (Mode is IDopplerTimeMotion)
                VisualAreaType = VisualAreaTypeEnum.DopplerTimeMotion;
            else if (Mode is ITissueTimeMotion)
                VisualAreaType = VisualAreaTypeEnum.TissueTimeMotion;
            else
                VisualAreaType = VisualAreaTypeEnum.TimeMotion;

            
            base.OnModeChanged();
        }

        /// <summary>
        ///     Assocaite with current mode. Add the associate Doppler mode to the accessories list.
        /// </summary>
        /// <param name="mode"></param>
        public override void AssociateMode(IMode mode)
        {
            var multiGateDoppler = mode as IMultiGateDoppler;
            // With multi-gate Doppler on, the area with index 0 ignores the mode and keeps its
            // current one; indexed areas accept it.
            if (multiGateDoppler != null && multiGateDoppler.MultiGateOn && Index == 0)
            {
                
            }
            else
                base.AssociateMode(mode);
        }
        /// <summary>
        /// Cast the FirstOrDefault to the appropriate adorner.
        /// </summary>
        public object GetAdorner<T>()
        {
            // The cast throws when T is a value type and no match is found; for reference types a
            // miss returns null.
            T adorner = (T)(object)(this.Accessories.Find(x => x is T));
            if (adorner != null)
                return adorner;
            return null;
        }
    }
}

/*
 * Animates a GridLength linearly from From to To, using the clock's progress and keeping From's
 * unit type.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Alsaren.Presentation.Controls.CustomAnimation
{
    public class GridLengthAnimation : AnimationTimeline
    {
        #region fields

        public static readonly DependencyProperty FromProperty
            = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty
            = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        #endregion

        #region Properties

        public GridLength From
        {
            get
            {
                return (GridLength)GetValue(FromProperty);
            }
            set
            {
                SetValue(FromProperty, value);
            }
        }

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        public GridLength To
        {
            get
            {
                return (GridLength)GetValue(ToProperty);
            }
            set
            {
                SetValue(ToProperty, value);
            }
        }

        #endregion

        #region Methods

        #region override

        /// <summary>
        /// The origin and destination values passed in are ignored, so From and To must both be
        /// set. Both branches compute the same linear interpolation. For example, with From 200, To
        /// 50 and progress 0.4, the first branch gives (1 - 0.4) * 150 + 50 = 140. To's unit type
        /// is not used.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue,
                                               AnimationClock animationClock)
        {
            var fromValue = (GridLength)GetValue(FromProperty);
            var toValue = (GridLength)GetValue(ToProperty);
            if (fromValue.Value > toValue.Value)
            {
                return new GridLength(
                    (1 - animationClock.CurrentProgress.Value) * (fromValue.Value - toValue.Value) + toValue.Value,
                    fromValue.GridUnitType);
            }
            return new GridLength(
                (animationClock.CurrentProgress.Value) * (toValue.Value - fromValue.Value) + fromValue.Value,
                fromValue.GridUnitType);
        }

        /// <summary>
        /// Freezable cloning and freezing need this to create a new instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }
        #endregion
        #endregion
    }
}

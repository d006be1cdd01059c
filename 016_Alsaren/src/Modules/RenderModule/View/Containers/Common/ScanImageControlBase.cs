/*
 * Base user control for scan images that can rotate its own layout and shrink to fit when turned
 * sideways. Scale, CoerciveOffset and DisplayTarget are attached properties that inherit down the
 * element tree. The constructor binds Scale and CoerciveOffset to same-named DataContext
 * properties, so descendants can read the view model's values through the getters. Turning
 * AllowLayoutTransform on builds a rotate-then-scale group and installs it as LayoutTransform.
 * After that, changes to Rotation, ContainerHeight or the rendered size all lead to
 * UpdateTransform, which rewrites the angle and scale on those same transform objects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Color = System.Windows.Media.Color;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public abstract class ScanImageControlBase : UserControl
    {
        private RotateTransform _rotateTransform;
        private ScaleTransform _scaleTransform;
        /// <summary>
        /// The Inherits option lets any descendant read the nearest ancestor's value; B is used
        /// when no ancestor sets one.
        /// </summary>
        public static readonly DependencyProperty DisplayTargetProperty =
            DependencyProperty.RegisterAttached("DisplayTarget", typeof(DisplayTarget), typeof(ScanImageControlBase), new FrameworkPropertyMetadata(DisplayTarget.B, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.RegisterAttached("Scale", typeof(double), typeof(ScanImageControlBase), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Height changes reuse the rotation callback because the fit scale divides by it;
        /// ContainerWidth has no callback, so changing it never triggers a recompute.
        /// </summary>
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register("ContainerHeight", typeof(double), typeof(ScanImageControlBase), new PropertyMetadata(0.0, OnRotationPropertyValueChanged));

        public static readonly DependencyProperty ContainerWidthProperty =
            DependencyProperty.Register("ContainerWidth", typeof(double), typeof(ScanImageControlBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(double), typeof(ScanImageControlBase), new FrameworkPropertyMetadata(0.0, OnRotationPropertyValueChanged));

        public static readonly DependencyProperty AllowLayoutTransformProperty =
            DependencyProperty.Register("AllowLayoutTransform", typeof(bool), typeof(ScanImageControlBase), new PropertyMetadata(false, OnAllowLayoutTransformPropertyValueChanged));

        public static readonly DependencyProperty CoerciveOffsetProperty =
            DependencyProperty.RegisterAttached("CoerciveOffset", typeof(double), typeof(ScanImageControlBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.Inherits));

        protected ScanImageControlBase()
        {
            // These path bindings resolve against the DataContext, so the inherited Scale and
            // CoerciveOffset follow the view model instead of a locally set value.
            this.SetBinding(ScaleProperty, "Scale");
            this.SetBinding(CoerciveOffsetProperty, "CoerciveOffset");
        }

        public double ContainerHeight
        {
            get{return (double)GetValue(ContainerHeightProperty);}
            set{SetValue(ContainerHeightProperty, value);}
        }

        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        public bool AllowLayoutTransform
        {
            get { return (bool)GetValue(AllowLayoutTransformProperty); }
            set { SetValue(AllowLayoutTransformProperty, value); }
        } 

        private static void OnRotationPropertyValueChanged(DependencyObject d,
                                                  DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScanImageControlBase;
            if (control != null)
            {
                control.OnUpdateTransform();
            }
        }

        private static void OnAllowLayoutTransformPropertyValueChanged(DependencyObject d,
                                                  DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScanImageControlBase;
            if (control != null)
            {
                control.OnAllowLayoutTransformChanged();
            }
        }

        public static DisplayTarget GetDisplayTarget(DependencyObject obj)
        {
            return (DisplayTarget)obj.GetValue(DisplayTargetProperty);
        }

        public static void SetDisplayTarget(DependencyObject obj, DisplayTarget value)
        {
            obj.SetValue(DisplayTargetProperty, value);
        }

        public static double GetScale(DependencyObject obj)
        {
            return (double)obj.GetValue(ScaleProperty);
        }

        public static void SetScale(DependencyObject obj, double value)
        {
            obj.SetValue(ScaleProperty, value);
        }

        public static double GetCoerciveOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(CoerciveOffsetProperty);
        }

        public static void SetCoerciveOffset(DependencyObject obj, double value)
        {
            obj.SetValue(CoerciveOffsetProperty, value);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The fit scale depends on ActualWidth, so every new render size must recompute the
            // transform.
            UpdateTransform();
        }

        private void OnUpdateTransform()
        {
            UpdateTransform();
        }

        private void OnAllowLayoutTransformChanged()
        {
            if (AllowLayoutTransform)
            {
                // Rotation is added before scale. Both get their values through UpdateTransform
                // before LayoutTransform is assigned, so the first layout pass already sees the
                // right angle and scale.
                var transformGroup = new TransformGroup();
                _rotateTransform = new RotateTransform();
                _scaleTransform = new ScaleTransform();
                transformGroup.Children.Add(_rotateTransform);
                transformGroup.Children.Add(_scaleTransform);
                UpdateTransform();
                LayoutTransform = transformGroup;
            }
            else
            {
                // Resetting to identity and clearing the fields turns UpdateTransform into a no-op
                // until the flag is set again.
                LayoutTransform = Transform.Identity;
                _rotateTransform = null;
                _scaleTransform = null;
            }
        }

        private void UpdateTransform()
        {
            // Does nothing until OnAllowLayoutTransformChanged has created both transforms.
            if (AllowLayoutTransform && _rotateTransform != null && _scaleTransform !=null)
            {
                _rotateTransform.Angle = Rotation;
                var scale = 1.0;
                // Only a turn of 90 or 270 degrees, within 1e-6, moves the width onto the vertical
                // axis, where it must fit ContainerHeight. Example: ContainerHeight 400 and
                // ActualWidth 800 give 0.5, while ActualWidth 300 gives 1.33, which is capped to 1
                // so the image is never enlarged. With an ActualWidth of 0 the quotient is
                // infinity and also becomes 1. Any other angle, or ContainerHeight 0, keeps scale
                // 1.
                if (ContainerHeight > 0 && (Rotation.AlmostEquals(90, 0.000001) || Rotation.AlmostEquals(270, 0.000001)))
                {
                    scale = Math.Min(ContainerHeight/ActualWidth, 1);
                }
                _scaleTransform.ScaleX = scale;
                _scaleTransform.ScaleY = scale;
            }
        }

    }
}

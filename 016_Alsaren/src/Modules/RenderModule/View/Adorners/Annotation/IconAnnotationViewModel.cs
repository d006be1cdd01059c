/*
 * Mirrors one IconAnnotation for a view. Position and rotation are cached in notifying properties,
 * while geometry, image URI and rotation centre are read from the annotation on every get.
 * Activation drives the sync: becoming active copies the current values and then subscribes to
 * AnnotationChanged. Becoming inactive unsubscribes and leaves the last copied values in place.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.CommentModule;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule.View.Adorners.Annotation
{
    public class IconAnnotationViewModel : ActivableViewModel, IAdornerViewModel
    {
        private readonly IconAnnotation _icon;

        public Point TopLeft
        {
            get { return _topLeft; }
            private set
            {
                if (_topLeft != value)
                {
                    _topLeft = value;
                    RaisePropertyChanged(() => TopLeft);
                }
            }
        }

        /// <summary>
        /// Horizontal rotation centre as a fraction of the width, chosen from ArrowOrientation:
        /// Left gives 0, Right gives 1, Top and Bottom give 0.5, and any other value gives 0.
        /// </summary>
        public double RotateCenterX
        {
            get
            {
                switch (((IconAnnotation)Adorner).ArrowOrientation)
                {
                    case ArrowOrientation.Top:
                        return 0.5;
                    case ArrowOrientation.Left:                 
                        return 0;
                    case ArrowOrientation.Right:
                        return 1;
                    case ArrowOrientation.Bottom:
                        return 0.5;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Vertical counterpart: Bottom gives 0, Top gives 1, and Left and Right give 0.5, so Top
        /// pairs with X to give (0.5, 1), the middle of the lower edge; any other value gives 0.
        /// </summary>
        public double RotateCenterY
        {
            get
            {
                switch (((IconAnnotation) Adorner).ArrowOrientation)
                {
                    case ArrowOrientation.Bottom:
                        return 0;
                    case ArrowOrientation.Left:
                        return 0.5;
                    case ArrowOrientation.Right:
                        return 0.5;
                    case ArrowOrientation.Top:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        public Geometry Geometry
        {
            get { return ((IconAnnotation)Adorner).Geometry; }
        }

        public Uri Uri
        {
            get { return ((IconAnnotation)Adorner).Uri; }
        }

        public double Orientation
        {
            get { return _orientation; }
            private set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    RaisePropertyChanged(() => Orientation);
                }
            }
        }

        public IAdorner Adorner
        {
            get { return _icon; }
        }

        /// <summary>
        /// _icon is the only source that the properties and the handler read; becoming active right
        /// away lets OnIsActiveChanged take the first snapshot and subscribe.
        /// </summary>
        public IconAnnotationViewModel(IconAnnotation icon)
        {
            _icon = icon;
            IsActive = true;
        }

        private void OnIconAnnotationChanged(object sender, EventArgs e)
        {
            var icon = (IconAnnotation)sender;

            TopLeft = icon.TopLeft;
            Orientation = icon.Orientation;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                // Copying before subscribing means the view holds current values even if no change
                // event follows; the sender cast makes this handler valid only for IconAnnotation
                // senders.
                OnIconAnnotationChanged(_icon, EventArgs.Empty);
                _icon.AnnotationChanged += OnIconAnnotationChanged;
            }
            else
            {
                _icon.AnnotationChanged -= OnIconAnnotationChanged;
            }
        }

        private double _orientation;
        private Point _topLeft;
    }
}

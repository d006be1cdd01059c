/*
 * Two-way view model for one TextAnnotation: on activation it copies TopLeft and Content and
 * subscribes to AnnotationChanged, and on deactivation it unsubscribes. Content edits from the
 * view are written straight back to the annotation.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.CommentModule;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule.View.Adorners.Annotation
{
    public class TextAnnotationViewModel : ActivableViewModel, IAdornerViewModel
    {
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

        public string Content
        {
            get { return _content; }
            // The inequality check ends the round trip: when the annotation's change event hands
            // back the value just written, the setter sees no difference and writes nothing. For
            // example, setting "abc" stores and pushes it once, and a later assignment of "abc" is
            // ignored.
            set
            {
                if (_content != value)
                {
                    _content = value;
                    ((TextAnnotation)Adorner).Content = value;
                    RaisePropertyChanged(() => Content);
                }
            }
        }

        public IAdorner Adorner
        {
            get { return _text; }
        }

        public TextAnnotationViewModel(TextAnnotation text)
        {
            _text = text;
            IsActive = true;
        }

        private void OnTextAnnotationChanged(object sender, EventArgs e)
        {
            var text = (TextAnnotation)sender;

            TopLeft = text.TopLeft;
            Content = text.Content;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                // Snapshot taken before subscribing, so the fields match the annotation at the
                // moment of activation.
                OnTextAnnotationChanged(_text, EventArgs.Empty);
                _text.AnnotationChanged += OnTextAnnotationChanged;
            }
            else
            {
                _text.AnnotationChanged -= OnTextAnnotationChanged;
            }
        }

        private Point _topLeft;
        private string _content;
        private Thickness _containerMargin = new Thickness(0);
        private readonly TextAnnotation _text;
    }
}

/*
 * An annotation text shape: Text writes through to the feature's Text, and ending an edit with
 * blank text removes the feature from the measure manager.
 */
using System.Linq.Expressions;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AnnotationTextViewModel : AnnotationShapeBaseViewModel
    {
        /// <summary>
        /// Starts as null and is not read from the feature, so Text stays empty until it is
        /// assigned.
        /// </summary>
        private string _text;
        private bool _isEditing;

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    AnnotationFeature.Text = value;
                    OnPropertyChanged(() => Text);
                }
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                OnPropertyChanged(() => IsEditing);
                if (!_isEditing)
                {
                    // Example: "   " trims to an empty string, so leaving edit mode removes the
                    // annotation, while "a" keeps it. The check runs on every false assignment,
                    // including when IsEditing was already false.
                    if (string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(Text.Trim()))
                    {
                        CarotidMeasureManager.RemoveFeatureAction(AnnotationFeature);
                    }
                }
            }
        }

        public AnnotationTextViewModel(CarotidAnnotationFeature textFeature) : base(textFeature)
        {
        }
    }
}

/*
 * Base class for annotation shapes. It keeps the annotation feature, copies the feature's
 * AnnotationRect once into AdornerRegion, and tracks whether text editing is finished. It also
 * gives subclasses the ICarotidMeasureManager for actions on the feature.
 */
using Alsaren.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Runtime.CompilerServices;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AnnotationShapeBaseViewModel : ViewModel
    {
        protected readonly ICarotidMeasureManager CarotidMeasureManager;

        private bool _isFinished;

        private DRect _adornerRegion;

        public DRect AdornerRegion
        {
            get => _adornerRegion;
            set
            {
                // Raises PropertyChanged on every assignment; the feature's AnnotationRect is not
                // updated from here.
                _adornerRegion = value;
                OnPropertyChanged(nameof(AdornerRegion));
            }
        }

        /// <summary>
        /// 文本编辑是否完成
        /// </summary>
        public bool IsFinished
        {
            get => _isFinished;
            set
            {
                if (_isFinished != value)
                {
                    _isFinished = value;
                    // Only a real change is announced.
                    OnPropertyChanged(()=>IsFinished);
                }
            }
        }

        /// <summary>
        /// 图标在图像的中的位置
        /// </summary>
        public CarotidAnnotationFeature AnnotationFeature { get; }

        public AnnotationShapeBaseViewModel(CarotidAnnotationFeature textFeature)
        {
            CarotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            AnnotationFeature = textFeature;
            AdornerRegion = textFeature.AnnotationRect;
            // Every shape starts as unfinished.
            IsFinished = false;
        }
    }
}

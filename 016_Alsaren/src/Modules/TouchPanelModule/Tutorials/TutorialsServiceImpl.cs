// Written for the build: ITutorialsService (009 Alsaren.Mode.Interfaces.Tutorials) had no implementation. The state
// the touch panel's tutorial pages and the tutorial window share: whether tutorials are on (the setting
// ShowTutorialControlPanel, which the page hands in) and showing, the material chosen and its kind, the media
// element playing it and the window's zoom. The categories are the folders under the tutorials' media folder, each
// organ a folder in its category, each sub-item a folder in its organ. Playing a material in a replay image is the
// media renderer's, which is not here: CreateReplayImage makes none.
namespace Alsaren.Modules.TouchPanelModule.Tutorials
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using Alsaren.Infrastructure.Media;
    using Alsaren.Mode.Interfaces.Tutorials;
    using Alsaren.Models.Base;

    public class TutorialsServiceImpl : ITutorialsService
    {
        // The tutorial window starts at 400 x 400 (TutorialWindowVm); each zoom step adds or takes a quarter of that.
        private const int DefaultSize = 400;
        private const int ZoomStepSize = 100;
        private const int MinSize = 200;
        private const int MaxSize = 1000;

        private bool _isEnable;
        private bool _isTutorialing;
        private TutorialMeterialTypeEnum _tutorialMeterialType = TutorialMeterialTypeEnum.StandardImage;
        private IAlsarenMediaElement _currentMediaControl;
        private ApplicationTutorialMaterial _applicationTutorialMaterial;
        private List<TutorialCategoryInfo> _categories;
        private int _zoomingWidth = DefaultSize;
        private int _zoomHeight = DefaultSize;

        public event EventHandler ServiceIsEnableChanged;
        public event EventHandler<ZoomChangedEventArgs> ZoomChanged;
        public event EventHandler ServiceStatusChanged;
        public event EventHandler CurrentMediaControlChanged;
        public event EventHandler TutorialMaterialChanged;
        public event EventHandler TutorialMeterialTypeChanged;

        public TutorialsMode Mode
        {
            get { return TutorialsMode.Started; }
        }

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable == value) return;
                _isEnable = value;
                if (!_isEnable)
                {
                    IsTutorialing = false;
                }
                Raise(ServiceIsEnableChanged);
            }
        }

        public bool IsTutorialing
        {
            get { return _isTutorialing; }
            set
            {
                var isTutorialing = value && _isEnable;
                if (_isTutorialing == isTutorialing) return;
                _isTutorialing = isTutorialing;
                Raise(ServiceStatusChanged);
            }
        }

        public TutorialMeterialTypeEnum TutorialMeterialType
        {
            get { return _tutorialMeterialType; }
            set
            {
                if (_tutorialMeterialType == value) return;
                _tutorialMeterialType = value;
                Raise(TutorialMeterialTypeChanged);
            }
        }

        public IAlsarenMediaElement CurrentMediaControl
        {
            get { return _currentMediaControl; }
            set
            {
                if (ReferenceEquals(_currentMediaControl, value)) return;
                _currentMediaControl = value;
                Raise(CurrentMediaControlChanged);
            }
        }

        public ApplicationTutorialMaterial ApplicationTutorialMaterial
        {
            get { return _applicationTutorialMaterial; }
            set
            {
                if (ReferenceEquals(_applicationTutorialMaterial, value)) return;
                _applicationTutorialMaterial = value;
                Raise(TutorialMaterialChanged);
                Raise(ServiceStatusChanged);
            }
        }

        /// <summary>
        /// The organ of the chosen material (its Id is the organ's name).
        /// </summary>
        public TutorialOrganInfo SelectedOrgan
        {
            get
            {
                if (_applicationTutorialMaterial == null) return null;
                return Categories.SelectMany(x => x.Oragns).FirstOrDefault(x => x.Id == _applicationTutorialMaterial.Id);
            }
        }

        public ReadOnlyCollection<TutorialCategoryInfo> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new List<TutorialCategoryInfo>();
                    var mediaDirectory = new DirectoryInfo(TutorialsViewModel.MediaDirectory);
                    if (mediaDirectory.Exists)
                    {
                        foreach (var categoryDirectory in mediaDirectory.GetDirectories())
                        {
                            var category = new TutorialCategoryInfo(categoryDirectory.Name);
                            foreach (var organDirectory in categoryDirectory.GetDirectories())
                            {
                                category.AddOrganInfo(new TutorialOrganInfo(category.Id, organDirectory.Name));
                            }
                            _categories.Add(category);
                        }
                    }
                }
                return _categories.AsReadOnly();
            }
        }

        public bool CanZoomIn
        {
            get { return _isTutorialing && _zoomingWidth + ZoomStepSize <= MaxSize; }
        }

        public bool CanZoomOut
        {
            get { return _isTutorialing && _zoomingWidth - ZoomStepSize >= MinSize; }
        }

        public bool CanRestore
        {
            get { return _isTutorialing && (_zoomingWidth != DefaultSize || _zoomHeight != DefaultSize); }
        }

        public int ZoomingWidth
        {
            get { return _zoomingWidth; }
        }

        public int ZoomHeight
        {
            get { return _zoomHeight; }
        }

        public IDictionary<string, string> GetOrganSubItemsInfo(string mediaDirectory, string category, string organ)
        {
            var organDirectory = new DirectoryInfo(Path.Combine(mediaDirectory, category, organ));
            return organDirectory.GetDirectories().ToDictionary(x => x.Name, x => x.FullName);
        }

        public void ZoomIn()
        {
            if (CanZoomIn) Zoom(_zoomingWidth + ZoomStepSize, _zoomHeight + ZoomStepSize);
        }

        public void ZoomOut()
        {
            if (CanZoomOut) Zoom(_zoomingWidth - ZoomStepSize, _zoomHeight - ZoomStepSize);
        }

        public void ResetImageSize()
        {
            Zoom(DefaultSize, DefaultSize);
        }

        public IReplayImage CreateReplayImage(TutorialMeterialTypeEnum meterialType)
        {
            return null;
        }

        private void Zoom(int width, int height)
        {
            if (_zoomingWidth == width && _zoomHeight == height) return;
            _zoomingWidth = width;
            _zoomHeight = height;
            var handler = ZoomChanged;
            if (handler != null) handler(this, new ZoomChangedEventArgs(width, height));
            Raise(ServiceStatusChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}

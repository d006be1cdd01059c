/*
 * Wraps one image source pinned at a render position, as the element type that RawImage keeps in
 * its list. It is created with an image and a top-left position and can be recycled with
 * ResetValue. ResetValue raises a property change only for values that differ. Every
 * PropertyChanged notification is routed onto the main dispatcher. When the
 * FactoryDebug/ShowUpdateRate setting is "1", UpdateRenderInfo records frame timing into
 * RenderInfo and reports it to a performance service.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base.Utilities;
using Alsaren.Utilities;
namespace Alsaren.Models.Base.Visuals
{
    public abstract class PinnedImage : UpdateObjectBase, IPinnedImage, INotifyPropertyChanged
    {
        #region Events and Fields

        protected IImageSource _image;
        private readonly bool _showUpdateRate;

        private string _updateRate;

        private DPoint _renderTopLeft;


        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler UpdateRateChanged;
        #endregion
        #region Properties

        public IImageSource ImageSource
        {
            get
            {
                return _image;
            }
        }
        public DPoint RenderTopLeft
        {
            get { return _renderTopLeft; }
            // The setter only calls TryUpdate, and the RenderTopLeft notification is raised from
            // OnUpdated. It therefore follows the base update mechanism, which RawImage wraps in
            // LockOnUpdating before assigning.
            set
            {
                if (_renderTopLeft != value)
                {
                    _renderTopLeft = value;

                    TryUpdate();
                }
            }
        }

        public int Index { get; private set; }

        public bool IsSlave { get; private set; }

        public bool ShowUpdateRate { get { return _showUpdateRate; } }
        public int UpdateCounter { get; set; }
        public string UpdateRate
        {
            get { return _updateRate; }
            set
            {
                if (_updateRate != value)
                {
                    _updateRate = value;

                    RaisePropertyChanged("UpdateRate");

                    var handler = UpdateRateChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
        private string _renderInfo;
        public string RenderInfo
        {
            get { return _renderInfo; }
        }

        private double _frameRate;
        public double FrameRate
        {
            get { return _frameRate; }
            set
            {
                // Differences under 1e-6 are ignored; a new rate of 29.97 sets UpdateRate to
                // "UpdateRate:29.97".
                if (!NumericTools.AlmostEquals(_frameRate, value, 1.0e-6))
                {
                    _frameRate = value;
                    UpdateRate = string.Format("UpdateRate:{0:F2}", _frameRate);
                }
            }
        }

        #endregion

        #region Ctor



        public PinnedImage(IImageSource image, DPoint renderOrigo, bool isSlave, bool zoomReference)
        {
            _image = image;
            _renderTopLeft = renderOrigo;
            IsSlave = isSlave;
            // Index is 100 for the zoom reference image and 0 for any other image.
            Index = zoomReference ? 100 : 0;
            _showUpdateRate = ResourceManager.AppSettings("FactoryDebug", "ShowUpdateRate", "0") == "1";
        }
        /// <summary>
        /// reset value
        /// </summary>
        public void ResetValue(IImageSource image, DPoint renderOrigo, bool isSlave, bool zoomReference)
        {

            // IsSlave is overwritten without notification. The image, position and index each
            // raise PropertyChanged only when they differ from the current value.
            if (!ReferenceEquals(_image, image))
            {
                var disposer = this as IDisposable;
                if (disposer != null)
                {
                    disposer.Dispose();
                }
                _image = image;
                RaisePropertyChanged("ImageSource");
            }
            if (_renderTopLeft != renderOrigo)
            {
                _renderTopLeft = renderOrigo;
                RaisePropertyChanged("RenderTopLeft");
            }
            IsSlave = isSlave;

            var index = zoomReference ? 100 : 0;
            if (Index != index)
            {
                Index = index;
                RaisePropertyChanged("Index");
            }
        }
        #endregion
        private void RaisePropertyChanged(string propertyName)
        {
            // Off the main dispatcher thread, the call re-posts itself at Render priority and
            // returns. Handlers therefore always run on that thread, but later than the change.
            if (!ServiceManager.MainDispatcher.CheckAccess())
            {
                ServiceManager.MainDispatcher.BeginInvoke<string>(VDispatcherPriority.Render,
                    RaisePropertyChanged, propertyName);
                return;
            }

            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();
            RaisePropertyChanged("RenderTopLeft");
        }

        /// <summary>
        /// Set at construction, so the first interval measured by UpdateRenderInfo runs from
        /// creation.
        /// </summary>
        private double _lastTick = CpuClock.Current;

        public void UpdateRenderInfo(double startTimeOnDM)
        {
            // dt1 is the time since the previous call, and dt2 the time since startTimeOnDM, left
            // at 0 when that argument is 0. With UpdateCounter 7, dt2 0.0123 and dt1 0.0334,
            // RenderInfo becomes "007:12.3:33.4".
            if (_showUpdateRate)
            {
                var lastTimeOnVisual = _lastTick;

                _lastTick = CpuClock.Current;

                var dt1 = _lastTick - lastTimeOnVisual; //在Visual收到DM的时间间隔

                var dt2 = 0.0;
                if (startTimeOnDM != 0)
                {
                    dt2 = _lastTick - startTimeOnDM; //DM数据进Visual的时间(从数据到显示完毕的时间)
                }
                _renderInfo = string.Format("{0:D3}:{1:F1}:{2:F1}", UpdateCounter, 1000.0 * dt2, 1000.0 * dt1);
                RaisePropertyChanged("RenderInfo");

                var perf = ServiceManager.Instance.GetService<IRuntimePerformance>();

                // Only a positive chain length is reported, and only when the performance service
                // is registered.
                if (dt2 > 0 && perf != null)
                {
                    perf.Report("TissueDMChainLength", 1000.0 * dt2, true);
                }
            }
        }

    }
}

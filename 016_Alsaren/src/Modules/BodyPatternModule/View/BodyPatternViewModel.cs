/*
 * Presents one body pattern as an overlay on a rendered visual. It exposes the pattern's image,
 * loaded from a configured folder, along with its mark position, angle and location, a square size
 * taken from a system setting, and whether a highlight border should show. It also computes an
 * anchor point near the bottom-right corner of the displayed image. Activation subscribes to
 * events from the pattern, the visual and its viewport, the size setting, the body pattern service
 * and any 3D tissue, and deactivation removes the same handlers. Those events lead either to
 * UpdateImageRightBottomPoint or to UpdateControlState, which set properties that raise change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.BodyPatternModule.View
{
    public class BodyPatternViewModel : ActivableViewModel, IAdornerViewModel
    {
        /// <summary>
        /// Folder that the pattern's relative ImagePath is resolved against. It is fixed when the
        /// object is constructed.
        /// </summary>
        readonly string _folder;
        /// <summary>
        /// Horizontal width reserved in the 4D display modes. It is used in place of Width when the
        /// anchor point is shifted.
        /// </summary>
        public const int ReservedForScaleBar = 96;
        private readonly BodyPattern _bodyPattern;
        private Point _imageBottomRight;
        /// <summary>
        /// Whether the visual has a time-motion mode. It is refreshed only on activation and when
        /// working modes change, and it changes how the anchor point is offset.
        /// </summary>
        private bool _hasTimeMotion;
        private IThreeD _threeD;
        private bool _showBorder;
        private int _width;
        private int _height;

        public BodyPattern BodyPattern
        {
            get { return _bodyPattern; }
        }

        public bool ShowBorder
        {
            get
            {
                return _showBorder;
            }
            private set
            {
                if (_showBorder != value)
                {
                    _showBorder = value;
                    RaisePropertyChanged(() => ShowBorder);
                }
            }
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Reads the file from disk again on every get, so each read returns a new image, or null
        /// when there is no path, the file is missing or loading fails.
        /// </summary>
        public ImageSource BodyPatternImage
        {
            get
            {


                if (_bodyPattern != null && !string.IsNullOrEmpty(_bodyPattern.ImagePath))
                {
                    var imagePath = Path.Combine(_folder, _bodyPattern.ImagePath);
                    if (File.Exists(imagePath))
                    {
                        BitmapImage result;
                        MemoryStream memoryStream = null;
                        try
                        {
                            // The file is copied into memory so the file handle is closed right
                            // after the copy, while the bitmap keeps reading from the memory
                            // stream.
                            memoryStream = new MemoryStream();
                            using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                fileStream.CopyTo(memoryStream);
                            }
                            // CopyTo leaves the stream position at the end, so it is rewound or
                            // the decoder would find no data.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            result = new BitmapImage();
                            result.BeginInit();
                            result.StreamSource = memoryStream;
                            result.EndInit();
                            // Freezing makes the image read-only and usable from threads other
                            // than the one that created it.
                            result.Freeze();
                        }
                        catch (Exception e)
                        {
                            // On any failure the partly built stream is disposed and null is
                            // returned, so the view shows no image instead of throwing.
                            Logger.WriteLineError("CreateBitmapImage error: {0}.", e);
                            result = null;
                            if (memoryStream != null)
                            {
                                memoryStream.Dispose();
                                memoryStream = null;
                            }
                        }
                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// MarkAngle, MarkX and MarkY read straight from the pattern. Their change notifications
        /// come from the pattern event handlers at the end of the class.
        /// </summary>
        public double MarkAngle
        {
            get { return _bodyPattern.MarkAngle; }

        }

        public double MarkX
        {
            get { return _bodyPattern.MarkX; }
        }

        public double MarkY
        {
            get { return _bodyPattern.MarkY; }

        }
        public int Version { get { return _bodyPattern.Version; } }

        /// <summary>
        /// The pattern object itself serves as the adorner for this view model.
        /// </summary>
        public IAdorner Adorner
        {
            get { return _bodyPattern; }
        }

        public int Width
        {
            get { return _width; }
            private set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        public int Height
        {
            get { return _height; }
            private set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }

        public Point ImageBottomRight
        {
            get { return _imageBottomRight; }
            private set
            {
                if (_imageBottomRight != value) { _imageBottomRight = value; RaisePropertyChanged(() => ImageBottomRight); }
            }
        }

        public Point CustomizedLocation
        {
            get { return _bodyPattern.CustomizedLocation; }
        }

        /// <summary>
        /// Keeps exactly one subscription to the current 3D tissue's 4D-state event. Any real
        /// change also recomputes the anchor and border at once, so they match the new tissue.
        /// </summary>
        private IThreeD ThreeD
        {
            get { return _threeD; }
            set
            {
                if (_threeD != value)
                {

                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged -= OnThreeDFourDStateChanged;
                    }
                    _threeD = value;
                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged += OnThreeDFourDStateChanged;
                    }

                    OnThreeDFourDStateChanged(null, null);
                }
            }
        }

        public BodyPatternViewModel(BodyPattern bodyPattern, IVisual visual)
        {
            _bodyPattern = bodyPattern;
            Visual = visual;
            // A configured folder value, or a default relative path when it is not set, joined to
            // the application root path.
            _folder = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "BodyPatternFolder", @"..\etc\BodyPatterns"));
            // Setting IsActive here requests activation from the constructor, so the subscriptions
            // in OnIsActiveChanged are meant to exist from the start.
            IsActive = true;
        }

        /// <summary>
        /// Places the anchor at the image corner that appears bottom-right after flips, shifts it
        /// for the time-motion layout, then limits it by the extended region's corner. With no
        /// image boundary, or with a 3D tissue that is not in pre-3D, the anchor resets to (0,0).
        /// </summary>
        void UpdateImageRightBottomPoint()
        {
            var viewPort = Visual.PrimaryTissueArea.ViewPort;
            if (viewPort.ImageBoundary == null || ThreeD != null && !ThreeD.InPre3D)
            {
                ImageBottomRight = default(Point);
            }
            else
            {
                // The extended region's bottom-right is converted from normalized space into
                // viewport coordinates, so it can be compared with the image bounds.
                var extendedRegion = viewPort.Normalization.ExtendedRegion;

                var bottomRight = viewPort.Normalization.Convert(extendedRegion.BottomRight);
                bottomRight = viewPort.Convert(bottomRight);

                var imageRect = viewPort.ImageBoundary.ToGeometry().Bounds;
                var temp = imageRect.BottomRight;
                // A horizontal flip swaps to the left edge and a vertical flip swaps to the top
                // edge, so the chosen corner is the one shown at the bottom-right on screen.
                if (viewPort.IsFlipHorizontal)
                {
                    temp = viewPort.IsFlipVertical ? imageRect.TopLeft : imageRect.BottomLeft;
                }
                else if (viewPort.IsFlipVertical)
                {
                    temp = imageRect.TopRight;
                }

                if (_hasTimeMotion)
                {
                    var reserved = new Size(Width, 0);
                    bool isFourD = (Visual.DisplayMode == DisplayModeEnum.Multi4D || Visual.DisplayMode == DisplayModeEnum.Single4D);
                    if (isFourD)
                    {
                        reserved = new Size(ReservedForScaleBar, 0);
                    }

                    var region = viewPort.Normalization.Region;

                    // The reserved width is turned into a fraction of the normalized region, then
                    // scaled to viewport units. For example, width 100, render width 800 and
                    // region width 0.5 give 100/400 = 0.25, and a viewport region width of 200
                    // then gives 50.
                    var normalizedReserved = new Size(reserved.Width / (Visual.RenderRegion.Width * region.Width), reserved.Height / (Visual.RenderRegion.Height * region.Height));
                    var res = new Size(normalizedReserved.Width * viewPort.Region.Width, normalizedReserved.Height * viewPort.Region.Height);

                    // In 4D modes the limit point moves inward by the reserved width. Otherwise
                    // the image corner itself moves outward by it. The direction of each shift
                    // depends on the horizontal flip.
                    if (isFourD)
                    {
                        if (viewPort.IsFlipHorizontal)
                        {
                            bottomRight.X += res.Width;
                        }
                        else
                        {
                            bottomRight.X -= res.Width;
                        }
                    }
                    else
                    {
                        if (viewPort.IsFlipHorizontal)
                        {
                            temp.X -= res.Width;
                        }
                        else
                        {
                            temp.X += res.Width;
                        }
                    }
                }

                // X takes whichever value lies further toward the screen's left (Math.Min
                // unflipped, Math.Max flipped), so the anchor never passes the extended region's
                // right limit.
                if (viewPort.IsFlipHorizontal)
                {
                    temp.X = Math.Max(temp.X, bottomRight.X);
                }
                else
                {
                    temp.X = Math.Min(temp.X, bottomRight.X);
                }

                // Y takes whichever value is lower on screen (Math.Max unflipped, Math.Min
                // flipped).
                if (viewPort.IsFlipVertical)
                {
                    temp.Y = Math.Min(temp.Y, bottomRight.Y);
                }
                else
                {
                    temp.Y = Math.Max(temp.Y, bottomRight.Y);
                }

                ImageBottomRight = temp;
            }
        }

        /// <summary>
        /// Activation and deactivation must stay mirror images, or handlers would be added twice or
        /// left attached. Width, Height, ThreeD and _hasTimeMotion are set before the explicit
        /// recompute, because UpdateImageRightBottomPoint reads all of them.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                var bodyPatternSizeParameter = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<FloatParameter>("BodyPatternSize");
                // The float setting is truncated toward zero, so 120.7 becomes 120, and the
                // pattern stays square.
                Width = Height = (int)bodyPatternSizeParameter.Value;
                bodyPatternSizeParameter.ValueChanged += OnBodyPatternSizeParameterValueChanged;
                _bodyPattern.MarkAngleChanged += OnMarkAngleChanged;
                _bodyPattern.MarkXChanged += OnMarkXChanged;
                _bodyPattern.MarkYChanged += OnMarkYChanged;
                _bodyPattern.CustomizedLocationChanged += OnBodyPatternCustomizedLocationChanged;
                Visual.WorkingModesChanged += OnVisualWorkingModesChanged;
                Visual.PrimaryTissueArea.ViewPort.Updated += OnViewPortUpdated;
                Visual.DisplayModeChanged += OnVisualDisplayModeChanged;

                // Assigning ThreeD can already trigger a recompute while _hasTimeMotion is stale.
                // The call below recomputes with the fresh value.
                ThreeD = Visual.Tissue as IThreeD;
                _hasTimeMotion = Visual.TimeMotion != null;

                UpdateImageRightBottomPoint();

                var service = ServiceManager.Instance.GetService<IBodyPatternService>();
                service.CanHighlightBodyPatternChanged += UpdateControlState;
                service.HighlightedBodyPatternChanged += UpdateControlState;
                // Sets the initial border state without waiting for a service event.
                UpdateControlState(null, null);
            }
            else
            {
                var bodyPatternSizeParameter = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<FloatParameter>("BodyPatternSize");
                bodyPatternSizeParameter.ValueChanged -= OnBodyPatternSizeParameterValueChanged;

                var service = ServiceManager.Instance.GetService<IBodyPatternService>();
                service.CanHighlightBodyPatternChanged -= UpdateControlState;
                service.HighlightedBodyPatternChanged -= UpdateControlState;

                // Clearing ThreeD unsubscribes from the tissue and also runs one more anchor and
                // border update.
                ThreeD = null;

                _bodyPattern.MarkAngleChanged -= OnMarkAngleChanged;
                _bodyPattern.MarkXChanged -= OnMarkXChanged;
                _bodyPattern.MarkYChanged -= OnMarkYChanged;
                _bodyPattern.CustomizedLocationChanged -= OnBodyPatternCustomizedLocationChanged;
                Visual.WorkingModesChanged -= OnVisualWorkingModesChanged;
                Visual.PrimaryTissueArea.ViewPort.Updated -= OnViewPortUpdated;
                Visual.DisplayModeChanged -= OnVisualDisplayModeChanged;
            }
        }

        /// <summary>
        /// A size change recomputes the anchor because the time-motion offset is based on Width.
        /// </summary>
        private void OnBodyPatternSizeParameterValueChanged(object sender, EventArgs e)
        {
            var parameter = (FloatParameter)sender;
            Width = Height = (int)parameter.Value;
            UpdateImageRightBottomPoint();
        }

        private void OnBodyPatternCustomizedLocationChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CustomizedLocation);
        }

        /// <summary>
        /// The border shows only when highlighting is enabled and the highlighted entry refers to
        /// this same pattern object. The arguments are ignored, so the method can be called with
        /// nulls.
        /// </summary>
        private void UpdateControlState(object sender, EventArgs e)
        {
            var service = ServiceManager.Instance.GetService<IBodyPatternService>();
            this.ShowBorder = service.CanHighlightBodyPattern && service.HighlightedBodyPattern != null && service.HighlightedBodyPattern.BodyPattern == _bodyPattern;
        }

        private void OnVisualDisplayModeChanged(object sender, EventArgs e)
        {
            UpdateImageRightBottomPoint();
        }

        private void OnViewPortUpdated(object sender, EventArgs e)
        {
            UpdateImageRightBottomPoint();
        }

        /// <summary>
        /// The 4D state affects the pre-3D check in the anchor calculation, and it also refreshes
        /// the border.
        /// </summary>
        private void OnThreeDFourDStateChanged(object sender, EventArgs e)
        {
            UpdateImageRightBottomPoint();
            UpdateControlState(null, null);
        }

        /// <summary>
        /// The ThreeD setter does nothing if the tissue is unchanged. The anchor is recomputed here
        /// only when time-motion presence actually flips.
        /// </summary>
        private void OnVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            ThreeD = Visual.Tissue as IThreeD;
            var hasTimeMotion = Visual.TimeMotion != null;
            if (_hasTimeMotion != hasTimeMotion)
            {
                _hasTimeMotion = hasTimeMotion;
                UpdateImageRightBottomPoint();
            }
        }

        /// <summary>
        /// The three mark handlers only forward the pattern's change events as property
        /// notifications for the view.
        /// </summary>
        private void OnMarkYChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MarkY);
        }

        private void OnMarkXChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MarkX);
        }

        private void OnMarkAngleChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MarkAngle);
        }
    }
}

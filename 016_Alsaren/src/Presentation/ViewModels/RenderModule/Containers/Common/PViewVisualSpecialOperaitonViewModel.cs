/*
 * Lets the user zoom and pan a panorama-view visual while its function is running, frozen and not
 * in full-frame review. If the PViewAdvancedFeatures setting is on at construction, a
 * translate-then-scale TransformGroup is built and assigned to the visual's Transform; otherwise
 * no transforms or mouse command exist, and the zoom handler does nothing. Assigning PviewFunction
 * moves the StateChanged subscription. Each state change adds or removes the zoom handler
 * according to Running and resets the transform. Zoom deltas grow or shrink the scale about the
 * region's center, and mouse moves while the cursor is hidden pan by the cursor's offset from its
 * screen center point.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.InputServices;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.RenderModule.Containers.Common
{
    public class PViewVisualSpecialOperaitonViewModel:ViewModel
    {
        #region Private Fileds

        /// <summary>
        /// Changed only through PviewFunction, so the event subscriptions follow the current
        /// function.
        /// </summary>
        private IPanoramaViewFunction _pviewFunction;
        private TransformGroup _transformGroup;
        private ScaleTransform _scaleTransform;
        private TranslateTransform _translateTransform;
        /// <summary>
        /// Zoom divisor: each unit of zoom delta changes the scale by 0.1 / 10 = 0.01.
        /// </summary>
        private int _zoomStepDelta = 10;
        /// <summary>
        /// Upper scale limit; a step that would pass it is dropped, not clamped.
        /// </summary>
        private double _zoomMax = 2d;

        #endregion

        #region Public Properties
        public VisualViewModel VisualViewModel { get; private set; }
        //响应前端的PreviewMouseMove事件
        public Command PreviewMouseMoveCommand { get; private set; }

        /// <summary>
        /// Null unless advanced features were on at construction; ResetVisualControl and the mouse
        /// handler check for that.
        /// </summary>
        public ScaleTransform ScaleTranform
        {
            get { return _scaleTransform; }
            private set
            {
                _scaleTransform = value;
                RaisePropertyChanged(() => ScaleTranform);
            }
        }

        public TranslateTransform TranslateTransform
        {
            get { return _translateTransform; }
            private set
            {
                _translateTransform = value;
                RaisePropertyChanged(() => TranslateTransform);
            }
        }

        public IPanoramaViewFunction PviewFunction
        {
            get { return _pviewFunction;}
            internal set
            {
                // Assigning the same instance is ignored, so no duplicate StateChanged
                // subscription is added.
                if (_pviewFunction != value)
                {
                    //注销_pviewFunction事件
                    if (_pviewFunction != null)
                    {
                        _pviewFunction.StateChanged -= OnPviewStateChanged;
                    }
                    _pviewFunction = value;

                    if (_pviewFunction != null)
                    {
                        // Run once before subscribing, so the zoom subscription and reset match
                        // the new function's current state at once.
                        OnPviewStateChanged(_pviewFunction, EventArgs.Empty);
                        _pviewFunction.StateChanged += OnPviewStateChanged;
                    }
                    else
                    {
                        // Clearing the function returns the visual to scale 1 and zero offset.
                        ResetVisualControl();
                    }
                }
            }
        }

        #endregion

        #region Hepler
        public PViewVisualSpecialOperaitonViewModel(VisualViewModel visualViewModel)
        {
            VisualViewModel = visualViewModel;
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var xParameter = systemSettingManager.Parameters.TryGetItem("PViewAdvancedFeatures") as BoolParameter;
            if (xParameter != null && xParameter.Value)
            {
                PreviewMouseMoveCommand = new Command("PreviewMouseMove", OnPreviewMouseMoveCommandExecute) { Description = "PreviewMouseMove" };
                _transformGroup = new TransformGroup();
                _translateTransform = new TranslateTransform();
                _scaleTransform = new ScaleTransform();
                // Children apply in order, so a point is shifted first and then scaled; a 10 pixel
                // pan at scale 1.5 moves content 15 pixels.
                _transformGroup.Children.Add(_translateTransform); //according to the order of transformation
                _transformGroup.Children.Add(_scaleTransform);
                // Assigned once. Later changes mutate these same transform objects and call
                // UpdateTransform instead of replacing them.
                VisualViewModel.Transform = _transformGroup;
            }
        }

        void OnPreStoreClipImage(object sender, CancelEventArgs e)
        {
            ResetVisualControl();
        }

        /// <summary>
        /// Works with or without the advanced transforms, and always calls UpdateTransform so the
        /// visual refreshes.
        /// </summary>
        private void ResetVisualControl()
        {
            if (ScaleTranform != null)
            {
                ScaleTranform.ScaleX = 1d;
                ScaleTranform.ScaleY = 1d;
            }
            if (TranslateTransform != null)
            {
                TranslateTransform.X = 0d;
                TranslateTransform.Y = 0d;
            }
            VisualViewModel.UpdateTransform();
        }

        /// <summary>
        /// Every state change also resets zoom and pan, whether or not the function is running.
        /// </summary>
        private void OnPviewStateChanged(object sender, EventArgs e)
        {
            if (_pviewFunction != null)
            {
                if (_pviewFunction.Running)
                {
                    _pviewFunction.ZoomValueChanged += OnPViewZoomChanged;
                }
                else
                {
                    _pviewFunction.ZoomValueChanged -= OnPViewZoomChanged;
                }

                ResetVisualControl();

            }
        }

        private void OnPViewZoomChanged(object sender, NotifyEventArgs<int> e)
        {
            //变焦导致缩放时，其他Resize操作也变得准确
            if (_pviewFunction == null || !_pviewFunction.Running || (_pviewFunction.RunningPhase!= RunningStatus.Freezing || _pviewFunction.ReviewMode == ReviewMode.FullFrame)) return;
            if (_scaleTransform != null)
            {
                var scaleValue = _scaleTransform.ScaleX;
                // e.Instance is the zoom delta. At scale 1.05 with delta -10: 1.05 - 1 - 0.1 =
                // -0.05 <= 0, so the view resets to scale 1 instead of going below it.
                if (scaleValue-1 + e.Instance* 0.1 / _zoomStepDelta <=0)
                {
                    ResetVisualControl();
                }
                else
                {
                    // At scale 1.95 with delta 10: 1.95 + 0.1 = 2.05 > 2, so the step is skipped
                    // and the scale stays 1.95.
                    if (scaleValue + e.Instance * 0.1 / _zoomStepDelta > _zoomMax)
                    {
                        return;
                    }
                    _scaleTransform.ScaleX = _scaleTransform.ScaleX + e.Instance * 0.1 / _zoomStepDelta;
                    _scaleTransform.ScaleY = _scaleTransform.ScaleY + e.Instance * 0.1 / _zoomStepDelta;
                    // Scales about the region center, so zooming keeps the middle of the image in
                    // place.
                    _scaleTransform.CenterX = VisualViewModel.Region.Width/2d;
                    _scaleTransform.CenterY = VisualViewModel.Region.Height/2d;
                    VisualViewModel.UpdateTransform();
                }

            }
        }

        private void OnPreviewMouseMoveCommandExecute(object obj)
        {
            // Same guard as zooming, plus a check that the scale transform exists.
            if (_pviewFunction == null || !_pviewFunction.Running || ScaleTranform == null || (_pviewFunction.RunningPhase != RunningStatus.Freezing || _pviewFunction.ReviewMode == ReviewMode.FullFrame)) return;
            var cursor = ServiceManager.Instance.GetService<ICursorService>();
            if (cursor != null)
            {
                //当鼠标隐藏时不处理
                if (!cursor.ShowCursor)
                {
                    var e = obj as MouseEventArgs;
                    if (e == null) return;
                    //获取控件
                    VisualControlBase im = null;
                    // Searches the source element's descendants for the VisualControlBase whose
                    // DataContext is this visual, so only the panel bound to this view model is
                    // panned.
                    var im1s = Utility.GetDescendants<VisualControlBase>(e.Source as FrameworkElement);
                    if (im1s != null)
                    {
                        foreach (var im1 in im1s)
                        {
                            if (im1.DataContext.Equals(this.VisualViewModel))
                            {
                                im = im1;
                                break;
                            }
                        }
                    }

                    if (im == null)
                    {
                        return;
                    }
                    //移动多少
                    //获取鼠标所在的点
                    var imS = Utility.GetParentObject<ScanImageControlBase>(e.Source as FrameworkElement);
                    // Converts the mouse point to screen coordinates so it can be compared with
                    // the cursor service's screen center. The offset from that center, truncated
                    // to whole pixels, is the pan amount on each axis.
                    var ex1 = imS.PointToScreen(e.GetPosition(imS));
                    //需要根据中点去相减
                    ex1.Offset(-cursor.CenterPointOnScreen.X, -cursor.CenterPointOnScreen.Y);
                    //向左移动多少
                    var xMoveCol = (int)ex1.X;
                    //向上移动多少
                    var xMoveRow = (int)ex1.Y;

                    // Corners of the visual in host coordinates, compared below with the host's
                    // own bounds from (0,0) to (ActualWidth, ActualHeight).
                    var imPoint1 = im.TranslatePoint(new Point(0, 0), imS);
                    var imPoint2 = im.TranslatePoint(new Point(im.ActualWidth, im.ActualHeight), imS);
                    var imStart = new Point(0, 0);
                    var imEnd = new Point(imS.ActualWidth, imS.ActualHeight);

                    // 计算是否界面需要缩放


                    if (ScaleTranform != null)
                    {
                        // Maps the visual's far corner through the scale transform, including its
                        // center. Panning goes on only if that point lies beyond the host's width
                        // or height, meaning the zoomed content overflows the host.
                        var Id = ScaleTranform.Transform(new Point(im.ActualWidth, im.ActualHeight));
                        if (Id.X > imS.ActualWidth || Id.Y > imS.ActualHeight)
                        {
                        }
                        else
                        {
                            return;
                        }
                    }

                    // isBoust stays true only if, on each axis, the edge the content moves toward
                    // is not already inside the host. A positive offset is blocked once the left
                    // or top edge is past 0; a zero or negative one is blocked once the right or
                    // bottom edge falls short of the host size.
                    bool isBoust = true;
                    // 扇面相关
                    if (xMoveCol > 0)
                    {
                        if (imPoint1.X > imStart.X)
                            isBoust = false;
                    }
                    else
                    {
                        if (imPoint2.X < imEnd.X)
                            isBoust = false;
                    }
                    if (xMoveRow > 0)
                    {
                        if (imPoint1.Y > imStart.Y)
                            isBoust = false;
                    }
                    else
                    {
                        if (imPoint2.Y < imEnd.Y)
                            isBoust = false;
                    }

                    // 通道区域是否越界
                    if ((xMoveCol != 0 || xMoveRow != 0) & isBoust)
                    {
                        // Because translation comes before scaling, the on-screen shift is the
                        // offset times the current scale.
                        this._translateTransform.X += xMoveCol;
                        this._translateTransform.Y += xMoveRow;
                        this.VisualViewModel.UpdateTransform();
                    }
                }
            }
        }
        #endregion
    }
}

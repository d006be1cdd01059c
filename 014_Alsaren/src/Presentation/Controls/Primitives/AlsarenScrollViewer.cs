/*
 * Extends ScrollViewer with mouse-drag panning, gated touch panning, bindable offsets, a
 * normalized vertical offset and inheritable attached properties for scrollbar style and size.
 * Mouse input goes through the OnPreview and OnMouseLeave overrides, which call delegate fields
 * chosen by RegisterMouseEvent. With touch support on, these delegates do nothing. With it off, a
 * left press inside the content presenter creates a PanningInfo, moves past 20 units start
 * panning, and later moves scroll; a release, a leave or a move outside the presenter ends the
 * drag and raises PanningCompleted. Touch manipulation is held back in OnManipulationDelta until
 * the translation passes per-axis sensitivities read from ResourceManager in the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Controls.Primitives
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "沒有萬金湯(Use PanningMode &fadeMode)")]
    public class AlsarenScrollViewer : ScrollViewer
    {
		/// <summary>
		/// 在VinnoScrollViewer中PaningMode=None(预设)时,
		/// AlsarenScrollViewer::VerticalScrollBarVisibility正常push AlsarenScrollViewer::VerticalScrollBarStyle
        /// </summary>
		public static readonly DependencyProperty VerticalScrollBarStyleProperty = DependencyProperty.RegisterAttached
		(
			"VerticalScrollBarStyle",
			typeof(Style),
			typeof(AlsarenScrollViewer),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
		);

        /// <summary>
		/// 在VinnoScrollViewer中PaningMode=None(预设)时,
		/// AlsarenScrollViewer::HorizontalScrollBarVisibility正常push AlsarenScrollViewer::HorizontalScrollBarStyle
        /// </summary>
		public static readonly DependencyProperty HorizontalScrollBarStyleProperty = DependencyProperty.RegisterAttached
        (
			"HorizontalScrollBarStyle",
			typeof(Style),
			typeof(AlsarenScrollViewer),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits)
        );

		/// <summary>
        /// 标记是否相应触摸压动的DependencyProperty
        /// </summary>
		public static readonly DependencyProperty SupportTouchProperty = DependencyProperty.RegisterAttached
        (
			"SupportTouch",
			typeof(bool),
			typeof(AlsarenScrollViewer),
			new FrameworkPropertyMetadata(DefaultSupportTouch(), FrameworkPropertyMetadataOptions.Inherits, OnSupportTouchPropertyChangedCallback)
        );

        /// <summary>
        /// Writing this property scrolls the viewer through its callback; nothing in this class
        /// writes it back when the view scrolls, so it only pushes offsets in.
        /// </summary>
        public static readonly DependencyProperty BindingableHorizontalOffsetProperty = DependencyProperty.Register(
            "BindingableHorizontalOffset",
            typeof(double),
            typeof(AlsarenScrollViewer),
            new FrameworkPropertyMetadata(BindingableHorizontalOffsethPropertyChanged)
            );

        /// <summary>
        /// Vertical counterpart of BindingableHorizontalOffset, equally one-way.
        /// </summary>
        public static readonly DependencyProperty BindingableVerticalOffsetProperty = DependencyProperty.Register(
            "BindingableVerticalOffset",
            typeof(double),
            typeof(AlsarenScrollViewer),
            new FrameworkPropertyMetadata(BindingableVerticalOffsethPropertyChanged)
            );

        /// <summary>
        /// Output only: OnScrollChanged writes VerticalOffset divided by ScrollableHeight here, or
        /// -1 when there is no extent.
        /// </summary>
        public static readonly DependencyProperty NormalizedVerticalOffsetProperty =
            DependencyProperty.Register(
            "NormalizedVerticalOffset",
            typeof(double),
            typeof(AlsarenScrollViewer),
            new UIPropertyMetadata(0d)
            );

        /// <summary>
        /// Input in the range 0 to 1 applied as a fraction of ScrollableHeight. The default of -1
        /// and any value outside the range scroll nothing. Setting the same value twice raises no
        /// change callback, so it does not scroll again.
        /// </summary>
        public static readonly DependencyProperty BindingableNormalizedVerticalOffsetProperty =
           DependencyProperty.Register(
           "BindingableNormalizedVerticalOffset",
           typeof(double),
           typeof(AlsarenScrollViewer),
           new FrameworkPropertyMetadata(-1d, BindingableNormalizedVerticalOffsetPropertyChanged)
           );

		/// <summary>
		/// 在VinnoScrollViewer中PaningMode=None(预设)时,
		/// AlsarenScrollViewer::VerticalScrollBarVisibility正常push AlsarenScrollViewer::VerticalScrollBarStyle
		/// 此函数Fashion(Attached property)!!!,
		/// VerticalScrollBar(Parent Grid)->ColumnDefinition->Width=VerticalScallBarColumnWidth
        /// </summary>
		public static readonly DependencyProperty VerticalScallBarColumnWidthProperty = DependencyProperty.RegisterAttached
		(
			"VerticalScallBarColumnWidth",
			typeof(GridLength),
			typeof(AlsarenScrollViewer),
			new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.Inherits)
		);

		/// <summary>
		/// 在VinnoScrollViewer中PaningMode=None(预设)时,
		/// AlsarenScrollViewer::HorizontalScrollBarVisibility正常push AlsarenScrollViewer::HorizontalScrollBarStyle
		/// 此函数Fashion(Attached property)!!!,
		/// HorizontalScrollBar(Parent Grid)->RowDefinition->Height=HorizontalScrollBarRowHeight
        /// </summary>
		public static readonly DependencyProperty HorizontalScrollBarRowHeightProperty = DependencyProperty.RegisterAttached
		(
			"HorizontalScrollBarRowHeight",
			typeof(GridLength),
			typeof(AlsarenScrollViewer),
			new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.Inherits)
		);

		/// <summary>
		/// Per-axis touch thresholds set by CheckSupportingManipulationTouch. If that read fails
		/// they stay (0,0), and any translation then passes the test in CanStartScrollManipulation.
		/// </summary>
		private Vector _panningSensitivity;

		/// <summary>
		/// The four delegate fields are assigned in RegisterMouseEvent, which the constructor
		/// calls, so the mouse overrides can call them without a null check.
		/// </summary>
		private System.Action<MouseEventArgs> _mouseLeaveAction;

        /// <summary>
        /// The object who will handle panning.
        /// </summary>
		private PanningInfo _panningInfo;

		private System.Action<MouseButtonEventArgs> _previewMouseDownAction;

		private System.Action<MouseEventArgs> _previewMouseMoveAction;

		private System.Action<MouseButtonEventArgs> _previewMouseUpAction;

		/// <summary>
		/// True once the current touch manipulation has passed the start test; reset when a
		/// manipulation starts and when it completes.
		/// </summary>
		private bool _isStartPanning;

        /// <summary>
        /// The event that will be raised when panning is completed.
        /// </summary>
        internal event EventHandler PanningCompleted;

        public double NormalizedVerticalOffset
        {
            get { return (double)GetValue(NormalizedVerticalOffsetProperty); }
            set { SetValue(NormalizedVerticalOffsetProperty, value); }
        }

        public double BindingableNormalizedVerticalOffset
        {
            get { return (double)GetValue(BindingableNormalizedVerticalOffsetProperty); }
            set { SetValue(BindingableNormalizedVerticalOffsetProperty, value); }
        }

        public double BindingableHorizontalOffset
        {
            get { return (double)GetValue(BindingableHorizontalOffsetProperty); }
            set { SetValue(BindingableHorizontalOffsetProperty, value); }
        }

        public double BindingableVerticalOffset
        {
            get { return (double)GetValue(BindingableVerticalOffsetProperty); }
            set { SetValue(BindingableVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Wraps the attached accessors, so setting it on the viewer sets the same inheritable
        /// value that descendants read.
        /// </summary>
        public Style VerticalScrollBarStyle
        {
            get { return GetVerticalScrollBarStyle(this); }
            set { SetVerticalScrollBarStyle(this, value); }
        }

        public Style HorizontalScrollBarStyle
        {
            get { return GetHorizontalScrollBarStyle(this); }
            set { SetHorizontalScrollBarStyle(this, value); }
        }

        public AlsarenScrollViewer()
            : base()
        {
            // Mouse-drag panning is installed unless both SupportTouch and the monitor
            // configuration enable touch. Later SupportTouch changes go through
            // OnSupportTouchPropertyChangedCallback, which passes the new value alone without the
            // configuration check.
            RegisterMouseEvent(GetSupportTouch(this) && MonitorConfiguration.IsEnableTouch);
            CheckSupportingManipulationTouch();
        }


		#region static 辅助函数

		/// <summary>
		/// Used as the SupportTouch metadata default, so it runs once when the property is
		/// registered; a failure to read the configuration logs and yields false.
		/// </summary>
		private static bool DefaultSupportTouch()
		{
			try
			{
				return MonitorConfiguration.IsEnableTouch;
			}
			catch(Exception ex)
			{
				Logger.WriteLineWarning("SupportTouch detect exception:{0}",ex);
				return false;
			}
		}
        
        // Overriding Principles / Traps:
        // 1. Not Storing any component,which is "captured" by PropertyChanges events,in overrides!
        private static void BindingableNormalizedVerticalOffsetPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            AlsarenScrollViewer sv = d as AlsarenScrollViewer;

            if (sv != null)
            {
                double newValue = (double)e.NewValue;

                // Example: a value of 0.25 with ScrollableHeight 400 scrolls to offset 100.
                if ((newValue >= 0) && (newValue <= 1))
                {
                    double newVerticalOffset = newValue * sv.ScrollableHeight;
                    sv.ScrollToVerticalOffset(newVerticalOffset);
                }
            }
        }
		#endregion

		#region static 依赖属性的消息处理函数

		// DependencyProperty:AlsarenScrollViewer.SupportTouch.GetAccessor
		public static bool GetSupportTouch(DependencyObject obj)
		{
			return (bool)obj.GetValue(AlsarenScrollViewer.SupportTouchProperty);
		}

		// DependencyProperty:AlsarenScrollViewer.SupportTouch.SetAccessor
		public static void SetSupportTouch(DependencyObject obj, bool value)
		{
			obj.SetValue(AlsarenScrollViewer.SupportTouchProperty, value);
		}

		// DependencyProperty:AlsarenScrollViewer.VerticalScrollBarStyle.GetAccessor
		public static Style GetVerticalScrollBarStyle(DependencyObject obj)
		{
			return (Style)obj.GetValue(AlsarenScrollViewer.VerticalScrollBarStyleProperty);
		}

		// DependencyProperty:AlsarenScrollViewer.VerticalScrollBarStyle.SetAccessor
		public static void SetVerticalScrollBarStyle(DependencyObject obj, Style value)
		{
			obj.SetValue(AlsarenScrollViewer.VerticalScrollBarStyleProperty, value);
		}

		// DependencyProperty:AlsarenScrollViewer.HorizontalScrollBarStyle.GetAccessor
		public static Style GetHorizontalScrollBarStyle(DependencyObject obj)
		{
			return (Style)obj.GetValue(AlsarenScrollViewer.HorizontalScrollBarStyleProperty);
		}

		// DependencyProperty:AlsarenScrollViewer.HorizontalScrollBarStyle.SetAccessor
		public static void SetHorizontalScrollBarStyle(DependencyObject obj, Style value)
		{
			obj.SetValue(AlsarenScrollViewer.HorizontalScrollBarStyleProperty, value);
		}

		// DependencyProperty:AlsarenScrollViewer.HorizontalScrollBarRowHeight.GetAccessor
		public static GridLength GetHorizontalScrollBarRowHeight(DependencyObject obj)
		{
			return (GridLength)obj.GetValue(AlsarenScrollViewer.HorizontalScrollBarRowHeightProperty);
		}

		// DependencyProperty:AlsarenScrollViewer.HorizontalScrollBarRowHeight.SetAccessor
		public static void SetHorizontalScrollBarRowHeight(DependencyObject obj, GridLength value)
		{
			obj.SetValue(AlsarenScrollViewer.HorizontalScrollBarRowHeightProperty, value);
		}

		// DependencyProperty:AlsarenScrollViewer.VerticalScallBarColumnWidth.GetAccessor
		public static GridLength GetVerticalScallBarColumnWidth(DependencyObject obj)
		{
			return (GridLength)obj.GetValue(AlsarenScrollViewer.VerticalScallBarColumnWidthProperty);
		}

		// DependencyProperty:AlsarenScrollViewer.VerticalScallBarColumnWidth.SetAccessor
		public static void SetVerticalScallBarColumnWidth(DependencyObject obj, GridLength value)
		{
			obj.SetValue(AlsarenScrollViewer.VerticalScallBarColumnWidthProperty, value);
		}

		// DependencyProperty:AlsarenScrollViewer.SupportTouchProperty.OnSupportTouchPropertyChangedCallback
		private static void OnSupportTouchPropertyChangedCallback(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			AlsarenScrollViewer sv = d as AlsarenScrollViewer;

			if(sv != null)
			{
				bool newValue = (bool)e.NewValue;
				// true installs the no-op handlers and false installs mouse-drag panning; a drag
				// already in progress keeps its PanningInfo.
				sv.RegisterMouseEvent(newValue);
			}
		}

        private static void BindingableHorizontalOffsethPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenScrollViewer sv = d as AlsarenScrollViewer;
            if(sv != null)
            {
                sv.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }

        private static void BindingableVerticalOffsethPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenScrollViewer sv = d as AlsarenScrollViewer;
            if (sv != null)
            {
                sv.ScrollToVerticalOffset((double)e.NewValue);
            }
        }
		#endregion

		#region 注册事件机制

		/// <summary>
		/// Swaps all four mouse delegates together, so press, move, release and leave always belong
		/// to the same mode.
		/// </summary>
		private void RegisterMouseEvent(bool value)
		{
			if(value)
			{
				_previewMouseDownAction = EmptyMouseEventHandle;
				_previewMouseMoveAction = EmptyMouseEventHandle;
				_previewMouseUpAction = EmptyMouseEventHandle;
				_mouseLeaveAction = EmptyMouseEventHandle;
			}
			else
			{
				_previewMouseDownAction = HandlePreviewMouseDown;
				_previewMouseMoveAction = HandlePreviewMouseMove;
				_previewMouseUpAction = HandlePreviewMouseUp;
				_mouseLeaveAction = HandleMouseLeave;
			}
		}
		#endregion

		#region 触发事件辅助函数

        private void OnPanningCompleted()
        {
            // Copy the handler to a local before the null check so an unsubscribe between the
            // check and the call cannot leave a null delegate.
            EventHandler pc = PanningCompleted;
            if(pc != null)
                pc(this, EventArgs.Empty);
        }
		#endregion

		#region override 方法

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// The panning handler runs before base, so ScrollViewer's own processing sees any
			// Handled flag it sets.
			_previewMouseDownAction(e);
			base.OnPreviewMouseDown(e);
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			_previewMouseMoveAction(e);
			base.OnPreviewMouseMove(e);
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			_previewMouseUpAction(e);
			base.OnPreviewMouseUp(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			_mouseLeaveAction(e);
			base.OnMouseLeave(e);
		}

		#endregion
		#region 鼠标事件处理函数

		private void EmptyMouseEventHandle(MouseEventArgs e)
		{

		}

        /// <summary>
        /// Mouse panning needs a PanningMode other than None; a single-axis mode is also refused
        /// when the scrollbar on its axis is Disabled. Both and the two First modes always pass
        /// here.
        /// </summary>
        private bool SupportScroll()
        {
            if (PanningMode != PanningMode.None)
            {
                if (PanningMode == PanningMode.VerticalOnly
                    && VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
                {
                    return false;
                }
                else if (PanningMode == PanningMode.HorizontalOnly
                    && HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

		private void HandlePreviewMouseDown(MouseButtonEventArgs e)
		{
            // Only a left-button press starts a drag, and only when PanningMode allows scrolling.
            if (SupportScroll()
                && e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(this);

                // CanScroll converts the point to presenter coordinates in place. A press outside
                // the presenter, for example on a scrollbar, starts no drag.
                if (!CanScroll(ref point))
                {
                    return;
                }

                // The presenter-relative point becomes the drag origin, together with the current
                // offsets.
                _panningInfo = new PanningInfo(point, this);
            }
		}

		private void HandlePreviewMouseMove(MouseEventArgs e)
		{
			if(_panningInfo != null)
			{
				Point point = e.GetPosition(this);

                // Leaving the presenter area ends the drag. If panning had started, the last
                // computed offsets are applied once more and completion is raised.
                if (!CanScroll(ref point))
                {
                    if (_panningInfo.IsPanning)
                    {
                        DoScroll(_panningInfo);
                        OnPanningCompleted();
                    }

                    _panningInfo = null;
                }
                else
                {
                    // Recomputes Offset and the target offsets from this point, relative to the
                    // origin.
                    _panningInfo.UpdatePosition(point);

                    if (_panningInfo.IsPanning)
                    {
                        DoScroll(_panningInfo);
                    }
                    else if(CanStartScroll(_panningInfo))
                    {
                        // Crossing the threshold only arms panning; scrolling begins on the next
                        // move.
                        _panningInfo.IsPanning = true;
                    }
                }
			}
		}

		private void HandlePreviewMouseUp(MouseEventArgs e)
		{
			if(_panningInfo != null)
			{
				if(_panningInfo.IsPanning)
				{
					// Marking the release handled after a real pan keeps the bubbling MouseUp from
					// reaching handlers that ignore handled events, so a drag is not also taken as
					// a click.
					e.Handled = true;
					OnPanningCompleted();
				}

				// A press that never reached the threshold is dropped without raising
				// PanningCompleted.
				_panningInfo = null;
			}
		}

		private void HandleMouseLeave(MouseEventArgs e)
		{
			if(_panningInfo != null)
			{
				if(_panningInfo.IsPanning)
				{
					OnPanningCompleted();
				}

				// Leaving the viewer ends the drag the same way a release does, but leaves Handled
				// untouched.
				_panningInfo = null;
			}
		}

		private void DoScroll(PanningInfo panningInfo)
		{
			if(panningInfo != null)
			{
				// VerticalOnly skips the horizontal axis and HorizontalOnly skips the vertical
				// one; every other mode scrolls both.
				if(PanningMode != PanningMode.VerticalOnly)
				{
					ScrollToHorizontalOffset(panningInfo.HorizontalOffset);
				}

				if(PanningMode != PanningMode.HorizontalOnly)
				{
					ScrollToVerticalOffset(panningInfo.VerticalOffset);
				}
			}
		}
		#endregion

		#region 判断POINTIING DEVICES的相应函数

		private bool CanStartScroll(PanningInfo panningInfo)
		{
			if(panningInfo == null)
			{
				return false;
			}
			else if(panningInfo.IsPanning)
			{
				return true;
			}
			else
			{
				// The start threshold is 20 units of pointer travel on an allowed axis. Example:
				// Offset (25, 5) in Both mode with the horizontal scrollbar Disabled gives false.
				switch(PanningMode)
				{
					case PanningMode.None:
						return false;
					case PanningMode.HorizontalOnly:
						return Math.Abs(panningInfo.Offset.X) >= 20d;
					case PanningMode.VerticalOnly:
						return Math.Abs(panningInfo.Offset.Y) >= 20d;
					case PanningMode.Both:
					case PanningMode.HorizontalFirst:
					case PanningMode.VerticalFirst:
                        return (Math.Abs(panningInfo.Offset.X) >= 20d)
                                    && (HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                                || (Math.Abs(panningInfo.Offset.Y) >= 20d)
                                    && (VerticalScrollBarVisibility != ScrollBarVisibility.Disabled);
				}

				return false;
			}
		}

		private bool CanScroll(ref Point pointInScrollViewer)
		{
			// Looked up on every call; a template without this part disables mouse panning
			// entirely.
			ScrollContentPresenter scp = GetTemplateChild("PART_ScrollContentPresenter") as ScrollContentPresenter;

			if(scp != null)
			{
				GeneralTransform gDescendant = TransformToDescendant(scp);
				double actualWidth = scp.ActualWidth;
				double actualHeight = scp.ActualHeight;
				pointInScrollViewer = gDescendant.Transform(pointInScrollViewer);

				// Points on the presenter's edges count as outside; only strictly interior points
				// allow a drag.
				if((pointInScrollViewer.X <= 0) || (pointInScrollViewer.Y <= 0) || (pointInScrollViewer.X >= actualWidth) || (pointInScrollViewer.Y >= actualHeight))
				{
					return false;
				}
				else
					return true;
			}
			else
				return false;
		}
		#endregion

		#region 其它override方法

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            if (this.ExtentHeight > 0)
            {
                // Example: VerticalOffset 100 with ScrollableHeight 400 gives 0.25. When the
                // content fits (ScrollableHeight 0) the division is 0/0 and gives NaN.
                NormalizedVerticalOffset = VerticalOffset / ScrollableHeight;
            }
            else
            {
                NormalizedVerticalOffset = -1;
            }
        }

		protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
		{
			_isStartPanning = false;
			base.OnManipulationStarting(e);
		}

		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			if(!_isStartPanning)
			{
				bool cancelManipulation;
				
				// Until the cumulative translation passes the start test, base is not called, so
				// the content does not move and each delta is marked handled.
				if(CanStartScrollManipulation(e.CumulativeManipulation.Translation, out cancelManipulation))
				{
					_isStartPanning = true;
					base.OnManipulationDelta(e);
                }
                else if (cancelManipulation)
                {
                    // Cancel ends the manipulation for PanningMode None, or for cross-axis
                    // movement in a First mode.
                    e.Cancel();
                }

				e.Handled = true;
			}
			else
			{
				// After the start, base processes every delta.
				base.OnManipulationDelta(e);
			}
		}

		private bool CanStartScrollManipulation(Vector translation, out bool cancelManipulation)
		{
			cancelManipulation = false;
			PanningMode panningMode = PanningMode;

			if(panningMode == PanningMode.None)
			{
				cancelManipulation = true;
				return false;
			}

			// The thresholds compare absolute cumulative translation with _panningSensitivity, one
			// axis each.
			bool startPanningOnXDirection = Math.Abs(translation.X) >= _panningSensitivity.X;
			bool startPanningOnYDirection = Math.Abs(translation.Y) >= _panningSensitivity.Y;

            if ((panningMode == PanningMode.Both && (startPanningOnXDirection || startPanningOnYDirection))
                || (panningMode == PanningMode.HorizontalOnly && startPanningOnXDirection)
                || (panningMode == PanningMode.VerticalOnly && startPanningOnYDirection))
            {
                return true;
            }

			switch(panningMode)
			{
				// Example with sensitivity (40, 40): translation (50, 30) starts a horizontal pan;
				// (10, 45) passes only the vertical threshold, so the manipulation is cancelled.
				case PanningMode.HorizontalFirst:
					bool startHorizontally = Math.Abs(translation.X) >= Math.Abs(translation.Y);

					if(startPanningOnXDirection && startHorizontally)
					{
						return true;
					}

					if(startPanningOnYDirection)
					{
						cancelManipulation = true;
						return false;
					}
					break;
				case PanningMode.VerticalFirst:
					bool startVertically = Math.Abs(translation.Y) >= Math.Abs(translation.X);

					if(startPanningOnYDirection && startVertically)
					{
						return true;
					}

					if(startPanningOnXDirection)
					{
						cancelManipulation = true;
						return false;
					}
					break;
			}

			// Below every threshold the method returns false without cancelling, so later deltas
			// are tested again.
			return false;
		}

		protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
		{
			_isStartPanning = false;
			base.OnManipulationCompleted(e);
		}

        /// <summary>
        /// Does nothing and does not call base, so ScrollViewer's own handling of boundary feedback
        /// is skipped.
        /// </summary>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
        }
		#endregion

		#region 其它
        
		#region "检查压动支持函数"
		private void CheckSupportingManipulationTouch()
		{
            try 
            {
                // Each sensitivity falls back to 40 when the resource lookup returns nothing else;
                // an exception is logged and leaves _panningSensitivity unchanged.
                double sensitivityHorzontal = ResourceManager.GetValue("UITouch", "PanningSensitivityX", 40d);
                double sensitivityVertical = ResourceManager.GetValue("UITouch", "PanningSensitivityY", 40d);
                _panningSensitivity = new Vector(sensitivityHorzontal, sensitivityVertical);
            }
            catch (Exception ex) 
            {
                Logger.WriteLineError("Failed CheckSupportingManipulationTouch!ex:{0}", ex);
            }
        }
		#endregion

        /// <summary>
        /// Holds the start of one mouse drag: the presenter-relative press point and the viewer's
        /// offsets at that moment. UpdatePosition turns each new point into target offsets.
        /// </summary>
        private class PanningInfo
        {
            #region Properties

            public double HorizontalOffset
            {
                get;
                private set;
            }

            public bool IsPanning
            {
                get;
                set;
            }

            public Vector Offset
            {
                get;
                private set;
            }

            public double VerticalOffset
            {
                get;
                private set;
            }

            #endregion

            public PanningInfo(Point originalPosition, ScrollViewer parentScrollViewer)
            {
                _originalPosition = originalPosition;
                _originalHorizontalOffset = parentScrollViewer.HorizontalOffset;
                _originalVerticalOffset = parentScrollViewer.VerticalOffset;
            }

            /// <summary>
            /// Offset is origin minus current. Example: moving the pointer up 30 from an origin
            /// with VerticalOffset 50 gives Offset.Y 30 and VerticalOffset 80, so the content
            /// follows the pointer.
            /// </summary>
            public void UpdatePosition(Point currentPosition)
            {
                this.Offset = this._originalPosition - currentPosition;
                this.HorizontalOffset = this._originalHorizontalOffset + this.Offset.X;
                this.VerticalOffset = this._originalVerticalOffset + this.Offset.Y;
            }

            #region Privates

            /// <summary>
            /// Fixed at construction, so every update is measured from the original press and not
            /// from the previous move.
            /// </summary>
            private readonly double _originalHorizontalOffset;
            private readonly Point _originalPosition;
            private readonly double _originalVerticalOffset;

            #endregion
        }
		#endregion
    }
}

/*
 * Base classes for adorner views and their view models. The view base is a FrameworkElement that
 * rebuilds its drawing data in OnUpdate and then invalidates its visual. It does this whenever one
 * of its dependency properties, the attached Scale or CoerciveOffset, or a font attached property
 * changes. A reference-counted locker lets several of these triggers collapse into one update. The
 * generic view adds a Geometry property that also triggers updates. While active, the view-model
 * base listens to its adorner model and view port, calls OnUpdate for visible changes, and logs
 * any exception it throws.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Models.Base.Adorners;
    using Alsaren.Models.Base.Functions;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.RenderModule.View.Containers.Common;

    public class SychroAdornerViewBase : FrameworkElement
    {
        #region Field

        /// <summary>
        /// Watches attached and inherited properties of this element; handlers are added on Loaded
        /// and removed on Unloaded.
        /// </summary>
        private readonly PropertyChangeNotifier _propertyChangeNotifier;
        /// <summary>
        /// Non-null only while at least one LockOnUpdating scope is open; nested scopes share this
        /// one instance.
        /// </summary>
        private UpdatedLocker _locker;

        #endregion

        #region Property


        public MultiDisplayFormatEnum ScanImageDisplayFormat
        {
            get
            {
                return (MultiDisplayFormatEnum)GetValue(ScanImageDisplayFormatProperty);
            }
            set
            {
                SetValue(ScanImageDisplayFormatProperty, value);
            }
        }

        /// <summary>
        /// When true, subclasses may move their drawing back inside the parent area; a change runs
        /// TryUpdate.
        /// </summary>
        public bool ImageRelayout
        {
            get { return (bool)GetValue(ImageRelayoutProperty); }
            set { SetValue(ImageRelayoutProperty, value); }
        }

        /// <summary>
        /// Width of the hosting area; together with the height, changes go through
        /// OnParentAreaActualSizeChanged, which runs TryUpdate by default.
        /// </summary>
        public double ParentAreaActualWidth
        {
            get { return (double)GetValue(ParentAreaActualWidthProperty); }
            set { SetValue(ParentAreaActualWidthProperty, value); }
        }

        public double ParentAreaActualHeight
        {
            get { return (double)GetValue(ParentAreaActualHeightProperty); }
            set { SetValue(ParentAreaActualHeightProperty, value); }
        }

        /// <summary>
        /// 设置 Pen 的属性
        /// </summary>
        public Pen Pen
        {
            // Pen only uses AffectsRender metadata, so a new pen re-renders without running
            // OnUpdate.
            get { return (Pen)GetValue(PenProperty); }
            set { SetValue(PenProperty, value); }
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// 设置字体颜色
        /// </summary>
        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// 设置 ViewPortBoundary 属性
        /// </summary>
        public RectangleGeometry ViewPortBoundary
        {
            get { return (RectangleGeometry)GetValue(ViewPortBoundaryProperty); }
            set { SetValue(ViewPortBoundaryProperty, value); }
        }

        /// <summary>
        /// 设置ImageBoundary 属性
        /// </summary>
        public Geometry ImageBoundary
        {
            get { return (Geometry)GetValue(ImageBoundaryProperty); }
            set { SetValue(ImageBoundaryProperty, value); }
        }

        /// <summary>
        /// Read from the ScanImageControlBase attached property on this element; changes arrive
        /// through OnScaleChanged once the view is loaded.
        /// </summary>
        protected double Scale
        {
            get { return ScanImageControlBase.GetScale(this); }
        }

        protected double CoerciveOffset
        {
            get { return ScanImageControlBase.GetCoerciveOffset(this); }
        }

        /// <summary>
        /// Font size scaled with zoom but never below MinFontSize. For example, FontSize 12 at
        /// Scale 0.5 gives 6, which is raised to 11; at Scale 2 it gives 24.
        /// </summary>
        protected double ScaledFontSize
        {
            get { return Math.Max(MinFontSize, FontSize * Scale); }
        }

        /// <summary>
        /// Lower bound for both ScaledFontSize and the FontSize coercion; override to change it.
        /// </summary>
        protected virtual double MinFontSize
        {
            get { return 11; }
        }

        #endregion

        #region Dependency Property


        #region Pen

        public static readonly DependencyProperty PenProperty =
            DependencyProperty.Register(
                                         "Pen",
                                         typeof(Pen),
                                         typeof(SychroAdornerViewBase),
                                         new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));



        #endregion

        #region Foreground

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(
                                        "Foreground",
                                        typeof(Brush),
                                        typeof(SychroAdornerViewBase),
                                        new FrameworkPropertyMetadata(DefaultValues.DefaultFontBrush,
                                                new PropertyChangedCallback(OnProperyChaned)));
        #endregion

        #region FontSize
        /// <summary>
        /// Coerced through OnFontSizeCoerceValueCallback, so the stored value is not below
        /// MinFontSize; a change also runs TryUpdate.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(
                                        "FontSize",
                                        typeof(double),
                                        typeof(SychroAdornerViewBase),
                                        new FrameworkPropertyMetadata(DefaultValues.DefaultFontSize,
                                            new PropertyChangedCallback(OnProperyChaned),
                                            new CoerceValueCallback(FontSizeCoerceValueCallback)));

        
        #endregion

        #region ParentAreaActualHeight
        public static readonly DependencyProperty ParentAreaActualHeightProperty =
            DependencyProperty.Register("ParentAreaActualHeight", typeof(double), typeof(SychroAdornerViewBase),
                                        new FrameworkPropertyMetadata(0.0d, OnParentAreaActualSizeChanged));
        #endregion

        #region ParentAreaActualWidth

        public static readonly DependencyProperty ParentAreaActualWidthProperty =
            DependencyProperty.Register("ParentAreaActualWidth", typeof(double), typeof(SychroAdornerViewBase),
                                        new FrameworkPropertyMetadata(0.0d, OnParentAreaActualSizeChanged));

        #endregion

        #region ImageBoundary

        /// <summary>
        /// Both boundary properties route to OnViewPortChanged, which runs TryUpdate by default.
        /// </summary>
        public static readonly DependencyProperty ImageBoundaryProperty =
            DependencyProperty.Register(
                "ImageBoundary",
                typeof(Geometry),
                typeof(SychroAdornerViewBase),
                new PropertyMetadata(null, OnViewPortChanged));

        #endregion

        #region ViewPortBoundary

        public static readonly DependencyProperty ViewPortBoundaryProperty =
            DependencyProperty.Register(
                "ViewPortBoundary",
                typeof(RectangleGeometry),
                typeof(SychroAdornerViewBase),
                new PropertyMetadata(null, OnViewPortChanged));

        #endregion

        #region ImageRelayout

        public static readonly DependencyProperty ImageRelayoutProperty =
            DependencyProperty.Register(
                                        "ImageRelayout",
                                        typeof(bool),
                                        typeof(SychroAdornerViewBase),
                                        new PropertyMetadata(false, OnProperyChaned));

        #endregion

        #region EnumProperty

        // Using a DependencyProperty as the backing store for ScanImageDisplayFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ScanImageDisplayFormatProperty =
            DependencyProperty.Register("ScanImageDisplayFormat", typeof(MultiDisplayFormatEnum), typeof(SychroAdornerViewBase),
                                        new PropertyMetadata(MultiDisplayFormatEnum.Single, OnProperyChaned));

        #endregion

        #endregion

        #region Else


        /// <summary>
        /// Reference-counted update guard. While its Counter is positive, TryUpdate only marks it
        /// modified. When the last scope is disposed, one deferred update runs.
        /// </summary>
        private class UpdatedLocker : IDisposable
        {
            private SychroAdornerViewBase _owner;

            public int Counter { get; set; }

            public bool IsModifed { get; set; }

            public UpdatedLocker(SychroAdornerViewBase owner)
            {
                _owner = owner;
                if (_owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                // The scope that creates the locker counts as 1; later LockOnUpdating calls
                // increment the same counter.
                Counter++;
            }

            void IDisposable.Dispose()
            {
                // Inner scopes only decrement. The last one runs OnUpdate and OnUpdated once, if
                // any TryUpdate happened meanwhile, and then detaches from the owner.
                Counter--;

                if (Counter > 0)
                {
                    return;
                }

                // A deferred update calls OnUpdate and then OnUpdated here, so the view is redrawn
                // after the geometry is rebuilt.
                if (IsModifed)
                {
                    _owner.OnUpdate();
                    _owner.OnUpdated();
                }

                // Clearing the owner's field is what lets later TryUpdate calls run immediately
                // again, and lets the next lock start a fresh counter.
                _owner._locker = null;
                _owner = null;
            }
        }

        #endregion

        #region Method


        protected SychroAdornerViewBase()
        {
            _propertyChangeNotifier = new PropertyChangeNotifier(this);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            // ReSharper disable once VirtualMemberCallInConstructor
            DataContextChanged += OnDataContextChanged;
        }

        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnViewPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SychroAdornerViewBase;
            if (view != null)
                view.OnViewPortChanged();
        }

        protected virtual void OnViewPortChanged()
        {
            TryUpdate();
        }

        /// <summary>
        /// Static coerce hook. An exception from the virtual override is logged and the uncoerced
        /// value is kept.
        /// </summary>
        private static Object FontSizeCoerceValueCallback(DependencyObject d, Object basevalue)
        {
            var view = d as SychroAdornerViewBase;

            if (view != null)
            {
                try
                {
                    return view.OnFontSizeCoerceValueCallback((double)basevalue);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError("Failed Coerce FontSize.ex:{0}", exception);
                    // Ignore
                }
            }
            return basevalue;
        }

        /// <summary>
        /// For example, 8 is coerced to 11 with the default MinFontSize, while 14 stays 14.
        /// </summary>
        protected virtual Object OnFontSizeCoerceValueCallback(double basevalue)
        {
            return Math.Max(MinFontSize, basevalue);
        }

        /// <summary>
        /// Shared change callback for several properties here and in subclasses; each change runs
        /// TryUpdate.
        /// </summary>
        protected static void OnProperyChaned(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as SychroAdornerViewBase;
            if (view != null)
                view.TryUpdate();
        }

        private static void OnParentAreaActualSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SychroAdornerViewBase;
            if (view != null)
                view.OnParentAreaActualSizeChanged();
        }

        /// <summary>
        /// The lock makes handler registration, the subclass OnLoaded hook and the explicit
        /// TryUpdate end in a single OnUpdate when the using block ends.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            using (LockOnUpdating())
            {
                _propertyChangeNotifier.AddHandler(ScanImageControlBase.ScaleProperty, OnScaleChanged);
                _propertyChangeNotifier.AddHandler(ScanImageControlBase.CoerciveOffsetProperty, OnCoerciveOffsetChanged);
                _propertyChangeNotifier.AddHandler(TextElement.FontFamilyProperty, OnFontStyleChanged);
                _propertyChangeNotifier.AddHandler(TextElement.FontStyleProperty, OnFontStyleChanged);
                _propertyChangeNotifier.AddHandler(TextElement.FontWeightProperty, OnFontStyleChanged);
                _propertyChangeNotifier.AddHandler(TextElement.FontStretchProperty, OnFontStyleChanged);

                OnLoaded();
                TryUpdate();
            }
        }

        protected virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Removing the handlers stops scale and font notifications while unloaded; they are added
        /// again on the next Loaded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _propertyChangeNotifier.RemoveHandlers();

            OnUnloaded();
        }

        protected virtual void OnUnloaded()
        {
        }

        protected virtual void OnParentAreaActualSizeChanged()
        {
            TryUpdate();
        }

        protected virtual void OnScaleChanged(object sender, EventArgs e)
        {
            TryUpdate();
        }

        protected virtual void OnCoerciveOffsetChanged(object sender, EventArgs e)
        {
            TryUpdate();
        }

        protected virtual void OnFontStyleChanged(object sender, EventArgs e)
        {
            TryUpdate();
        }

        /// <summary>
        /// Each call must be matched by exactly one Dispose, normally through a using block, or
        /// deferred updates never run.
        /// </summary>
        protected IDisposable LockOnUpdating()
        {
            if (_locker != null)
            {
                ++_locker.Counter;
            }
            else
            {
                _locker = new UpdatedLocker(this);
            }
            return _locker;
        }

        /// <summary>
        /// Central entry for every change trigger: it defers the update while a lock is held and
        /// otherwise rebuilds and invalidates right away.
        /// </summary>
        protected void TryUpdate()
        {
            if (_locker != null && _locker.Counter > 0)
            {
                _locker.IsModifed = true;
            }
            else
            {
                OnUpdate();
                OnUpdated();
            }
        }

        /// <summary>
        /// InvalidateVisual makes WPF call OnRender, which draws the data that OnUpdate cached.
        /// </summary>
        protected void OnUpdated()
        {
            InvalidateVisual();
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Builds a typeface from the inherited TextElement font properties of the given element.
        /// </summary>
        protected static Typeface CreateTypeface(FrameworkElement control)
        {
            return new Typeface(
                TextElement.GetFontFamily(control),
                TextElement.GetFontStyle(control),
                TextElement.GetFontWeight(control),
                TextElement.GetFontStretch(control));
        }

        #endregion
    }

    /// <summary>
    /// Adds a typed Geometry dependency property; setting it runs TryUpdate, so subclasses rebuild
    /// their drawing from the new geometry.
    /// </summary>
    public class SychroAdornerViewBase<T> : SychroAdornerViewBase where T : IAdornerGeometry
    {

        #region Property

        public T Geometry
        {
            get { return (T)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        #endregion

        #region Dependency Property

        /// <summary>
        /// Registered separately for each T, with default(T) as the default value.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register(
                                        "Geometry",
                                        typeof(T),
                                        typeof(SychroAdornerViewBase<T>),
                                        new FrameworkPropertyMetadata(default(T), OnGeometryPropertyValueChanged));
        #endregion

        #region method



        protected SychroAdornerViewBase()
        {
        }

        private static void OnGeometryPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SychroAdornerViewBase<T>;
            if (view != null)
                view.OnGeometryChanged();
        }


        protected virtual void OnGeometryChanged()
        {

            TryUpdate();
        }

        #endregion
    }

    /// <summary>
    /// Base for adorner view models. While active, it subscribes to the adorner's Updated and
    /// IsVisibleChanged events and to the view port's Updated event when a view port exists. It
    /// routes visible changes to OnUpdate.
    /// </summary>
    public abstract class SychroAdornerViewModel<T> : ActivableViewModel, IAdornerViewModel where T : class, ISychroAdorner
    {
        private readonly T _adorner;

        public T Adorner
        {
            get { return _adorner; }
        }

        public Models.Base.ViewPorts.IViewPort ViewPort { get; private set; }

        IAdorner IAdornerViewModel.Adorner
        {
            get { return Adorner; }
        }

        /// <summary>
        /// The view port is optional; a null adorner throws.
        /// </summary>
        protected SychroAdornerViewModel(T adorner, Models.Base.ViewPorts.IViewPort viewPort = null)
        {
            if (adorner == null)
            {
                throw new ArgumentNullException("adorner");
            }

            _adorner = adorner;
            ViewPort = viewPort;
        }

        /// <summary>
        /// Activation subscribes and immediately syncs visibility, which triggers an update if the
        /// adorner is visible. Deactivation unsubscribes the same handlers.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                if (ViewPort != null)
                    ViewPort.Updated += OnViewPortUpdated;
                _adorner.Updated += OnAdornerUpdated;
                _adorner.IsVisibleChanged += OnAdornerVisibleChanged;

                OnAdornerVisibleChanged(_adorner, EventArgs.Empty);
            }
            else
            {
                if (ViewPort != null)
                    ViewPort.Updated -= OnViewPortUpdated;
                _adorner.Updated -= OnAdornerUpdated;
                _adorner.IsVisibleChanged -= OnAdornerVisibleChanged;
            }
        }

        /// <summary>
        /// View port changes call OnUpdate(true); only visible adorners are updated.
        /// </summary>
        private void OnViewPortUpdated(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                try
                {
                    OnUpdate(true);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError("SychroAdornerViewModel.OnViewPortUpdated failed. Type:{0}, error:{1}.",
                                          GetType(), exception);
                }
            }
        }

        private void OnAdornerVisibleChanged(object sender, EventArgs e)
        {
            // IsVisible mirrors the adorner, and becoming visible forces a full update with
            // viewPortChanged true.
            IsVisible = _adorner.IsVisible;
            if (IsVisible)
            {
                try
                {
                    OnUpdate(true);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError("SychroAdornerViewModel.OnAdornerVisibleChanged failed. Type:{0}, error:{1}.",
                                          GetType(), exception);
                }
            }
        }

        private void OnAdornerUpdated(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                try
                {
                    // Changes to the adorner itself pass false, meaning the view port did not
                    // change.
                    OnUpdate(false);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError("SychroAdornerViewModel.OnAdornerUpdated failed. Type:{0}, error:{1}.", GetType(),
                                          exception);
                }
            }
        }

        /// <summary>
        /// Subclasses rebuild their geometry here; the flag tells whether the view port or
        /// visibility triggered the call.
        /// </summary>
        protected virtual void OnUpdate(bool viewPortChanged)
        {
        }
    }
}

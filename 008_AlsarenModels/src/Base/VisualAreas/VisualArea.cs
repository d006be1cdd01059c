/*
 * Base for a screen region bound to one viewport, holding two observable adorner lists and the
 * mode that currently owns it. Changes to Adorners and Accessories are re-raised as
 * AdornerCollectionChanged and AccessoryCollectionChanged with the area as sender, through
 * callbacks wired in the constructor. AssociateMode is the only code here that changes Mode: it
 * clears Adorners when the mode goes away, then raises ModeChanged and, when visibility flips,
 * IsVisibleChanged. The synchronised-adorner methods touch Accessories only.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// VisualArea的对象(理解为视觉工作区或可视区)，包含一个ViewPort及其ViewPort上相关的可视对象(Object); ViewPort本身就是由Objects构成的。
    ///VisualArea是显示在屏幕上的一个对应于ViewPort的矩形区; 具体的矩形区由布局(Scene)管理。
    ///Objects为可视区内的显示对象，如波形、色彩、数字、方框、坐标、刻度和标签等，Objects之间是无序的。
    ///除了ViewPort之外的Objects附属于ViewPort，用以补充或标识当前Mode下的VisualArea的显示意义，这些Objects称为ViewPort的"Adorner"
    ///比如Canvas底图上的横、纵坐标及注释标签、波形Mode下的坐标方框和刻度就是可视对象的 "Adorner"
    ///Adorner可以独立于ViewPort的可视对象(ViewPortObject),但依附于VisualArea
    ///Adorner一般以实例化的方式添加，比如OriginalCoordinate和TimeMarks;
    ///也可以在xml中声明添加，比如GridInfo、HLine、网格等。
    ///
    ///ViewPort下的可视对象(ViewPortObject)，包括ObjectLine,ObjectRect等
    /// </summary>
    public abstract class VisualArea<T> : IVisualArea, ISychroAdornerContainer where T : class, IViewPort
    {
        /// <summary>
        /// Set only through AssociateMode, which keeps Mode and the visibility events in step.
        /// </summary>
        private IMode _mode;
        private bool _detailView;

        /// <summary>
        /// 这是调节系统的Adorner集合(IntrinsicAdorners)的发生变化，比如横纵标签、原点响应等
        /// </summary>
        public event EventHandler<CollectionChangedArgs<IAdorner>> AccessoryCollectionChanged;

        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        public event EventHandler IsVisibleChanged;

        public event EventHandler ModeChanged;

        public event EventHandler ViewModeChanged;

        protected virtual void OnViewModeChanged()
        {
            if (ViewModeChanged != null) ViewModeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 与System Params有关的Adorner集合
        /// </summary>
        protected NotificationList<IAdorner> Accessories { get; private set; }

        /// <summary>
        /// 只读的响应集合
        /// </summary>
        public virtual NotificationList<IAdorner> Adorners { get; private set; }

        /// <summary>
        /// 默认只读属性，只判断Mode是否为null
        /// Visible：表示visual是否渲染.Mode为null时表示不可渲染
        /// </summary>
        public virtual bool IsVisible
        {
            // Visibility is derived only from whether a mode is attached; subclasses may override
            // it.
            get { return Mode != null; }
        }

        IReadableList<IAdorner> IVisualArea.Accessories
        {
            get { return Accessories; }
        }

        /// <summary>
        /// Display对象
        /// </summary>
        IViewPort IVisualArea.ViewPort
        {
            get { return ViewPort; }
        }

        /// <summary>
        /// Visual所属的Mode
        /// </summary>
        public IMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Desplay所依附的Viewport
        /// </summary>
        public T ViewPort { get; protected set; }

        /// <summary>
        /// Museview原始的Visual对象,wave/image/spectrum-type etc
        /// </summary>
        public IVisual OriginalVisual { get; private set; }

        /// <summary>
        /// Visual类型：比如波形、频谱或图像
        /// </summary>
        public VisualAreaTypeEnum VisualAreaType
        {
            get;
            protected set;
        }

        /// <summary>
        /// Detail View的模式
        /// </summary>
        public bool DetailView
        {
            get { return _detailView; }
            set
            {
                // ViewModeChanged fires only on an actual change, so setting the same value twice
                // raises nothing.
                if (_detailView != value)
                {
                    _detailView = value;
                    OnViewModeChanged();
                }
            }
        }

        /// <summary>
        /// modes.xml的VisualArea的id属性
        /// </summary>
        public string Id { get; protected set; }

        public bool NeedSerialize { get; protected set; }

        protected VisualArea(IVisual visual)
        {
            // A null visual is rejected before any field is set.
            if (visual == null)
                throw new ArgumentNullException("visual");

            // Id defaults to the runtime type name, so each subclass gets its own name until it
            // assigns Id.
            Id = GetType().Name;
            NeedSerialize = true;
            OriginalVisual = visual;
            // Each list is given its handler here, so collection changes are forwarded from the
            // moment the area exists.
            Adorners = new NotificationList<IAdorner>(OnAdornerCollectionChanged);
            Accessories = new NotificationList<IAdorner>(OnIntrinsicAdornerCollectionChanged);
        }

        public void AddSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners)
        {
            if (sychroAdorners == null)
                throw new ArgumentNullException("sychroAdorners");

            // The whole batch runs inside the scope returned by LockOnCollectionChanged; null
            // items and adorners already present are skipped, so repeats are not added twice.
            using (Accessories.LockOnCollectionChanged())
            {
                foreach (var item in sychroAdorners)
                {
                    if (item != null
                        && !Accessories.Contains(item))
                    {
                        Accessories.Add(item);
                    }
                }
            }
        }

        public void AddSychroAdorner(ISychroAdorner sychroAdorner)
        {
            if (sychroAdorner == null)
                throw new ArgumentNullException("sychroAdorner");

            // Unlike the batch version this takes no lock, and a duplicate is ignored.
            if (!Accessories.Contains(sychroAdorner))
            {
                Accessories.Add(sychroAdorner);
            }
        }

        public void RemoveSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners)
        {
            if (sychroAdorners == null)
                throw new ArgumentNullException("sychroAdorners");

            using (Accessories.LockOnCollectionChanged())
            {
                foreach (var item in sychroAdorners)
                {
                    // Items are passed to Remove as they come, with no null check.
                    Accessories.Remove(item);
                }
            }
        }

        public void RemoveSychroAdorner(ISychroAdorner sychroAdorner)
        {
            if (sychroAdorner == null)
                throw new ArgumentNullException("sychroAdorner");

            using (Accessories.LockOnCollectionChanged())
            {
                Accessories.Remove(sychroAdorner);
            }
        }

        public virtual void Release()
        {
            // Only Adorners are cleared; Accessories keep their synchronised adorners across a
            // mode detach.
            Adorners.Clear();
        }

        /// <summary>
        /// 如添加横纵标签Adorner
        /// </summary>
        private void OnIntrinsicAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            // The handler is copied to a local before the null test, so a subscriber leaving in
            // between cannot cause a null call.
            var handler = AccessoryCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// 比如Modes.xml文件指定的Grid，VLine，HLine等显示Object
        /// </summary>
        protected void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var handler = AdornerCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void AssociateMode(IMode mode)
        {
            if (_mode != mode)
            {
                // Null-ness before and after the change is captured so IsVisibleChanged fires only
                // when the area goes from hidden to shown or back.
                var origValue = _mode != null;
                _mode = mode;
                var currentValue = _mode != null;
                if (!currentValue)
                {
                    // Release runs before ModeChanged, so with the base Release, handlers already
                    // see Adorners cleared on detach.
                    Release();
                }

                OnModeChanged();

                // Example: switching from one mode to another raises only ModeChanged; going from
                // a mode to null raises ModeChanged then IsVisibleChanged.
                if (origValue != currentValue)
                {
                    OnIsVisibleChanged();
                }
            }
        }

        protected virtual void OnModeChanged()
        {
            if (ModeChanged != null) ModeChanged(this, EventArgs.Empty);
        }

        protected void OnIsVisibleChanged()
        {
            var handler = IsVisibleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            // A detached area prints "Null" in place of the mode name, followed by its hash code.
            return String.Format("[{0}]:{1}", Mode == null ? "Null" : Mode.Name, GetHashCode());
        }
    }

}

/*
 * Forms the base for an area of a visual that shows a mode. It holds the mode, a view port of type
 * T, and two notifying adorner lists, Adorners and Accessories, whose changes are passed on as
 * area events. AssociateMode swaps the mode and clears Adorners when the mode becomes null. It
 * then raises ModeChanged, and IsVisibleChanged as well when visibility flips; an area counts as
 * visible exactly when it has a mode. The synchro methods add or remove shared adorners in
 * Accessories under a collection-change lock, skipping duplicates. Subclasses set VisualAreaType
 * and ViewPort in their constructors.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// Raise event when sync modes changed.
    /// </summary>
    public abstract class VisualArea<T> : IVisualArea, ISychroAdornerContainer where T : class, IViewPort
    {

        #region Protected Member

        /// <summary>
        /// Changed only through AssociateMode.
        /// </summary>
        private IMode _mode;

        /// <summary>
        /// A change raises ViewModeChanged through the DetailView setter.
        /// </summary>
        private bool _detailView;

        #endregion

        /// <summary>
        /// Raise event when Accessories changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<IAdorner>> AccessoryCollectionChanged;

        /// <summary>
        ///     Raise event when Adorners changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        /// <summary>
        ///     Raise event when visibility changed.
        /// </summary>
        public event EventHandler IsVisibleChanged;

        /// <summary>
        ///     Raise event when mode changed.
        /// </summary>
        public event EventHandler ModeChanged;

        /// <summary>
        /// Raise event when view mode changed.
        /// </summary>
        public event EventHandler ViewModeChanged;

        protected virtual void OnViewModeChanged()
        {
            var handler = ViewModeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region Private methods
        /// <summary>
        /// Associated accessories, which represents iamgeRender accessories,like Cursors,Scale of the original visual.<see cref="ToolBase" />
        /// </summary>
        protected NotificationList<IAdorner> Accessories { get; private set; }

        /// <summary>
        /// The area's own adorners. Release clears them; Accessories is not cleared.
        /// </summary>
        public virtual NotificationList<IAdorner> Adorners { get; private set; }

        public virtual bool IsVisible
        {
            get
            {
                // Visibility is not stored separately, so associating a null mode hides the area.
                return Mode != null;
            }
        }
        #endregion

        #region IVisualArea Interface

        /// <summary>
        /// Gives read-only access through IVisualArea, while the notifying list itself stays
        /// protected.
        /// </summary>
        IReadableList<IAdorner> IVisualArea.Accessories
        {
            get { return Accessories; }
        }

        /// <summary>
        /// Null until a subclass constructor assigns ViewPort.
        /// </summary>
        IViewPort IVisualArea.ViewPort
        {
            get { return ViewPort; }
        }

        /// <summary>
        /// Retrieve mode associated with current visual area.
        /// </summary>
        public IMode Mode
        {
            get { return _mode; }
        }

        #endregion

        #region Public members

        /// <summary>
        /// Subclasses assign this in their constructors; FlowArea reuses the tissue area's
        /// instance.
        /// </summary>
        public T ViewPort { get; protected set; }

        /// <summary>
        /// Retrieve original visual.
        /// </summary>
        public IVisual OriginalVisual { get; private set; }

       


        /// <summary>
        ///     Retrieve the type of visual area.
        /// </summary>
        public VisualAreaTypeEnum VisualAreaType { get; protected set; }

        public bool DetailView
        {
            get { return _detailView; }
            set
            {
                // Setting the same value raises nothing.
                if (_detailView != value)
                {
                    _detailView = value;
                    OnViewModeChanged();
                }
            }
        }

        /// <summary>
        /// Defaults to the runtime type name, such as "TissueArea". TimeMotionArea appends a
        /// non-zero index to it.
        /// </summary>
        public string Id
        {
            get;
            protected set;
        }

        /// <summary>
        /// Is need serialize on
        /// </summary>
        public bool NeedSerialize { get; protected set; }

        /// <summary>
        ///  Is zoom VisualArea
        /// </summary>
        public virtual bool IsZoomArea
        {
            get
            {
                // Subclasses override this to mark a zoom area.
                return false;
            }
        }

        /// <summary>
        /// Is associate VisualArea
        /// </summary>
        public virtual bool IsAssociateArea
        {
            get
            {
                // Subclasses override this to mark an associate area.
                return false;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visual"></param>
        protected VisualArea(IVisual visual)
        {
            // A null visual is rejected before any state is set.
            if (visual == null)
                throw new ArgumentNullException("visual");
            Id = GetType().Name;
            NeedSerialize = true;
            OriginalVisual = visual;
            // Adorners changes go to OnAdornerCollectionChanged and Accessories changes go to
            // OnIntrinsicAdornerCollectionChanged.
            Adorners = new NotificationList<IAdorner>(OnAdornerCollectionChanged, 1 << 2);
            Accessories = new NotificationList<IAdorner>(OnIntrinsicAdornerCollectionChanged, 1 << 2);
        }
        #endregion

        #region ISychroAdornerContainer Members

        /// <summary>
        /// Synchronize adorner when the sychro source present changed.
        /// </summary>
        /// <param name="sychroAdorners"></param>
        public void AddSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners)
        {
            // A null sequence throws. Null items inside it are skipped.
            if (sychroAdorners == null)
                throw new ArgumentNullException("sychroAdorners");

            // All additions happen while the lock from LockOnCollectionChanged is held, and it is
            // released at the end of the using block. The Contains check means an adorner listed
            // twice is added once.
            using (Accessories.LockOnCollectionChanged())
                foreach (var tool in sychroAdorners)
                    if (tool != null && !Accessories.Contains(tool))
                        Accessories.Add(tool);
        }

        public void AddSychroAdorner(ISychroAdorner sychroAdorner)
        {
            if (sychroAdorner == null)
                throw new ArgumentNullException("sychroAdorner");
            // An adorner that is already present is not added a second time.
            using (Accessories.LockOnCollectionChanged())
                if (!Accessories.Contains(sychroAdorner))
                    Accessories.Add(sychroAdorner);
        }

        public void RemoveSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners)
        {
            if (sychroAdorners == null)
                throw new ArgumentNullException("sychroAdorners");

            // Removals are grouped under the same collection-change lock as the additions.
            using (Accessories.LockOnCollectionChanged())
                foreach (var sychroAdorner in sychroAdorners)
                    Accessories.Remove(sychroAdorner);
        }

        public void RemoveSychroAdorner(ISychroAdorner sychroAdorner)
        {
            if (sychroAdorner == null)
                throw new ArgumentNullException("sychroAdorner");

            using (Accessories.LockOnCollectionChanged())
                Accessories.Remove(sychroAdorner);
        }
        #endregion

        #region IVisualArea Members

        /// <summary>
        /// Prepare to release.
        /// </summary>
        public virtual void Release()
        {
            // Called from AssociateMode when the mode becomes null. Synchro adorners in
            // Accessories stay in place.
            Adorners.Clear();
        }
        #endregion

        #region Private Members

        void OnIntrinsicAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var handler = AccessoryCollectionChanged;
            if (handler != null)
            {
                // The area is passed as the sender instead of the list.
                handler(this, e);
            }
        }

        /// <summary>
        /// Implements this method to response changed of Content collection in visual area. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var handler = AdornerCollectionChanged;
            if (handler != null)
            {
                // The area is passed as the sender instead of the list.
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Abstract the implementation of various mode infrastructure.
        /// </summary>
        /// <param name="mode"></param>
        public virtual void AssociateMode(IMode mode)
        {
            // Associating the current mode again, including null over null, raises no events.
            if (_mode == mode)
                return;

            // Visibility before the change, used to detect a flip.
            var isVisible = _mode != null;

            _mode = mode;

            var newIsVisible = _mode != null;

            // Adorners are cleared before ModeChanged, so handlers already see an empty list.
            if (!newIsVisible)
                Release();

            // ModeChanged comes before IsVisibleChanged. The TimeMotionArea override updates
            // VisualAreaType before calling the base method, so handlers see the new type.
            OnModeChanged();

            // Only a change between null and non-null raises IsVisibleChanged. Switching between
            // two modes raises only ModeChanged.
            if (isVisible != newIsVisible)
                OnIsVisibleChanged();
        }

        protected virtual void OnModeChanged()
        {
            var handler = ModeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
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
            // Produces, for example, "[Null]:" followed by the hash code when no mode is set.
            return string.Format("[{0}]:{1}", Mode == null ? "Null" : Mode.Name, GetHashCode());
        }
    }
}

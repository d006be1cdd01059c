/*
 * Abstract base for comment adorners that raises AnnotationChanged whenever its top-left point
 * actually changes; CommentManagerImpl reads IsReplayed to decide whether rotating an icon should
 * also move it within the sequence.
 */
namespace Alsaren.Modules.CommentModule
{
    using System;
    using System.Windows;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Visuals;

    public abstract class Annotation : IAdornerEntry, IAdorner
    {
        /// <summary>
        /// When true, CommentManagerImpl.Rotate changes the icon's orientation without calling
        /// EditEntry on the sequence manager.
        /// </summary>
        public bool IsReplayed
        {
            get;
            set;
        }
        #region Private Fields

        private Point _topLeft;
        #endregion

        #region Public Events

        public event EventHandler AnnotationChanged;

        #endregion

        #region Public Properties

        public Point TopLeft
        {
            get
            {
                return _topLeft;
            }

            set
            {
                // Assigning an equal point raises no event, so listeners see only real moves.
                if (_topLeft != value)
                {
                    _topLeft = value;
                    RaiseAnnotationChangedEvent();
                }
            }
        }
        #endregion

        #region Implementation

        protected virtual void RaiseAnnotationChangedEvent()
        {
            EventHandler handler = AnnotationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}

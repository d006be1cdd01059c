/*
 * Provides one shared placeholder that satisfies IAdornerViewModel and IActiveAware but supports
 * none of their members: reading Adorner, or reading or writing IsActive, throws
 * NotSupportedException.
 */
#region Using Directive

using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Visuals;

#endregion

namespace Alsaren.Modules.RenderModule.View.Adorners
{
    public sealed class DummyAdornerViewModel : NotificationObject, IAdornerViewModel, IActiveAware
    {
        public static readonly DummyAdornerViewModel Instance = new DummyAdornerViewModel();

        /// <summary>
        /// The constructor is private, so Instance is the only object of this type.
        /// </summary>
        private DummyAdornerViewModel()
        {

        }

        #region IAdornerViewModel Members

        public IAdorner Adorner
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsActive
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public event EventHandler IsActiveChanged;

        #endregion
    }
}

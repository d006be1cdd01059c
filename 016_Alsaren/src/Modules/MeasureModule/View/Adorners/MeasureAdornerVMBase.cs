/*
 * Non-generic base for measurement adorner view models. It holds the marker Points, an annotation
 * and the active point index, and it satisfies IAdornerViewModel.Adorner by delegating to the
 * abstract GetAdorner that each derived class supplies.
 */
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public abstract class MeasureAdornerVMBase : ActivableViewModel, IAdornerViewModel
    {

        public PointCollection Points { get; protected set; }
        public abstract string Annotation { get; protected set; }

        public abstract int ActivePointIndex { get; }

        #region Constructors
        protected MeasureAdornerVMBase()
        {
        }

        #endregion
        #region Explicit Method implement

        IAdorner IAdornerViewModel.Adorner
        {
            get { return GetAdorner(); }
        }

        protected abstract IAdorner GetAdorner();
        #endregion
    }
}

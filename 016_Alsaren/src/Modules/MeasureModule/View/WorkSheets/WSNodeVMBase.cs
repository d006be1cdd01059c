/*
 * Holds the state shared by work-sheet node view models: header visibility, editing, emptiness and
 * working flags. Each flag raises PropertyChanged only when its value actually changes. IsEditing,
 * IsEmpty and IsWorking call an overridable hook after storing the new value and before notifying
 * listeners, so a subclass reacts first and already sees the new value. IsEmpty starts true and
 * only subclasses may set it; IsWorking starts false.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// 表格节点枚举，对应ResultsNode
    /// </summary>
    public abstract class WSNodeVMBase : ActivableViewModel
    {
        #region Properties
        private bool _isShowHeader = true;

        private bool _isWorking = false;

        public bool IsShowHeader
        {
            get { return _isShowHeader; }
            set
            {
                if (_isShowHeader != value)
                {
                    _isShowHeader = value;
                    RaisePropertyChanged(() => IsShowHeader);
                }
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnIsEditingChanged();
                    RaisePropertyChanged(() => IsEditing);
                }
            }
        }
        protected abstract void OnIsEditingChanged();

        private bool _isEmpty = true;
        public bool IsEmpty
        {
            get { return _isEmpty; }
            protected set
            {
                if (_isEmpty != value)
                {
                    _isEmpty = value;
                    OnIsEmptyChanged();
                    RaisePropertyChanged(() => IsEmpty);
                }

            }
        }
        /// <summary>
        /// Neither cached nor announced: each read asks OnCheckIsSynchronized, which returns true
        /// unless a subclass overrides it.
        /// </summary>
        public bool IsSynchronized
        {
            get { return OnCheckIsSynchronized(); }
        }
        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                if (_isWorking != value)
                {
                    _isWorking = value;
                    OnIsWoringChanged();
                    RaisePropertyChanged(() => IsWorking);
                }
            }
        }

        #endregion Properties

        #region Methods
        virtual protected bool OnCheckIsSynchronized()
        {
            return true;
        }

        virtual protected void OnIsEmptyChanged()
        {
        }
        virtual protected void OnIsWoringChanged()
        {
        }
        #endregion Methods
    }
}

/*
 * Base for named view models whose selection is an integer Index. Writes to Index go through a
 * delegate that is swapped with the Adapter. With no adapter the value is stored locally, which
 * raises OnIndexChanged and a property notification; with one, the value is handed to
 * Adapter.Index instead. UpdateValue sets index and display text directly without the adapter. A
 * configuration switch read in the constructor decides how visibility changes are handled.
 */
using System;
using System.ComponentModel;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    /// <summary>
    /// Named View-Model, 
    /// </summary>
    public class NamedViewModelBase:ViewModel,INamedObject<String>
    {
        private IViewModelAdapter _adapter;
        public IViewModelAdapter Adapter
        {
            get { return _adapter; }
            // Attaching an adapter links it back to this view model and routes later Index writes
            // to it. Setting null restores local storage.
            set
            {
                if (_adapter != value)
                {
                    _adapter = value;
                    if (_adapter != null)
                    {
                        _adapter.TargetViewModel = this;
                        OnIndexChangingAction = OnIndexChangingToAdapter;
                    }
                    else
                    {
                        OnIndexChangingAction = OnIndexChanging;
                    }
                }
            }
        }

        protected int _index;
        public int Index
        {
            get { return _index; }
            set 
            {
                // When CanChangeIndex is false, the write is dropped silently.
                if(CanChangeIndex)
                    OnIndexChangingAction(value);
            }
        }

        public String Name { get; private set; }

        private Action<int> _onIndexChangingAction = null;
        private Action<int> OnIndexChangingAction
        {
            get { return _onIndexChangingAction; }
            set 
            {
                if (_onIndexChangingAction != value)
                {
                    _onIndexChangingAction = value;
                }
            }
        }


        private string _additionalDescription = null;
        public string AdditionalDescription
        {
            get { return _additionalDescription; }
            set
            {
                if (_additionalDescription != value)
                {
                    _additionalDescription = value;
                    RaisePropertyChanged(() => AdditionalDescription);
                }
            }
        }
        public bool CanChangeIndex = true;

        protected NamedViewModelBase(String name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Logger.WriteLineError("Name of RedefinedViewModelBase is null or empty.");
                // Empty names throw ArgumentNullException too, after logging.
                throw new ArgumentNullException("name", string.Format("Name of RedefinedViewModelBase can't be null or empty."));
            }
           
            this.Name = (name);
            Description = name; //default
            this.OnIndexChangingAction = OnIndexChanging;
            IsCustomized = false;
            // Only the exact string "true" enables pass-through visibility, where the requested
            // value is accepted as is. Any other value uses the base behavior.
            var debugShowAllButton = ResourceManager.AppSettings("FactoryDebug", "DebugShowAllButton", "false");
            if (debugShowAllButton == "true")
            {
                _onIsVisibleChangingAction = DebugIsVisibleChanging;
            }
            else
            {
                _onIsVisibleChangingAction = base.OnIsVisibleChanging; 
            }
        }

       
        public virtual void UpdateValues(params string[] displayValues)
        {
        }

        protected virtual void OnIndexChanging(int index)
        {
            // The index is stored only when it differs, and the OnIndexChanged hook runs before
            // the notification.
            if (_index != index)
            {
                _index = index;
                OnIndexChanged();
                RaisePropertyChanged(() => Index);
            }
        }

        protected virtual void OnIndexChangingToAdapter(int index)
        {
            Adapter.Index = index;
        }
        private string _display;
        public virtual void UpdateValue(string displayValue, int index)
        {
            // Unlike the Index setter, this ignores CanChangeIndex and the adapter, and the hook
            // and notification run even when the index is unchanged. _display is set only
            // afterwards, so code reacting to the Index notification still gets the previous text
            // from GetDisplay.
            _index = index;
           
            OnIndexChanged();
            RaisePropertyChanged(() => Index);
            _display = displayValue;
        }


        protected virtual void OnIndexChanged()
        {
        }

        protected virtual void OnAdapterChanged()
        {
        }

        public bool IsCustomized { get; set; }

        
        private readonly Func<bool, bool> _onIsVisibleChangingAction;
        protected override bool OnIsVisibleChanging(bool isVisible)
        {
            // The delegate is null until this constructor body assigns it. A call made earlier,
            // such as from the base constructor, therefore uses the base behavior.
            return _onIsVisibleChangingAction != null ? _onIsVisibleChangingAction(isVisible) : base.OnIsVisibleChanging(isVisible);
        }

        private bool DebugIsVisibleChanging(bool isVisible)
        {
            return isVisible;
        }
        protected override string GetDisplay()
        {
            return _display;
        }
    }
}

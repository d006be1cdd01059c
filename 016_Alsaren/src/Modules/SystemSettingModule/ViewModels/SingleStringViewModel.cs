using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    /// <summary>
    /// A text setting: Value holds the text (the page saves it to the string parameter of the same
    /// name), MaxLength bounds what the editor takes, and IsLabelFlag shows the text as a label.
    /// </summary>
    public class SingleStringViewModel : NamedViewModelBase
    {
        private string _value;

        public SingleStringViewModel(string name, int maxLength = 1024, bool isLabelFlag = false)
            : base(name)
        {
            MaxLength = maxLength;
            IsLabelFlag = isLabelFlag;
        }

        public int MaxLength { get; private set; }

        public bool IsLabelFlag { get; private set; }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged();
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Called after Value took a new text, before the change is raised.
        /// </summary>
        protected virtual void OnValueChanged()
        {
        }

        public void UpdateValue(string displayValue)
        {
            UpdateValue(displayValue, 0);
        }

        /// <summary>
        /// The stored text becomes the value.
        /// </summary>
        public override void UpdateValue(string displayValue, int index)
        {
            base.UpdateValue(displayValue, index);
            Value = displayValue;
        }
    }
}

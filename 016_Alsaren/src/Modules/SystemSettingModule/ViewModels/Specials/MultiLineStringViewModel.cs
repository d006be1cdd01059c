/*
 * Lets a string setting be edited as multi-line text while it is stored in single-line form.
 * SingalLineMultiLineTranslater converts between the two: setting MultiLineValue writes the
 * converted text to Value, and UpdateValue rebuilds MultiLineValue from the stored display string.
 */
using Alsaren.Modules.ArchiveModule.Exporters;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class MultiLineStringViewModel:SingleStringViewModel
    {
        private string _multiLineValue;
        private readonly SingalLineMultiLineTranslater _translater;
        public string MultiLineValue
        {
            get { return _multiLineValue; }
            set
            {
                // The equality check stops repeated conversion and repeated change notifications
                // when the same text is assigned again.
                if (_multiLineValue == value) return;

                _multiLineValue = value;
                Value = _translater.ToSysSettingString(value);
                RaisePropertyChanged(() => MultiLineValue);
            }
        }

        public MultiLineStringViewModel(string name, int maxLength = 1024)
            : base(name, maxLength, false)
        {
            _translater = new SingalLineMultiLineTranslater();
        }

        public override void UpdateValue(string displayValue, int index)
        {
            base.UpdateValue(displayValue, index);

            MultiLineValue = _translater.FromSysSettingString(displayValue);
        }
    }
}

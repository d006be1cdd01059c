/*
 * Puts a confirmation step in front of language changes. The Value property reads and writes the
 * wrapped enum-string parameter. A new value is stored only after the user answers OK in a warning
 * message box.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.IUS.Common.ConfigModel.Parameters;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class LanguageOptionViewModel : EnumStringOptionViewModel
    {
        public string Value
        {
            get
            {
                return Parameter.Value;
            }

            set
            {
                // Writing the current value does nothing. For a different value, Cancel leaves
                // Parameter.Value as it was and raises no notification, so Value still returns the
                // old language.
                if (Parameter.Value != value)
                {
                    var uiManager = AppManager.Instance.GetManager<IUIManager>();
                    if (uiManager.ShowMessageBox(
                        "Warning", "ConfirmChangeLanguage", MessageBoxButtonEnum.OkCancel) ==
                        MessageBoxResult.Ok)
                    {
                        Parameter.Value = value;
                        OnPropertyChanged(() => Value);
                    }
                }
            }
        }

        public LanguageOptionViewModel(EnumStringParameter parameter)
            : base(parameter)
        {
        }
    }
}

/*
 * Backs a yes/no prompt about finishing records automatically, with a checkbox to stop showing the
 * prompt. Either button writes the AutoFinishRecord parameter (true for Yes, false for No) and
 * copies NoLongerShown into NoLongerShownSettingPage. User settings are saved only when one of the
 * two values actually changed. In every case, including a failure that is logged, the page then
 * asks to be closed.
 */
using System;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    internal class AutoFinishRecordSettingViewModel : BasePageViewModel, IAutoFinishRecordSettingViewModel
    {
        private readonly ISystemManager _systemManager;
        public ButtonCommand YesCommand { get; private set; }

        public ButtonCommand NoCommand { get; private set; }

        /// <summary>
        /// Starts false each time the prompt is built, whatever NoLongerShownSettingPage currently
        /// holds, and a button press writes it back.
        /// </summary>
        public bool NoLongerShown { get; set; }

        public AutoFinishRecordSettingViewModel()
        {
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            YesCommand = new ButtonCommand(OnYesAction,"Yes");
            NoCommand = new ButtonCommand(OnNoAction,"No");

            NoLongerShown = false;
        }

        private void OnYesAction(object o)
        {
            try
            {
                // Tracks whether anything changed, so an unchanged choice causes no save. Example:
                // pressing Yes while AutoFinishRecord is already true and the checkbox matches the
                // stored value.
                var needSave = false;
                var autoFinishRecordParameter = _systemManager.GetParameter<BoolParameter>("AutoFinishRecord");
                if (!autoFinishRecordParameter.Value)
                {
                    autoFinishRecordParameter.Value = true;
                    needSave = true;
                }

                var noLongerShownParameter = _systemManager.GetParameter<BoolParameter>("NoLongerShownSettingPage");
                if (noLongerShownParameter.Value != NoLongerShown)
                {
                    noLongerShownParameter.Value = NoLongerShown;
                    needSave = true;
                }

                if (needSave)
                {
                    _systemManager.SaveUserSetting();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set auto finish record to Yes failed, error: {ex}");
            }
            finally
            {
                // Runs in finally so the prompt closes even if reading or saving a parameter
                // throws.
                OnClosedRequest();
            }
        }

        /// <summary>
        /// Mirrors OnYesAction but clears the flag instead of setting it. Both handlers write
        /// NoLongerShownSettingPage the same way.
        /// </summary>
        private void OnNoAction(object o)
        {
            try
            {
                var needSave = false;
                var autoFinishRecordParameter = _systemManager.GetParameter<BoolParameter>("AutoFinishRecord");
                if (autoFinishRecordParameter.Value)
                {
                    autoFinishRecordParameter.Value = false;
                    needSave = true;
                }

                var noLongerShownParameter = _systemManager.GetParameter<BoolParameter>("NoLongerShownSettingPage");
                if (noLongerShownParameter.Value != NoLongerShown)
                {
                    noLongerShownParameter.Value = NoLongerShown;
                    needSave = true;
                }

                if (needSave)
                {
                    _systemManager.SaveUserSetting();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Set auto finish record to No failed, error: {ex}");
            }
            finally
            {
                OnClosedRequest();
            }
        }
    }
}

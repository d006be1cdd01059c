/*
 * Backs a settings dialog that shows setting categories and decides whether it may close. The
 * constructor gets the setting manager from ServiceManager, builds a single MeasureSettingVm
 * category, selects it and registers it. Both commands raise Close, but the save command sets
 * _submit while doing so. OnRequestClose then saves if a submit is under way. Otherwise it prompts
 * when values changed: Yes saves, No calls RestoreSettingParametersToFactory, and any other answer
 * keeps the dialog open. Categories are unregistered only when closing goes ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class SettingsVm : ViewModel
    {
        private readonly ISystemSettingManager _systemSettingManager;
        private SettingCategoryVm _selectedCategory;
        /// <summary>
        /// True only while the save command is raising Close, so OnRequestClose called from a Close
        /// handler during that time saves without prompting.
        /// </summary>
        private bool _submit;

        public IList<SettingCategoryVm> Categories { get; private set; }

        public event EventHandler Close;
        protected virtual void OnClose()
        {
            var handler = Close;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public ICommand SaveCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public SettingCategoryVm SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    RaisePropertyChanged(() => SelectedCategory);
                }
            }
        }

        public SettingsVm()
        {
            SaveCommand = new Command("Save", OnExecuteSaveCommand);
            CloseCommand = new RelayCommand(OnClose);

            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            Categories = new List<SettingCategoryVm>{new MeasureSettingVm(_systemSettingManager)};
            // The backing field is set directly, so no property change is raised during
            // construction.
            _selectedCategory = Categories.First();

            foreach (var item in Categories)
                item.Register();
        }

        /// <summary>
        /// Returns whether closing may go ahead. For example, if values changed and the user picks
        /// Cancel, nothing is saved or restored, the categories stay registered and false is
        /// returned.
        /// </summary>
        public bool OnRequestClose()
        {
            if (_submit)
            {
                _systemSettingManager.SaveModifiedParameters();
                return true;
            }

            var isSettingsChanged = false;
            if (_systemSettingManager.IsParameterValueChanged())
            {
                var result = ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox(
                    "SettingsChanged",
                    "SettingChangedInfo",
                    MessageBoxButtonEnum.YesNoCancel);

                if (result == MessageBoxResultExtend.Yes)
                {
                    _systemSettingManager.SaveModifiedParameters();
                    isSettingsChanged = true;
                }
                else if (result == MessageBoxResultExtend.No)
                {
                    _systemSettingManager.RestoreSettingParametersToFactory();
                    isSettingsChanged = true;
                }
            }
            else
            {
                // Nothing was changed, so closing is allowed without a prompt.
                isSettingsChanged = true;
            }

            // A cancelled close skips this, so the categories stay registered and editing can
            // continue.
            if (isSettingsChanged)
            {
                foreach (var item in Categories)
                    item.Unregister();
            }

            return isSettingsChanged;
        }

        private void OnExecuteSaveCommand(object o)
        {
            try
            {
                _submit = true;
                OnClose();
            }
            catch (Exception exc)
            {
                Logger.WriteLineError("Save command exception: {0}", exc);
            }
            finally
            {
                // Reset in finally, so a later close from CloseCommand prompts again even if a
                // Close handler threw.
                _submit = false;
            }
        }
    }
}

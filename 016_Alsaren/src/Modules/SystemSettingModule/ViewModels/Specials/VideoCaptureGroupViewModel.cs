/*
 * The video input settings group, with an on/off checkbox and a video source choice. Toggling the
 * checkbox or selecting another source makes the system setting manager force a save at once,
 * rather than waiting for the usual save.
 */
using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// Video capture view model.
    /// </summary>
    public class VideoCaptureGroupViewModel : GroupViewModel
    {
        readonly ChoicesViewModel _videoSourceViewModel;


        #region Construct/Destruction

        public VideoCaptureGroupViewModel()
            : base(Pages.ServiceSettingsViewModel.GroupKeyVideoInput)
        {
            // The checkbox uses the group key itself as its parameter name.
            var isOpenViewModel = new BoolViewModel(Pages.ServiceSettingsViewModel.GroupKeyVideoInput);
            Parameters.Add(isOpenViewModel);
            isOpenViewModel.IsCheckedChanged += OnConfigurationChanged;

            _videoSourceViewModel = new ChoicesViewModel(Pages.ServiceSettingsViewModel.ParameterKeyVideoInputSource, false);
            Parameters.Add(_videoSourceViewModel);
            _videoSourceViewModel.SelectItemChanged += OnConfigurationChanged;
        }
        #endregion

        void OnConfigurationChanged(object sender, EventArgs e)
        {
            // Shared by both controls; the sender and event arguments are not used.
            SystemSettingManager.RaiseForceSaveModified();
        }
    }
}

/*
 * Groups the two licensing tabs, installed options and available options, under one parent view
 * model. The constructor creates both children and adds them to Parameters, installed tab first.
 * It then starts SelectIndex at 1 and reads the language setting to set IsNotChinese. Each child
 * builds its list in its own constructor, so both lists exist once this object is built.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class FeaturesGroupViewModel : FakeGroupViewModel
    {
		public const string InstalledOptionsTabHeader = "EnabledOptions";
		public const string AvailableOptionsTabHeader = "sysSettingFeaturesTabAvaFeatures";

		public InstalledOptionsViewModel InstalledOptionsVm { get; private set; }
		public AvailableOptionsViewModel AvailableOptionsVm { get; private set; }

		public System.Windows.Input.ICommand SelectionChangedCommand { get; private set; }

		private int _selectIndex;
		public int SelectIndex
		{
			get { return _selectIndex; }
			set
			{
				// Notifies only on a real change. The constructor's assignment of 1 differs from
				// the default 0, so it does notify.
				if (_selectIndex != value)
				{
					_selectIndex = value;
					RaisePropertyChanged(() => SelectIndex);
				}
			}
		}

		public bool IsNotChinese { get; private set; }

		public FeaturesGroupViewModel(string name) : base(name)
		{
			// Create children viewmodel and set to Parameters.
			InstalledOptionsVm = new InstalledOptionsViewModel(InstalledOptionsTabHeader);
			Parameters.Add(InstalledOptionsVm);
			AvailableOptionsVm = new AvailableOptionsViewModel(AvailableOptionsTabHeader);
			Parameters.Add(AvailableOptionsVm);

			SelectionChangedCommand = new Command("FeatureSettingsTab", OnSelectionChangedExecute);
            SelectIndex = 1;
            CheckZoneVersion();
		}

		/// <summary>
		/// Rejects a null argument with an exception. Any other value is accepted and nothing else
		/// happens.
		/// </summary>
		private void OnSelectionChangedExecute(object vm)
		{
			if (vm == null)
			{
				throw new Exception("SelectionChanged error");
			}
        }

        private void CheckZoneVersion()
        {
            var setMgr = ServiceManager.Instance.GetService<Alsaren.Services.SystemServices.ISystemSettingManager>();
            if (setMgr != null)
            {
                var lang = setMgr.Parameters["Language"].GetAsString();
                // Any language value other than exactly "Chinese" gives true. A missing settings
                // service gives false.
                IsNotChinese = lang!="Chinese"? true : false;
            }
            else
            {
                IsNotChinese = false;
            }
        }
    }
}

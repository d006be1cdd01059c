/*
 * Presents one kind of tutorial material for one organ on the touch panel, as a replay image plus
 * a choose command. The constructor looks up the tutorials service once and subscribes to its
 * status and material events. Both handlers act only when the service's current material has an Id
 * equal to the organ name given at construction. A material change rebuilds ReplayImage for this
 * view model's material type, and a status change makes the button ask again whether Choose can
 * run. Running Choose writes that type back to the service.
 */
using System;
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces.Tutorials;
using ITutorialReplayImage = Alsaren.Models.Base.IReplayImage;

namespace Alsaren.Modules.TouchPanelModule.Tutorials
{
    public class TutorialMaterialViewModel : ViewModel
    {
        #region Fields

        private ITutorialReplayImage _replayImage;
        private readonly ITutorialsService _tutorialsService;
        private readonly string _organName;

        #endregion Fields

        #region Properites

        public TutorialMeterialTypeEnum MeterialType { get; private set; }

        public ButtonCommand ChooseCommand { get; private set; }

        public ITutorialReplayImage ReplayImage
        {
            get { return _replayImage; }
            set
            {
                if (_replayImage != value)
                {
                    _replayImage = value;
                    RaisePropertyChanged(() => ReplayImage);
                }
            }
        }

        #endregion Properites

        #region Constructors

        public TutorialMaterialViewModel(string organName, TutorialMeterialTypeEnum meterialType)
        {
            _organName = organName;
            _tutorialsService = ServiceManager.Instance.GetService<ITutorialsService>();
            // Without the service no events are hooked, ReplayImage stays null and Choose is never
            // enabled.
            if (_tutorialsService != null)
            {
                _tutorialsService.ServiceStatusChanged += TutorialServiceOnServiceStatusChanged;
                _tutorialsService.TutorialMaterialChanged += TutorialsServiceOnTutorialMaterialChanged;
            }
           
            MeterialType = meterialType;
            ChooseCommand = new ButtonCommand("ChooseCommand", OnChoose, OnCanExecuteChoose);
        }

        #endregion Constructors

        #region Methods

        private void TutorialsServiceOnTutorialMaterialChanged(object sender, EventArgs eventArgs)
        {
            // The Id check makes an instance ignore material whose Id differs from its organ name,
            // so its current image is kept.
            if (_tutorialsService.ApplicationTutorialMaterial != null && _organName == _tutorialsService.ApplicationTutorialMaterial.Id)
            {
                ReplayImage = _tutorialsService.CreateReplayImage(MeterialType);
            }
        }

        private void TutorialServiceOnServiceStatusChanged(object sender, EventArgs e)
        {
            if (_tutorialsService.ApplicationTutorialMaterial != null && _organName == _tutorialsService.ApplicationTutorialMaterial.Id)
            {
                ChooseCommand.RaiseCanExecuteChanged();
            }
        }

        private bool OnCanExecuteChoose(object obj)
        {
            // Enabled only while a material is loaded and the service reports IsTutorialing; the
            // status-change handler is what prompts the button to ask again.
            if (_tutorialsService != null && _tutorialsService.ApplicationTutorialMaterial != null)
                return _tutorialsService.IsTutorialing;
            return false;
        }

        private void OnChoose(object obj)
        {
            if (_tutorialsService != null) { _tutorialsService.TutorialMeterialType = MeterialType; }
        }

        #endregion Methods
    }
}

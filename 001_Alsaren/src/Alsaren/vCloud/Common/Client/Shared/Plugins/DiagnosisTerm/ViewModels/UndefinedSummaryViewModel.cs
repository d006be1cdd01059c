/*
 * Represents one undefined summary text shown under an application. Deleting it asks for
 * confirmation and then asks the diagnosis term manager to remove a TermElement rebuilt from the
 * text and the owning application's name. TermsViewViewModel removes the entry when the manager
 * reports such a removal, finding the application by ParentName and the entry by its text.
 */
using System.Runtime.CompilerServices;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public  class UndefinedSummaryViewModel : TermElementViewModel
    {
        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;
        private readonly TermApplicationViewModel _application;
        private string _unDefinedSummary;
        public string UndefinedSummary
        {
            get { return _unDefinedSummary; }
            set
            {
                if (_unDefinedSummary != value)
                {
                    _unDefinedSummary = value;
                    OnPropertyChanged(() => UndefinedSummary);
                }
            }
        }
        /// <summary>
        /// Every undefined summary is created at user level, whatever element is passed in; only
        /// its Name is kept.
        /// </summary>
        public UndefinedSummaryViewModel(TermElement summary, TermApplicationViewModel application) : base(TermElementLevel.User)
        {
            _application = application;
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            UndefinedSummary = summary.Name;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override void OnDelete(object o)
        {
            if (_uiManager.ShowMessageBox("Warning", "ConfirmToDelete",
                MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
            {
                // TermType and ParentName must be set, because the terms view dispatches on
                // TermType and locates the owning application by ParentName; a different name or
                // parent would leave the displayed entry in place.
                _termManager.RemoveTerm(new TermElement(UndefinedSummary) { TermType = TermType.UndefinedSummary, ParentName = _application.ApplicationName });
            }
        }
    }
}

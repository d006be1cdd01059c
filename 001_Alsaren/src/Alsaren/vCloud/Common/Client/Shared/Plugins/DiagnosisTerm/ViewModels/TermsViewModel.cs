/*
 * Serves as the page view model for the terms carousel. On construction it subscribes to the
 * manager's keyword event, has the manager initialize its templates, and loads the manager's
 * default template into a TermTemplateViewModel. Typing a keyword sets the manager's KeyWord. When
 * the manager raises TermKeyWordChanged, every application of every category reloads its items
 * using the event's keyword.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermsViewModel : BasePageViewModel, ITermCarouselPageViewModel
    {
        #region Fields
        private readonly IDiagnosisTermManager _termManager;
        private TermTemplateViewModel _termTemplate;
        private int _selectIndex;
        private String _termKeyword;
        #endregion

        #region Commands
        public ICommand ClearCommand { get; }
        #endregion

        #region Properties
        public int SelectIndex {
            get => _selectIndex;
            set {
                if(_selectIndex != value) {
                    _selectIndex = value;

                    OnPropertyChanged("SelectIndex");
                }
            }
        }

        public string TermKeyword {
            get => _termKeyword;
            set {
                if(_termKeyword != value) {
                    _termKeyword = value;

                    OnPropertyChanged("TermKeyword");

                    // The null check is needed because the manager lookup in the constructor may
                    // yield null; in that case the keyword stays local.
                    if(_termManager != null)
                        _termManager.KeyWord = _termKeyword;
                }
            }
        }

        public bool IsDescription => _termManager.IsDescription;

        public TermTemplateViewModel TermTemplate {
            get => _termTemplate;
            set {
                // Null assignments are ignored, so the current template is kept.
                if(value != null) {
                    _termTemplate = value;

                    OnPropertyChanged("TermTemplate");
                }
            }
        }
        #endregion

        #region Constructors
        public TermsViewModel() {
            ClearCommand = new RelayCommand(() => { TermKeyword = string.Empty; });

            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();

            // Subscription, template initialization and loading all depend on the manager, so all
            // three are skipped together when it is missing.
            if(_termManager != null) {
                _termManager.TermKeyWordChanged += OnTermKeyWordChanged;
                _termManager.InilizationTemplate();
                LoadTerm(_termManager.DefaultTemplateName);
            }
        }
        #endregion

        #region Methods
        protected void LoadTerm(string templateName) {
            // If no template matches the name, TermTemplate keeps its previous value, which is
            // null on the first load.
            var termTemplate = _termManager.Templates.FirstOrDefault(q => q.Name == templateName);

            if(termTemplate != null) 
                TermTemplate = new TermTemplateViewModel(termTemplate);
        }
        #endregion

        #region Event Handlers
        private void OnTermKeyWordChanged(object sender, TermKeyWordChangedEventArgs eventArgs) {
            if (TermTemplate != null) {
                foreach(var category in TermTemplate.Categories) {
                    foreach(var application in category.Applications) {
                        // This uses the keyword carried by the event rather than TermKeyword.
                        // Nothing happens while no template is loaded.
                        application.LoadTermItemsByKeyword(eventArgs.KeyWord);
                    }
                }
            }
        }
        /// <summary>
        /// Detaches the handler added in the constructor. While that handler stays attached, the
        /// manager's event keeps this view model reachable.
        /// </summary>
        protected void UnTermKeyWordChanged() {
            _termManager.TermKeyWordChanged -= OnTermKeyWordChanged;
        }
        #endregion
    }
}

/*
 * Serves as the base for the term view models. It creates the Edit, Delete, Confirm and EndEdit
 * commands, shows the first three only for user-level elements, and tracks an editing flag that it
 * mirrors into the diagnosis term manager. Subclasses override OnEdit, OnConfirm and OnDelete to
 * add their own behaviour.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermElementViewModel : ViewModel
    {
        private readonly IDiagnosisTermManager _termManager;
        private bool _isEditing;

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                // The manager's IsEditing is updated after listeners are notified, and only when
                // the value actually changes.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnPropertyChanged("IsEditing");

                    _termManager.IsEditing = value;
                }
            }
        }

        public bool IsDescription => _termManager.IsDescription;

        public bool IsUserdefined { get; protected set; }

        public ButtonCommand Edit { get; protected set; }
        public ButtonCommand Delete { get; protected set; }

        public ButtonCommand Confirm { get; protected set; }
        public ButtonCommand EndEdit { get; protected set; }

        public TermElementViewModel(TermElementLevel level)
        {
            Edit = new ButtonCommand(OnEdit);
            Delete = new ButtonCommand(OnDelete);
            Confirm = new ButtonCommand(OnConfirm);
            EndEdit = new ButtonCommand(OnEndEdit);

            // EndEdit's visibility is left at its default, unlike the other three commands.
            IsUserdefined = level == TermElementLevel.User;

            Edit.IsVisible = IsUserdefined;
            Delete.IsVisible = IsUserdefined;
            Confirm.IsVisible = IsUserdefined;

            // The manager is fetched after the commands are built. IsEditing and IsDescription
            // both read it, so they depend on this assignment having run.
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
        }

        private void OnEndEdit(object o)
        {
            IsEditing = false;
        }

        protected virtual void OnEdit(object o)
        {
            IsEditing = true;
        }

        protected virtual void OnConfirm(object o)
        {
            IsEditing = false;
        }

        /// <summary>
        /// Does nothing by default; the category and item view models supply the deletion.
        /// </summary>
        protected virtual void OnDelete(object o)
        {

        }
    }
}

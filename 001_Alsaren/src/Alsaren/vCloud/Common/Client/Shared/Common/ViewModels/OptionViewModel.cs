/*
 * Selectable filter options: each view model wraps a filter option model, copies its description
 * once at construction and exposes its Id. Every change to IsSelected is written back to the model
 * after the notification is raised.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public abstract class OptionViewModel<T> : ViewModel
        where T : IFilterOption
    {
        /// <summary>
        /// Options start selected whatever the model's own IsSelected holds; the model is updated
        /// only on a later change.
        /// </summary>
        private bool _isSelected = true;

        protected T Model;

        protected OptionViewModel(T model)
        {
            Model = model;
            Description = model.Description;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                    OnSelectedChanged();
                }
            }
        }

        public string Id => Model.Id;

        protected virtual void OnSelectedChanged()
        {
            Model.IsSelected = IsSelected;
        }
    }

    public class OrganizationOptionViewModel : OptionViewModel<OrgainzationOption>
    {
        public OrganizationOptionViewModel(OrgainzationOption model) : base(model)
        {
        }
    }

    public class TerminalOptionViewModel : OptionViewModel<TerminalOption>
    {
        public TerminalOptionViewModel(TerminalOption model) : base(model)
        {
        }
    }
}

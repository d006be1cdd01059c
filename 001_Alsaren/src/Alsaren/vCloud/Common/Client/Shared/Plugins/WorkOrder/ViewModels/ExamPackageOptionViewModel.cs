/*
 * Wraps one ExamPackage as a selectable option. It exposes the package's Id and Description and
 * builds a comma-joined summary of the package's item descriptions once, at construction. It
 * raises IsSelectedChanged, passing the wrapped package, whenever the selection flag actually
 * changes.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System;
    using global::System.Text;
    using Common.ViewModels;
    using Managers.Interfaces.Data;

    public class ExamPackageOptionViewModel : ViewModel
    {
        private readonly ExamPackage _examPackage;
        private bool _isSelected;

        public event EventHandler<ExamPackage> IsSelectedChanged;

        public string Id => _examPackage.Id;

        public string ItemsDescription { get; }
        

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the current value again raises nothing, so listeners only hear real
                // changes.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged(_examPackage);
                }
            }
        }

        public ExamPackageOptionViewModel(ExamPackage examPackage)
        {
            _examPackage = examPackage;
            Description = examPackage.Description;
            var strBuilder = new StringBuilder();
            foreach (var item in examPackage.Items)
            {
                strBuilder.Append(item.Description);
                strBuilder.Append(",");
            }
            // Each description is followed by a comma, and TrimEnd strips the trailing ones. Items
            // "Blood" and "Urine" give "Blood,Urine", and a package with no items gives an empty
            // string.
            ItemsDescription = strBuilder.ToString().TrimEnd(',');
        }

        protected virtual void OnIsSelectedChanged(ExamPackage e)
        {
            IsSelectedChanged?.Invoke(this, e);
        }
    }
}

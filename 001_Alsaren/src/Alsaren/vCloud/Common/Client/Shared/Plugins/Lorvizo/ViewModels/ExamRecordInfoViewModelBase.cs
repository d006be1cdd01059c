/*
 * Abstract base that adds a single-click command for images and the patient info properties of the
 * clicked item. Subclasses can replace or clear PatienInfoProperties, but the auto-property setter
 * raises no notification, so they must call OnPropertyChanged themselves.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public abstract class ExamRecordInfoViewModelBase : AbstractExamDatasViewModel
    {
        public ICommand SingleClickImageCommand { get; }

        public IEnumerable<PatienInfoProperty> PatienInfoProperties { get; protected set; }

        protected ExamRecordInfoViewModelBase()
        {
            this.SingleClickImageCommand = new RelayCommand(OnExecuteSingleClickImage);
        }

        /// <summary>
        /// Arguments that are not an ExamDataViewModel are ignored and the previous properties stay
        /// shown. Otherwise the clicked item's properties are assigned and the change is announced.
        /// </summary>
        private void OnExecuteSingleClickImage(object o)
        {
            if (o is ExamDataViewModel data)
            {
                this.PatienInfoProperties = data.PatienInfoProperties;
                this.OnPropertyChanged(()=>this.PatienInfoProperties);
            }
        }
    }
}

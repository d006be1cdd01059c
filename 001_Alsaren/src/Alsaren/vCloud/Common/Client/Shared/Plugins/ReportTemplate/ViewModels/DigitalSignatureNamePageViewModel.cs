using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;


namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// Represents the digital signature name page view model.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ModalPageViewModel" />
    /// <seealso cref="IDigitalSignatureNamePageViewModel"/>
    public class DigitalSignatureNamePageViewModel : ModalPageViewModel, IDigitalSignatureNamePageViewModel
    {
        private string _name;

        /// <summary>
        /// Gets or the display name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Notifications fire only on a real change, and they also refresh whether the
                // submit command can run.
                if (_name != value)
                {
                    _name = value;
                    this.OnPropertyChanged(()=>Name);
                    SubmitCommand.OnCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignatureNamePageViewModel"/> class.
        /// </summary>
        public DigitalSignatureNamePageViewModel()
        {
            SubmitCommand = new ButtonCommand(OnExecuteSubmitCommand, "OK", o =>
            {
                // Submit stays disabled while the name is null or empty; a name of only whitespace
                // is still accepted.
                return !string.IsNullOrEmpty(Name);
            });
        }
    }
}

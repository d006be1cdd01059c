namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Page shown as a modal dialog; Result tells the opener how it was left. Submit marks the
    /// result and asks the owner to close the page.
    /// </summary>
    public abstract class ModalPageViewModel : BasePageViewModel
    {
        protected ModalPageViewModel()
        {
            SubmitCommand = new ButtonCommand(OnExecuteSubmitCommand, "Submit");
        }

        public ButtonCommand SubmitCommand { get; protected set; }

        public ModalPageResult Result { get; set; }

        protected virtual void OnExecuteSubmitCommand(object o)
        {
            Result = ModalPageResult.Submit;
            OnClosedRequest();
        }
    }
}

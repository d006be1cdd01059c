using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page paying for a course or video; the PayPal page at PaypalInfo.Url takes the payment.
    /// </summary>
    internal class TrainingPaymentViewModel : BasePageViewModel, ITrainingPaymentViewModel
    {
        public TrainingPaymentViewModel(PaypalInfo paypalInfo)
        {
            PaypalInfo = paypalInfo;
        }

        public PaypalInfo PaypalInfo { get; }
    }

    /// <summary>
    /// Where an order is paid through PayPal.
    /// </summary>
    internal class PaypalInfo
    {
        public string Url { get; set; }
    }
}

using Alsaren.vCloud.Mobile.ViewModel;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    public class QrCodeParameterTests
    {
        [Fact]
        public void QrTextCarriesTheAccountBackAndForth()
        {
            var parameter = new QrCodeParameter();
            parameter.AddItem(QrCodeParameterConstant.AccountName, "Dr Li");
            parameter.AddEncryptItem(QrCodeParameterConstant.AccountId, "acc-42");
            parameter.AddItem(QrCodeParameterConstant.AccountName, "Dr Wang");

            var text = parameter.SerializeToString();
            Assert.StartsWith(QrCodeParameterConstant.Prefix, text);
            Assert.DoesNotContain("acc-42", text);

            var parsed = QrCodeParameter.Deserialize(text);
            Assert.Equal("Dr Wang", parsed.GetValue(QrCodeParameterConstant.AccountName));
            Assert.Equal("acc-42", parsed.GetDecodeValue(QrCodeParameterConstant.AccountId));
        }
    }
}

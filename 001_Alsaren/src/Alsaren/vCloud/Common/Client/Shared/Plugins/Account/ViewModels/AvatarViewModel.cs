/*
 * The avatar row of the account details. Its image bytes come from the detail item at
 * construction, and a change is raised only when a different array is set.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// The avatar row of the account details.
    /// </summary>
    public class AvatarViewModel : DetailItemViewModel
    {
        private byte[] _imageBytes;

        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set
            {
                // This compares references, not contents, so a new array with the same bytes still
                // raises a change.
                if (_imageBytes != value)
                {
                    _imageBytes = value;
                    OnPropertyChanged(() => ImageBytes);
                }
            }
        }

        public AvatarViewModel(AccountDetailItem accountDetailItem) : base(accountDetailItem)
        {
            _imageBytes = accountDetailItem.GetValue<byte[]>();
        }
    }
}

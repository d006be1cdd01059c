using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// Represents the digital signature item ViewModel
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ViewModel" />
    public class DigitalSignatureItemViewModel : ViewModel
    {
        private readonly IReportTemplateManager _reportTemplateManager;
        private readonly DigitalSignatureImage _digitalSignatureImage;

        public bool IsCustom { get; set; }
        public string Name { get; private set; }
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignatureItemViewModel"/> class.
        /// </summary>
        /// <param name="digitalSignatureImage">The digital signature image.</param>
        /// <param name="isCustom">if set to <c>true</c> [is custom].</param>
        public DigitalSignatureItemViewModel(DigitalSignatureImage digitalSignatureImage, bool isCustom)
        {
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            _digitalSignatureImage = digitalSignatureImage;
            Name = digitalSignatureImage.Id;
            ImageBytes = _digitalSignatureImage.ImageBytes;
            IsCustom = isCustom;
        }

        /// <summary>
        /// This constructor sets neither the manager nor the image, so Delete and Save cannot be
        /// used on instances built this way.
        /// </summary>
        public DigitalSignatureItemViewModel(string name, bool isCustom)
        {
            Name = name;
            IsCustom = isCustom;
        }

        /// <summary>
        /// Called when delete.
        /// </summary>
        public void Delete()
        {
            // Deletion goes through the manager on the wrapped image; this view model is not
            // removed from any list here.
            _reportTemplateManager.DeleteDigitalSignature(_digitalSignatureImage);
        }

        public void Save()
        {
            _reportTemplateManager.SaveDigitalSignature(_digitalSignatureImage);
        }
    }
}

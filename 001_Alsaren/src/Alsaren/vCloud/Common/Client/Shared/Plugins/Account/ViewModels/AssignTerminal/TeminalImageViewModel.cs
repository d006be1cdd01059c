/*
 * View model for the cover image of a terminal being set up. It starts with the default terminal
 * avatar and translated hint texts. It listens to the account manager's TermianlCoverChanged
 * event: small images become the displayed ImageData, and original images are kept for the alter
 * page that ChangeImageCommand opens. Dispose must be called to unsubscribe from the shared
 * account manager.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class TeminalImageViewModel : ViewModel
    {
        #region Fields

        private string _changeImageNote;
        private string _imageSizeNote;
        private byte[] _imageData;
        /// <summary>
        /// The full-size image handed to the alter page. It starts as the same array as ImageData,
        /// the default avatar.
        /// </summary>
        private byte[] _originalData;

        private readonly IAccountManager _accountManager;
        private readonly IPlatformManager _platformManager;
        #endregion
        #region Properties

        public string ChangeImageNote
        {
            get { return _changeImageNote; }
            set
            {
                if (value != _changeImageNote)
                {
                    _changeImageNote = value;
                    OnPropertyChanged("ChangeImageNote");
                }
            }
        }
        public string ImageSizeNote
        {
            get { return _imageSizeNote; }
            set
            {
                if (value != _imageSizeNote)
                {
                    _imageSizeNote = value;
                    OnPropertyChanged("ImageSizeNote");
                }
            }
        }
        public byte[] ImageData
        {
            get { return _imageData; }
            set
            {
                if (_imageData != value)
                {
                    _imageData = value;
                    OnPropertyChanged("ImageData");
                }
            }
        }

        /// <summary>
        /// Becomes true after the first cover event that carries items, and is never reset.
        /// </summary>
        public bool CoverChanged { get;private set; }
        public ButtonCommand ChangeImageCommand { get; }
        #endregion

        #region Constructors

        public TeminalImageViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            // The account manager holds this handler, so until Dispose runs, the manager keeps
            // this view model reachable.
            _accountManager.TermianlCoverChanged += OnCoverChanged;

            ChangeImageNote = TranslateHelper.Translate("ChangeImagePrometMessage");
            ImageSizeNote = TranslateHelper.Translate("ImageSizeMessage");
            ImageData = LoadImageHelper.LoadDefaultTerminalAvatar();
            _originalData = ImageData;
            ChangeImageCommand = new ButtonCommand(OnChangeIamge, "ChangeImageMessage");
        }
        public override void Dispose()
        {
            _accountManager.TermianlCoverChanged -= OnCoverChanged;
            base.Dispose();
        }
        #endregion


        private void OnCoverChanged(object sender, TerminalCoverIamgeChangedArgs args)
        {
            // A null or empty item list changes nothing, including CoverChanged and the hint
            // texts.
            if (args.Items == null || !args.Items.Any())
            {
                return;
            }
            foreach (TerminalCoverImageItem item in args.Items)
            {
                switch (item.IamgeType)
                {
                    case CoverIamgeType.Small:
                        // ImageData raises PropertyChanged for the bound view, so it is set
                        // through the main dispatcher. _originalData is not bound and is set
                        // directly.
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            ImageData = item.ImageData;
                        });
                        break;
                    case CoverIamgeType.Original:
                        _originalData = item.ImageData;
                        break;
                }
            }
            // Any event with items marks the cover as changed and replaces the size hint with an
            // empty string.
            CoverChanged = true;
            _platformManager.MainDispatcher.Invoke(() =>
            {
                ImageSizeNote = string.Empty;
                ChangeImageNote = TranslateHelper.Translate("ChangeImageMessage");
            });
        }

        private async void OnChangeIamge(object o)
        {
            // Passes only the current original image. TerminalInfoPageViewModel also passes a
            // terminal id.
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IAlterTerminalImageViewModel>(new AlterTerminalImageViewModel(_originalData), false, false);
        }
    }
}

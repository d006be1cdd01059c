/*
 * Shows a terminal's cover image and lets the user replace it by picking from the gallery. The
 * image starts from the bytes passed in and is then kept in step through
 * AccountManager.TermianlCoverChanged, taking the first Original-type item's data. ChangeCommand
 * opens a gallery page, and the first picked path goes to a PreviewTerminalCoverPageViewModel
 * together with this terminal id, which carries out the change. Dispose removes the cover handler.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class AlterTerminalImageViewModel : TerminalImageBaseViewModel, IAlterTerminalImageViewModel
    {
        /// <summary>
        /// Stays null when the single-argument constructor is used, and the preview page then takes
        /// its id-less preview branch.
        /// </summary>
        readonly string _terminalId;

        public RelayCommand ChangeCommand { get; }

        public AlterTerminalImageViewModel(byte[] imageData)
        {
            ChangeCommand = new RelayCommand(OnChange);
            // This subscription is removed only in Dispose; until then the handler keeps receiving
            // cover changes.
            AccountManager.TermianlCoverChanged += OnCoverChanged;
            ImageData = imageData;
        }

        public AlterTerminalImageViewModel(byte[] imageData, string terminalId):this(imageData)
        {
            _terminalId = terminalId;
        }

        private void OnCoverChanged(object sender, TerminalCoverIamgeChangedArgs args)
        {
            if (args.Items == null || !args.Items.Any())
                return;
            foreach (var item in args.Items)
            {
                // Items of other types are skipped, and if no item is Original the current image
                // is kept.
                if (item.IamgeType == CoverIamgeType.Original)
                {
                    ImageData = item.ImageData;
                    break;
                }
            }
        }


        async void OnChange()
        {
            var vm = new GalleryPageViewModel(false);
            vm.ImagesPicked += OnImagePicked;
            await UiManager.ShowPageAsync<IGalleryPageViewModel>(vm,false,true);
        }

        void OnImagePicked(object sender,global::System.Collections.Generic.IEnumerable<string> e)
        {
            var paths = e?.ToList();

            if (paths != null && paths.Any()){
                // Only the first picked path is used, and any further selections are ignored.
                var path = paths.First();
                var modal = new PreviewTerminalCoverPageViewModel(path,this._terminalId);
                UiManager.ShowPageAsync<IPreviewTerminalCoverPageViewModel>(modal, false, true);
            }
        }


        public override void Dispose()
        {
            AccountManager.TermianlCoverChanged -= OnCoverChanged;
        }
    }
}

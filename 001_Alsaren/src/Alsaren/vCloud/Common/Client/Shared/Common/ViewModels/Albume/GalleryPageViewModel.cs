/*
 * View model for a picture-picking page. Its OK command closes the page once and hands the
 * selected paths to ImagesPicked subscribers.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume
{
    internal class GalleryPageViewModel : BasePageViewModel, IGalleryPageViewModel
    {
        /// <summary>
        /// Set on the first OK execution. Together with the lock, it makes repeated or concurrent
        /// OK presses close and report only once.
        /// </summary>
        private bool _closed;
        private readonly object _commandLocker;

        public GalleryPageViewModel(bool isMultiPick)
        {
            _closed = false;
            _commandLocker = new object();
            IsMultiPick = isMultiPick;
            Title = TranslateHelper.Translate("Albume");
            SelectedImagePaths = new List<string>();
            OkCommand = new ButtonCommand(OnOkCommandExecute)
            {
                Description = "OK"
            };
        }

        public List<string> SelectedImagePaths { get; }

        public string Title { get; }

        public bool IsMultiPick { get; }

        public ButtonCommand OkCommand { get; }

        public EventHandler<IEnumerable<string>> ImagesPicked;

        private void OnOkCommandExecute(object obj)
        {
            lock (_commandLocker)
            {
                if (!_closed)
                {
                    _closed = true;
                    OnClosedRequest();
                    // The close request is raised before ImagesPicked. Subscribers receive the
                    // SelectedImagePaths list itself, not a copy.
                    ImagesPicked?.Invoke(this, SelectedImagePaths);
                }
            }
        }
    }
}

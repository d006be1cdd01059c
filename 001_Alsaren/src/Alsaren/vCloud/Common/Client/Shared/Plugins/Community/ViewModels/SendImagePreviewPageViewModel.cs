/*
 * Preview page for images about to be sent to a chat. When exactly one file is given, its bytes
 * are read for display. The send command closes the page and then sends each file as its own image
 * message to the chat table id given at construction.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class SendImagePreviewPageViewModel : ModalPageViewModel, ISendImagePreviewPageViewModel
    {
        private readonly string _chatTableId;
        public byte[] ImageBytes { get; }
        public IEnumerable<string> Files { get; }
        public bool SingleImage { get; }

        public ButtonCommand SendCommand { get; }

        public SendImagePreviewPageViewModel(string[] files, string chatTableId)
        {
            Files = files;
            _chatTableId = chatTableId;
            SendCommand = new ButtonCommand(OnExecuteSendAction, "Send");

            SingleImage = files.Length == 1;
            if (SingleImage)
            {
                // The file is read synchronously in the constructor. With several files no bytes
                // are loaded, and ImageBytes stays null.
                ImageBytes = global::System.IO.File.ReadAllBytes(files[0]);
            }
        }
        private void OnExecuteSendAction(object o)
        {
            // Closes the page first, then sends the files in the order they were given.
            CloseCommand.Execute(null);
            foreach (var file in Files)
            {
                SendMessageHelper.SendImageMessage(_chatTableId, file);
            }
        }
    }
}

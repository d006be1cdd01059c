/*
 * Implements IQrCodeImageCreator by handing the work to ImageHelper, either writing a QR image to
 * a file path or returning its PNG bytes in memory.
 */
using System.IO;
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Utilities
{
    public class QrCodeImageCreator : IQrCodeImageCreator
    {
        void IQrCodeImageCreator.CreateQrCodeImage(string text, string savePath)
        {
                ImageHelper.CreateQrCodeImage(text, savePath);    
        }

        public Stream CreateImage(int width, int height, string content)
        {
            // The MemoryStream wraps the PNG bytes at position zero, and the caller owns and
            // disposes it.
            return new MemoryStream(ImageHelper.CreateQrCodePng(content, width));
        }
    }
}

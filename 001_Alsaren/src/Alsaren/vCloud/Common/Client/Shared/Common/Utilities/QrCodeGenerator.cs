/*
 * Produces QR code image bytes for a string by asking the platform manager's QrCodeImageCreator
 * for a stream, passing 300, 300 and the content, then reading that stream into an array.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class QrCodeGenerator
    {
        public static byte[] GenerateImage(string content)
        {
            var stream = AppManager.Instance.GetManager<IPlatformManager>().QrCodeImageCreator.CreateImage(300, 300, content);
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            return bytes;
        }
    }
}

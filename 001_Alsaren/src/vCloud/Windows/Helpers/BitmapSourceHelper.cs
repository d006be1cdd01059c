/*
 * Decodes image bytes into a WPF BitmapSource. When decoding throws and a file token is supplied,
 * it removes the cached course image and returns the default course poster instead. When decoding
 * throws and no token is supplied, it returns null.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Storage;

namespace vCloud.Windows.Helpers
{
    public static class BitmapSourceHelper
    {
        public static BitmapSource BytesToBitmapSource(this byte[] bytes, string param = "")
        {
            try
            {
                if (bytes == null || bytes.Length == 0)
                {
                    Logger.WriteLineWarn("BytesToBitmapSource - bytes.Length <= 0");
                    return null;
                }

                return ConvertToBitmap(bytes);
            }
            catch (System.Exception ex)
            {
                // Recovery runs only for decoding exceptions. Null or empty input has already
                // returned null above without reaching this point.
                Logger.WriteLineError($"BytesToBitmapSource error:{ex}");

                if (!string.IsNullOrEmpty(param))
                {
                    // The course id is taken from the token. If it is blank, no deletion happens,
                    // but the default poster is still returned.
                    var courseId = TokenConvertHelper.GetFileTokenValue(param);
                    if (!string.IsNullOrWhiteSpace(courseId))
                    {
                        var manager = AppManager.Instance.GetManager<ILocalDataManager>();
                        try
                        {
                            manager.Delete<CourseImageData>(courseId);
                        }
                        catch (System.Exception e)
                        {
                            Logger.WriteLineError($"Delete course image data error:{e}");
                        }
                    }

                    // This fallback decode is outside any try, so an exception here reaches the
                    // caller.
                    return ConvertToBitmap(LoadImageHelper.LoadDefaultCoursePoster());
                }

            }

            return null;
        }

        /// <summary>
        /// Loading is configured between BeginInit and EndInit. The MemoryStream assigned here is
        /// not disposed by this method.
        /// </summary>
        private static BitmapImage ConvertToBitmap(byte[] bytes)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}

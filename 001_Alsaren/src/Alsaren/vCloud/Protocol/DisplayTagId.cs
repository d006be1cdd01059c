/*
 * Numbers the display members from 200001 to 200016 in a row. BasicData takes 200016 after the
 * blank line, and FileToken's 200014 differs from StorageTagId's 170002.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum DisplayTagId
    {
        GetImage = 200001,
        DisplayChannelId = 200002,
        ImageIndex = 200003,
        GetImageSuccess = 200004,
        GetImagesSuccess = 200005,
        Image = 200006,
        Images = 200007,
        GetImages = 200008,
        Requests = 200009,
        CreateDisplayChannel = 200010,
        CreateDisplayChannelSuccess = 200011,
        CloseDisplayChannel = 200012,
        DataType = 200013,
        FileToken = 200014,
        ImageCount = 200015,

        BasicData = 200016
    }
}

/*
 * Builds the display channel tags. Each static property holds a DisplayTag made from a
 * DisplayTagId member and a TransferType, and InitializeTags assigns all of them once, guarded by
 * a static flag. Every property is null until InitializeTags runs, so it has to be called before
 * any display message is built or read. Later calls leave the existing instances untouched.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per display channel field and message; the id comes from DisplayTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class DisplayTags
    {
        /// <summary>
        /// Set at the end of InitializeTags. A throw midway leaves it false, so the next call
        /// rebuilds every tag.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag GetImage { get; private set; }
        public static MessageTag DisplayChannelId { get; private set; }
        /// <summary>
        /// ImageIndex, DataType and ImageCount are Integer tags, Image and BasicData are Binary,
        /// and Images and Requests are List.
        /// </summary>
        public static MessageTag ImageIndex { get; private set; }
        public static MessageTag GetImageSuccess { get; private set; }
        public static MessageTag GetImagesSuccess { get; private set; }
        public static MessageTag Image { get; private set; }
        public static MessageTag Images { get; private set; }
        public static MessageTag GetImages { get; private set; }
        public static MessageTag Requests { get; private set; }
        public static MessageTag CreateDisplayChannel { get; private set; }
        public static MessageTag CreateDisplayChannelSuccess { get; private set; }
        public static MessageTag CloseDisplayChannel { get; private set; }
        public static MessageTag DataType { get; private set; }
        public static MessageTag FileToken { get; private set; }
        public static MessageTag ImageCount { get; private set; }
        public static MessageTag BasicData { get; private set; }

        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // For example, DisplayTagId.GetImage with TransferType.Dictionary yields a tag
                // named "GetImage" whose id is that member's integer value.
                GetImage = new DisplayTag(DisplayTagId.GetImage, TransferType.Dictionary);
                DisplayChannelId = new DisplayTag(DisplayTagId.DisplayChannelId, TransferType.String);
                ImageIndex = new DisplayTag(DisplayTagId.ImageIndex, TransferType.Integer);
                GetImageSuccess = new DisplayTag(DisplayTagId.GetImageSuccess, TransferType.Dictionary);
                GetImagesSuccess = new DisplayTag(DisplayTagId.GetImagesSuccess, TransferType.Dictionary);
                Image = new DisplayTag(DisplayTagId.Image, TransferType.Binary);
                Images = new DisplayTag(DisplayTagId.Images, TransferType.List);
                GetImages = new DisplayTag(DisplayTagId.GetImages, TransferType.Dictionary);
                Requests = new DisplayTag(DisplayTagId.Requests, TransferType.List);
                CreateDisplayChannel = new DisplayTag(DisplayTagId.CreateDisplayChannel, TransferType.Dictionary);
                CreateDisplayChannelSuccess = new DisplayTag(DisplayTagId.CreateDisplayChannelSuccess, TransferType.Dictionary);
                CloseDisplayChannel = new DisplayTag(DisplayTagId.CloseDisplayChannel, TransferType.Dictionary);
                DataType = new DisplayTag(DisplayTagId.DataType, TransferType.Integer);
                FileToken = new DisplayTag(DisplayTagId.FileToken, TransferType.String);
                ImageCount = new DisplayTag(DisplayTagId.ImageCount, TransferType.Integer);
                BasicData = new DisplayTag(DisplayTagId.BasicData, TransferType.Binary);

                // Assigned after the last tag, so a true flag means no property above is still
                // null.
                _initialized = true;
            }
        }
    }

    internal class DisplayTag : MessageTag
    {
        /// <summary>
        /// Casts the enum to int for the id and uses its ToString() name, so the tag's name always
        /// matches the DisplayTagId member.
        /// </summary>
        public DisplayTag(DisplayTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}

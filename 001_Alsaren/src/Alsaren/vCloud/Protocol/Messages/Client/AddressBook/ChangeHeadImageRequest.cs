/*
 * Carries an address id, a small head image as raw bytes and a string for the large head image, as
 * a dictionary message tagged ChangeHeadImage. The public constructor writes the bytes as a buffer
 * element and the other two as string elements. Convert checks the tag, and the private
 * constructor reads all three back.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class ChangeHeadImageRequest : DictionaryMessage
    {
        public string AddressId { get; }

        /// <summary>
        /// 小头像
        /// </summary>
        public byte[] SmallHeadImage { get; }

        /// <summary>
        /// 大头像地址
        /// </summary>
        public string HeadImage { get; }


        public ChangeHeadImageRequest(string addressId, byte[] smallHeadImage, string headImage)
            : base(AddressBookTags.ChangeHeadImage)
        {
            AddressId = addressId;
            AddMessage(AddressBookTags.AddressId, new StringElement(addressId));
            // A null image becomes an empty array, so the buffer element is built from a real
            // array even when no small image is given.
            SmallHeadImage = smallHeadImage??new byte[0];
            HeadImage = headImage;
            AddMessage(AddressBookTags.SmallHeadImage, new BufferElement(new ByteBuffer(SmallHeadImage)));
            AddMessage(AddressBookTags.HeadImage, new StringElement(headImage));
        }

        private ChangeHeadImageRequest(Message message)
            : base(message)
        {
            AddressId = GetElement<StringElement>(AddressBookTags.AddressId).Value;
            SmallHeadImage=GetElement<BufferElement>(AddressBookTags.SmallHeadImage).Value.GetBytes();
            HeadImage = GetElement<StringElement>(AddressBookTags.HeadImage).Value;
        }

        public static ChangeHeadImageRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ChangeHeadImage)
                return null;
            return new ChangeHeadImageRequest(message);
        }
    }
}

/*
 * Describes one chat member as a DictionaryMessage tagged ChatMember: id, name, nickname and small
 * avatar bytes. It is used alone and as a nested item inside ChatTableMessage's member list. The
 * building constructor writes three string elements and a buffer element for the avatar. The
 * private constructor reads them back, and Convert rejects other tags with null.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class ChatMemberMessage : DictionaryMessage
    {
        public ChatMemberMessage( string memberId, string memberName, string memberNickName, byte[] smallAvatar ) : base( ChatTags.ChatMember )
        {
            MemberId = memberId;
            MemberName = memberName;
            MemberNickName = memberNickName;
            // A null avatar becomes an empty array, so SmallAvatar is not null on a built message
            // and ByteBuffer is never handed null.
            SmallAvatar = smallAvatar ?? new byte[0];

            AddMessage( ChatTags.ChatMemberNickName, new StringElement( MemberNickName ) );
            AddMessage( ChatTags.ChatMemberId, new StringElement( memberId ) );
            AddMessage( ChatTags.ChatMemberName, new StringElement( memberName ) );
            AddMessage( ChatTags.SmallAvatar, new BufferElement( new ByteBuffer( SmallAvatar ) ) );
        }

        private ChatMemberMessage( Message message ) : base( message )
        {
            // The avatar comes back as bytes through GetBytes on the buffer, matching the
            // BufferElement written when the message was built.
            SmallAvatar = GetElement<BufferElement>( ChatTags.SmallAvatar ).Value.GetBytes();
            MemberId = GetElement<StringElement>( ChatTags.ChatMemberId ).Value;
            MemberName = GetElement<StringElement>( ChatTags.ChatMemberName ).Value;
            MemberNickName = GetElement<StringElement>( ChatTags.ChatMemberNickName ).Value;
        }

        public string MemberId { get; }

        public string MemberName { get; }

        public string MemberNickName { get; }

        public byte[] SmallAvatar { get; }

        public static ChatMemberMessage Convert( Message message ) { return message.Tag != ChatTags.ChatMember ? null : new ChatMemberMessage( message ); }
    }
}

/*
 * Notifies that a chat table was renamed, holding the table id and the new name. The public
 * constructor stores both and writes them as string elements. The private constructor reads them
 * back from a received Message, and it is reached only through Convert, which returns null for any
 * other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class ChatTableNameChangedNotification : DictionaryMessage
    {
        public ChatTableNameChangedNotification( string chaTableId, string tableName ) : base( ChatTags.ChatTableNameChangedNotification )
        {
            TableId = chaTableId;
            AddMessage( ChatTags.ChatTableId, new StringElement( chaTableId ) );
            TableName = tableName;
            AddMessage( ChatTags.ChatTableName, new StringElement( tableName ) );
        }

        /// <summary>
        /// Reads the ChatTableId and ChatTableName tags, the same pair the public constructor
        /// writes, not the TableId and TableName tags.
        /// </summary>
        private ChatTableNameChangedNotification( Message message ) : base( message )
        {
            TableId = GetElement<StringElement>( ChatTags.ChatTableId ).Value;
            TableName = GetElement<StringElement>( ChatTags.ChatTableName ).Value;
        }

        public string TableId { get; }

        public string TableName { get; }

        public static ChatTableNameChangedNotification Convert( Message message )
        {
            return message.Tag != ChatTags.ChatTableNameChangedNotification ? null : new ChatTableNameChangedNotification( message );
        }
    }
}

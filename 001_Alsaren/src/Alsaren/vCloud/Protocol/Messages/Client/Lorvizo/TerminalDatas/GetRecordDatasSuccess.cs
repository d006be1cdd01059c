/*
 * Reply to a terminal data request: a list of ImageDataMessage entries under TerminalDatas and a
 * boolean under the Valid tag. The building constructor adds both and fills Datas by parsing the
 * list through ImageDataMessage.Convert. The private constructor, reachable only through Convert,
 * reads the same tags from a received message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetRecordDatasSuccess : DictionaryMessage
    {
        /// <summary>
        /// This property has a setter, but assigning it later replaces only the property, not the
        /// list element already added.
        /// </summary>
        public IReadOnlyList<ImageDataMessage> Datas { get; set; }
        public bool AvalailbeToDoRecord { get; }

        public GetRecordDatasSuccess(IEnumerable<ImageDataMessage> datas, bool avalailbeToDoRecord) : base(LorvizoTags.GetTerminalDatasSuccess)
        {
            var listElement = new ListElement();
            foreach (var item in datas)
            {
                listElement.AddMessage(item);
            }
            AddMessage(LorvizoTags.TerminalDatas, listElement);

            Datas = listElement.Value.Select(ImageDataMessage.Convert).ToList();

            AvalailbeToDoRecord = avalailbeToDoRecord;
            // The AvalailbeToDoRecord flag is stored under the Valid tag, so readers must look it
            // up there.
            AddMessage(LorvizoTags.Valid, new BoolElement(avalailbeToDoRecord));
        }

        private GetRecordDatasSuccess(Message message) : base(message)
        {
            Datas = GetElement<ListElement>(LorvizoTags.TerminalDatas).Value.Select(ImageDataMessage.Convert).ToList();
            AvalailbeToDoRecord = GetElement<BoolElement>(LorvizoTags.Valid).Value;
        }

        public static GetRecordDatasSuccess Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetTerminalDatasSuccess)
            {
                return null;
            }
            return new GetRecordDatasSuccess(message);
        }
    }
}

/*
 * Keeps nested tagged messages in order in a ListElement, so one tag may appear many times. Each
 * getter filters by tag and returns a new list, which is empty when nothing matches. Unlike
 * DictionaryMessage, it does not throw for a missing tag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.IUS.Common.Transfer
{
   public  class ListMessage : Message
    {
       public ListMessage(MessageTag tag) : base(tag, new ListElement())
       {
       }

       public ListMessage(Message message) : base(message)
       {
       }

        public void AddMessage(Message message)
        {
            var element = (ListElement)(Element);
            element.AddMessage(message);
        }

        public void AddMessage(MessageTag tag, IElement element)
        {
            var listElement = (ListElement)Element;
            listElement.AddMessage(tag, element);
        }

       public IList<Message> GetMessages(MessageTag tag)
       {
           return ((ListElement) Element).Value.Where(x => x.Tag==tag).ToList();

           
       }

       public IList<T> GetElement<T>(MessageTag tag) where T : IElement
       {
          
           // Entries with the right tag but a different element type are skipped, not reported as
           // errors.
           return ((ListElement)Element).Value.Where(x => x.Tag == tag && x.Element is T).Select(y=>(T)y.Element).ToList();
       }
    }
}

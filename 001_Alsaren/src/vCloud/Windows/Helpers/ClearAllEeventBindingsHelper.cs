/*
 * Detaches every handler from one named event by setting the event's backing delegate field to
 * null through reflection. The event is looked up on the object's runtime type, public or not, and
 * the field is then sought under the same name on the event's declaring type. A null object, a
 * missing event or field, or any exception leaves the object unchanged and reports nothing.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace vCloud.Windows.Helpers
{
    public class ClearAllEeventBindingsHelper
    {
        public static void ClearAllEvent(object objectHasEvents,string eventName)
        {
            if (null == objectHasEvents)
            {
                return;
            }
            try
            {
                EventInfo[] events = objectHasEvents.GetType().GetEvents(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                if (null == events || events.Length < 1)
                {
                    return;
                }

                for (int i = 0; i < events.Length; i++)
                {
                    EventInfo evn = events[i];
                    if (evn.Name == eventName)
                    {
                        FieldInfo fieldInfo = evn.DeclaringType.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                        if (fieldInfo == null)
                        {
                            break;
                        }
                        fieldInfo.SetValue(objectHasEvents, null);
                        break;
                    }
                }
            }
            catch { }
        }
    }
}

/*
 * Submits a course from an admin: its name, information, price, start time, duration, deadline,
 * teacher and cover token. Each value is kept in a read-only property and also written as a typed
 * element (string, float, date-time or integer) under an AdminTags key. The message constructor
 * reads the same keys with the same element types. Sender and receiver must agree on every
 * key-to-type pair, because each read names the element type it expects.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System;
    using IUS.Common.Transfer;

    class AdminApplyCourseRequest : DictionaryMessage
    {
        public string AdminId { get; }
        public string Name { get; }
        public string Information { get; }
        public float Price { get; }
        public DateTime StarTime { get; }
        public int Duration { get; }
        public DateTime Deadline { get; }
        public string TeacherId { get; }
        public string CoverToken { get; }

        public AdminApplyCourseRequest(
            string adminId,
            string name,
            string information,
            float price,
            DateTime startTime,
            int duration,
            DateTime deadline,
            string teacherId,
            string coverToken
            )
            : base(AdminTags.AdminApplyCourseRequest)
        {
            AdminId = adminId;
            Name = name;
            Information = information;
            Price = price;
            StarTime = startTime;
            Duration = duration;
            Deadline = deadline;
            CoverToken = coverToken;
            TeacherId = teacherId;
            // Each property is paired with the key written here, and the reading constructor must
            // use the same key for it.
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.Information, new StringElement(information));
            AddMessage(AdminTags.Price, new FloatElement(price));
            AddMessage(AdminTags.StarTime, new DateTimeElement(startTime));
            AddMessage(AdminTags.Duration, new IntegerElement(duration));
            AddMessage(AdminTags.Deadline, new DateTimeElement(deadline));
            // The cover token goes under the Poster key and the teacher id under the UserId key,
            // so these key names differ from the property names; the message constructor reads
            // them from those same keys.
            AddMessage(AdminTags.Poster, new StringElement(coverToken));
            AddMessage(AdminTags.UserId, new StringElement(teacherId));
        }

        /// <summary>
        /// The reads run in a different order from the writes, which does not matter because each
        /// value is looked up by its key.
        /// </summary>
        public AdminApplyCourseRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Information = GetElement<StringElement>(AdminTags.Information).Value;
            Price = GetElement<FloatElement>(AdminTags.Price).Value;
            StarTime = GetElement<DateTimeElement>(AdminTags.StarTime).Value;
            Duration = GetElement<IntegerElement>(AdminTags.Duration).Value;
            Deadline = GetElement<DateTimeElement>(AdminTags.Deadline).Value;
            TeacherId = GetElement<StringElement>(AdminTags.UserId).Value;
            CoverToken = GetElement<StringElement>(AdminTags.Poster).Value;
        }

        /// <summary>
        /// Returns null for any other tag before the message constructor tries to read course keys.
        /// </summary>
        public static AdminApplyCourseRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminApplyCourseRequest) return null;
            return new AdminApplyCourseRequest(message);
        }
    }
}

/*
 * Carries edited details of an existing course, identified by Id, together with the admin id. The
 * fields it shares with AdminApplyCourseRequest use the same keys and element types, and the
 * course id is added under AdminTags.ID. The two requests are laid out alike and differ in their
 * message tag and the extra ID key. Each property is written by the sending constructor and read
 * back by the message constructor with a typed GetElement call.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System;
    using IUS.Common.Transfer;

    class AdminChangeCourseInfoRequest : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string Information { get; }
        public float Price { get; }
        public DateTime StarTime { get; }
        public int Duration { get; }
        public DateTime Deadline { get; }
        public string TeacherId { get; }
        public string CoverToken { get; }
        public string AdminId { get; }

        public AdminChangeCourseInfoRequest(
            string id,
            string name,
            string information,
            float price,
            DateTime startTime,
            int duration,
            DateTime deadline,
            string teacherId,
            string coverToken,
            string adminId
            )
            : base(AdminTags.AdminChangeCourseInfoRequest)
        {
            Id = id;
            Name = name;
            Information = information;
            Price = price;
            StarTime = startTime;
            Duration = duration;
            Deadline = deadline;
            CoverToken = coverToken;
            TeacherId = teacherId;
            AdminId = adminId;
            // The course id goes under the generic ID key, and the message constructor reads it
            // from that key into Id.
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.Information, new StringElement(information)); 
            AddMessage(AdminTags.Price, new FloatElement(price));
            AddMessage(AdminTags.StarTime, new DateTimeElement(startTime));
            AddMessage(AdminTags.Duration, new IntegerElement(duration));
            AddMessage(AdminTags.Deadline, new DateTimeElement(deadline));
            // As in AdminApplyCourseRequest, the cover token is stored under Poster and the
            // teacher id under UserId. These pairs must stay matched with the reads for CoverToken
            // and TeacherId in the message constructor.
            AddMessage(AdminTags.Poster, new StringElement(coverToken));
            AddMessage(AdminTags.UserId, new StringElement(teacherId));
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        /// <summary>
        /// Each read names its element type, so each key must carry the type written above: for
        /// example, Price must be a FloatElement and Duration an IntegerElement.
        /// </summary>
        public AdminChangeCourseInfoRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Information = GetElement<StringElement>(AdminTags.Information).Value;
            Price = GetElement<FloatElement>(AdminTags.Price).Value;
            StarTime = GetElement<DateTimeElement>(AdminTags.StarTime).Value;
            Duration = GetElement<IntegerElement>(AdminTags.Duration).Value;
            Deadline = GetElement<DateTimeElement>(AdminTags.Deadline).Value;
            TeacherId = GetElement<StringElement>(AdminTags.UserId).Value;
            CoverToken = GetElement<StringElement>(AdminTags.Poster).Value;
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        /// <summary>
        /// Returns null for other tags, so the message constructor only runs on messages tagged
        /// AdminChangeCourseInfoRequest.
        /// </summary>
        public static AdminChangeCourseInfoRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminChangeCourseInfoRequest) return null;
            return new AdminChangeCourseInfoRequest(message);
        }
    }

}

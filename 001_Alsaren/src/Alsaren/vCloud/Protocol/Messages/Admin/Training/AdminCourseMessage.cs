/*
 * Describes one course as an admin sees it, including its state, apply state, teacher name,
 * creation time and poster. The constructor takes state and apply state as plain integers, casts
 * them to CourseState and ApplyState for the properties, and writes the raw integers. The message
 * constructor reads those integers back and casts them the same way. AdminFindCourseSuccess embeds
 * an instance of this message and decodes it through Convert.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System;
    using IUS.Common.Transfer;
    using Infrastructures;

    class AdminCourseMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string Information { get; }
        public float Price { get; }
        public CourseState State { get; }
        public DateTime StarTime { get; }
        public int Duration { get; }
        public DateTime Deadline { get; }
        public ApplyState ApplyState { get; }
        public string TeacherName { get; }
        public DateTime CreateTime { get; }
        public string Poster { get; }
        /// <summary>
        /// state and applyState arrive as ints and must use the numbering of the CourseState and
        /// ApplyState enums. No range check is made, so an undefined number is kept as it is.
        /// </summary>
        public AdminCourseMessage(string id,
            string name,
            string information,
            float price,
            int state,
            DateTime startTime,
            int duration,
            DateTime deadline,
            int applyState,
            string teacherName,
            DateTime createTime,
            string poster) : base(AdminTags.AdminCourseMessage)
        {
            Id = id;
            Name = name;
            Information = information;
            Price = price;
            State = (CourseState)state;
            StarTime = startTime;
            Duration = duration;
            Deadline = deadline;
            ApplyState = (ApplyState)applyState;
            TeacherName = teacherName;
            CreateTime = createTime;
            Poster = poster;

            // Most writes use the properties just assigned, but state and apply state are written
            // as the raw ints, which have the same numeric values as the cast properties.
            AddMessage(AdminTags.ID, new StringElement(Id));
            AddMessage(AdminTags.Name, new StringElement(Name));
            AddMessage(AdminTags.Information, new StringElement(Information));
            AddMessage(AdminTags.Price, new FloatElement(Price));
            AddMessage(AdminTags.State, new IntegerElement(state));
            AddMessage(AdminTags.StarTime, new DateTimeElement(StarTime));
            AddMessage(AdminTags.Duration, new IntegerElement(Duration));
            AddMessage(AdminTags.Deadline, new DateTimeElement(Deadline));
            AddMessage(AdminTags.ApplyState, new IntegerElement(applyState));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(CreateTime));
            AddMessage(AdminTags.Poster, new StringElement(Poster));
            // The teacher name goes under the AccountName key, and the message constructor reads
            // TeacherName from that key.
            AddMessage(AdminTags.AccountName, new StringElement(teacherName));
        }
        /// <summary>
        /// Decodes using the same keys and element types. The instance carries no teacher id;
        /// AdminFindCourseSuccess sends that separately.
        /// </summary>
        public AdminCourseMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Information = GetElement<StringElement>(AdminTags.Information).Value;
            Price = GetElement<FloatElement>(AdminTags.Price).Value;
            State = (CourseState)GetElement<IntegerElement>(AdminTags.State).Value;
            StarTime = GetElement<DateTimeElement>(AdminTags.StarTime).Value;
            Duration = GetElement<IntegerElement>(AdminTags.Duration).Value;
            Deadline = GetElement<DateTimeElement>(AdminTags.Deadline).Value;
            ApplyState = (ApplyState)GetElement<IntegerElement>(AdminTags.ApplyState).Value;
            TeacherName = GetElement<StringElement>(AdminTags.AccountName).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Poster = GetElement<StringElement>(AdminTags.Poster).Value;
        }

        /// <summary>
        /// Returns null for other tags. AdminFindCourseSuccess decodes its embedded course through
        /// this method.
        /// </summary>
        public static AdminCourseMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminCourseMessage) return null;
            return new AdminCourseMessage(message);
        }
    }
}

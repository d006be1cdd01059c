/*
 * Describes a live course, covering ids, name, price, state, times, teacher, conversation and
 * student ids, and maps it to and from tagged elements. The value constructor sets each property,
 * then writes one element per field, with the teacher as a nested message and the student ids as a
 * list. The message constructor reads the same tags back, and Convert checks the tag before
 * calling it. Properties are settable, but setting one after construction does not change the
 * elements already stored.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂消息。
    /// </summary>
    internal class CourseMessage : DictionaryMessage
    {
        /// <summary>
        /// 编号。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 直播课堂名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 课程简介。
        /// </summary>
        public string Information { get; set; }

        /// <summary>
        /// 价格，单位：元。
        /// </summary>
        public float Price { get; set; }

        /// <summary>
        /// 状态。
        /// </summary>
        public CourseState State { get; set; }

        /// <summary>
        /// 开始时间。
        /// </summary>
        public DateTime StarTime { get; set; }

        /// <summary>
        /// 持续时长，单位：分钟。
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// 报名截止时间。
        /// </summary>
        public DateTime Deadline { get; set; }

        /// <summary>
        /// 报名状态。
        /// </summary>
        public ApplyState ApplyState { get; set; }

        /// <summary>
        /// 授课教师信息。
        /// </summary>
        public TeacherMessage TeacherMessage { get; set; }

        /// <summary>
        /// 对话组编号。
        /// </summary>
        public string ConversationId { get; set; }

        /// <summary>
        /// 海报图片链接。
        /// </summary>
        public string Poster { get; set; } 

        /// <summary>
        /// Student account ids. After parsing this is an array. After the value constructor it is
        /// the sequence the caller passed, which is enumerated once to build the list element, so
        /// later changes to that sequence do not reach the elements.
        /// </summary>
        public IEnumerable<string> StudentIds { get; set; } 

        /// <summary>
        /// CourseMessage构造方法。
        /// </summary>
        /// <param name="id">编号。</param>
        /// <param name="name">直播课堂名称。</param>
        /// <param name="information">课程简介。</param>
        /// <param name="price">价格，单位：元。</param>
        /// <param name="state">状态。</param>
        /// <param name="startTime">开始时间。</param>
        /// <param name="duration">持续时长，单位：分钟。</param>
        /// <param name="deadline">报名截止时间。</param>
        /// <param name="applyState">报名状态。</param>
        /// <param name="teacherMessage">授课教师信息。</param>
        /// <param name="conversationId">对话组编号。</param>
        /// <param name="poster">海报图片链接。</param>
        public CourseMessage(string id, string name, string information, float price, int state,
            DateTime startTime, int duration, DateTime deadline, int applyState, TeacherMessage teacherMessage, string 
            conversationId, string poster,  IEnumerable<string > studentIds)
            :base(TrainingTags.CourseMessage)
        {
            Id = id;
            Name = name;
            Information = information;
            Price = price;
            // The int arguments are cast to the enums with no range check, so for example state 2
            // becomes (CourseState)2 even if no member has that value.
            State = (CourseState)state;
            StarTime = startTime;
            Duration = duration;
            Deadline = deadline;
            ApplyState = (ApplyState)applyState;
            TeacherMessage = teacherMessage;
            ConversationId = conversationId;
            Poster = poster;
            StudentIds = studentIds;

            AddMessage(TrainingTags.Id, new StringElement(Id));
            AddMessage(TrainingTags.Name, new StringElement(Name));
            AddMessage(TrainingTags.Information, new StringElement(Information));
            AddMessage(TrainingTags.Price, new FloatElement(Price));
            // The raw int arguments, not the enum properties, are written for State and
            // ApplyState. Both hold the same number, so a reader casting back gets the same enum
            // value.
            AddMessage(TrainingTags.State, new IntegerElement(state));
            AddMessage(TrainingTags.StarTime, new DateTimeElement(StarTime));
            AddMessage(TrainingTags.Duration, new IntegerElement(Duration));
            AddMessage(TrainingTags.Deadline, new DateTimeElement(Deadline));
            AddMessage(TrainingTags.ApplyState, new IntegerElement(applyState));           
            // The teacher is added as a nested message rather than an element; the parsing
            // constructor looks it up with GetMessage under TrainingTags.TeacherMessage.
            AddMessage(TeacherMessage);
            AddMessage(TrainingTags.ConversationId, new StringElement(ConversationId));
            AddMessage(TrainingTags.Poster, new StringElement(Poster));

            // StudentIds must be non-null here because it is enumerated directly. Each id becomes
            // a StringElement under TrainingTags.StudentId in one list, so an empty sequence
            // yields an empty list.
            var element = new ListElement();
            foreach (var studentId in StudentIds)
            {
                element.AddMessage(TrainingTags.StudentId, new StringElement(studentId) );
            }
            AddMessage(TrainingTags.StudentIds, element );
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseMessage"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        public CourseMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(TrainingTags.Id).Value;
            Name = GetElement<StringElement>(TrainingTags.Name).Value;
            Information = GetElement<StringElement>(TrainingTags.Information).Value;
            Price = GetElement<FloatElement>(TrainingTags.Price).Value;
            State = (CourseState)GetElement<IntegerElement>(TrainingTags.State).Value;
            StarTime = GetElement<DateTimeElement>(TrainingTags.StarTime).Value;
            Duration = GetElement<IntegerElement>(TrainingTags.Duration).Value;
            Deadline = GetElement<DateTimeElement>(TrainingTags.Deadline).Value;
            ApplyState = (ApplyState)GetElement<IntegerElement>(TrainingTags.ApplyState).Value;
            // The teacher is rebuilt through TeacherMessage.Convert from the nested message stored
            // under TrainingTags.TeacherMessage.
            TeacherMessage = TeacherMessage.Convert(GetMessage(TrainingTags.TeacherMessage));
            ConversationId = GetElement<StringElement>(TrainingTags.ConversationId).Value;
            Poster = GetElement<StringElement>(TrainingTags.Poster).Value;

            // Every list entry's Element is cast to StringElement, so an entry of another element
            // type throws InvalidCastException. ToArray copies the ids so the property no longer
            // depends on the list.
            StudentIds =
                GetElement<ListElement>(TrainingTags.StudentIds).Value.Select(x => ((StringElement) x.Element).Value)
                    .ToArray();
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseMessage"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseMessage"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseMessage"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static CourseMessage Convert(Message message)
        {
            // Callers get null for a null message or a different tag; only a message tagged
            // TrainingTags.CourseMessage reaches the parsing constructor.
            return (message == null || message.Tag != TrainingTags.CourseMessage ? null : new CourseMessage(message));
        }
    }
}

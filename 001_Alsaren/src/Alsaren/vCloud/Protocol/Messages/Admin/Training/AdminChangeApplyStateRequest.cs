/*
 * Requests a change to a course's apply state. The ApplyState enum travels as its integer value
 * under AdminTags.ApplyState, next to the course id string, and is cast back on receipt.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using Infrastructures;
    using IUS.Common.Transfer;

    class AdminChangeApplyStateRequest : DictionaryMessage
    {
        public string CourseId { get; }
        public ApplyState ApplyState { get; }
        public AdminChangeApplyStateRequest(string courseId, ApplyState applyState)
            : base(AdminTags.AdminChangeApplyStateRequest)
        {
            CourseId = courseId;
            ApplyState = applyState;
            AddMessage(AdminTags.CourseId, new StringElement(courseId));
            // The enum is cast to int for the IntegerElement, and the receiver casts the integer
            // straight back. Both ends must therefore share the same ApplyState numbering. A
            // number with no defined member still becomes an ApplyState value without error.
            AddMessage(AdminTags.ApplyState, new IntegerElement((int)ApplyState));
        }

        public AdminChangeApplyStateRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(AdminTags.CourseId).Value;
            ApplyState = (ApplyState)GetElement<IntegerElement>(AdminTags.ApplyState).Value;
        }

        /// <summary>
        /// Returns null for other tags; otherwise both fields are read from their keys.
        /// </summary>
        public static AdminChangeApplyStateRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminChangeApplyStateRequest) return null;
            return new AdminChangeApplyStateRequest(message);
        }
    }
}

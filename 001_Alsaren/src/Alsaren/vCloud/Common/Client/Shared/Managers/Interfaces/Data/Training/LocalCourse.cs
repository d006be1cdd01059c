/*
 * Local course record with schedule defaults and 15-minute adjusters; StudentIds and Teacher carry
 * the CustomIgnore marker. ChangeStartTime and ChangeDeadline each move their time by 15 minutes.
 * A backward move is refused if the new time would not be later than now. A deadline move forward
 * is refused if the new deadline would not be earlier than the start. Moving the start forward has
 * no limit.
 */
using System;
using System.Collections.Generic;

using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class LocalCourse : LocalDbModelBase
    {
        public string Name { get; set; }

        public string Information { get; set; }

        public float Price { get; set; }

        public CourseState State { get; set; }

        public DateTime StarTime { get; set; }

        public int Duration { get; set; }

        public DateTime Deadline { get; set; }

        public ApplyState ApplyState { get; set; }

        public string TeacherId { get; set; }

        public string ChatTableId { get; set; }

        public string Poster { get; set; }

        [CustomIgnore]
        public IEnumerable<string> StudentIds { get; set; }

        [CustomIgnore]
        public TeacherInfo Teacher { get; set; }

        public LocalCourse()
        {
            // Example: at 14:30 on the 10th, StarTime becomes 08:00 on the 12th and Deadline
            // becomes 00:00 on the 12th.
            StarTime = DateTime.Now.AddDays(2).Date.AddHours(8);
            Deadline = DateTime.Now.AddDays(2).Date;
            Price = 0f;
            Duration = 120;
            StudentIds = new List<string>();
        }

        public void ChangeStartTime(bool isAdd)
        {
            if (isAdd)
            {
                StarTime = StarTime.AddMinutes(15);
            }
            else
            {
                var temp = StarTime.AddMinutes(-15);
                // A result below zero means now is strictly earlier than the proposed start.
                if (DateTime.Compare(DateTime.Now, temp) < 0)
                {
                    StarTime = temp;
                }
            }
        }

        public void ChangeDeadline(bool isAdd)
        {
            if (isAdd)
            {
                var temp = Deadline.AddMinutes(15);
                // Example: with the start at 08:00 and the deadline at 07:45, the step gives
                // 08:00, which is not earlier than the start, so the deadline stays at 07:45.
                if (DateTime.Compare(StarTime, temp) > 0)
                {
                    Deadline = temp;
                }
            }
            else
            {
                var temp = Deadline.AddMinutes(-15);
                if (DateTime.Compare(DateTime.Now, temp) < 0)
                {
                    Deadline = temp;
                }
            }
        }
    }
}

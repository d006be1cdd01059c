/*
 * Event arguments naming a course and the detail items updated for it. Items is stored as given,
 * so a lazy sequence is enumerated again by each reader.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class CourseDetailUpdateArgs : EventArgs
    {
        public string CourseId { get; }

        public IEnumerable<CourseDetailItem> Items { get; }

        public CourseDetailUpdateArgs(string courseId, IEnumerable<CourseDetailItem> items)
        {
            CourseId = courseId;
            Items = items;
        }
    }
}

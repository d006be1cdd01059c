/*
 * Read-only result of applying for a course: the course id, the chat table id and a CourseResult,
 * all set once in the constructor.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class ApplyCourseResult
    {
        public string Id { get; }

        public string ChatTableId { get; }

        public CourseResult Result { get; }

        public ApplyCourseResult(string id, string chatTableId, CourseResult result)
        {
            Id = id;
            ChatTableId = chatTableId;
            Result = result;
        }
    }
}

/*
 * Declares a course feature that is set up and disposed through IFeature. It raises events when a
 * course's state changes, when speaking state changes for some or all students, when the
 * assistant, terminals, channel data or sign-ups change, and when a teacher leaves. Its async
 * calls take a course id to enter a class, read channels and signed-up students, and set students'
 * speaking state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Gets Initialize and Dispose from IFeature, so an implementation is given an account id and a
    /// ClientLeaf through Initialize and is released through Dispose.
    /// </summary>
    public interface ICourse : IFeature
    {
        event EventHandler<CourseStateChangedArgs> CourseStateChanged;
        event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged;
        event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged;
        event EventHandler<AssistantChangedArgs> AssistantChanged;
        event EventHandler<string> TeacherHasLeft;

        event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged;

        event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged;

        event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged;

        Task<bool> SetStudentSpeakingStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking);

        Task<CourseChannelData> GetCourseChannelsAsync(string courseId);

        Task<IEnumerable<Student>> GetSignedUpStudents(string courseId);

        string GetStorageUrl();
        Task<CourseInfo> EnterClassAsync(string courseId);
    }
}

namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// HasEnded is 4 here but 2 in CourseState, so match the two by name.
    /// </summary>
    public enum CourseFilter
    {
        MyCourse,
        MyCreated,
        OtherCourse,
        Subscribed,
        HasEnded,
        /// <summary>
        /// The training page's tab of the courses not signed up for (a tab of this client, not sent).
        /// </summary>
        UnSubscribed
    }
}

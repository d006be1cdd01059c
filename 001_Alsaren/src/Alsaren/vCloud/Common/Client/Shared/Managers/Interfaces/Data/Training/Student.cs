namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// The student data.
    /// </summary>
    public class Student
    {
        /// <summary>
        /// Gets or sets account id of the student.
        /// </summary>
        public string StudentId { get; set; }

        /// <summary>
        /// Gets or sets the name of the student.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the student is no speaking.
        /// </summary>
        public bool IsNoSpeaking { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the student is the assistant.
        /// </summary>
        public bool IsAssistant { get; set; }

        /// <summary>
        /// Gets or sets the small avatar of the student.
        /// </summary>
        public byte[] SmallAvatar { get; set; }
    }
}

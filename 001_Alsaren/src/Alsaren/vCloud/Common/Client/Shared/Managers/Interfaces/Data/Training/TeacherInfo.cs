namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// The teacher of a course, kept in the local database by the teacher's account id.
    /// </summary>
    public class TeacherInfo : LocalDbModelBase
    {
        public string Name { get; set; }

        public string NickName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public byte[] SmallAvatar { get; set; }

        public string Introduction { get; set; }
    }
}

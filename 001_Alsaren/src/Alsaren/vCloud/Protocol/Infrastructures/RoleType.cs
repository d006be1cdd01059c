namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// The part an account plays in teaching: an expert account teaches, any other is a student.
    /// </summary>
    public enum RoleType
    {
        Student = 0,
        Teacher = 1,
    }
}

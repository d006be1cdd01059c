/*
 * A person record with a physician ID, which is also its text form.
 */
namespace Alsaren.Modules.ExamInfoModule
{
    public class PhysicianInfo : PersonBase
    {
        public string PhysicianId { get; set; }

        public override string ToString()
        {
            return PhysicianId;
        }
    }
}

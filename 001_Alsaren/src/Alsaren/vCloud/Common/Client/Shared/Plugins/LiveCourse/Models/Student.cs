/*
 * Student is a ClientModel subclass that adds no members of its own beyond an empty constructor.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Models;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveCourse.Models
{
    public class Student : ClientModel
    {
        public Student()
        {
            
        }
    }
}

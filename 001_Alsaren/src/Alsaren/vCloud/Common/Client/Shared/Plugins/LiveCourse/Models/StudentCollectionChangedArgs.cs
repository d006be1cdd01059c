/*
 * Event arguments for changes to a Student collection; the removed and added sequences are passed
 * unchanged to the generic base constructor, removed first.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveCourse.Models
{
    public class StudentCollectionChangedArgs : CollectionChangedArgs<Student>
    {
        public StudentCollectionChangedArgs(IEnumerable<Student> removed, IEnumerable<Student> added) : base(removed, added)
        {
        }
    }
}

/*
 * Declares the fixed set of sortable fields, each a BaseState with a name and a distinct number
 * from 1 to 6; SortRule takes one of them as its field.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public sealed class SortableFields
    {
        public static readonly BaseState PatientName = new BaseState("Name", 1);
        public static readonly BaseState PatientId = new BaseState("PatientID", 2);
        /// <summary>
        /// LastDate is the field used by SortRule.DefaultSort.
        /// </summary>
        public static readonly BaseState LastDate = new BaseState("LastDate", 3);
        public static readonly BaseState BirthDate = new BaseState("BirthDay", 4);
        public static readonly BaseState Species = new BaseState("Species", 5);
        public static readonly BaseState ImageSize = new BaseState("ImageSize", 6);
    }
}

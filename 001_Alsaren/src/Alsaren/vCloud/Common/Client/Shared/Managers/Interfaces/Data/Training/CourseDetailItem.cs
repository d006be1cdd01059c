/*
 * Tagged value for a course detail: a type tag plus an untyped value that is read back through
 * GetValue<T>.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class CourseDetailItem
    {
        /// <summary>
        /// Item type
        /// </summary>
        public CourseDetailItemType CourseDetailItemType { get; }

        private readonly object _value;

        public CourseDetailItem(CourseDetailItemType courseItemType, object value)
        {
            _value = value;
            CourseDetailItemType = courseItemType;
        }

        /// <summary>
        /// Returns the value when it is a T; otherwise returns default(T). A null value and a wrong
        /// type give the same result, for example GetValue&lt;int&gt; on a string returns 0.
        /// </summary>
        public T GetValue<T>()
        {
            if (_value is T temp)
            {
                return temp;
            }

            return default(T);
        }
    }
}

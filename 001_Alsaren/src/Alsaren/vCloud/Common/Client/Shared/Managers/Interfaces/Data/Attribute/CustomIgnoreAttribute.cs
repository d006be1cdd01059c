/*
 * Marker attribute with no data that may be placed only on properties; LocalCourse puts it on its
 * StudentIds and Teacher properties.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class CustomIgnoreAttribute : System.Attribute
    {
        public CustomIgnoreAttribute()
        {
        }
    }
}

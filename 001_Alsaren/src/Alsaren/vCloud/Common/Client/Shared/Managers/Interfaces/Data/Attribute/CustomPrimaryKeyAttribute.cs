/*
 * Internal marker attribute that carries no data, may be placed only on properties, and has just a
 * parameterless constructor.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    class CustomPrimaryKeyAttribute : System.Attribute
    {
        public CustomPrimaryKeyAttribute()
        {
        }
    }
}

using System.Reflection;
using SQLite.Net;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace vCloud.Windows.Helpers
{
    /// <summary>
    /// Tells the local database which member of a model is its key: the one marked CustomPrimaryKey
    /// (LocalDbModelBase.Id).
    /// </summary>
    internal class ColumnInformationProvider : IColumnInformationProvider
    {
        public bool IsPK(MemberInfo member)
        {
            return member.GetCustomAttribute<CustomPrimaryKeyAttribute>(true) != null;
        }
    }
}

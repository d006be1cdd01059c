/*
 * Base for the locally stored models, giving each a string Id marked as the custom primary key.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public abstract class LocalDbModelBase : ClientModel, ILocalDbStorage
    {
       [CustomPrimaryKey]
       public string Id
       {
           get; set;
       }
    }
}

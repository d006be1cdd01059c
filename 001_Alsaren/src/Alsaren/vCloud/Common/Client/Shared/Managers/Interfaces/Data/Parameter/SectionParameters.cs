/*
 * Setting object that pairs an Id with a list of serializable parameter sections; both are plain
 * settable properties.
 */
using System.Collections.Generic;

using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter
{
    public class SectionParameters : ISetting
    {
        public string Id { get; set; }

        public List<ISerializableParameterSection> Sections { get; set; }
    }
}

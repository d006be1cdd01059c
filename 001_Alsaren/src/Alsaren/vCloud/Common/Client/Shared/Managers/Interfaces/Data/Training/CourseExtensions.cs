/*
 * Internal file-storage record holding an Id and a list of string values. Values has a private
 * setter and keeps the caller's list itself, not a copy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    [DataContract]
    internal class CourseExtensions : IFileStorage
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public List<string> Values { get; private set; }

        public CourseExtensions(List<string> values)
        {
            Values = values;
        }
    }
}

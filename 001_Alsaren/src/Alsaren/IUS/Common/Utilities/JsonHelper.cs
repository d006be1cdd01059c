using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Json text of the client's local files (Newtonsoft.Json). A [DataContract] model is read the
    /// way the data contract serializer reads it: its [DataMember]s, private ones too, are filled
    /// from the text and no constructor runs when it has no parameterless one (a constructor taking
    /// the members would otherwise run again over values it already transformed). As there, a property
    /// that can't be set (a get-only value computed from others) is neither written nor read.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DataContractResolver()
        };

        public static string SerializerToJsonString<T>(T model, bool indented)
        {
            return JsonConvert.SerializeObject(model, indented ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T DeserializerJsonResult<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static T GetModelFromJsonFile<T>(string filePath)
        {
            return DeserializerJsonResult<T>(File.ReadAllText(filePath));
        }

        private class DataContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && objectType.IsDefined(typeof(DataContractAttribute), false))
                {
                    contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= !property.Writable;
                return property;
            }
        }
    }
}

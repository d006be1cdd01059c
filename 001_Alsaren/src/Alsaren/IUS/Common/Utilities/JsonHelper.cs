using System.IO;
using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Json text of the client's local files (Newtonsoft.Json).
    /// </summary>
    public static class JsonHelper
    {
        public static string SerializerToJsonString<T>(T model, bool indented)
        {
            return JsonConvert.SerializeObject(model, indented ? Formatting.Indented : Formatting.None);
        }

        public static T DeserializerJsonResult<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T GetModelFromJsonFile<T>(string filePath)
        {
            return DeserializerJsonResult<T>(File.ReadAllText(filePath));
        }
    }
}

using Newtonsoft.Json;

namespace Shared.Serializers
{
    /// <summary>
    /// JSON as the server and the offline scripts exchange it: Newtonsoft defaults, so names are
    /// the C# member names and reading ignores case.
    /// </summary>
    public static class JSON
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

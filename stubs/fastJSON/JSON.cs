// Stand-in for fastJSON (not served by any registry here): only the members the tab calls, done by Newtonsoft.Json.
using Newtonsoft.Json;

namespace fastJSON
{
    public static class JSON
    {
        /// <summary>
        /// Serializes the object to JSON text.
        /// </summary>
        public static string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// A copy made through JSON, so nothing of the copy is shared with the original.
        /// </summary>
        public static T DeepCopy<T>(T obj)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }
    }
}

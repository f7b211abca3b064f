// Stand-in for Unity's UDP MiniJSON helper (UnityEngine.UDP.Common.MiniJSON): parses a JSON object into a
// Dictionary<string, object> (nested objects as dictionaries, arrays as List<object>), as the iOS receipt path uses it.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.UDP.Common.MiniJSON
{
    public static class MiniJsonExtensions
    {
        public static Dictionary<string, object> HashtableFromJson(this string json)
        {
            return JObject.Parse(json).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
        }

        static object Convert(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JArray array:
                    return array.Select(Convert).ToList();
                case JValue value:
                    return value.Value;
                default:
                    return null;
            }
        }
    }
}

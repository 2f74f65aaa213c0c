// Stand-in for LanneRo's JsonConverter: hands its work on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace LanneRo.Convert
{
    public static class JsonConverter
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

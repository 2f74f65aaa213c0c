// Stand-in for SolJSON's JsonConverter: hands its work on to Newtonsoft.Json, which honours the models' Newtonsoft attributes.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace SolJSON.Convert
{
    public static class JsonConverter
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object ToObject(Type type, string json)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        public static T ToObjectFromFile<T>(string path)
        {
            return ToObject<T>(File.ReadAllText(path, Encoding.UTF8));
        }

        public static string ToJSON(object value, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(value, prettyPrint ? Formatting.Indented : Formatting.None);
        }
    }
}

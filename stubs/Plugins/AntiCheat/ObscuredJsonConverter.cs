// Part of the CodeStage AntiCheat stand-in: lets Newtonsoft.Json read and write the Obscured types as the plain values they wrap.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong) || objectType == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt)
                writer.WriteValue((int)(ObscuredInt)value);
            else if (value is ObscuredLong)
                writer.WriteValue((long)(ObscuredLong)value);
            else
                writer.WriteValue((string)(ObscuredString)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt))
                return (ObscuredInt)serializer.Deserialize<int>(reader);
            if (objectType == typeof(ObscuredLong))
                return (ObscuredLong)serializer.Deserialize<long>(reader);
            return (ObscuredString)serializer.Deserialize<string>(reader);
        }
    }
}

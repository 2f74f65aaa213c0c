// Stand-in for CodeStage AntiCheat's ObscuredLong: a long kept as the plain value it wraps.
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong
    {
        private readonly long value;

        private ObscuredLong(long value) { this.value = value; }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }
}

// Stand-in for CodeStage AntiCheat's ObscuredInt: an int kept as the plain value it wraps.
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt
    {
        private readonly int value;

        private ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }
}

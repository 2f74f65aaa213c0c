/*
 * A plain record of an object type, data id and count. Through Newtonsoft.Json, default values are
 * left out when writing and filled in when the field is absent on reading.
 */
using Melvator.Types;
using Newtonsoft.Json;
namespace Melvator.Struct {
    public class DataInfo
    {
        public DataInfo()
        {
        }

        public ObjectType ObjectType { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [System.ComponentModel.DefaultValue(null)]
        public string DataId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [System.ComponentModel.DefaultValue(0)]
        public int Count { get; set; }
    }
}

/*
 * Persisted warehouse state: a level that starts at 1 and a map from item id to stored count.
 * GetTotalCount adds up all counts and returns 0 for an empty map.
 */
using System.Collections.Generic;
using ComponentModel = System.ComponentModel;
using Newtonsoft.Json;
using Melvator;
using Melvator.Data;

namespace Melvator.Model {
    public class WarehouseModel {
        public WarehouseModel() {
            Level = 1;
            Storage = new Dictionary<string, int>();
        }

        /// <summary>
        /// The default here is 1, so a level-1 warehouse leaves this key out of JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((int)1)]
        public int Level { get; set; }
        public Dictionary<string, int> Storage { get; set; }

        public int GetTotalCount() {
            int total = 0;
            var datas = Storage.Values;
            foreach (int data in datas) {
                total += data;
            }
            return total;
        }
    }
}

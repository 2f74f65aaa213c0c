/*
 * Declares a model whose three properties are marked to be skipped by Json.NET and are write-only;
 * each setter returns at once, so the object keeps no state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvator.Model
{
    public class HelpNeedUserListModel
    {
        public HelpNeedUserListModel()
        {
        }

        [JsonIgnore]
        public List<string> UidList
        {
            set { return; }
        }
        [JsonIgnore]
        public long LastRefreshAt
        {
            set { return; }
        }
        [JsonIgnore]
        public int LevelUpCount
        {
            set { return; }
        }
    }
}

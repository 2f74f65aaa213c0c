/*
 * Defines the polling reply. Server time, user status and the board, follower and gift-box max ids
 * are plain members. Most other members are optional snapshots of followers, gifts, shops, help
 * requests, quests, recommendations, events and notices. Each optional member has a DefaultValue
 * plus DefaultValueHandling.Ignore, so Json.NET leaves it out when serializing while it still
 * holds null, 0 or false. EventStatus at the end of the file is the element type of
 * OpenEventStatus.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponsePolling : ResponseBase
    {
        public ResponsePolling() {}
        /// <summary>
        /// ServerTime, Status and PrivateBoardLastId have no default-value attributes, so Json.NET
        /// writes them even when they are zero or null.
        /// </summary>
        public long ServerTime { get; set; }
        public UserStatusModel Status { get; set; } = null; 
        public long PrivateBoardLastId { get; set; }

        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <string, UserPartInfo> FollowersNew { get; set; } = null;  
        /// <summary>
        /// Dropped from output at 0, and a missing value reads back as the initializer 0, so zero
        /// and absent look the same to a reader.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public int FollowerCount { get; set; } = 0;    
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
		public Dictionary <string, bool> UpdateFriendNeedHelpRequest {get; set;} = null;    
        
        /// <summary>
        /// Like GiftBoxListMaxId below, this has no attribute and is always written, even as 0.
        /// </summary>
        public long FollowerMaxId { get; set; }
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <long, GiftInfo> UpdateGiftBox { get; set; } = null; 
        public long GiftBoxListMaxId { get; set; }

        [DefaultValue(0), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public int UserShopSlotCount {get; set;} = 0;
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <int, UserShopModel> UserShop {get; set;} = null;
        
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public List <UserHelpRequestInfo> ReceivedHelpRequests {get; set;} = null;
        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public AdvInfo AdvQuest { get; set; } = null;
        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<NpcQuestModel> NpcQuest { get; set; } = null;
        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public RecommendModel Recommend { get; set; } = null;

        /// <summary>
        /// HarvestInfo holds an EventInfo, while the HarvestInfo-typed data goes in
        /// CurrentEventHarvest; CoworkInfo and CurrentEventCowork pair up the same way.
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EventInfo HarvestInfo { get; set; } = null;        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public HarvestInfo CurrentEventHarvest { get; set; } = null;
        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EventInfo CoworkInfo { get; set; } = null;        
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CoworkInfo CurrentEventCowork { get; set; } = null;  
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long EventCoworkGlobalTotalEP { get; set; }

        /// <summary>
        /// The event-open flags are omitted when false, and an absent flag deserializes as false.
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsEventNewYearOpen { get; set; }    //신년이벤트 오픈여부
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsEventFriendInviteOpen { get; set; }   //친구 초대 이벤트 오픈여부

        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string NoticeMsg { get; set; } = null;

        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, long> MelvatorInfo { get; set; } = null;
        
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsEventArborDayOpen { get; set; }   // 식목일 이벤트 오픈여부

        /// <summary>
        /// Each entry is an EventStatus, declared at the end of this file.
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<EventStatus> OpenEventStatus {get;set;} = null;

        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public PremiumNPCShopInfo PremiumShopInfo { get; set; } = null;
    }
}

/// <summary>
/// Declared outside any namespace. Json.NET writes its two public fields as it does its two
/// properties, and none of the four has a default-value attribute, so all are always written.
/// </summary>
public class EventStatus
{
    public long StartAt { get; set; }
    public long EndAt { get; set; }
    public Melvator.Types.EventType EventType;
    public int EventParam;
}

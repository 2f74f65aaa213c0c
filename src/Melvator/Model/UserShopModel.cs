/*
 * Holds one user shop slot. The item, quantity, price, advertise id and buyer are kept as
 * anti-cheat obscured types. IsSold and IsEmpty are derived from the buyer and item id and are
 * left out of JSON. MakeEmpty resets a slot to the empty state, and IsChanged compares a slot
 * against a client copy. Two obsolete write-only properties let JSON with older field names still
 * be read.
 */
using System;
using System.ComponentModel;

using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace Melvator.Model
{
    /// <summary>
    /// 유저샵 슬롯 정보
    /// </summary>
    public class UserShopModel
    {
        public UserShopModel()
        {
        }

        public ObscuredString ItemID { get; set; }
        public ObscuredInt Quantity { get; set; }
        public ObscuredInt Price { get; set; }
        public ObscuredLong AdvertiseId { get; set; }

        /// <summary>
        /// Marked with an empty string default for serialization, and both empty and null count as
        /// not sold in IsSold.
        /// </summary>
        [DefaultValue("")]
        public ObscuredString BuyerUserId { get; set; }

        public int SlotIndex { get; set; }

        /// <summary>
        /// Write-only and ignores the value, so older data carrying this field still deserializes
        /// but the value is dropped.
        /// </summary>
        [Obsolete("IsAdvertise -> AdvertiseId")]
        public bool IsAdvertise
        {
            set
            {
            }
        }

        public long AdvertiseExpiredAt { get; set; }

        /// <summary>
        /// Write-only and redirects the value to EntryAt, so older data using this name fills
        /// EntryAt.
        /// </summary>
        [Obsolete("At -> EntryAt")]
        public long At
        {
            set
            {
                EntryAt = value;
            }
        }

        public long EntryAt { get; set; }

        /// <summary>
        /// 판매 완료 여부
        /// </summary>
        [JsonIgnore]
        public bool IsSold
        {
            get
            {
                return !string.IsNullOrEmpty(BuyerUserId);
            }
        }

        /// <summary>
        /// 빈 슬롯 여부
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(ItemID);
            }
        }

        /// <summary>
        /// After this call IsEmpty and IsSold are both false, and SlotIndex is left unchanged.
        /// </summary>
        public void MakeEmpty()
        {
            ItemID = string.Empty;
            Quantity = 0;
            Price = 0;
            AdvertiseId = 0L;
            AdvertiseExpiredAt = 0L;
            EntryAt = 0L;
            BuyerUserId = null;
        }

        public bool IsChanged(UserShopModel compare)
        {
            // Only the item id, quantity and price are compared. The advertise fields, buyer,
            // times and slot index do not count as changes. A null argument throws when its fields
            // are read.
            if (ItemID == compare.ItemID && (int)Quantity == (int)compare.Quantity && (int)Price == (int)compare.Price)
            {
                return false;
            }

            return true;
        }
    }
}

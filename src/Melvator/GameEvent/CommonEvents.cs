/*
 * Defines EventArgs payloads for game events: a data id, a flag against duplicate remaining-time
 * requests, an experience amount, a level change, and item and currency amounts with display
 * flags. Each payload only holds values set by its constructor or by its public setters.
 */
using System;


namespace Melvator.GameEvent
{
    public class CommonEventArgs : EventArgs
    {
        public CommonEventArgs(string dataId)
        {
            DataId = dataId;
        }

        /// <summary>
        /// 데이터 ID
        /// </summary>
        public string DataId { get; set; }
    }

    /// <summary>
    /// 인디케이터 표시 체크
    /// </summary>
    public class CheckAdvIndicatorEventArgs : EventArgs
    {
        /// <summary>
        /// The flag lets several callers share one pending server request for the remaining help or
        /// backup time instead of each sending its own.
        /// </summary>
        public CheckAdvIndicatorEventArgs(bool isRequestedHelpRemain)
        {
            IsRequestedHelpRemain = isRequestedHelpRemain;
        }

        // Backup or Help 남은 시간(Server) 패킷 요청 여부
        //  - 여러 곳에서 요청 시 중복 요청 없도록
        public bool IsRequestedHelpRemain { get; set; }
    }

    public class ExpEventArgs : EventArgs
    {
        public ExpEventArgs(int exp)
        {
            Exp = exp;
        }

        public int Exp { get; set; }
    }
    public class LevelEventArgs : EventArgs
    {
        public LevelEventArgs(int levelUp)
        {
            LevelUp = levelUp;
        }

        public int LevelUp { get; set; }
    }
    /// <summary>
    /// 아이템의 DataId, Count 전달용 Class
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        /// <summary>
        /// The two-argument form shows the drop and the gauge but not the bonus.
        /// </summary>
        public ItemEventArgs(string dataId, int count)
        {
            DataId = dataId;
            Count = count;
            ShowDropItem = true;
            ShowGauge = true;
            ShowBonus = false;
        }

        /// <summary>
        /// Every display flag is set explicitly here, with no defaults.
        /// </summary>
        public ItemEventArgs(string dataId, int count, bool showDropItem, bool showGauge, bool showBonus)
        {
            DataId = dataId;
            Count = count;
            ShowDropItem = showDropItem;
            ShowGauge = showGauge;
            ShowBonus = showBonus;
        }

        public string DataId { get; set; }
        public int Count { get; set; }

        public bool ShowDropItem { get; set; }
        public bool ShowGauge { get; set; }
        public bool ShowBonus { get; set; }
    }

    /// <summary>
    /// 화폐의 DataId, Count 전달용 Class
    /// </summary>
    public class CurrencyEventArgs : EventArgs
    {
        /// <summary>
        /// ShowDropItem defaults to true when omitted.
        /// </summary>
        public CurrencyEventArgs(string dataId, int count, bool showDropItem = true)
        {
            DataId = dataId;
            Count = count;
            ShowDropItem = showDropItem;
        }

        public string DataId { get; set; }
        public int Count { get; set; }
        public bool ShowDropItem { get; set; }
    }
}

using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using UnityEngine;
using EventType = Melvator.Types.EventType;

namespace Melvator.Farm
{
    /// <summary>
    /// 농장의 이벤트 게시판. 누르면 예고(Teaser) 또는 진행(Main) 중인 수확/콜라보 이벤트의 화면을 열고,
    /// 이벤트가 새 단계에 들어선 뒤 처음 볼 때는 그 화면을 스스로 한 번 연다.
    /// </summary>
    public class UIEventBoard : MonoBehaviour
    {
        // 이벤트가 있을 때 게시판을 덮는 이벤트 포스터
        public GameObject Cover;
        // 진행 중인 이벤트가 있을 때의 연출
        public GameObject EventAni;

        public void SetCover(bool isShow)
        {
            Cover.SetActive(isShow);
        }

        public void UpdateEventAni(bool isPlay)
        {
            EventAni.SetActive(isPlay);
        }

        public void OnClick()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.EditModeMgr.IsOnEditMode() || User.Instance.IsVisiting)
            {
                return;
            }

            if (!Show(EventType.Harvest))
            {
                Show(EventType.Cowork);
            }
        }

        public void TryToShowEventBoardAll()
        {
            TryToShowEventBoard(EventType.Harvest);
            TryToShowEventBoard(EventType.Cowork);
        }

        // 이 단계를 처음 볼 때만 화면을 연다.
        public void TryToShowEventBoard(EventType type)
        {
            EventInfo eventInfo = GetEventInfo(type);
            if (eventInfo == null || !eventInfo.IsStateFirst || User.Instance.IsVisiting || !Tutorial.Tutorial.Instance.IsEnable(null))
            {
                return;
            }

            if (Show(type))
            {
                eventInfo.IsStateFirst = false;
            }
        }

        private EventInfo GetEventInfo(EventType type)
        {
            switch (type)
            {
                case EventType.Harvest:
                    return User.Instance.HarvestInfo;
                case EventType.Cowork:
                    return User.Instance.EventCoworkInfo;
                default:
                    return null;
            }
        }

        // 예고, 진행 단계의 이벤트 화면을 연다.
        private bool Show(EventType type)
        {
            EventInfo eventInfo = GetEventInfo(type);
            if (eventInfo == null || (eventInfo.State != EventState.Teaser && eventInfo.State != EventState.Main))
            {
                return false;
            }

            if (type == EventType.Cowork)
            {
                UIManager.Instance.Open<CoworkInfoUI>();
            }
            else if (eventInfo.State == EventState.Teaser)
            {
                UIManager.Instance.Open<HarvestTeaserUI>();
            }
            else
            {
                UIManager.Instance.Open<HarvestInfoUI>();
            }
            return true;
        }
    }
}

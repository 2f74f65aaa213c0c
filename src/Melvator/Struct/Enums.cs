/***********************************************
 * 선물 종류(GiftType)
 * 선물함에 들어있는 아이템이 어떻게 생성됐냐에 따라 나뉜다.
 ***********************************************/
using UnityEngine;

namespace Melvator.Struct
{
    public enum EventState
    {
        None = 0,
        Teaser = 1,
        Main = 2,
        Result = 3,
    }

    public enum GiftType
    {
        User = 0,	// 유저가 선물 보냄
        Service,	// 서비스가 제공하는 선물
        Coupon,		// 쿠폰으로 받은 선물
        Manual,     // 수동으로 유저(DB) 상자에 넣은 경우
        Npc,		// 제단의 NPC가 팔아주기로 한 상품의 입금
        EventQuest,	// 이벤트 퀘스트 보상
    }

    public enum HelpRequestType
    {
        FruitTree = 0,
        Adventure = 1,
        NpcQuest = 2,
        // 과일나무 도움 요청의 다른 이름들
        Infection = FruitTree,
        Facility = FruitTree,
        GrowthTree = FruitTree,
    }

    public enum SDKType
    {
        DEFAULT = 0,
        GLOBAL = 1,
    }
}

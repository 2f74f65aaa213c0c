/*
 * Holds the event states handed over by Init and answers whether an event of a given type,
 * optionally with a given parameter, is still running, and which entry that is. Init must run
 * first, and until it does every query reports no event. An entry counts as open only while its
 * EndAt is later than Timer.GetTimestamp(), and its start time is never looked at.
 */
using Melvator.Types;
using Melvator.Util;
using System.Collections.Generic;
using System.Linq;

//*********************************
// イベントの開催状況を管理する
// サーバー側から詳細情報も含めてもらったイベント情報を保持する
//*********************************
public class EventStateManager
{
    List<EventStatus> _openEventState;
    public EventStateManager()
    {

    }

    public void Init(List<EventStatus> openEventState)
    {
        // The list is kept by reference and not copied, so later changes the caller makes to it
        // show up in the queries.
        _openEventState = openEventState;
    }

    public bool IsOpenEvent(EventType eventType)
    {
        if (_openEventState == null)
        {
            return false;
        }

        // Only EndAt is compared, as a difference from the current timestamp: EndAt 1000 is open
        // at timestamp 999 and closed at 1000.
        return _openEventState.Any(x => x.EventType == eventType && (x.EndAt - Timer.GetTimestamp()) > 0);
    }

    public bool IsOpenEvent(EventType eventType, int eventParam)
    {
        if (_openEventState == null)
        {
            return false;
        }

        return _openEventState.Any(x => x.EventType == eventType && x.EventParam == eventParam && (x.EndAt - Timer.GetTimestamp()) > 0);
    }

    public EventStatus GetOpenEvent(EventType eventType)
    {
        if (_openEventState == null)
        {
            return null;
        }

        // When several open entries share the type, the first one in list order is returned.
        for (int i = 0; i < _openEventState.Count; i++)
        {
            if (_openEventState[i].EventType == eventType && (_openEventState[i].EndAt - Timer.GetTimestamp()) > 0)
            {
                return _openEventState[i];
            }
        }

        return null;
    }
}

/*
 * Event arguments holding one integer index, set by the constructor and writable afterwards.
 */
using System;

namespace Melvator.GameEvent
{
    //掲示板のクエストを表示するイベント用
    public class BoardQuestVisibleArgs : EventArgs
    {
        public BoardQuestVisibleArgs(int index)
        {
            Index = index;
        }

        public int Index
        {
            get;
            set;
        }
    }
}

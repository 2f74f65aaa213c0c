/*
 * Carries the session context, a response object, a level-up count and a previous level from the
 * code raising the event to its handlers.
 */
using System;
using Melvator.Context;
using Melvator.Response;

namespace Melvator.GameEvent
{
    //掲示板のクエストを追加するイベント
    public class AddBoardQuestEventArgs : EventArgs
    {
        /// <summary>
        /// All four values are stored as given with no checks, and every property stays settable,
        /// so a handler can read or replace them.
        /// </summary>
        public AddBoardQuestEventArgs(BaseSessionContext context, ResponseBase response, int levelUpCount, int prevLevel)
        {
            this.Context = context;
            this.Response = response;
            this.LevelUpCount = levelUpCount;
            this.PrevLevel = prevLevel;
        }

        public BaseSessionContext Context
        {
            get;
            set;
        }

        public ResponseBase Response
        {
            get;
            set;
        }

        public int LevelUpCount
        {
            get;
            set;
        }

        public int PrevLevel
        {
            get;
            set;
        }
    }
}

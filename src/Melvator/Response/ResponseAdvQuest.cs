/*
 * Response type extending ResponseBase with AdvInfo quest data, partial user info, the Melvator
 * model, experience and energy values, a reward, a gift coin list and an already-completed flag.
 * The empty constructor leaves every property at its default.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseAdvQuest : ResponseBase
    {
        public ResponseAdvQuest()
        {
        }

        public AdvInfo AdvQuest
        {
            get;
            set;
        }

        public UserPartInfo UserInfo
        {
            get;
            set;
        }

        public MelvatorModel Melvator
        {
            get;
            set;
        }

        public int Exp
        {
            get;
            set;
        }

        public int Energy
        {
            get;
            set;
        }

        public DataInfo Reward
        {
            get;
            set;
        }

        public List<GiftCoinInfo> GiftCoinList
        {
            get;
            set;
        }

        public bool IsAlreadyCompleted
        {
            get;
            set;
        }
    }
}

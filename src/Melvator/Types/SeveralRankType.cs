/*
 * Ranking categories numbered 0 to 4, from board quests to adventure score.
 */
using Melvator.UI.Large;

namespace Melvator.Types {
	public enum SeveralRankType {
		BoardQuest = 0,
		Help = 1,
		GetHappySeconds = 2,
		UserShopSell = 3,
		AdvScore = 4,
	}
}

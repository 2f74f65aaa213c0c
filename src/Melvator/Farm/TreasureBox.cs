/*
 * Opens a treasure box facility once and grants its reward. OnClick checks the tutorial and edit
 * mode. If the box model's level is above zero it asks through TreasureBoxUI; otherwise it opens
 * straight away. OpenBoxCoroutine sends the request, hides the box and unregisters it. The result
 * UI's callback then runs ShowEvent, which plays the earn event and destroys the object.
 */
using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using UnityEngine;

namespace Melvator.Farm
{
	public class TreasureBox : Facility
	{
		DataInfo reward;
		int rewardEarnedLevel;
		bool isActivated = true;

		void OnClick()
		{
			if (!Melvator.Tutorial.Tutorial.Instance.IsEnable(this) || Melvator.Farm.Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}

			// isActivated blocks repeat clicks while a request is pending and is restored only on
			// failure.
			if (!isActivated) {
				return;
			}
			isActivated = false;
			int level = Model.Level;
			if (level > 0) {
				TreasureBoxUI ui = UIManager.Instance.Open<TreasureBoxUI>();
				if (ui != null) {
					ui.Show(level, new EventDelegate(() => {
						OpenBoxCoroutine(false);
					}), new EventDelegate(() => {
						OpenBoxCoroutine(true);
					}));
				}
			}
			else {
				OpenBoxCoroutine(false);
			}
		}

		private void OpenBoxCoroutine(bool isCancel)
		{
			// Col and Row are captured before the request so the terrain entry is removed at the
			// tile the box held when clicked.
			int col = Col;
			int row = Row;
			var action = new GetTreasureBoxAction(User.Instance.Context, isCancel);
			action.GameObject = gameObject;
			var helper = new ActionHelper<ResponseTreasureBox>(action);
			helper.StartCoroutine((ResponseTreasureBox response) => {
				reward = response.Reward;
				rewardEarnedLevel = response.EarnedLevel;
				if (reward != null) {
					TreasureBoxResultUI ui = UIManager.Instance.Open<TreasureBoxResultUI>();
					if (ui != null) {
                        ui.Show(reward, (GameObject obj) =>
                        {
                            ShowEvent(obj);
                        });
					}
				}
				gameObject.SetActive(false);
				Melvator.Farm.Farm.Instance.Terrain.RemoveFacility(this.ObjectId, col, row);
				return true;
			}, (ResponseTreasureBox response) => {
				isActivated = true;
				return false;
			});
		}

		void ShowEvent(GameObject obj)
		{
			if (reward != null) {
				User user = Melvator.Farm.User.Instance;
				switch (reward.ObjectType) {
					case ObjectType.Item: {
						user.EventEarnItem(obj, reward.DataId, reward.Count);
						break;
					}
					case ObjectType.Cash: {
						user.EventEarnCurrency(obj, "10200000", reward.Count, true);
						break;
					}
					case ObjectType.Currency: {
						user.EventEarnCurrency(obj, reward.DataId, reward.Count, true);
						break;
					}
					case ObjectType.Exp: {
						user.EventEarnExp(obj, reward.Count, rewardEarnedLevel);
						break;
					}
					// Various rewards play no event, but the box is still destroyed below.
					case ObjectType.Various: {
						break;
					}
				}
			}
			Destroy(gameObject);
		}

	}
}

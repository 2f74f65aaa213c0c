/*
 * Holds the widget references for one slot in the confirm grid.
 */
using UnityEngine;
using Melvator.Types;

namespace Melvator.UI.Slot
{
	public class LevelUpSlot : MonoBehaviour
	{
		public GameObject iconNew;
		public UISprite iconItem;
		public UILabel labelCount;
	}
}

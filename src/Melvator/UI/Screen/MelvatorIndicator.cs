/*
 * Facility status marker that shows at most one of three icons, level up, energy shortage or
 * normal reward, by activating only the icon that matches the state passed in.
 */
using static ShopMelvator;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.Data;

namespace Melvator.UI.Screen
{
	public class MelvatorIndicator : FacilityIndicator
	{
		public GameObject IconLevel;
		public GameObject IconEnergy;
		public GameObject IconNormalReward;

		/// <summary>
		/// Any other state value hides all three icons.
		/// </summary>
		public void InitIndicator(MelvatorIndicatorState state)
		{
			IconLevel.SetActive(state == MelvatorIndicatorState.LevelUp);
			IconEnergy.SetActive(state == MelvatorIndicatorState.EnergyLack);
			IconNormalReward.SetActive(state == MelvatorIndicatorState.NormalReward);
		}
	}
}

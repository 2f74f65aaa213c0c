using System.Collections;
using UnityEngine;
using Melvator.Context;
using Melvator.Data;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Cache
{
	// 로그인 중에 유저 시설의 프리팹을 미리 읽어 StaticObjects.UnloadPrefabs 에 담아 둔다.
	// Farm.CreateFacility 가 이 프리팹이 있으면 다시 읽지 않고 복제한다.
	public static class Preload
	{
		public static IEnumerator Load(BaseSessionContext context)
		{
			if (Farm.Farm.Instance == null || context.User.Facility == null)
				yield break;

			// 모델 이름은 농장 주인의 정보(랜드마크)로 정해지므로, 그리기 전에 읽는 지금은 이 유저가 주인이다.
			Farm.Farm.Instance.user = context.User;
			var prefabs = StaticObjects.Instance.UnloadPrefabs;
			foreach (var kvp in context.User.Facility)
			{
				FacilityData data;
				if (kvp.Value == null || !ConstData.Instance.Facility.TryGetValue(kvp.Value.DataId, out data))
					continue;
				// 집 모델은 농장 주인의 레벨로 정해지므로 농장을 그릴 때 읽는다. 장식은 그려진 뒤 스스로 모델을 읽는다(Deco.Start).
				if (data.Type == FacilityType.House || data.Type == FacilityType.Deco)
					continue;

				string resourceName = Farm.Farm.Instance.GetFacilityModelName(kvp.Key, kvp.Value.DataId, data.Type, kvp.Value);
				if (prefabs.ContainsKey(resourceName))
					continue;

				string category = (data.Type == FacilityType.Deco) ? "deco" : "facility";
				GameObject prefab = null;
				bool isLoaded = false;
				AssetLoader.Instance.LoadAsync<GameObject>(string.Format("{0}/{1}", category, resourceName), result =>
				{
					prefab = result;
					isLoaded = true;
				});
				while (!isLoaded)
					yield return null;

				prefabs[resourceName] = prefab;
			}
		}
	}
}

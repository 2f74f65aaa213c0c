using System.Collections;
using UnityEngine;

using Melvator.Data;
using Melvator.Types;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI
{
	/// <summary>
	/// Shared helpers of the screens: the locale's font on every label, and icons taken from the
	/// item, facility, deco and UI atlases that StaticObjects holds.
	/// </summary>
	public static class UIHelper
	{
		#region - Text and font -
		/// <summary>
		/// Texts shown before the master data is loaded (title, loading, errors).
		/// </summary>
		public static void InitBasicText()
		{
			L.InitBasicText();
		}

		/// <summary>
		/// Texts of the downloaded master data, in the current locale.
		/// </summary>
		public static void InitLocalScript()
		{
			L.InitLocalScript();
		}

		/// <summary>
		/// Loads the font of the saved locale, if one was downloaded before, then calls back.
		/// </summary>
		public static void InitFont(System.Action callback)
		{
			StaticObjects.Instance.StartCoroutine(InitFontAsync(callback));
		}

		static IEnumerator InitFontAsync(System.Action callback)
		{
			if (!string.IsNullOrEmpty(GameSettings.Locale))
			{
				yield return LoadFont(GameSettings.Locale);
			}
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Makes the locale's font current; the font in use stays when the locale has none.
		/// </summary>
		public static IEnumerator LoadFont(string locale)
		{
			yield return AssetLoader.Instance.LoadFont(locale, font =>
			{
				if (font != null)
				{
					StaticObjects.Instance.CurrentFont = font;
				}
			});
		}

		/// <summary>
		/// Puts the current font on every label under go, inactive ones too.
		/// </summary>
		public static void ChangeFont(GameObject go)
		{
			Font font = StaticObjects.Instance.CurrentFont;
			if (go == null || font == null)
			{
				return;
			}
			foreach (UILabel label in go.GetComponentsInChildren<UILabel>(true))
			{
				label.trueTypeFont = font;
			}
		}
		#endregion

		#region - Atlas -
		public static void Init()
		{
			StaticObjects.Instance.UIHelperInit = true;
		}

		/// <summary>
		/// The atlas built at login from the deco icons the user can see.
		/// </summary>
		public static void InitDeco(UIAtlas atlas)
		{
			StaticObjects.Instance.DecoAtlas = atlas;
		}
		#endregion

		#region - Icon -
		/// <summary>
		/// Shows spriteName of atlas at its own size times scale.
		/// </summary>
		public static void SetSprite(UIAtlas atlas, UISprite sprite, string spriteName, float scale)
		{
			if (sprite == null)
			{
				return;
			}
			sprite.atlas = atlas;
			sprite.spriteName = spriteName;
			sprite.MakePixelPerfect();
			sprite.transform.localScale = new Vector3(scale, scale, 1f);
		}

		/// <summary>
		/// An item icon. With keepSize the widget keeps the size the caller gave it.
		/// </summary>
		public static void SetItemIcon(UISprite sprite, string dataId, float scale = 1f, bool keepSize = false)
		{
			if (keepSize)
			{
				sprite.atlas = StaticObjects.Instance.ItemAtlas;
				sprite.spriteName = dataId;
				sprite.transform.localScale = new Vector3(scale, scale, 1f);
				return;
			}
			SetSprite(StaticObjects.Instance.ItemAtlas, sprite, dataId, scale);
		}

		public static void SetFacilityIcon(UISprite sprite, string dataId, float scale = 1f)
		{
			SetSprite(StaticObjects.Instance.FacilityAtlas, sprite, dataId, scale);
		}

		/// <summary>
		/// The icon of a currency is the icon of its item.
		/// </summary>
		public static void SetCurrencyIcon(UISprite sprite, CurrencyType type, float scale = 1f)
		{
			CurrencyData data = ConstData.Instance.Currency.Find(x => x.Type == type);
			if (data != null)
			{
				SetItemIcon(sprite, data.Id, scale);
			}
		}

		/// <summary>
		/// An icon by name from whichever atlas holds it: item ids, facility ids, else the UI atlas.
		/// </summary>
		public static void SetIcon(UISprite sprite, string name, float scale = 1f)
		{
			if (ConstData.Instance.Item.ContainsKey(name) || ConstData.Instance.Currency.ContainsKey(name))
			{
				SetItemIcon(sprite, name, scale);
			}
			else if (ConstData.Instance.Facility.ContainsKey(name))
			{
				SetFacilityIcon(sprite, name, scale);
			}
			else
			{
				SetSprite(StaticObjects.Instance.UIAtlas, sprite, name, scale);
			}
		}

		public static bool SetDecoIcon(UISprite sprite, string dataId, float scale = 1f, bool rotated = false, bool crop = false)
		{
			return SetDecoIcon(sprite, dataId, 0, scale, rotated, crop);
		}

		/// <summary>
		/// A deco icon from the deco atlas, whose sprites are named after the icon files
		/// ("Facility.{id}", a landmark's later looks with "_{prefabIdx}"). rotated mirrors it as the
		/// deco is turned on the farm; crop keeps the widget's size, cutting the icon to it.
		/// Answers whether the deco atlas holds that icon.
		/// </summary>
		public static bool SetDecoIcon(UISprite sprite, string dataId, int prefabIdx, float scale = 1f, bool rotated = false, bool crop = false)
		{
			string name = prefabIdx > 0 ? string.Format("Facility.{0}_{1}", dataId, prefabIdx) : string.Format("Facility.{0}", dataId);
			sprite.atlas = StaticObjects.Instance.DecoAtlas;
			sprite.spriteName = name;
			if (!crop)
			{
				sprite.MakePixelPerfect();
			}
			sprite.transform.localScale = new Vector3(rotated ? -scale : scale, scale, 1f);
			return sprite.atlas != null && sprite.atlas.spriteList.Exists(x => x.name == name);
		}
		#endregion
	}
}

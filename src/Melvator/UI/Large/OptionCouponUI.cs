/*
 * Lets the player redeem a coupon code. OnChangeText keeps the input alphanumeric and hides the
 * old error, and OnSubmit sends it once. The result either merges new gifts into the user's gift
 * box and closes the panel, or shows a localized error.
 */
using System.Collections;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Coupon;
using Melvator.Response;
using Melvator.Util;
using UnityEngine;
 
namespace Melvator.UI.Large
{
	public class OptionCouponUI : UIBase
	{
		public UIInput InputChat;
		public UILabel LabelError;
		/// <summary>
		/// Blocks a second submission while a request runs; cleared after the request coroutine
		/// finishes.
		/// </summary>
		private bool isSubmitting;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}

		public void OnChangeText()
		{
			InputChat.value = InputChat.value.Replace("\n", string.Empty);
			InputChat.value = StringHelper.RemoveNonAlphaNumeric(InputChat.value);
			LabelError.gameObject.SetActive(false);
		}

		public void OnSubmit()
		{
			if (string.IsNullOrEmpty(InputChat.value) || isSubmitting)
			{
				return;
			}

			isSubmitting = true;
			StartCoroutine(OnSubmitCoroutine());
		}

		private IEnumerator OnSubmitCoroutine()
		{
			UIManager.Instance.ShowIndicator();
			var user = User.Instance;
			var action = new CouponRedeemAction(user.Context, InputChat.value) {GameObject = gameObject};
			var helper = new ActionHelper<ResponseGiftBoxList>(action);
			
			yield return helper.StartCoroutine(response =>
			{
				if (response.UpdateGiftBox != null)
				{
					if (user.GiftBoxList == null)
					{
						user.GiftBoxList = new System.Collections.Generic.Dictionary<long, Struct.GiftInfo>();
					}
					foreach (var pair in response.UpdateGiftBox)
					{
						// Entries are written by key, so a gift already present is replaced rather
						// than duplicated.
						user.GiftBoxList[pair.Key] = pair.Value;
					}
				}

				var alertUI = UIManager.Instance.Open<small.AlertUI>();
				if (alertUI != null)
				{
					alertUI.Show(L.Get("Coupon.Input.Success"));
				}

				OnClose();
				return true;
			}, response =>
			{
				LabelError.gameObject.SetActive(true);
				// The error text key is built from the result name, for example
				// "ResultType.CouponInvalid".
				LabelError.text = L.Get($"ResultType.{response.Result}");
				// These five coupon results return true as handled here; any other result returns
				// false to the helper.
				if (response.Result == Types.ResultType.CouponInvalid || response.Result == Types.ResultType.CouponDisabled
					    || response.Result == Types.ResultType.CouponAlreadyUsedByOther || response.Result == Types.ResultType.CouponAlreadyUsedByYou
					    || response.Result == Types.ResultType.CouponDisabledPeriod)
				{
					return true;
				}
				return false;
			}, false);
			
			UIManager.Instance.HideIndicator();
			isSubmitting = false;
		}
	}
}

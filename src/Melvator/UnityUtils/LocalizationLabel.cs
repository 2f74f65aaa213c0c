/*
 * On Awake, treats the label's current text as a localization key and replaces it with the result
 * of L.Get. A missing label or empty text leaves it unchanged.
 */
using UnityEngine;

namespace Melvator.UnityUtils
{
	public class LocalizationLabel : MonoBehaviour
	{
		public UILabel Label;

		void Awake()
		{
			if (null == this.Label)
			{
				this.Label = this.GetComponent<UILabel>();
			}
			
			if (null == this.Label)
			{
				return;
			}

			if (string.IsNullOrEmpty(this.Label.text))
			{
				return;
			}

			this.Label.text = L.Get(this.Label.text);
		}
	}
}

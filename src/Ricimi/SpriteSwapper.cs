using UnityEngine;
using UnityEngine.UI;

namespace Ricimi
{
	// Attach this component to game objects related to buttons whose Image component
	// needs to swap between two images when toggled. An example of this use case is
	// for speakers in the settings popup: the icon used for inactive buttons is
	// different from the one used for active buttons.
	public class SpriteSwapper : MonoBehaviour
	{
		// The sprite to be used when the button is toggled on.
		public Sprite enabledSprite;

		// The sprite to be used when the button is toggled off.
		public Sprite disabledSprite;

		/// <summary>
		/// Starting true means the first swap shows disabledSprite, whatever sprite the Image had
		/// at first.
		/// </summary>
		private bool m_swapped = true;
		private Image m_image;

		public void Awake()
		{
			// An Image on the same object is required before SwapSprite is called.
			this.m_image = this.GetComponent<Image>();
		}

		public void SwapSprite()
		{
			if (this.m_swapped)
			{
				this.m_swapped = false;
				this.m_image.sprite = this.disabledSprite;
			}
			else
			{
				this.m_swapped = true;
				this.m_image.sprite = this.enabledSprite;
			}
		}
	}
}

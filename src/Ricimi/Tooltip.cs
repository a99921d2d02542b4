using UnityEngine;
using UnityEngine.EventSystems;

namespace Ricimi
{
	// This component shows the tooltip when the player points over the UI element
	// and hides it again when the pointer leaves.
	public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		// The tooltip visual to display.
		public GameObject tooltip;
		public float fadeTime = 0.1f;

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			// Pointer events whose button is not Left leave the tooltip unchanged.
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			if (this.tooltip != null)
			{
				// The tooltip object needs a CanvasGroup for this fade to alpha 1.
				this.StartCoroutine(Utils.FadeIn(this.tooltip.GetComponent<CanvasGroup>(), 1, this.fadeTime));
			}
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			if (this.tooltip != null)
			{
				this.StartCoroutine(Utils.FadeOut(this.tooltip.GetComponent<CanvasGroup>(), 0, this.fadeTime));
			}
		}
	}
}

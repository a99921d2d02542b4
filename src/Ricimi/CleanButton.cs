/*
 * A UI button that fades its CanvasGroup alpha toward the hover level on enter and back to 1 on
 * exit. It snaps alpha to the click level while pressed and reads the levels and fade time from a
 * CleanButtonConfig on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ricimi
{
	public class CleanButton : UnityEngine.UI.Button
	{
		private CleanButtonConfig config;
		private CanvasGroup canvasGroup;

		protected override void Awake()
		{
			this.config = this.GetComponent<CleanButtonConfig> ();
			this.canvasGroup = this.GetComponent<CanvasGroup> ();

			// Adds a CanvasGroup if missing, since every pointer handler writes its alpha.
			if (this.canvasGroup == null)
			{
				this.canvasGroup = this.gameObject.AddComponent<CanvasGroup> ();
			}
		}

		public override void OnPointerEnter (PointerEventData eventData)
		{
			base.OnPointerEnter (eventData);
			// Stops a running fade first, so enter and exit fades never write alpha at once.
			this.StopAllCoroutines ();
			this.StartCoroutine (Utils.FadeOut (this.canvasGroup, this.config.onHoverAlpha, this.config.fadeTime));
		}

		public override void OnPointerExit (PointerEventData eventData)
		{
			base.OnPointerExit (eventData);
			this.StopAllCoroutines ();
			this.StartCoroutine (Utils.FadeIn (this.canvasGroup, 1, this.config.fadeTime));
		}

		public override void OnPointerDown (PointerEventData eventData)
		{
			base.OnPointerDown (eventData);
			this.canvasGroup.alpha = this.config.onClickAlpha;
		}

		public override void OnPointerUp (PointerEventData eventData)
		{
			base.OnPointerUp (eventData);
			this.canvasGroup.alpha = 1;
		}
	}
}

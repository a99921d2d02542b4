using UnityEngine;

namespace Ricimi
{
	// This component is used by the CleanButton component to specify the behaviour and the
	// appearance of a button in the GUI template.
	public class CleanButtonConfig : MonoBehaviour
	{
		/// <summary>
		/// These alphas are applied to a CanvasGroup, so values run from 0 to 1; fadeTime is in
		/// seconds.
		/// </summary>
		public float onHoverAlpha;
		public float onClickAlpha;
		public float fadeTime = 0.2f;
	}
}

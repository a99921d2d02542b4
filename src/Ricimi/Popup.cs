using System.Collections;
using UnityEngine;

namespace Ricimi
{
	// A popup window; PopupOpener parents it to the canvas at zero scale and opens it.
	public class Popup : MonoBehaviour
	{
		private const float OpenTime = 0.2f;

		// Grows the popup to full size.
		public void Open()
		{
			this.StartCoroutine(this.Grow());
		}

		private IEnumerator Grow()
		{
			var start = this.transform.localScale;
			for (var t = 0f; t < OpenTime; t += Time.deltaTime)
			{
				this.transform.localScale = Vector3.Lerp(start, Vector3.one, t / OpenTime);
				yield return null;
			}
			this.transform.localScale = Vector3.one;
		}
	}
}

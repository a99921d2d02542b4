using System.Collections;
using UnityEngine;

namespace Ricimi
{
	// Fades shared by the buttons and tooltips.
	public static class Utils
	{
		// Moves the group's alpha from its current value to alpha over time seconds.
		public static IEnumerator FadeIn(CanvasGroup group, float alpha, float time)
		{
			return Fade(group, alpha, time);
		}

		public static IEnumerator FadeOut(CanvasGroup group, float alpha, float time)
		{
			return Fade(group, alpha, time);
		}

		private static IEnumerator Fade(CanvasGroup group, float alpha, float time)
		{
			var start = group.alpha;
			for (var t = 0f; t < time; t += Time.deltaTime)
			{
				group.alpha = Mathf.Lerp(start, alpha, t / time);
				yield return null;
			}
			group.alpha = alpha;
		}
	}
}

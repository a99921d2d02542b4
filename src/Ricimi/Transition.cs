using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Ricimi
{
	// A full-screen colour fade that loads a scene while the screen is covered. The overlay
	// outlives the scene load and removes itself once it has faded out.
	public class Transition : MonoBehaviour
	{
		// Fades the colour in, loads the scene by name and fades out again, duration in all.
		public static void LoadLevel(string scene, float duration, Color color)
		{
			var go = new GameObject("Transition");
			go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			var group = go.AddComponent<CanvasGroup>();
			group.alpha = 0;
			DontDestroyOnLoad(go);

			var cover = new GameObject("Overlay");
			cover.transform.SetParent(go.transform, false);
			var image = cover.AddComponent<Image>();
			image.rectTransform.anchorMin = Vector2.zero;
			image.rectTransform.anchorMax = Vector2.one;
			image.rectTransform.sizeDelta = Vector2.zero;
			image.color = color;

			var transition = go.AddComponent<Transition>();
			transition.StartCoroutine(transition.Run(group, scene, duration));
		}

		private IEnumerator Run(CanvasGroup group, string scene, float duration)
		{
			yield return this.StartCoroutine(Utils.FadeIn(group, 1, duration / 2));
			SceneManager.LoadScene(scene);
			yield return this.StartCoroutine(Utils.FadeOut(group, 0, duration / 2));
			Destroy(this.gameObject);
		}
	}
}

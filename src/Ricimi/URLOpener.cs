using UnityEngine;

namespace Ricimi
{
	// This component can be attached to game objects in the scene to
	// open a URL.
	public class URLOpener : MonoBehaviour
	{
		public string URL;

		/// <summary>
		/// The URL field is handed to Application.OpenURL without any checks.
		/// </summary>
		public void OpenURL()
		{
			Application.OpenURL(this.URL);
		}
	}
}

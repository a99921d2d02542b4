using UnityEngine;
using UnityEngine.UI;

namespace Ricimi
{
	// This component should be added to button game objects that need to open up a PopUp
	// when clicked.
	public class PopupOpener : MonoBehaviour
	{
		// The prefab holding the PopUp that will be instantiated when the button is
		// pressed.
		public GameObject popupPrefab;

		// A reference to the canvas in the scene.
		protected Canvas m_canvas;

		/// <summary>
		/// The canvas is found only once, so OpenPopup needs Start to have run and a Canvas above
		/// this object.
		/// </summary>
		protected void Start()
		{
			// Grab a reference to the canvas in the scene so we can add the popup prefab
			// to it later when the button is pressed.
			m_canvas = GetComponentInParent<Canvas>();
		}

		// Used to open a popup when the button is clicked.
		public virtual void OpenPopup()
		{
			// Instantiate the popup prefab.
			GameObject popup = Instantiate(popupPrefab);
			popup.SetActive(true);

			// Reset the scale of the popup and attach it to the canvas.
			var rt = popup.transform;
			rt.localScale = Vector3.zero;
			// Passing false keeps the local values, so the zero scale remains after parenting.
			rt.SetParent(m_canvas.transform, false);

			// Show the popup.
			// The prefab must carry a Popup component, or this call has nothing to act on.
			popup.GetComponent<Popup>().Open();
		}
	}
}

// Stand-in for Unity's UGUI (UnityEngine.UI) GraphicRaycaster: finds the canvas's graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>
        /// Appends the active, raycast-target Graphics of this canvas (not of nested canvases) whose
        /// screen rectangle holds the pointer position, topmost (last in hierarchy) first. Graphics
        /// under an enabled CanvasGroup that does not block raycasts are skipped.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || eventData == null || resultAppendList == null) return;
            Vector2 point = eventData.position;
            var corners = new Vector3[4];
            var graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var graphic = graphics[i];
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || graphic.canvas != canvas) continue;
                var rect = graphic.rectTransform;
                if (rect == null) continue;
                rect.GetWorldCorners(corners);
                float minX = Mathf.Min(Mathf.Min(corners[0].x, corners[1].x), Mathf.Min(corners[2].x, corners[3].x));
                float maxX = Mathf.Max(Mathf.Max(corners[0].x, corners[1].x), Mathf.Max(corners[2].x, corners[3].x));
                float minY = Mathf.Min(Mathf.Min(corners[0].y, corners[1].y), Mathf.Min(corners[2].y, corners[3].y));
                float maxY = Mathf.Max(Mathf.Max(corners[0].y, corners[1].y), Mathf.Max(corners[2].y, corners[3].y));
                if (point.x < minX || point.x > maxX || point.y < minY || point.y > maxY) continue;
                if (!CanvasGroup.AllowAll(graphic.transform, g => g.blocksRaycasts)) continue;
                resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }
    }
}

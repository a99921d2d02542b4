// Stand-in for Unity's RectTransformUtility (screen point to a RectTransform's local point).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// With no camera (overlay canvas) the screen point is the world point; with a camera the
        /// screen point is taken into the world at the rect's depth in front of it. The result is the
        /// point in the rect's local space.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null)
            {
                Transform camTransform = cam.transform;
                float depth = Vector3.Dot(rect.position - camTransform.position, camTransform.forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

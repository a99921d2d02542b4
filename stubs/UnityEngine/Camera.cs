// Stand-in for Unity's Camera: Camera.main and the screen/viewport/world conversions of orthographic and perspective cameras over the whole screen.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Looks along its transform's forward; the view covers Screen.width x Screen.height pixels.
    /// Orthographic: orthographicSize is half the view height in world units. Perspective:
    /// fieldOfView is the vertical angle in degrees. Screen z is the distance along forward.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera" (creation order), or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in EngineLoop.FindAll<Camera>())
                {
                    if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera"))
                        return cam;
                }
                return null;
            }
        }

        // World units per screen pixel at the given distance along forward.
        private float UnitsPerPixel(float distance)
        {
            float h = Math.Max(1, Screen.height);
            if (orthographic) return 2f * orthographicSize / h;
            float halfHeight = distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return 2f * halfHeight / h;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float k = UnitsPerPixel(position.z);
            float dx = (position.x - Screen.width * 0.5f) * k;
            float dy = (position.y - Screen.height * 0.5f) * k;
            return t.position + t.right * dx + t.up * dy + t.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right);
            float y = Vector3.Dot(d, t.up);
            float z = Vector3.Dot(d, t.forward);
            float k = UnitsPerPixel(z);
            if (k == 0f) k = float.Epsilon;
            return new Vector3(Screen.width * 0.5f + x / k, Screen.height * 0.5f + y / k, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Math.Max(1, Screen.width), position.y / Math.Max(1, Screen.height), position.z);
    }
}

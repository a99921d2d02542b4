using UnityEngine;

public class ArrangeInCircle : MonoBehaviour
{
    public float radius = 100.0f; // Radius of the circle for child placement

    public bool flattenVertically = false; // Flatten the circle vertically if true

    public void ArrangeChildrenInCircle()
    {
        int childCount = transform.childCount;
        // With no children this divides by zero, but the loop then never runs. With 4 children the
        // step is 90°.
        float angleStep = 360f / childCount; // Calculate angle step based on number of children

        for (int i = 0; i < childCount; i++)
        {
            Transform child = transform.GetChild(i);

            // Child 0 sits at angle 0, that is (radius, 0), and later children go
            // counterclockwise.
            float angle = i * angleStep * Mathf.Deg2Rad; // Convert to radians
            float x = Mathf.Cos(angle) * radius; // Calculate x-position
            // Flattening halves y, giving a 2:1 ellipse. With radius 100, child 1 of 4 lands near
            // (0, 50).
            float y = Mathf.Sin(angle) * radius * (flattenVertically ? 0.5f : 1f); // Adjust y-position

            child.localPosition = new Vector3(x, y, 0); // Set position
        }
    }

    void OnEnable()
    {
        // Automatically arrange children in circle when the script is enabled
        ArrangeChildrenInCircle();
    }

    void OnValidate()
    {
        // Automatically arrange in editor when properties change
        ArrangeChildrenInCircle();
    }
}

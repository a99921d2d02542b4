/*
 * Scrolls the main texture horizontally by shifting its offset with time.
 */
using UnityEngine;

public class OffsetScrolling : MonoBehaviour
{
    public float scrollSpeed;
    private Renderer renderer;

    private Vector2 savedOffset;

    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        // Repeat wraps the value into [0, 1), so speed 0.5 at 3 s gives an offset of 0.5.
        float x = Mathf.Repeat(Time.time * scrollSpeed, 1);
        Vector2 offset = new Vector2(x, 0);
        renderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
    }
}

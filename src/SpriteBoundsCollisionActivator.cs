/*
 * Shows the first child while this object's sprite bounds overlap those of a linked object's
 * sprite, and hides it otherwise. Start caches both SpriteRenderers and hides the child. Update
 * compares the world-space axis-aligned boxes every frame, so rotated sprites or transparent
 * margins can count as touching.
 */
using UnityEngine;

public class SpriteBoundsCollisionActivator : MonoBehaviour
{
    public GameObject linkedGameObject;
    private GameObject childObject;
    private SpriteRenderer spriteRendererA;
    private SpriteRenderer spriteRendererB;

    void Start()
    {
        spriteRendererA = GetComponent<SpriteRenderer>();

        if (linkedGameObject != null)
        {
            spriteRendererB = linkedGameObject.GetComponent<SpriteRenderer>();
        }
        else
        {
            Debug.LogError("Please assign a linked GameObject with a SpriteRenderer.");
        }

        if (transform.childCount > 0)
        {
            childObject = transform.GetChild(0).gameObject;
            childObject.SetActive(false);
        }
        else
        {
            Debug.LogError("The GameObject should have at least one child.");
        }
    }

    void Update()
    {
        // If either renderer is missing, the child simply keeps its current state.
        if (spriteRendererA != null && spriteRendererB != null)
        {
            if (spriteRendererA.bounds.Intersects(spriteRendererB.bounds))
            {
                ActivateChild();
            }
            else
            {
                DeactivateChild();
            }
        }
    }

    void ActivateChild()
    {
        // The activeSelf check makes the change and its log happen once per transition instead of
        // every frame.
        if (childObject != null && !childObject.activeSelf)
        {
            childObject.SetActive(true);
            Debug.Log("Child activated due to collision!");
        }
    }

    void DeactivateChild()
    {
        if (childObject != null && childObject.activeSelf)
        {
            childObject.SetActive(false);
            Debug.Log("Child deactivated due to no collision!");
        }
    }
}

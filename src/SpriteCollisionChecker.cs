using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows child 0 when any active Team A sprite overlaps any active Team B sprite, otherwise child
/// 1; every other child is hidden.
/// </summary>
public class SpriteCollisionChecker : MonoBehaviour
{
    public List<GameObject> teamA; // GameObjects in Team A (including their children)
    public List<GameObject> teamB; // GameObjects in Team B (including their children)

    void Start()
    {
        // Check for at least two children in the script's GameObject
        if (transform.childCount < 2)
        {
            Debug.LogWarning($"{gameObject.name} must have at least two children.");
        }
    }

    public void CheckCollision()
    {
        bool isCollisionDetected = false;

        // Loop through each object in Team A
        foreach (GameObject objA in teamA)
        {
            // Objects that are inactive or have no SpriteRenderer on themselves are skipped;
            // children's renderers are not checked.
            if (objA.activeInHierarchy && objA.GetComponent<SpriteRenderer>())
            {
                SpriteRenderer renderA = objA.GetComponent<SpriteRenderer>();

                // Loop through each object in Team B
                foreach (GameObject objB in teamB)
                {
                    if (objB.activeInHierarchy && objB.GetComponent<SpriteRenderer>())
                    {
                        SpriteRenderer renderB = objB.GetComponent<SpriteRenderer>();

                        // Check if the sprites are overlapping
                        if (renderA.bounds.Intersects(renderB.bounds))
                        {
                            ActivateChild(0);
                            Debug.Log($"{objA.name} collided with {objB.name}. Activating first child of {gameObject.name}.");
                            isCollisionDetected = true;
                            // The first overlap found ends both loops, so at most one pair is
                            // logged per call.
                            break;
                        }
                    }
                }

                if (isCollisionDetected) break;
            }
        }

        if (!isCollisionDetected)
        {
            ActivateChild(1);
            Debug.Log($"No collisions detected. Activating second child of {gameObject.name}");
        }
    }

    void ActivateChild(int childIndex)
    {
        // An index beyond childCount simply hides every child.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == childIndex);
        }
    }
}

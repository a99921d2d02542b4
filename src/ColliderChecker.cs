/*
 * Checks every 0.1 seconds while enabled whether collider1 overlaps collider2, triggers included,
 * and switches targetObject on or off to match. isColliding holds the last result, so SetActive
 * runs only when that result changes. OnEnable starts the polling coroutine and OnDisable stops
 * it.
 */
using UnityEngine;
using System.Collections;

public class ColliderChecker : MonoBehaviour
{
    public Collider2D collider1; 
    public Collider2D collider2; 
    public GameObject targetObject; 

    /// <summary>
    /// Starts false, so an active targetObject is left untouched until a first overlap is seen and
    /// then ends.
    /// </summary>
    private bool isColliding = false;

    void OnEnable()
    {
        StartCoroutine(CollisionCheckCoroutine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator CollisionCheckCoroutine()
    {
        while (true)
        {
            CheckCollision();
            yield return new WaitForSeconds(0.1f);
        }
    }

    void CheckCollision()
    {
        if (collider1 != null && collider2 != null)
        {
            ContactFilter2D filter = new ContactFilter2D();
            filter.useTriggers = true; // Include trigger colliders
            // The list takes every overlapping collider, so collider2 counts wherever it is reported.
            System.Collections.Generic.List<Collider2D> results = new System.Collections.Generic.List<Collider2D>();

            // Overlap returns how many colliders it found; with zero, Contains is never evaluated.
            bool isTouching = collider1.Overlap(filter, results) > 0 && results.Contains(collider2);

            Debug.Log($"Collider1 touching Collider2: {isTouching}");

            if (isTouching && !isColliding)
            {
                isColliding = true;
                targetObject.SetActive(true);
                Debug.Log("Colliders are touching. Target object enabled.");
            }
            else if (!isTouching && isColliding)
            {
                isColliding = false;
                targetObject.SetActive(false);
                Debug.Log("Colliders are not touching. Target object disabled.");
            }
        }
        else
        {
            // Repeats each poll while either collider is unassigned.
            Debug.LogError("Colliders are not assigned.");
        }
    }
}

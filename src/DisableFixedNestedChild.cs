/*
 * On enable, moves this object to local X and Y of zero, keeping Z. It then looks in its first
 * child and deactivates "Mouth" and every active child of "Expressions". On disable, it
 * deactivates "Leave" under that same first child. Only the child at index 0 is searched.
 * Transform.Find with a plain name looks at direct children only. Nothing here turns any of these
 * objects back on.
 */
using UnityEngine;

public class DisableFixedNestedChild : MonoBehaviour
{
    private const string TargetChildName = "Leave";
    private const string MouthChildName = "Mouth";
    private const string ExpressionsChildName = "Expressions";

    private void OnEnable()
    {
        Vector3 pos = transform.localPosition;
        pos.x = 0f;
        pos.y = 0f;
        transform.localPosition = pos;
        
        // With no children, OnEnable skips quietly, while OnDisable logs a warning.
        if (transform.childCount > 0)
        {
            Transform firstChild = transform.GetChild(0);
            DisableChildByName(firstChild, MouthChildName);
            DisableAllChildrenOfExpressions(firstChild);
        }
    }

    private void OnDisable()
    {
        if (transform.childCount > 0)
        {
            Transform firstChild = transform.GetChild(0);
            DisableChildByName(firstChild, TargetChildName);
        }
        else
        {
            Debug.LogWarning($"GameObject '{gameObject.name}' has no children.");
        }
    }

    private void DisableChildByName(Transform parent, string childName)
    {
        Transform target = parent.Find(childName);
        if (target != null)
        {
            target.gameObject.SetActive(false);
            Debug.Log($"Disabled child '{childName}' under '{parent.name}'.");
        }
        else
        {
            Debug.LogWarning($"Child '{childName}' not found under '{parent.name}'.");
        }
    }
    
    private void DisableAllChildrenOfExpressions(Transform parent)
    {
        Transform expressions = parent.Find(ExpressionsChildName);
        if (expressions != null)
        {
            int count = 0;
            foreach (Transform child in expressions)
            {
                // activeInHierarchy is false for children that are already inactive, and for all
                // of them when "Expressions" itself is inactive. Those children are skipped and
                // not counted in the log.
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.SetActive(false);
                    count++;
                }
            }
            Debug.Log($"Disabled {count} children of '{ExpressionsChildName}' under '{parent.name}'.");
        }
        else
        {
            Debug.LogWarning($"Child 'Expressions' not found under '{parent.name}'.");
        }
    }
}

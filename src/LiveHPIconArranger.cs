/*
 * Lays out a list of objects in local space as a row, a column or a circle, sizing rows and
 * columns by each sprite's bounds. Start caches the parent transform, can fill the list from
 * SpriteRenderers below this object, and arranges once. Update then checks every frame, or every
 * updateInterval seconds. It rearranges when the parent's scale, position or rotation, or the
 * number of active objects, differs from the cached values. Each arrangement first rebuilds
 * activeObjects from objectsToArrange, so inactive or destroyed entries are skipped. The public
 * setters change a setting and rearrange at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiveHPIconArranger : MonoBehaviour
{
    [Header("Layout Settings")]
    [SerializeField] private LayoutType layoutType = LayoutType.Horizontal;
    /// <summary>
    /// Gap between neighbours in the row and column layouts only; the circle layout does not read
    /// it.
    /// </summary>
    [SerializeField] private float spacing = 1f;
    /// <summary>
    /// When true, the midpoint of the row or column sits at this object's origin; when false, the
    /// first object's edge starts there.
    /// </summary>
    [SerializeField] private bool centerArrangement = true;
    
    [Header("Circle Layout Settings")]
    [SerializeField] private float circleRadius = 2f;
    /// <summary>
    /// In degrees from the local +X axis, since positions come from cos and sin of the angle.
    /// </summary>
    [SerializeField] private float startAngle = 0f;
    [SerializeField] private bool clockwise = true;
    
    [Header("Objects to Arrange")]
    [SerializeField] private List<GameObject> objectsToArrange = new List<GameObject>();
    
    [Header("Auto-Detection")]
    [SerializeField] private bool autoDetectSpriteRenderers = false;
    [SerializeField] private bool includeInactiveObjects = false;
    
    [Header("Performance")]
    [SerializeField] private bool updateEveryFrame = true;
    /// <summary>
    /// Compared against Time.time, so it follows scaled time; 0.1 allows at most ten checks per
    /// second.
    /// </summary>
    [SerializeField] private float updateInterval = 0.1f; // Used when updateEveryFrame = false
    
    // Cached data for performance
    private List<GameObject> activeObjects = new List<GameObject>();
    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    private Vector3 lastParentScale;
    private Vector3 lastParentPosition;
    private Quaternion lastParentRotation;
    private float lastUpdateTime;
    private int lastActiveCount;
    
    [System.Serializable]
    public enum LayoutType
    {
        Horizontal,
        Vertical,
        Circle
    }
    
    void Start()
    {
        CacheInitialState();
        
        if (autoDetectSpriteRenderers)
        {
            DetectSpriteRenderers();
        }
        
        ArrangeObjects();
    }
    
    void Update()
    {
        // Check if parent transform has changed
        if (updateEveryFrame)
        {
            CheckForChangesAndUpdate();
        }
        else if (Time.time - lastUpdateTime >= updateInterval)
        {
            CheckForChangesAndUpdate();
            lastUpdateTime = Time.time;
        }
    }
    
    void CheckForChangesAndUpdate()
    {
        // Set by any of three reasons to rearrange: a parent transform change, a new active count,
        // or an object whose active state differs.
        bool transformChanged = false;
        
        // Check parent transform changes
        if (transform.localScale != lastParentScale ||
            transform.position != lastParentPosition ||
            transform.rotation != lastParentRotation)
        {
            transformChanged = true;
            // Caching right away keeps the same transform change from being detected again next
            // check.
            CacheParentTransform();
        }
        
        // Check active objects
        UpdateActiveObjects();
        
        // Check if number of active objects changed
        if (activeObjects.Count != lastActiveCount)
        {
            transformChanged = true;
            // Starts at zero, so the first check after Start rearranges if any object is active.
            lastActiveCount = activeObjects.Count;
        }
        
        // Check for objects being enabled/disabled
        for (int i = 0; i < objectsToArrange.Count; i++)
        {
            if (objectsToArrange[i] != null)
            {
                bool wasActive = i < activeObjects.Count && activeObjects.Contains(objectsToArrange[i]);
                bool isActive = objectsToArrange[i].activeInHierarchy;
                
                if (wasActive != isActive)
                {
                    transformChanged = true;
                    break;
                }
            }
        }
        
        if (transformChanged)
        {
            ArrangeObjects();
        }
    }
    
    void CacheInitialState()
    {
        CacheParentTransform();
        // The first interval is counted from Start.
        lastUpdateTime = Time.time;
    }
    
    void CacheParentTransform()
    {
        lastParentScale = transform.localScale;
        lastParentPosition = transform.position;
        lastParentRotation = transform.rotation;
    }
    
    void DetectSpriteRenderers()
    {
        // Auto-detection replaces any list set in the inspector.
        objectsToArrange.Clear();
        
        // The search includes this object's own renderer and all deeper descendants, so the parent
        // itself is filtered out below.
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(includeInactiveObjects);
        
        foreach (SpriteRenderer renderer in renderers)
        {
            // Make sure we're not adding the parent object itself
            if (renderer.gameObject != this.gameObject)
            {
                objectsToArrange.Add(renderer.gameObject);
            }
        }
    }
    
    void UpdateActiveObjects()
    {
        activeObjects.Clear();
        spriteRenderers.Clear();
        
        foreach (GameObject obj in objectsToArrange)
        {
            if (obj != null && obj.activeInHierarchy)
            {
                activeObjects.Add(obj);
                
                SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    spriteRenderers.Add(sr);
                }
            }
        }
    }
    
    void ArrangeObjects()
    {
        UpdateActiveObjects();
        
        // With nothing active, objects that were just hidden keep their last positions.
        if (activeObjects.Count == 0) return;
        
        switch (layoutType)
        {
            case LayoutType.Horizontal:
                ArrangeHorizontal();
                break;
            case LayoutType.Vertical:
                ArrangeVertical();
                break;
            case LayoutType.Circle:
                ArrangeCircle();
                break;
        }
    }
    
    void ArrangeHorizontal()
    {
        float totalWidth = CalculateTotalWidth();
        // Three icons of width 1 with spacing 0.5 give a total of 4, so startX is -2 and the
        // centres fall at -1.5, 0 and 1.5.
        float startX = centerArrangement ? -totalWidth * 0.5f : 0f;
        
        for (int i = 0; i < activeObjects.Count; i++)
        {
            GameObject obj = activeObjects[i];
            float objectWidth = GetObjectWidth(obj);
            
            Vector3 localPosition = new Vector3(startX + (objectWidth * 0.5f), 0f, 0f);
            obj.transform.localPosition = localPosition;
            
            startX += objectWidth + spacing;
        }
    }
    
    void ArrangeVertical()
    {
        float totalHeight = CalculateTotalHeight();
        // Columns run top-down: startY begins at half the height and decreases per object.
        float startY = centerArrangement ? totalHeight * 0.5f : 0f;
        
        for (int i = 0; i < activeObjects.Count; i++)
        {
            GameObject obj = activeObjects[i];
            float objectHeight = GetObjectHeight(obj);
            
            Vector3 localPosition = new Vector3(0f, startY - (objectHeight * 0.5f), 0f);
            obj.transform.localPosition = localPosition;
            
            startY -= objectHeight + spacing;
        }
    }
    
    void ArrangeCircle()
    {
        // A single object goes to the centre rather than onto the ring.
        if (activeObjects.Count == 1)
        {
            activeObjects[0].transform.localPosition = Vector3.zero;
            return;
        }
        
        // Objects are spread evenly, e.g. four give 90 degrees apart; clockwise steps negative
        // angles.
        float angleStep = 360f / activeObjects.Count;
        // Four objects from angle 0, clockwise: step -90 gives (r,0), (0,-r), (-r,0), (0,r).
        if (clockwise) angleStep = -angleStep;
        
        for (int i = 0; i < activeObjects.Count; i++)
        {
            float currentAngle = (startAngle + (angleStep * i)) * Mathf.Deg2Rad;
            
            Vector3 localPosition = new Vector3(
                Mathf.Cos(currentAngle) * circleRadius,
                Mathf.Sin(currentAngle) * circleRadius,
                0f
            );
            
            activeObjects[i].transform.localPosition = localPosition;
        }
    }
    
    float CalculateTotalWidth()
    {
        float totalWidth = 0f;
        
        for (int i = 0; i < activeObjects.Count; i++)
        {
            totalWidth += GetObjectWidth(activeObjects[i]);
            // Spacing goes only between neighbours, so n objects get n-1 gaps.
            if (i < activeObjects.Count - 1) totalWidth += spacing;
        }
        
        return totalWidth;
    }
    
    float CalculateTotalHeight()
    {
        float totalHeight = 0f;
        
        for (int i = 0; i < activeObjects.Count; i++)
        {
            totalHeight += GetObjectHeight(activeObjects[i]);
            if (i < activeObjects.Count - 1) totalHeight += spacing;
        }
        
        return totalHeight;
    }
    
    float GetObjectWidth(GameObject obj)
    {
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        if (sr != null && sr.sprite != null)
        {
            // The sprite's own size times the icon's scale: the width in the units of the
            // icon's parent, in which its local position is set, whatever that parent's scale.
            return sr.sprite.bounds.size.x * Mathf.Abs(obj.transform.localScale.x);
        }
        // Objects without a sprite count as one unit wide.
        return 1f; // Default width
    }
    
    float GetObjectHeight(GameObject obj)
    {
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        if (sr != null && sr.sprite != null)
        {
            return sr.sprite.bounds.size.y * Mathf.Abs(obj.transform.localScale.y);
        }
        return 1f; // Default height
    }
    
    // Public methods
    public void AddObject(GameObject obj)
    {
        // Null and duplicate entries are ignored and cause no rearrangement.
        if (obj != null && !objectsToArrange.Contains(obj))
        {
            objectsToArrange.Add(obj);
            ArrangeObjects();
        }
    }
    
    public void RemoveObject(GameObject obj)
    {
        // Remove returns false when the object is not listed, so nothing is rearranged then.
        if (objectsToArrange.Remove(obj))
        {
            ArrangeObjects();
        }
    }
    
    public void SetLayoutType(LayoutType newLayoutType)
    {
        layoutType = newLayoutType;
        ArrangeObjects();
    }
    
    public void SetSpacing(float newSpacing)
    {
        spacing = newSpacing;
        ArrangeObjects();
    }
    
    public void SetCircleRadius(float newRadius)
    {
        circleRadius = newRadius;
        // Only the circle layout reads the radius.
        if (layoutType == LayoutType.Circle)
        {
            ArrangeObjects();
        }
    }
    
    public void RefreshArrangement()
    {
        // Rescanning here picks up icons added to or removed from the hierarchy since Start.
        if (autoDetectSpriteRenderers)
        {
            DetectSpriteRenderers();
        }
        ArrangeObjects();
    }
}

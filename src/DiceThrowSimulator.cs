/*
 * Throws physics dice into a walled rectangular area and later shrinks and removes them. Start
 * builds fallback animation curves, turns the box collider into a trigger area ringed by four
 * solid wall colliders, and fills the prefab list from the individual prefab fields when the
 * inspector list is empty. Each throw looks up a list entry, spawns its dice one at a time at
 * random points inside the box, gives each a zero-gravity Rigidbody2D, a fresh physics material
 * and a random push and spin, and can grow it in. The spawn, grow, shrink and destroy paths share
 * spawnedDice and activeScaleCoroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DiceThrowSimulator : MonoBehaviour
{
    [Header("Dice Prefabs")]
    [SerializeField] private List<DicePrefab> dicePrefabs = new List<DicePrefab>();
    
    [Header("Individual Dice Prefabs (Alternative Setup)")]
    [SerializeField] private GameObject d4DamagePrefab;
    [SerializeField] private GameObject d4HealPrefab;
    [SerializeField] private GameObject d4ShieldPrefab;
    [SerializeField] private GameObject d8DamagePrefab;
    [SerializeField] private GameObject d8HealPrefab;
    [SerializeField] private GameObject d8ShieldPrefab;
    [SerializeField] private GameObject d12DamagePrefab;
    [SerializeField] private GameObject d12HealPrefab;
    [SerializeField] private GameObject d12ShieldPrefab;

    [Header("Box Settings")]
    [SerializeField] private BoxCollider2D diceBox;
    [SerializeField] private float wallThickness = 0.1f;
    [SerializeField] private Transform wallContainer; // Optional: parent container for walls

    [Header("Throw Settings")]
    [SerializeField] private float throwForceMin = 150f;
    [SerializeField] private float throwForceMax = 300f;
    [SerializeField] private float spawnDelay = 0.1f;
    [SerializeField] private float spawnPadding = 0.3f; // Distance from walls

    [Header("Visual Effects")]
    [SerializeField] private bool useScaleEffect = true;
    [SerializeField] private float startScale = 0.4f;
    [SerializeField] private float endScale = 1f;
    [SerializeField] private float scaleDuration = 1f;
    [SerializeField] private AnimationCurve scaleCurve;
    [SerializeField] private float resetScaleDuration = 0.5f;
    [SerializeField] private AnimationCurve resetScaleCurve;

    [Header("Physics Settings")]
    [SerializeField] private float tableFriction = 1.2f;
    [SerializeField] private float tableDrag = 3f;
    [SerializeField] private float diceBounciness = 0.2f;

    /// <summary>
    /// Every die spawned and not yet cleared; entries become Unity-null when a die is destroyed
    /// elsewhere, which the two getters prune.
    /// </summary>
    private List<GameObject> spawnedDice = new List<GameObject>();
    /// <summary>
    /// Maps a die to its running grow coroutine so a reset can stop it before shrinking; entries
    /// are removed when the grow finishes, when it is stopped, or all at once in DestroyAllDice.
    /// </summary>
    private Dictionary<GameObject, Coroutine> activeScaleCoroutines = new Dictionary<GameObject, Coroutine>();

    void Start()
    {
        InitializeAnimationCurves();
        SetupDiceBox();
        // Name and index throws search dicePrefabs, so the fallback list has to be built here
        // before they can find the individual prefabs.
        InitializePrefabsList();
    }

    void OnDisable()
    {
        // Dice are destroyed when the component or its object is disabled; DestroyAllDice skips
        // StopCoroutine while the object is inactive in the hierarchy.
        DestroyAllDice();
    }

    private void InitializeAnimationCurves()
    {
        // A 0-to-1 curve is supplied only when none was set in the inspector. Keyframe is a struct
        // and keys returns a copy, so the tangents are edited on the array and written back. An
        // out tangent of 2 at the start makes the grow rise quickly and then ease into full size.
        if (scaleCurve == null || scaleCurve.keys.Length == 0)
        {
            scaleCurve = new AnimationCurve();
            scaleCurve.AddKey(0f, 0f);
            scaleCurve.AddKey(1f, 1f);
            Keyframe[] keyframes = scaleCurve.keys;
            keyframes[0].outTangent = 2f;
            keyframes[1].inTangent = 0f;
            scaleCurve.keys = keyframes;
        }
        
        // The shrink curve mirrors it: flat at the start and steep (in tangent 2) at the end, so
        // the die holds its size briefly and then collapses fast.
        if (resetScaleCurve == null || resetScaleCurve.keys.Length == 0)
        {
            resetScaleCurve = new AnimationCurve();
            resetScaleCurve.AddKey(0f, 0f);
            resetScaleCurve.AddKey(1f, 1f);
            Keyframe[] keyframes = resetScaleCurve.keys;
            keyframes[0].outTangent = 0f;
            keyframes[1].inTangent = 2f;
            resetScaleCurve.keys = keyframes;
        }
    }

    private void InitializePrefabsList()
    {
        // The individual fields are used only when the inspector list is empty; entries are added
        // in d4, d8, d12 order and only for assigned prefabs, with names matching the strings the
        // throw menu methods pass to ThrowDiceByName.
        if (dicePrefabs.Count == 0)
        {
            if (d4DamagePrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d4damage", prefab = d4DamagePrefab });
            if (d4HealPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d4heal", prefab = d4HealPrefab });
            if (d4ShieldPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d4shield", prefab = d4ShieldPrefab });
            
            if (d8DamagePrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d8damage", prefab = d8DamagePrefab });
            if (d8HealPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d8heal", prefab = d8HealPrefab });
            if (d8ShieldPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d8shield", prefab = d8ShieldPrefab });
            
            if (d12DamagePrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d12damage", prefab = d12DamagePrefab });
            if (d12HealPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d12heal", prefab = d12HealPrefab });
            if (d12ShieldPrefab != null)
                dicePrefabs.Add(new DicePrefab { name = "1d12shield", prefab = d12ShieldPrefab });
        }
    }

    /// <summary>
    /// Falls back to a BoxCollider2D on this object, adding a 4 by 4 one if there is none. The box
    /// is made a trigger so it does not push dice out; the separate wall colliders do the
    /// containing.
    /// </summary>
    private void SetupDiceBox()
    {
        // Get or setup the main dice box collider
        if (diceBox == null)
        {
            diceBox = GetComponent<BoxCollider2D>();
            if (diceBox == null)
            {
                diceBox = gameObject.AddComponent<BoxCollider2D>();
                diceBox.size = new Vector2(4, 4);
            }
        }
        diceBox.isTrigger = true;

        // Create solid walls
        CreateSolidWalls();
    }

    private void CreateSolidWalls()
    {
        Transform walls = wallContainer != null ? wallContainer : transform;
        
        // Clean up existing walls
        for (int i = walls.childCount - 1; i >= 0; i--)
        {
            // Only children named with the DiceBox_ prefix are removed, so running this again does
            // not stack duplicate walls and other children are left alone. The loop runs backwards
            // because removing a child shifts later indices, and DestroyImmediate removes them at
            // once rather than at frame end.
            if (walls.GetChild(i).name.StartsWith("DiceBox_"))
            {
                DestroyImmediate(walls.GetChild(i).gameObject);
            }
        }

        // Walls sit just outside the box in its local space. Example with a 4 by 4 box at zero
        // offset and thickness 0.1: the top wall is centred at (0, 2.05) with size 4.2 by 0.1,
        // reaching one thickness past each side to close the corners, and the left wall is at
        // (-2.05, 0) with size 0.1 by 4.
        Vector2 boxSize = diceBox.size;
        Vector2 boxOffset = diceBox.offset;

        // Create 4 walls (top, bottom, left, right)
        // Walls are positioned relative to the dice box's local space
        // Top wall
        CreateWall("DiceBox_TopWall", 
            boxOffset + new Vector2(0, boxSize.y / 2 + wallThickness / 2),
            new Vector2(boxSize.x + wallThickness * 2, wallThickness));

        // Bottom wall
        CreateWall("DiceBox_BottomWall", 
            boxOffset + new Vector2(0, -boxSize.y / 2 - wallThickness / 2),
            new Vector2(boxSize.x + wallThickness * 2, wallThickness));

        // Left wall
        CreateWall("DiceBox_LeftWall", 
            boxOffset + new Vector2(-boxSize.x / 2 - wallThickness / 2, 0),
            new Vector2(wallThickness, boxSize.y));

        // Right wall
        CreateWall("DiceBox_RightWall", 
            boxOffset + new Vector2(boxSize.x / 2 + wallThickness / 2, 0),
            new Vector2(wallThickness, boxSize.y));
    }

    /// <summary>
    /// Builds one wall as a new child object with a solid BoxCollider2D and its own material of
    /// friction 0.3 and bounciness 0.4.
    /// </summary>
    private void CreateWall(string name, Vector2 localPosition, Vector2 size)
    {
        // Determine parent transform
        Transform parentTransform = wallContainer != null ? wallContainer : transform;
        
        GameObject wall = new GameObject(name);
        wall.transform.SetParent(parentTransform);
        
        // Set local position relative to parent
        if (wallContainer != null)
        {
            // If using wallContainer, convert local position to world position
            Vector3 worldPosition = transform.TransformPoint(localPosition);
            // The point is mapped through this object's transform to world space, so the wall
            // lands where it would as a direct child of this object; only position is set.
            wall.transform.position = worldPosition;
        }
        else
        {
            // If using same object as parent, use local position
            wall.transform.localPosition = localPosition;
        }
        
        try
        {
            // Assigning a tag that is not defined in the project throws UnityException, which is
            // caught below so wall creation continues.
            wall.tag = "DiceBoxWall";
        }
        catch (UnityException)
        {
            // If tag doesn't exist, use "Untagged" and warn
            wall.tag = "Untagged";
            Debug.LogWarning("DiceBoxWall tag not found. Please create this tag in Project Settings > Tags and Layers, or the walls will use 'Untagged'.");
        }
        
        BoxCollider2D wallCollider = wall.AddComponent<BoxCollider2D>();
        wallCollider.size = size;
        wallCollider.isTrigger = false; // Solid walls
        
        // Add bounciness to make dice bounce off walls naturally
        PhysicsMaterial2D wallMaterial = new PhysicsMaterial2D();
        wallMaterial.name = "DiceBoxWall";
        wallMaterial.friction = 0.3f;
        wallMaterial.bounciness = 0.4f;
        wallCollider.sharedMaterial = wallMaterial;
    }

    // Context menu methods for easy testing in editor
    [ContextMenu("Throw 1d4 Damage")]
    public void Throw1d4Damage() { ThrowDiceByName("1d4damage"); }
    
    [ContextMenu("Throw 1d4 Heal")]
    public void Throw1d4Heal() { ThrowDiceByName("1d4heal"); }
    
    [ContextMenu("Throw 1d4 Shield")]
    public void Throw1d4Shield() { ThrowDiceByName("1d4shield"); }
    
    [ContextMenu("Throw 1d8 Damage")]
    public void Throw1d8Damage() { ThrowDiceByName("1d8damage"); }
    
    [ContextMenu("Throw 1d8 Heal")]
    public void Throw1d8Heal() { ThrowDiceByName("1d8heal"); }
    
    [ContextMenu("Throw 1d8 Shield")]
    public void Throw1d8Shield() { ThrowDiceByName("1d8shield"); }
    
    [ContextMenu("Throw 1d12 Damage")]
    public void Throw1d12Damage() { ThrowDiceByName("1d12damage"); }
    
    [ContextMenu("Throw 1d12 Heal")]
    public void Throw1d12Heal() { ThrowDiceByName("1d12heal"); }
    
    [ContextMenu("Throw 1d12 Shield")]
    public void Throw1d12Shield() { ThrowDiceByName("1d12shield"); }

    public void ThrowDiceByName(string diceName)
    {
        // Lookup is case-insensitive and takes the first entry with that name; an entry with no
        // prefab is reported the same as a missing one.
        DicePrefab diceType = dicePrefabs.Find(d => d.name.Equals(diceName, System.StringComparison.OrdinalIgnoreCase));
        if (diceType != null && diceType.prefab != null)
        {
            StartCoroutine(SpawnDiceCoroutine(diceType));
        }
        else
        {
            Debug.LogWarning($"Dice prefab '{diceName}' not found or not assigned!");
        }
    }

    public void ThrowAllDice()
    {
        StartCoroutine(ThrowAllDiceCoroutine());
    }

    public void ThrowDiceByIndex(int index)
    {
        // Index follows dicePrefabs order; in the fallback list only assigned prefabs are present,
        // so positions shift when a field is left empty.
        if (index >= 0 && index < dicePrefabs.Count)
        {
            StartCoroutine(SpawnDiceCoroutine(dicePrefabs[index]));
        }
        else
        {
            Debug.LogWarning($"Dice index {index} is out of range!");
        }
    }

    IEnumerator ThrowAllDiceCoroutine()
    {
        // Each type gets its own spawn coroutine, and the next type starts spawnDelay later
        // without waiting for the previous one to finish, so types with several dice interleave.
        // Entries without a prefab add no delay.
        foreach (DicePrefab diceType in dicePrefabs)
        {
            if (diceType.prefab != null)
            {
                StartCoroutine(SpawnDiceCoroutine(diceType));
                yield return new WaitForSeconds(spawnDelay);
            }
        }
    }

    IEnumerator SpawnDiceCoroutine(DicePrefab diceType)
    {
        // Spawns the entry's count of dice with spawnDelay between them but none after the last; a
        // count of zero or less spawns nothing.
        for (int i = 0; i < diceType.count; i++)
        {
            GameObject die = SpawnSingleDie(diceType.prefab);
            if (die != null)
            {
                spawnedDice.Add(die);
                if (i < diceType.count - 1)
                {
                    yield return new WaitForSeconds(spawnDelay);
                }
            }
        }
    }

    private GameObject SpawnSingleDie(GameObject prefab)
    {
        if (prefab == null) return null;

        // bounds is in world space, so spawning follows the box's position and scale. Example: a 4
        // by 4 box at the origin with padding 0.3 gives x and y each in the range -1.7 to 1.7.
        Bounds diceBounds = diceBox.bounds;
        Vector2 boxCenter = diceBounds.center;
        Vector2 boxSize = diceBounds.size;

        Vector2 spawnPosition = new Vector2(
            Random.Range(boxCenter.x - boxSize.x/2 + spawnPadding, boxCenter.x + boxSize.x/2 - spawnPadding),
            Random.Range(boxCenter.y - boxSize.y/2 + spawnPadding, boxCenter.y + boxSize.y/2 - spawnPadding)
        );

        GameObject die = Instantiate(prefab, spawnPosition, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
        SetupDiePhysics(die);
        
        if (useScaleEffect)
        {
            die.transform.localScale = Vector3.one * startScale;
            // The handle is stored so a reset can stop growth before shrinking the die.
            Coroutine scaleCoroutine = StartCoroutine(AnimateScale(die));
            activeScaleCoroutines[die] = scaleCoroutine;
        }
        else
        {
            die.transform.localScale = Vector3.one * endScale;
        }
        
        Rigidbody2D rb = die.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Velocities are cleared so motion set on the prefab does not add to the throw. The
            // push uses a random unit direction and a magnitude between throwForceMin and
            // throwForceMax, applied once with AddForce in its default Force mode, plus a random
            // torque of up to 100 either way.
            rb.linearVelocity = Vector2.zero;
            rb.angularVelocity = 0f;
            
            Vector2 throwDirection = Random.insideUnitCircle.normalized;
            float throwForce = Random.Range(throwForceMin, throwForceMax);
            
            rb.AddForce(throwDirection * throwForce);
            rb.AddTorque(Random.Range(-100f, 100f));
        }

        return die;
    }

    /// <summary>
    /// Gravity is zeroed so dice move only from the throw and slow through damping, with tableDrag
    /// used for both linear and angular damping. A 1 by 1 box collider is added only when the
    /// prefab has no collider.
    /// </summary>
    private void SetupDiePhysics(GameObject die)
    {
        Rigidbody2D rb = die.GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = die.AddComponent<Rigidbody2D>();
        }
        
        rb.gravityScale = 0f;
        rb.linearDamping = tableDrag;
        rb.angularDamping = tableDrag;

        Collider2D collider = die.GetComponent<Collider2D>();
        if (collider == null)
        {
            BoxCollider2D diceCollider = die.AddComponent<BoxCollider2D>();
            diceCollider.size = Vector2.one;
        }

        // Each die gets its own material instance, which is why both destroy paths destroy
        // sharedMaterial along with the die.
        PhysicsMaterial2D material = new PhysicsMaterial2D();
        material.name = "DiceMaterial";
        material.friction = tableFriction;
        material.bounciness = diceBounciness;
        die.GetComponent<Collider2D>().sharedMaterial = material;
    }

    /// <summary>
    /// Grows the die from startScale to endScale over scaleDuration, eased by scaleCurve. Example
    /// with duration 1: after 0.25 s, t is 0.25 and the scale is Lerp(0.4, 1, curve(0.25)). The die
    /// == null checks use Unity's destroyed-object equality, so the coroutine ends quietly if the
    /// die is destroyed mid-grow.
    /// </summary>
    IEnumerator AnimateScale(GameObject die)
    {
        if (die == null) yield break;
        
        float elapsedTime = 0f;
        Vector3 startScaleVector = Vector3.one * startScale;
        Vector3 endScaleVector = Vector3.one * endScale;
        
        // With scaleDuration zero or less the loop never runs and the die jumps straight to
        // endScale.
        while (elapsedTime < scaleDuration)
        {
            if (die == null) yield break;
            
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / scaleDuration;
            float curveValue = scaleCurve.Evaluate(t);
            
            Vector3 currentScale = Vector3.Lerp(startScaleVector, endScaleVector, curveValue);
            die.transform.localScale = currentScale;
            
            yield return null;
        }
        
        // t can pass 1 on the last frame, so endScale is set exactly once the loop ends.
        if (die != null)
        {
            die.transform.localScale = endScaleVector;
        }
        
        // Remove from active coroutines dictionary
        if (activeScaleCoroutines.ContainsKey(die))
        {
            activeScaleCoroutines.Remove(die);
        }
    }

    /// <summary>
    /// Shrinks from whatever scale the die has now to zero over resetScaleDuration, eased by
    /// resetScaleCurve, then destroys the die and its material.
    /// </summary>
    IEnumerator AnimateScaleDown(GameObject die)
    {
        if (die == null) yield break;
        
        float elapsedTime = 0f;
        Vector3 currentScale = die.transform.localScale;
        Vector3 targetScale = Vector3.zero;
        
        while (elapsedTime < resetScaleDuration)
        {
            if (die == null) yield break;
            
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / resetScaleDuration;
            float curveValue = resetScaleCurve.Evaluate(t);
            
            Vector3 newScale = Vector3.Lerp(currentScale, targetScale, curveValue);
            die.transform.localScale = newScale;
            
            yield return null;
        }
        
        // Destroy the die after scaling down
        if (die != null)
        {
            Destroy(die.GetComponent<Collider2D>().sharedMaterial); // made for this die alone
            Destroy(die);
        }
        
        // Remove from active coroutines dictionary
        if (activeScaleCoroutines.ContainsKey(die))
        {
            activeScaleCoroutines.Remove(die);
        }
    }

    /// <summary>
    /// Stops a die's grow coroutine if it still runs and drops its entry, so the grow does not
    /// fight the shrink that follows.
    /// </summary>
    private void StopScaleAnimation(GameObject die)
    {
        if (die == null) return;
        
        if (activeScaleCoroutines.ContainsKey(die))
        {
            if (activeScaleCoroutines[die] != null)
            {
                StopCoroutine(activeScaleCoroutines[die]);
            }
            activeScaleCoroutines.Remove(die);
        }
    }

    // Context menu methods for easy testing in editor
    [ContextMenu("Reset All Dice")]
    public void ResetAllDice()
    {
        // StartCoroutine cannot run on an inactive object or a disabled component, so in that case
        // the dice are destroyed at once without animation.
        if (!gameObject.activeInHierarchy || !enabled)
        {
            Debug.LogWarning("Cannot start reset animation - GameObject is inactive. Performing immediate cleanup instead.");
            DestroyAllDice();
            return;
        }
        
        StartCoroutine(ResetAllDiceCoroutine());
    }

    IEnumerator ResetAllDiceCoroutine()
    {
        // Works on a snapshot of spawnedDice. After waiting resetScaleDuration, DestroyAllDice
        // removes whatever is left, including dice thrown during the wait, which disappear without
        // shrinking.
        List<GameObject> diceToReset = new List<GameObject>(spawnedDice);
        
        foreach (GameObject die in diceToReset)
        {
            if (die != null)
            {
                StopScaleAnimation(die);
                StartCoroutine(AnimateScaleDown(die));
            }
        }
        
        yield return new WaitForSeconds(resetScaleDuration);
        DestroyAllDice();
    }

    /// <summary>
    /// Stops grow coroutines, destroys every tracked die with its material, and empties both
    /// collections. Destroy is deferred to the end of the frame, and dice already destroyed by the
    /// shrink pass are skipped by the null check.
    /// </summary>
    public void DestroyAllDice()
    {
        // Stop all scale animations
        foreach (var kvp in activeScaleCoroutines)
        {
            if (kvp.Value != null && gameObject.activeInHierarchy)
            {
                StopCoroutine(kvp.Value);
            }
        }
        activeScaleCoroutines.Clear();
        
        // Destroy all dice
        foreach (GameObject die in spawnedDice)
        {
            if (die != null)
            {
                Destroy(die.GetComponent<Collider2D>().sharedMaterial);
                Destroy(die);
            }
        }
        spawnedDice.Clear();
    }

    /// <summary>
    /// Destroyed dice compare equal to null in Unity, so they are pruned before counting.
    /// </summary>
    public int GetSpawnedDiceCount()
    {
        spawnedDice.RemoveAll(die => die == null);
        return spawnedDice.Count;
    }

    /// <summary>
    /// Returns a copy, so callers can change it without affecting tracking.
    /// </summary>
    public List<GameObject> GetSpawnedDice()
    {
        spawnedDice.RemoveAll(die => die == null);
        return new List<GameObject>(spawnedDice);
    }

    // Editor methods for context menu
    [ContextMenu("Throw All Dice")]
    public void ManualThrowAll() { ThrowAllDice(); }
    
    [ContextMenu("Manual Reset All")]
    public void ManualResetAll() { ResetAllDice(); }
    
    [ContextMenu("Destroy All Dice Immediately")]
    public void ManualDestroyAll() { DestroyAllDice(); }

    /// <summary>
    /// Outlines the box bounds in green and, during play, each tracked die with a fixed 0.3 cube in
    /// red.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (diceBox != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(diceBox.bounds.center, diceBox.bounds.size);
        }

        if (Application.isPlaying)
        {
            if (spawnedDice != null)
            {
                Gizmos.color = Color.red;
                foreach (GameObject die in spawnedDice)
                {
                    if (die != null)
                    {
                        Gizmos.DrawWireCube(die.transform.position, Vector3.one * 0.3f);
                    }
                }
            }
        }
    }
}

/*
 * Drives layout and child-visibility components on plain GameObject hierarchies and checks the
 * resulting local positions and activeSelf flags. Helpers build parents with numbered children,
 * read their active states and compare vectors within 0.01. Time-based behaviour is advanced with
 * EngineLoop.Run and Step after EngineLoop.Reset, and Random.InitState fixes the seed so the
 * random pickers repeat. Components that act on enable are usually added to an inactive object and
 * configured before it is activated, so the enable step sees the configured fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChildrenLayoutTests
{
    /// <summary>
    /// Children are parented before the parent's own flag is set, so under an inactive parent every
    /// child still has activeSelf true.
    /// </summary>
    static GameObject Parent(int children, bool active = true, string prefix = "C")
    {
        var p = new GameObject("Parent");
        for (int i = 0; i < children; i++) new GameObject(prefix + i).transform.SetParent(p.transform);
        p.SetActive(active);
        return p;
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var c = new GameObject(name);
        c.transform.SetParent(parent.transform);
        c.SetActive(active);
        return c;
    }

    /// <summary>
    /// Reads activeSelf, not activeInHierarchy, so a child under an inactive parent still counts as
    /// on.
    /// </summary>
    static bool[] States(GameObject p) => Enumerable.Range(0, p.transform.childCount).Select(i => p.transform.GetChild(i).gameObject.activeSelf).ToArray();

    /// <summary>
    /// Fails the test unless exactly one child is on, then returns that child's index.
    /// </summary>
    static int ActiveIndex(GameObject p) { var s = States(p); Assert.Equal(1, s.Count(a => a)); return System.Array.IndexOf(s, true); }

    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected ({expected.x}, {expected.y}, {expected.z}), got ({actual.x}, {actual.y}, {actual.z})");

    /// <summary>
    /// 100 pixels at 100 pixels per unit, so each sprite is one unit wide and high at scale 1.
    /// </summary>
    static Sprite UnitSprite() => Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);

    [Fact]
    public void ArrangeInCirclePlacesChildrenEvenlyOnEnableAndFlattensOnRequest()
    {
        EngineLoop.Reset();
        var p = Parent(4);
        var arrange = p.AddComponent<ArrangeInCircle>();
        // Four children on a radius of 100, with child 0 at angle 0, child 1 at 90 degrees and
        // child 2 at 180: placement runs counter-clockwise from +x, and it happens as soon as the
        // component is added to an active parent.
        Near(new Vector3(100, 0, 0), p.transform.GetChild(0).localPosition);
        Near(new Vector3(0, 100, 0), p.transform.GetChild(1).localPosition);
        Near(new Vector3(-100, 0, 0), p.transform.GetChild(2).localPosition);

        // Flattening halves only y: child 1 moves from (0, 100) to (0, 50) and child 3 to (0,
        // -50).
        arrange.flattenVertically = true;
        arrange.ArrangeChildrenInCircle();
        Near(new Vector3(0, 50, 0), p.transform.GetChild(1).localPosition);
        Near(new Vector3(0, -50, 0), p.transform.GetChild(3).localPosition);
    }

    [Fact]
    public void CycleChildrenOnceShowsEachChildAloneKeepsLastAndRestartsOnEnable()
    {
        EngineLoop.Reset();
        // Built inactive so the component is in place before the first enable and the cycle starts
        // on activation.
        var p = Parent(3, active: false);
        p.AddComponent<CycleChildrenOnce>();
        p.SetActive(true);
        Assert.Equal(0, ActiveIndex(p));
        // 0.3 s after activation child 1 is the only one shown. By 0.8 s child 2, the last, is
        // shown and stays on.
        EngineLoop.Run(0.3f);
        Assert.Equal(1, ActiveIndex(p));
        EngineLoop.Run(0.5f);
        Assert.Equal(2, ActiveIndex(p));

        // Turning the parent off and on again restarts the sequence at child 0.
        p.SetActive(false);
        p.SetActive(true);
        Assert.Equal(0, ActiveIndex(p));

        var hidden = Parent(2, active: false);
        // With keepLastFrameEnabled off, the two-child cycle is done within 0.5 s and no child
        // stays visible.
        hidden.AddComponent<CycleChildrenOnce>().keepLastFrameEnabled = false;
        hidden.SetActive(true);
        EngineLoop.Run(0.5f);
        Assert.All(States(hidden), Assert.False);
    }

    [Fact]
    public void DisableChildrenDisablesEveryChild()
    {
        EngineLoop.Reset();
        var p = Parent(3);
        p.AddComponent<DisableChildren>().DisableAllChildren();
        Assert.All(States(p), Assert.False);
        // Only the children are turned off; the parent stays active.
        Assert.True(p.activeSelf);
    }

    [Fact]
    public void EnableChildrenEnablesEveryChild()
    {
        EngineLoop.Reset();
        var p = Parent(3);
        p.transform.GetChild(0).gameObject.SetActive(false);
        p.transform.GetChild(2).gameObject.SetActive(false);
        p.AddComponent<EnableChildren>().EnableAllChildren();
        Assert.All(States(p), Assert.True);
    }

    [Fact]
    public void DisableFixedNestedChildRecentresHidesMouthAndExpressionsOnEnableAndLeaveOnDisable()
    {
        EngineLoop.Reset();
        var root = new GameObject("Character");
        root.SetActive(false);
        // The expected result keeps z = 5 and zeroes x and y, so recentring changes only the first
        // two coordinates.
        root.transform.localPosition = new Vector3(3, 4, 5);
        var body = Child(root, "Body");
        var mouth = Child(body, "Mouth");
        var leave = Child(body, "Leave");
        var expressions = Child(body, "Expressions");
        var happy = Child(expressions, "Happy");
        var sad = Child(expressions, "Sad");
        root.AddComponent<DisableFixedNestedChild>();

        root.SetActive(true);
        Near(new Vector3(0, 0, 5), root.transform.localPosition);
        Assert.False(mouth.activeSelf);
        Assert.False(happy.activeSelf);
        Assert.False(sad.activeSelf);
        // Leave is the one nested child left on at enable; it is switched off only when the object
        // is disabled.
        Assert.True(leave.activeSelf);

        root.SetActive(false);
        Assert.False(leave.activeSelf);
    }

    [Fact]
    public void DisableGameObjectsInspectorDisablesItsListNowOrAfterDelay()
    {
        EngineLoop.Reset();
        GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C");
        var disabler = new GameObject("Disabler").AddComponent<DisableGameObjectsInspector>();
        // The list is filled through EngineLoop.SetField, and replacing it later changes which
        // objects the next call affects.
        EngineLoop.SetField(disabler, "gameObjectsList", new List<GameObject> { a });
        disabler.DisableAllGameObjects();
        Assert.False(a.activeSelf);

        EngineLoop.SetField(disabler, "gameObjectsList", new List<GameObject> { b, c });
        // With a 1 s delay nothing is off at 0.5 s, and both objects are off by 1.1 s.
        disabler.InvokeDisableAll(1f);
        EngineLoop.Run(0.5f);
        Assert.True(b.activeSelf && c.activeSelf);
        EngineLoop.Run(0.6f);
        Assert.False(b.activeSelf || c.activeSelf);
    }

    [Fact]
    public void MapVariationActivatorShowsEveryMapVariationDescendantOnEachEnable()
    {
        EngineLoop.Reset();
        var root = new GameObject("Map");
        root.SetActive(false);
        // One match is a direct child and one sits under Group, while Other stays off, so matching
        // goes by the Map_Variation name at any depth.
        var direct = Child(root, "Map_Variation_A", false);
        var nested = Child(Child(root, "Group"), "Map_Variation_B", false);
        var other = Child(root, "Other", false);
        root.AddComponent<MapVariationActivator>();

        root.SetActive(true);
        Assert.True(direct.activeSelf && nested.activeInHierarchy);
        Assert.False(other.activeSelf);

        // A variation turned off by hand is turned on again at the next enable.
        nested.SetActive(false);
        root.SetActive(false);
        root.SetActive(true);
        Assert.True(nested.activeSelf);
    }

    [Fact]
    public void NextChildActivatorTurnsOnTheFirstInactiveChildPerCall()
    {
        EngineLoop.Reset();
        var p = Parent(3);
        // All children start off, so each call switches on the lowest-index inactive child: after
        // two calls, children 0 and 1 are on.
        foreach (Transform t in p.transform) t.gameObject.SetActive(false);
        var activator = p.AddComponent<NextChildActivator>();
        activator.ActivateNextChild();
        activator.ActivateNextChild();
        Assert.Equal(new[] { true, true, false }, States(p));
    }

    [Fact]
    public void NextChildDeactivatorTurnsOffTheFirstActiveChildPerCall()
    {
        EngineLoop.Reset();
        var p = Parent(3);
        var deactivator = p.AddComponent<NextChildDeactivator>();
        // All children start on, so two calls turn off children 0 and 1 and leave child 2 on.
        deactivator.DeactivateNextChild();
        deactivator.DeactivateNextChild();
        Assert.Equal(new[] { false, false, true }, States(p));
    }

    [Fact]
    public void RandomChildDisablerLeavesExactlyFiveActiveChildren()
    {
        EngineLoop.Reset();
        Random.InitState(8);
        var p = Parent(9);
        // Nine children with one already off leave eight active. The component turns off three
        // more and never re-enables child 4.
        p.transform.GetChild(4).gameObject.SetActive(false);
        p.AddComponent<RandomChildDisabler>().DisableRandomChildrenUntilFive();
        Assert.Equal(5, States(p).Count(a => a));
        Assert.False(p.transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void RandomChildEnablerEnablesARandomSubsetOfTheGivenSizeCappedAtTheChildCount()
    {
        EngineLoop.Reset();
        Random.InitState(8);
        // All six children start active, yet only two are left on, so the enabler also turns off
        // the children it does not pick.
        var p = Parent(6);
        var enabler = p.AddComponent<RandomChildEnabler>();
        enabler.numberOfChildrenToEnable = 2;
        enabler.EnableRandomChildren();
        Assert.Equal(2, States(p).Count(a => a));

        // Asking for 10 with only 6 children is capped at 6 and turns every child on.
        enabler.numberOfChildrenToEnable = 10;
        enabler.EnableRandomChildren();
        Assert.All(States(p), Assert.True);
    }

    [Fact]
    public void SafeDestroyChildrenDestroysEveryChildAtEndOfFrame()
    {
        EngineLoop.Reset();
        var p = Parent(3);
        var first = p.transform.GetChild(0).gameObject;
        p.AddComponent<SafeDestroyChildren>().DestroyAllChildren();
        // Destruction is deferred: right after the call all three children are still attached, and
        // they are gone after one EngineLoop.Step.
        Assert.Equal(3, p.transform.childCount);
        EngineLoop.Step();
        Assert.Equal(0, p.transform.childCount);
        // Uses == null, which a destroyed Unity object satisfies while the C# reference still
        // exists.
        Assert.True(first == null);
    }

    [Fact]
    public void CinemaSpriteChangerShowsOneRandomChildChangedEveryInterval()
    {
        EngineLoop.Reset();
        Random.InitState(3);
        var p = Parent(4);
        p.AddComponent<CinemaSpriteChanger>();
        // Exactly one child is on as soon as the component is added to an active parent.
        var seen = new List<int> { ActiveIndex(p) };
        EngineLoop.Run(0.5f);
        // Half a second later the same child is still the one shown.
        Assert.Equal(seen[0], ActiveIndex(p));
        for (int i = 0; i < 6; i++) { EngineLoop.Run(1f); seen.Add(ActiveIndex(p)); }
        // Over six more seconds at least one change must be seen; the same pick twice in a row is
        // allowed here.
        Assert.True(seen.Distinct().Count() > 1);
    }

    [Fact]
    public void CinemaSpriteChangerWithBadIntervalDisablesItselfAndLeavesChildren()
    {
        EngineLoop.Reset();
        var p = Parent(3, active: false);
        var changer = p.AddComponent<CinemaSpriteChanger>();
        // The zero interval is set while the parent is inactive, before the component first runs.
        changer.activationInterval = 0f;
        var warnings = new List<string>();
        // Collects only warning-level log messages; exactly one warning is expected.
        Application.logMessageReceived += (m, s, t) => { if (t == LogType.Warning) warnings.Add(m); };
        p.SetActive(true);
        EngineLoop.Run(0.5f);
        Assert.False(changer.enabled);
        // All three children are left on as built; none is hidden.
        Assert.All(States(p), Assert.True);
        Assert.Single(warnings);
    }

    [Fact]
    public void SpriteSequenceRandomizerShowsOneRandomChildNeverTheSameTwiceAndHidesAllOnDisable()
    {
        EngineLoop.Reset();
        Random.InitState(5);
        var p = Parent(3, active: false);
        p.AddComponent<SpriteSequenceRandomizer>();
        p.SetActive(true);
        var picks = new List<int> { ActiveIndex(p) };
        // Samples are taken every 0.3 s after a 0.15 s offset. Each sample must differ from the
        // one before, and the 13 samples must cover all three children.
        EngineLoop.Run(0.15f);
        for (int i = 0; i < 12; i++) { EngineLoop.Run(0.3f); picks.Add(ActiveIndex(p)); }
        for (int i = 1; i < picks.Count; i++) Assert.NotEqual(picks[i - 1], picks[i]);
        Assert.Equal(3, picks.Distinct().Count());

        // Disabling the parent hides every child, not just the current pick.
        p.SetActive(false);
        Assert.All(States(p), Assert.False);
    }

    static (GameObject arranger, LiveHPIconArranger comp, List<GameObject> icons) Icons(int count, float scale, float spacing)
    {
        var arranger = new GameObject("Arranger");
        // Kept inactive until spacing and objectsToArrange are set, so the first layout uses them.
        arranger.SetActive(false);
        var icons = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            var icon = Child(arranger, "Icon" + i);
            icon.AddComponent<SpriteRenderer>().sprite = UnitSprite();
            icons.Add(icon);
        }
        // Scale is set on the arranger, not on the icons, so each icon stays one unit wide in the
        // arranger's local space.
        arranger.transform.localScale = new Vector3(scale, scale, 1f);
        var comp = arranger.AddComponent<LiveHPIconArranger>();
        EngineLoop.SetField(comp, "spacing", spacing);
        EngineLoop.SetField(comp, "objectsToArrange", new List<GameObject>(icons));
        arranger.SetActive(true);
        return (arranger, comp, icons);
    }

    static float[] Xs(List<GameObject> icons) => icons.Select(i => i.transform.localPosition.x).ToArray();

    [Fact]
    public void LiveHPIconArrangerLaysActiveIconsInARowRelaidWhenShownHiddenOrMoved()
    {
        EngineLoop.Reset();
        var (arranger, comp, icons) = Icons(3, 1f, 0.2f);
        EngineLoop.Step();
        // Three one-unit icons with 0.2 spacing are 1.2 apart centre to centre and centred on 0,
        // giving -1.2, 0 and 1.2.
        Assert.Equal(new[] { -1.2f, 0f, 1.2f }, Xs(icons), new FloatEq());

        // Moving one icon alone does not trigger a new layout on the next frame. Moving the
        // arranger does, and icon 0 snaps back to -1.2.
        icons[0].transform.localPosition = new Vector3(9, 9, 0);
        EngineLoop.Step();
        Near(new Vector3(9, 9, 0), icons[0].transform.localPosition);
        arranger.transform.position = new Vector3(5, 0, 0);
        EngineLoop.Step();
        Near(new Vector3(-1.2f, 0, 0), icons[0].transform.localPosition);

        // Hiding the middle icon lays out the other two as a pair, with centres at ±0.6, half of
        // 1.2.
        icons[1].SetActive(false);
        EngineLoop.Step();
        Assert.Equal(-0.6f, icons[0].transform.localPosition.x, 3);
        Assert.Equal(0.6f, icons[2].transform.localPosition.x, 3);

        // Switching the layout type lays out again at once, without a frame step. In the vertical
        // layout icon 0 is on top at y 0.6.
        comp.SetLayoutType(LiveHPIconArranger.LayoutType.Vertical);
        Near(new Vector3(0, 0.6f, 0), icons[0].transform.localPosition);
        Near(new Vector3(0, -0.6f, 0), icons[2].transform.localPosition);
    }

    [Fact]
    public void LiveHPIconArrangerRingGoesClockwiseWhenClockwise()
    {
        EngineLoop.Reset();
        var (_, comp, icons) = Icons(4, 1f, 0.2f);
        comp.SetLayoutType(LiveHPIconArranger.LayoutType.Circle);
        // Four icons on a ring of radius 2 with icon 1 at (0, -2), so successive icons go
        // clockwise from +x.
        Near(new Vector3(2, 0, 0), icons[0].transform.localPosition);
        Near(new Vector3(0, -2, 0), icons[1].transform.localPosition);
        Near(new Vector3(-2, 0, 0), icons[2].transform.localPosition);
        Near(new Vector3(0, 2, 0), icons[3].transform.localPosition);
    }

    [Fact]
    public void LiveHPIconArrangerRowUnderScaledArrangerIsEdgeToEdgeInItsOwnUnits()
    {
        EngineLoop.Reset();
        var (_, _, icons) = Icons(3, 0.5f, 0.2f);
        EngineLoop.Step();
        // The local positions match those at scale 1, so widths and spacing are measured in the
        // arranger's own units.
        Assert.Equal(new[] { -1.2f, 0f, 1.2f }, Xs(icons), new FloatEq());
    }

    class FloatEq : IEqualityComparer<float>
    {
        /// <summary>
        /// The 0.001 tolerance absorbs float error in the computed positions.
        /// </summary>
        public bool Equals(float a, float b) => Mathf.Abs(a - b) < 0.001f;
        /// <summary>
        /// A constant hash stays consistent with the tolerant Equals, because values that differ
        /// slightly can still compare equal.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }

    [Fact]
    public void SpriteRendererCircleLayoutManagerMovesActiveTargetsOntoCircleAndRearranges()
    {
        EngineLoop.Reset();
        var anchor = new GameObject("Anchor").transform;
        anchor.position = new Vector3(10, 0, 0);
        var targets = Enumerable.Range(0, 4).Select(i => new GameObject("T" + i)).ToList();
        // Every target starts on the anchor, so the layout has to move them outward over time.
        foreach (var t in targets) t.transform.position = anchor.position;
        var layout = new GameObject("Layout").AddComponent<SpriteRendererCircleLayoutManager>();
        layout.targetObjects = targets;
        layout.anchorPoint = anchor;
        layout.isUI = false;

        EngineLoop.Run(0.5f);
        // After 0.5 s the first target is 2 to 3 units from the anchor, on its way to its slot; it
        // does not jump there.
        Assert.InRange(Vector3.Distance(anchor.position, targets[0].transform.position), 2f, 3f);
        EngineLoop.Run(1f);
        // By 1.5 s the targets sit on a radius of 5 around (10, 0, 0), a quarter turn apart at 0,
        // 90 and 180 degrees.
        Near(new Vector3(15, 0, 0), targets[0].transform.position);
        Near(new Vector3(10, 5, 0), targets[1].transform.position);
        Near(new Vector3(5, 0, 0), targets[2].transform.position);

        // With one of four targets inactive, the three active ones move to 120 degrees apart
        // (2.0944 and 4.1888 radians) within the next 1.5 s.
        targets[3].SetActive(false);
        EngineLoop.Run(1.5f);
        Near(new Vector3(15, 0, 0), targets[0].transform.position);
        Near(new Vector3(10 + 5 * Mathf.Cos(2.0944f), 5 * Mathf.Sin(2.0944f), 0), targets[1].transform.position);
        Near(new Vector3(10 + 5 * Mathf.Cos(4.1888f), 5 * Mathf.Sin(4.1888f), 0), targets[2].transform.position);
    }

    [Fact]
    public void OffscreenSpawnerActivatesRandomFreeSpawnableOutsideExclusionZoneOptionallyOneAtATime()
    {
        EngineLoop.Reset();
        Random.InitState(2);
        // The exclusion box is 4 × 4 centred at (5, 5), so it covers x and y from 3 to 7.
        var zone = new GameObject("Zone").AddComponent<BoxCollider2D>();
        zone.transform.position = new Vector3(5, 5, 0);
        zone.size = new Vector2(4, 4);
        GameObject Spawnable(string n, float x, float y)
        {
            var s = new GameObject(n);
            s.transform.position = new Vector3(x, y, 0);
            s.SetActive(false);
            return s;
        }
        var pointInZone = Spawnable("Point", 5, 5);
        // Its centre at x 7.4 is outside the zone, but a default one-unit box collider reaches to
        // x 6.9, inside it. The test expects this spawnable never to be chosen.
        var boxInZone = Spawnable("Box", 7.4f, 5);
        var box = boxInZone.AddComponent<BoxCollider2D>();
        box.enabled = false;
        // Only these two lie clear of the zone, so every successful spawn must be one of them.
        var far = new[] { Spawnable("Left", -20, 0), Spawnable("Right", 20, 0) };
        var spawner = new GameObject("Spawner").AddComponent<OffscreenSpawner>();
        EngineLoop.SetField(spawner, "spawnables", new List<GameObject> { pointInZone, boxInZone, far[0], far[1] });
        EngineLoop.SetField(spawner, "exclusionZone", zone);

        var first = spawner.SpawnRandom();
        Assert.Contains(first, far);
        Assert.True(first.activeSelf);
        // While onlyOneActive is in effect, a second call returns null as long as the first spawn
        // is still active.
        Assert.Null(spawner.SpawnRandom());

        // With one at a time turned off, the other far spawnable is used. After that no free
        // spawnable is left and the call returns null.
        EngineLoop.SetField(spawner, "onlyOneActive", false);
        var second = spawner.SpawnRandom();
        Assert.Contains(second, far);
        Assert.NotEqual(first, second);
        Assert.Null(spawner.SpawnRandom());
        // The in-zone spawnables stay inactive, and the box's disabled collider is never turned
        // on.
        Assert.False(pointInZone.activeSelf || boxInZone.activeSelf || box.enabled);
    }

    [Fact]
    public void RandomSpawnerSpawnsRandomPrefabAtRandomPointUnderParentEveryRandomIntervalWhileEnabled()
    {
        EngineLoop.Reset();
        Random.InitState(4);
        var prefabs = new List<GameObject> { new GameObject("A"), new GameObject("B") };
        var points = new List<Transform> { new GameObject("P1").transform, new GameObject("P2").transform };
        points[0].position = new Vector3(1, 2, 0);
        points[1].position = new Vector3(-3, 4, 0);
        var parent = new GameObject("Spawned").transform;
        // The parent is offset and scaled, yet each spawned object must sit exactly at a spawn
        // point's world position.
        parent.position = new Vector3(100, 0, 0);
        parent.localScale = new Vector3(2, 2, 1);
        var go = new GameObject("Spawner");
        // Configured while inactive so the first spawn happens on activation.
        go.SetActive(false);
        var spawner = go.AddComponent<RandomSpawner>();
        spawner.prefabsToSpawn = prefabs;
        spawner.spawnPositions = points;
        spawner.parentObject = parent;

        go.SetActive(true);
        // One spawn happens at once on enable, and no more within the next 0.9 s.
        Assert.Equal(1, parent.childCount);
        EngineLoop.Run(0.9f);
        Assert.Equal(1, parent.childCount);
        EngineLoop.Run(3.2f);
        // The 3 to 5 range allows for the random intervals between spawns over about 4.1 s in
        // total.
        Assert.InRange(parent.childCount, 3, 5);
        foreach (Transform spawned in parent)
        {
            Assert.Contains(points, p => Vector3.Distance(p.position, spawned.position) < 0.01f);
            // Instantiating a prefab appends (Clone) to the name, so each spawned object must come
            // from A or B.
            Assert.Matches("^[AB]\\(Clone\\)$", spawned.name);
        }

        // Once the spawner is disabled, no more objects appear.
        go.SetActive(false);
        int count = parent.childCount;
        EngineLoop.Run(3f);
        Assert.Equal(count, parent.childCount);
    }
}

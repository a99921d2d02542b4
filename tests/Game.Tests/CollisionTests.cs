/*
 * Checks components that react to overlap between sprite bounds or 2D colliders, and a dice tray
 * that builds a trigger box with walls, throws dice from prefabs and later shrinks and destroys
 * them. SpriteAt sprites are one unit square, so each case sets up a hit or a miss by placing
 * centres less or more than one unit apart. Components are configured before their objects
 * activate, and EngineLoop.Step or Run advances frames and time so bounds checks, polling and
 * scale animations take effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CollisionTests
{
    /// <summary>
    /// The position is set after parenting, so x is a world coordinate even under a moved parent.
    /// </summary>
    static GameObject SpriteAt(string name, float x, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);
        return go;
    }

    static BoxCollider2D BoxAt(string name, float x)
    {
        // A new BoxCollider2D has the default one-unit size, so two boxes touch when their centres
        // are less than one unit apart.
        var box = new GameObject(name).AddComponent<BoxCollider2D>();
        box.transform.position = new Vector3(x, 0f, 0f);
        return box;
    }

    [Fact]
    public void SpriteBoundsCollisionActivatorShowsFirstChildOnlyWhileSpritesOverlap()
    {
        EngineLoop.Reset();
        var linked = SpriteAt("Linked", 5f);
        var self = SpriteAt("Self", 0f);
        var child = new GameObject("Marker");
        child.transform.SetParent(self.transform);
        self.AddComponent<SpriteBoundsCollisionActivator>().linkedGameObject = linked;
        // One step lets the first check run. At x 5 the one-unit sprites are far apart, so the
        // marker stays hidden.
        EngineLoop.Step();
        Assert.False(child.activeSelf);
        // At (0.9, 0.5) the bounds overlap by 0.1 on x and 0.5 on y, so the marker child is shown.
        linked.transform.position = new Vector3(0.9f, 0.5f, 0f);
        EngineLoop.Step();
        Assert.True(child.activeSelf);
        // At x 1.1 there is a 0.1 gap and the marker is hidden again.
        linked.transform.position = new Vector3(1.1f, 0f, 0f);
        EngineLoop.Step();
        Assert.False(child.activeSelf);
    }

    [Fact]
    public void SpriteCollisionCheckerShowsChildZeroWhenTeamsTouchElseChildOne()
    {
        EngineLoop.Reset();
        var checker = new GameObject("Checker").AddComponent<SpriteCollisionChecker>();
        var hit = new GameObject("Hit");
        var miss = new GameObject("Miss");
        hit.transform.SetParent(checker.transform);
        miss.transform.SetParent(checker.transform);
        var a = SpriteAt("A", 0f);
        var b = SpriteAt("B", 3f);
        // HiddenB would overlap A but is inactive, so the checker must skip inactive team members.
        var hiddenB = SpriteAt("HiddenB", 0.5f);
        hiddenB.SetActive(false);
        checker.teamA = new List<GameObject> { a };
        checker.teamB = new List<GameObject> { hiddenB, b };
        EngineLoop.Step();

        // No active pair touches, so child 1 (Miss) is shown and child 0 (Hit) is hidden.
        checker.CheckCollision();
        Assert.True(miss.activeSelf);
        Assert.False(hit.activeSelf);

        // At x 0.9 the sprites overlap and the shown child swaps.
        b.transform.position = new Vector3(0.9f, 0f, 0f);
        checker.CheckCollision();
        Assert.True(hit.activeSelf);
        Assert.False(miss.activeSelf);
    }

    static GameObject Checker(Collider2D c1, Collider2D c2)
    {
        var target = new GameObject("Target");
        // The target starts hidden, and the checker is configured while inactive so its polling
        // starts only after both colliders are assigned.
        target.SetActive(false);
        var checker = new GameObject("Checker");
        checker.SetActive(false);
        var cc = checker.AddComponent<ColliderChecker>();
        cc.collider1 = c1;
        cc.collider2 = c2;
        cc.targetObject = target;
        checker.SetActive(true);
        return target;
    }

    [Fact]
    public void ColliderCheckerPollsTouchAndShowsOrHidesTargetOnChange()
    {
        EngineLoop.Reset();
        var c2 = BoxAt("Two", 5f);
        var target = Checker(BoxAt("One", 0f), c2);
        // Each 0.2 s run gives the poll time to notice a change.
        EngineLoop.Run(0.2f);
        Assert.False(target.activeSelf);
        // Boxes at x 0 and 0.8 overlap by 0.2.
        c2.transform.position = new Vector3(0.8f, 0f, 0f);
        EngineLoop.Run(0.2f);
        Assert.True(target.activeSelf);
        c2.transform.position = new Vector3(5f, 0f, 0f);
        EngineLoop.Run(0.2f);
        Assert.False(target.activeSelf);
    }

    [Fact]
    public void ColliderCheckerCountsCollider2TouchingWhenAThirdColliderIsReportedFirst()
    {
        EngineLoop.Reset();
        var c1 = BoxAt("One", 0f);
        // Third also touches collider1 and is created before Two, so collider2 must be found even
        // when it is not the first contact reported.
        BoxAt("Third", -0.5f);
        var target = Checker(c1, BoxAt("Two", 0.8f));
        EngineLoop.Run(0.2f);
        Assert.True(target.activeSelf);
    }

    static DiceThrowSimulator Tray(out GameObject prefab)
    {
        prefab = new GameObject("D4");
        // The prefab sits at x 100, far from the tray, and fills both the d4 and the d8 slots.
        prefab.transform.position = new Vector3(100f, 0f, 0f);
        var go = new GameObject("Tray");
        go.SetActive(false);
        var sim = go.AddComponent<DiceThrowSimulator>();
        EngineLoop.SetField(sim, "d4DamagePrefab", prefab);
        EngineLoop.SetField(sim, "d8HealPrefab", prefab);
        go.SetActive(true);
        EngineLoop.Step();
        return sim;
    }

    [Fact]
    public void DiceThrowSimulatorBuildsTriggerBoxWithWallsAndThrowsDiceGrowingIn()
    {
        EngineLoop.Reset();
        Random.InitState(7);
        var sim = Tray(out _);
        var box = sim.GetComponent<BoxCollider2D>();
        Assert.True(box.isTrigger);
        // The box is 4 × 4. The top wall's centre at y 2.05 sits half its 0.1 thickness beyond the
        // edge, and its length of 4.2 spans the box plus two wall thicknesses.
        Assert.True(box.size == new Vector2(4f, 4f));
        var top = sim.transform.Find("DiceBox_TopWall");
        Assert.InRange(top.localPosition.y, 2.049f, 2.051f);
        Assert.True(top.GetComponent<BoxCollider2D>().size == new Vector2(4.2f, 0.1f));
        Assert.False(top.GetComponent<BoxCollider2D>().isTrigger);
        Assert.Equal("DiceBoxWall", top.tag);
        Assert.NotNull(sim.transform.Find("DiceBox_LeftWall"));

        sim.ThrowDiceByName("1D8HEAL");
        var die = sim.GetSpawnedDice()[0];
        // Spawn x stays within ±1.7, inside the box's ±2 extent.
        Assert.InRange(die.transform.position.x, -1.7f, 1.7f);
        // Dice start at 0.4 to 0.5 scale, reach 0.8 to 0.99 at 0.5 s and are exactly 1 by 1.1 s.
        Assert.InRange(die.transform.localScale.x, 0.4f, 0.5f);
        var rb = die.GetComponent<Rigidbody2D>();
        // With zero gravity the thrown die does not fall. Its speed starts between 2.9 and 6.1 and
        // decays to under 0.5 without reaching zero.
        Assert.Equal(0f, rb.gravityScale);
        Assert.InRange(rb.linearVelocity.magnitude, 2.9f, 6.1f);
        Assert.Equal(1.2f, die.GetComponent<Collider2D>().sharedMaterial.friction);
        EngineLoop.Run(0.5f);
        Assert.InRange(die.transform.localScale.x, 0.8f, 0.99f);
        EngineLoop.Run(0.6f);
        Assert.Equal(Vector3.one, die.transform.localScale);
        Assert.InRange(rb.linearVelocity.magnitude, 0.001f, 0.5f);
    }

    [Fact]
    public void DiceThrowSimulatorThrowsByIndexAndAllThenResetShrinksAndDestroys()
    {
        EngineLoop.Reset();
        var sim = Tray(out var prefab);
        // Of these three calls, only one produces a die.
        sim.ThrowDiceByIndex(0);
        sim.ThrowDiceByIndex(2);
        sim.ThrowDiceByName("1d12shield");
        Assert.Equal(1, sim.GetSpawnedDiceCount());
        // Throwing all dice brings the count to 3 within 0.2 s.
        sim.ThrowAllDice();
        EngineLoop.Run(0.2f);
        Assert.Equal(3, sim.GetSpawnedDiceCount());
        // Clearing the returned list leaves the count at 3, so the tray's own tally does not
        // change through it.
        sim.GetSpawnedDice().Clear();
        Assert.Equal(3, sim.GetSpawnedDiceCount());

        var die = sim.GetSpawnedDice()[0];
        EngineLoop.Run(1f);
        // Reset shrinks each die over time: it is partly shrunk at 0.25 s and destroyed by 0.55 s,
        // while the prefab itself survives.
        sim.ResetAllDice();
        EngineLoop.Run(0.25f);
        Assert.InRange(die.transform.localScale.x, 0.05f, 0.9f);
        EngineLoop.Run(0.3f);
        Assert.Equal(0, sim.GetSpawnedDiceCount());
        Assert.True(die == null);
        Assert.True(prefab != null);
    }

    [Fact]
    public void DiceThrowSimulatorPlacesWallsInAContainerAtTheBoxWorldPosition()
    {
        EngineLoop.Reset();
        var container = new GameObject("Walls");
        var go = new GameObject("Tray");
        go.transform.position = new Vector3(10f, 0f, 0f);
        go.SetActive(false);
        // wallContainer is set before activation, so the four walls are built under it.
        EngineLoop.SetField(go.AddComponent<DiceThrowSimulator>(), "wallContainer", container.transform);
        go.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(4, container.transform.childCount);
        // The right wall's world x is 10 + 2 + 0.05: the tray centre, half the box width, then
        // half the wall thickness.
        Assert.True(container.transform.Find("DiceBox_RightWall").position == new Vector3(12.05f, 0f, 0f));
    }
}

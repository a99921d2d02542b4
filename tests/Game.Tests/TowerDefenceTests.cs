/*
 * Play-mode style tests for the tower-defence parts: enemy movement, damage and status effects,
 * tower targeting and firing, homing projectiles, damaging areas and the wave spawner. Prefabs sit
 * under an inactive holder made by Begin, and every clone that wakes registers in Marker.All, so
 * the tests count spawned projectiles, leaks, splats and blasts through that list. Enemies share
 * one layer, and towers and projectiles are given the matching mask. Time is driven by
 * EngineLoop.Step and Run, and expected health values are traced from the default maximum of 10.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerDefenceTests
{
    /// <summary>Put on prefabs: records each clone as it wakes.</summary>
    public class Marker : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by all tests; Begin clears it so counts start at zero in each
        /// test.
        /// </summary>
        public static readonly List<Marker> All = new List<Marker>();
        /// <summary>
        /// Awake runs only for active objects, so the prefab templates under the inactive holder
        /// never add themselves; only instantiated copies do.
        /// </summary>
        void Awake() => All.Add(this);
    }

    /// <summary>
    /// Enemies are put on this layer, and towers and projectiles get the mask 1 &lt;&lt;
    /// EnemyLayer; an enemy moved to layer 0 shows that the mask filters it out.
    /// </summary>
    const int EnemyLayer = 8;

    static Transform Begin()
    {
        EngineLoop.Reset();
        Marker.All.Clear();
        var holder = new GameObject("Prefabs"); // inactive root: the prefabs are assets, not scene objects
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>
    /// Parenting to the inactive holder keeps the template from waking or acting while clones made
    /// from it run.
    /// </summary>
    static GameObject Prefab(Transform holder, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(holder);
        go.AddComponent<Marker>();
        return go;
    }

    static Transform Point(Vector2 p)
    {
        var t = new GameObject("Waypoint").transform;
        t.position = p;
        return t;
    }

    /// <summary>
    /// The SpriteRenderer gives Mat a material to read shader values from. The 0.2 collider radius
    /// lets physics queries and triggers find the enemy. The path becomes waypoint transforms in
    /// order.
    /// </summary>
    static Enemy MakeEnemy(Vector2 pos, float speed, params Vector2[] path)
    {
        var go = new GameObject("Enemy") { layer = EnemyLayer };
        go.transform.position = pos;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        var e = go.AddComponent<Enemy>();
        e.movementSpeed = speed;
        e.waypoints = path.Select(Point).ToArray();
        return e;
    }

    /// <summary>
    /// Speed 0 and a single far waypoint keep the enemy in place; the layer parameter lets a test
    /// put it outside the enemy mask.
    /// </summary>
    static Enemy Still(float x, float y, int layer = EnemyLayer)
    {
        Enemy e = MakeEnemy(new Vector2(x, y), 0f, new Vector2(99f, 99f));
        e.gameObject.layer = layer;
        return e;
    }

    static Material Mat(Enemy e) => e.GetComponent<SpriteRenderer>().material;

    static Tower MakeTower(Vector2 pos, GameObject projectile)
    {
        var go = new GameObject("Tower");
        go.transform.position = pos;
        var t = go.AddComponent<Tower>();
        t.firePoint = go.transform;
        t.projectilePrefab = projectile;
        t.enemyLayer = 1 << EnemyLayer;
        return t;
    }

    /// <summary>
    /// Speed 100 makes shots land within a short run. Damage 2 means each hit takes 2 off, so 10
    /// becomes 8 per projectile.
    /// </summary>
    static GameObject ProjectilePrefab(Transform holder)
    {
        GameObject go = Prefab(holder, "Bolt");
        var p = go.AddComponent<Projectile>();
        p.speed = 100f;
        p.damage = 2;
        return go;
    }

    // ---- Enemy ----

    [Fact]
    public void EnemyWalksWaypointsFacingItsWayAndAtThePathsEndSpawnsPrefabsAndIsDestroyed()
    {
        Transform prefabs = Begin();
        Enemy e = MakeEnemy(Vector2.zero, 2f, new Vector2(2f, 0f), new Vector2(2f, 2f));
        e.endOfPathPrefab = Prefab(prefabs, "Leak");
        e.endOfPathPrefabAmount = 2;

        // At speed 2, half a second covers 1 unit toward (2,0) while the enemy faces along +x,
        // which is 0 degrees.
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, e.transform.position.x, 1);
        Assert.Equal(0f, e.transform.rotation.eulerAngles.z, 1);
        // At 1.25 s it has reached (2,0) at x=2 and turned toward (2,2), which is 90 degrees; the
        // wider tolerance allows for the turn.
        EngineLoop.Run(0.75f);
        Assert.Equal(2f, e.transform.position.x, 1);
        Assert.Equal(90f, e.transform.rotation.eulerAngles.z, 3f);

        // The path is 4 units long at speed 2, so by 2.25 s it has ended: the enemy is destroyed
        // and endOfPathPrefabAmount gives two Leak clones at the last waypoint.
        EngineLoop.Run(1f);
        Assert.True(e == null);
        Assert.Equal(2, Marker.All.Count);
        Assert.True(Vector2.Distance(Marker.All[0].transform.position, new Vector2(2f, 2f)) < 0.1f);
    }

    [Fact]
    public void EnemyTakeDamageDrivesShineAndHitFlashThenDiesWithPrefabFadeAndDestroy()
    {
        Transform prefabs = Begin();
        Enemy e = Still(0f, 0f);
        e.deathPrefab = Prefab(prefabs, "Splat");
        EngineLoop.Step();

        // Health 10 minus 7 gives 3, and the test expects _ShineWidth 0.7 at that point. The hit
        // flash starts at 0.03 and is back to 0 within 0.25 s.
        e.TakeDamage(7);
        Assert.Equal(3, e.CurrentHealth);
        Assert.Equal(0.7f, Mat(e).GetFloat("_ShineWidth"), 3);
        Assert.Equal(0.03f, Mat(e).GetFloat("_HitEffectBlend"));
        EngineLoop.Run(0.25f);
        Assert.Equal(0f, Mat(e).GetFloat("_HitEffectBlend"));

        // The first 5 kills the enemy; the second hit on the dying enemy must not spawn another
        // Splat, hence a single Marker.
        e.TakeDamage(5);
        e.TakeDamage(5);
        Assert.Single(Marker.All);
        EngineLoop.Run(0.5f);
        // The fade is about halfway at 0.5 s, and the object is gone by 1.1 s.
        Assert.InRange(Mat(e).GetFloat("_FadeAmount"), 0.4f, 0.6f);
        EngineLoop.Run(0.6f);
        Assert.True(e == null);
    }

    [Fact]
    public void EnemyFreezeSlowAndPoisonLastTheirTimeAndAreRefusedWhenImmuneOrNoPoison()
    {
        Begin();
        Enemy e = MakeEnemy(Vector2.zero, 2f, new Vector2(99f, 0f));
        Enemy tough = MakeEnemy(Vector2.zero, 2f, new Vector2(99f, 0f));
        // Immune and NoPoison together make all three effects be refused further down.
        tough.Immune = true;
        tough.NoPoison = true;
        EngineLoop.Step();

        // Freeze sets speed to 0 and _GradBlend to 0.6 for about 2 s, after which the original
        // speed 2 and blend 0 come back.
        e.ApplyFrozenEffect();
        Assert.Equal(0f, e.movementSpeed);
        Assert.Equal(0.6f, Mat(e).GetFloat("_GradBlend"));
        EngineLoop.Run(2.1f);
        Assert.Equal(2f, e.movementSpeed);
        Assert.Equal(0f, Mat(e).GetFloat("_GradBlend"));

        // Slow halves speed from 2 to 1 for about 3 s.
        e.ApplySlowEffect();
        Assert.Equal(1f, e.movementSpeed);
        EngineLoop.Run(3.1f);
        Assert.Equal(2f, e.movementSpeed);

        // Poison takes 1 at once (10 to 9) and then ticks down to 5 by 4.5 s with the outline
        // shown. By 5.5 s it has stopped: no more damage and the outline is hidden.
        e.ApplyPoisonEffect();
        Assert.Equal(9, e.CurrentHealth);
        EngineLoop.Run(4.5f);
        Assert.Equal(5, e.CurrentHealth);
        Assert.Equal(1f, Mat(e).GetFloat("_OutlineAlpha"));
        EngineLoop.Run(1f);
        Assert.Equal(5, e.CurrentHealth);
        Assert.Equal(0f, Mat(e).GetFloat("_OutlineAlpha"));

        tough.ApplyFrozenEffect();
        tough.ApplySlowEffect();
        tough.ApplyPoisonEffect();
        Assert.Equal(2f, tough.movementSpeed);
        Assert.Equal(10, tough.CurrentHealth);
    }

    [Fact]
    public void StealthEnemyBlinksAndIgnoresDamageWhileFaded()
    {
        Begin();
        Enemy e = Still(0f, 0f);
        e.Stealth = true;
        EngineLoop.Step();

        // A stealth enemy starts faded at alpha 0.6 and takes no damage. By 1.2 s it is fully
        // visible and the next 3 damage lands.
        Assert.Equal(0.6f, Mat(e).color.a, 3);
        e.TakeDamage(3);
        Assert.Equal(10, e.CurrentHealth);
        EngineLoop.Run(1.2f);
        Assert.Equal(1f, Mat(e).color.a);
        e.TakeDamage(3);
        Assert.Equal(7, e.CurrentHealth);
    }

    [Fact]
    public void ResetEnemyRestoresHealthShaderValuesAndPathAndStopsEffects()
    {
        Begin();
        // At speed 2, one second takes the enemy past (1,0) and about one unit up toward (1,9),
        // with poison then applied on top of 4 damage.
        Enemy e = MakeEnemy(Vector2.zero, 2f, new Vector2(1f, 0f), new Vector2(1f, 9f));
        EngineLoop.Run(1f); // past waypoint 0, heading up
        e.ApplyPoisonEffect();
        e.TakeDamage(4);

        e.ResetEnemy();
        // Reset restores full health, _ShineWidth to 0.06 and outline alpha to 0. The unchanged
        // health after 2 more seconds shows the poison ticks were stopped.
        Assert.Equal(10, e.CurrentHealth);
        Assert.Equal(0.06f, Mat(e).GetFloat("_ShineWidth"), 3);
        Assert.Equal(0f, Mat(e).GetFloat("_OutlineAlpha"));
        EngineLoop.Step();
        Assert.Equal(270f, e.transform.rotation.eulerAngles.z, 10f); // back down to waypoint 0 first
        EngineLoop.Run(2f);
        Assert.Equal(10, e.CurrentHealth);
    }

    [Fact]
    public void SpeedsterSkipsEveryOtherWaypointButStillEndsAtTheLast()
    {
        foreach (int count in new[] { 4, 5 })
        {
            Transform prefabs = Begin();
            // The zigzag path puts odd-index points at y=3. For 4 points, skipping odd indices
            // would miss the last point (index 3); for 5 it ends there anyway, so both cases check
            // the end rule.
            Vector2[] path = Enumerable.Range(0, count).Select(i => new Vector2(i, i % 2 * 3f)).ToArray();
            Enemy e = MakeEnemy(Vector2.zero, 10f, path);
            e.Speedster = true;
            e.endOfPathPrefab = Prefab(prefabs, "Leak");
            float nearest1 = float.MaxValue;
            // The loop stops once the enemy is destroyed; the frame cap only bounds the wait.
            for (int f = 0; f < 180 && e != null; f++)
            {
                EngineLoop.Step();
                if (e != null) nearest1 = Mathf.Min(nearest1, Vector2.Distance(e.transform.position, path[1]));
            }
            Assert.True(e == null);
            // Never coming within 1 unit of path[1] shows that waypoint was skipped, not merely
            // passed quickly.
            Assert.True(nearest1 > 1f);
            Assert.True(Vector2.Distance(Marker.All.Single().transform.position, path[count - 1]) < 0.1f);
        }
    }

    [Fact]
    public void FreezeAndSlowTogetherHoldTheSlowestSpeedUntilBothEnd()
    {
        Begin();
        Enemy a = Still(0f, 0f);
        a.movementSpeed = 2f;
        // Built without a prefab, this bolt needs two frames to reach the still target and destroy
        // itself.
        var bolt = new GameObject("Bolt").AddComponent<Projectile>();
        bolt.canFreeze = bolt.canSlow = true;
        bolt.SetTarget(a.transform);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.True(bolt == null);
        EngineLoop.Run(1f);
        // Both effects start together: freeze runs to 2 s and slow to 3 s. Speed is 0 while
        // frozen, 1 while only slowed, and back to the original 2 afterwards, not to the halved
        // value.
        Assert.Equal(0f, a.movementSpeed);
        EngineLoop.Run(1.5f); // freeze over at 2 s, slow lasts to 3 s
        Assert.Equal(1f, a.movementSpeed);
        EngineLoop.Run(1f);
        Assert.Equal(2f, a.movementSpeed);

        a.ApplySlowEffect();
        EngineLoop.Run(2f);
        // Reversed order: slow from 0 s to 3 s, freeze from 2 s to 4 s. Speed stays 0 past the
        // slow's end, and the original 2 returns only when both are over.
        a.ApplyFrozenEffect();
        EngineLoop.Run(1.5f); // slow over at 3 s, freeze lasts to 4 s
        Assert.Equal(0f, a.movementSpeed);
        EngineLoop.Run(1f);
        Assert.Equal(2f, a.movementSpeed);
    }

    // ---- Tower ----

    [Fact]
    public void TowerFiresAtTheFirstLivingEnemyInRangeOnItsLayerAtItsFireRate()
    {
        Transform prefabs = Begin();
        Tower t = MakeTower(Vector2.zero, ProjectilePrefab(prefabs));
        // Fire rate 2 means shots at 0 and 0.5 s within 0.9 s: two Bolt clones, and target goes
        // from 10 to 6.
        t.fireRate = 2f;
        // wrongLayer is the closest enemy but sits on layer 0, so the mask skips it. far at 10
        // units is out of range. target and second are both 3 away; the earlier-created target
        // takes the hits.
        Enemy wrongLayer = Still(1f, 0f, 0);
        Enemy target = Still(3f, 0f);
        Enemy second = Still(0f, 3f);
        Enemy far = Still(10f, 0f);

        EngineLoop.Run(0.9f);
        Assert.Equal(2, Marker.All.Count);
        Assert.Equal(6, target.CurrentHealth);
        Assert.Equal(10, second.CurrentHealth);
        Assert.Equal(10, wrongLayer.CurrentHealth);
        Assert.Equal(10, far.CurrentHealth);
    }

    [Fact]
    public void TowerWithTargetFurthestShootsTheFurthestEnemyInRange()
    {
        Transform prefabs = Begin();
        Tower t = MakeTower(Vector2.zero, ProjectilePrefab(prefabs));
        t.targetFurthest = true;
        Enemy near = Still(1f, 0f);
        Enemy furthest = Still(0f, -4f);
        Enemy mid = Still(2f, 0f);

        EngineLoop.Run(0.5f);
        // Only the enemy 4 units away is hit, once, in the first half second, even though two
        // nearer enemies are in range.
        Assert.Equal(new[] { 10, 8, 10 }, new[] { near.CurrentHealth, furthest.CurrentHealth, mid.CurrentHealth });
    }

    [Fact]
    public void GlobalDamageTowerHitsEveryEnemyInRangeAndSpawnsItsPrefab()
    {
        Transform prefabs = Begin();
        Tower t = MakeTower(new Vector2(1f, 1f), null);
        // With no projectile prefab, globalDamage hits enemies directly and spawns
        // globalDamagePrefab at the tower.
        t.globalDamage = true;
        t.globalDamagePrefab = Prefab(prefabs, "Blast");
        Enemy a = Still(2f, 1f);
        Enemy b = Still(1f, -2f);
        Enemy far = Still(9f, 1f);

        EngineLoop.Run(1.5f); // shots at the first frame and after 1 s
        // a (1 away) and b (3 away) both fall from 10 to 0 over the two shots, while far (8 away)
        // is untouched. The two Marker entries are one Blast per shot, at the tower's position.
        Assert.Equal(new[] { 0, 0, 10 }, new[] { a.CurrentHealth, b.CurrentHealth, far.CurrentHealth });
        Assert.Equal(2, Marker.All.Count);
        Assert.Equal(new Vector3(1f, 1f, 0f), Marker.All[1].transform.position);
    }

    [Fact]
    public void TowerFiresOneProjectilePerEnemyInRangeUpToProjectileCount()
    {
        foreach (int count in new[] { 3, 2 })
        {
            Transform prefabs = Begin();
            Tower t = MakeTower(Vector2.zero, ProjectilePrefab(prefabs));
            // Three enemies each 2 units away: a count of 3 hits each once, and a count of 2 hits
            // only the first two created.
            t.projectileCount = count;
            Enemy[] enemies = { Still(2f, 0f), Still(0f, 2f), Still(-2f, 0f) };

            EngineLoop.Run(0.5f);
            int[] expected = count == 3 ? new[] { 8, 8, 8 } : new[] { 8, 8, 10 };
            Assert.Equal(expected, enemies.Select(e => e.CurrentHealth).ToArray());
        }
    }

    [Fact]
    public void TowerDrawsItsRangeRingWhileHoveredUnlessGlobal()
    {
        Begin();
        Tower t = MakeTower(new Vector2(1f, 1f), null);
        t.range = 3f;
        var ring = t.GetComponent<LineRenderer>();
        EngineLoop.Step();

        // SendMessage calls the mouse callbacks directly. The ring has 51 points; point 0 is at x
        // = 1 + 3 = 4, and every point lies 3 from the tower center.
        t.SendMessage("OnMouseEnter");
        Assert.Equal(51, ring.positionCount);
        Assert.Equal(4f, ring.GetPosition(0).x, 4);
        Assert.Equal(3f, Vector3.Distance(ring.GetPosition(20), new Vector3(1f, 1f, 0f)), 4);
        t.SendMessage("OnMouseExit");
        Assert.Equal(0, ring.positionCount);

        // A global tower draws no ring even while hovered.
        t.globalDamage = true;
        t.SendMessage("OnMouseEnter");
        Assert.Equal(0, ring.positionCount);
    }

    // ---- Projectile ----

    [Fact]
    public void ProjectileHomesHitsAppliesEffectsAndSplashesEnemiesOnItsLayersThenDestroysItself()
    {
        Transform prefabs = Begin();
        Enemy target = Still(2f, 2f);
        Enemy splashed = Still(2f, 1f);
        Enemy otherLayer = Still(3f, 2f, 0);
        Enemy outside = Still(5f, 2f);
        var p = new GameObject("Bolt").AddComponent<Projectile>();
        // These defaults apart from freeze, poison and splash mean a hit applies those effects;
        // splash reaches within 1.5 units, but only on damageableLayers.
        p.canFreeze = p.canPoison = p.splashDamageEnabled = true;
        p.splashRadius = 1.5f;
        p.damageableLayers = 1 << EnemyLayer;
        p.splashVFXPrefab = Prefab(prefabs, "Splash");
        p.SetTarget(target.transform);

        EngineLoop.Run(0.3f);
        // Aimed from the origin toward (2,2), the projectile faces 45 degrees and has not yet
        // arrived at 0.3 s.
        Assert.Equal(45f, p.transform.rotation.eulerAngles.z, 1);
        Assert.Equal(10, target.CurrentHealth);
        EngineLoop.Run(0.5f);
        Assert.True(p == null);
        // target and splashed (1 unit away) both end at 7 and both are frozen. otherLayer is in
        // splash range but on layer 0, and outside is 3 away; both stay at 10. The hit spawns one
        // Splash.
        Assert.Equal(new[] { 7, 7, 10, 10 }, new[] { target, splashed, otherLayer, outside }.Select(e => e.CurrentHealth));
        Assert.Equal(0.6f, Mat(target).GetFloat("_GradBlend"));
        Assert.Equal(0.6f, Mat(splashed).GetFloat("_GradBlend"));
        Assert.Single(Marker.All);
    }

    [Fact]
    public void ProjectileVanishesWithoutDamageWhenItsTargetIsGoneOrInactive()
    {
        Begin();
        Enemy gone = Still(5f, 0f);
        Enemy hidden = Still(5f, 0f);
        var p1 = new GameObject("Bolt").AddComponent<Projectile>();
        var p2 = new GameObject("Bolt").AddComponent<Projectile>();
        p1.SetTarget(gone.transform);
        p2.SetTarget(hidden.transform);
        EngineLoop.Step();
        // One target is destroyed and the other deactivated after the first frame. Both
        // projectiles disappear, and the inactive enemy keeps full health.
        Object.Destroy(gone.gameObject);
        hidden.gameObject.SetActive(false);
        EngineLoop.Run(0.1f);
        Assert.True(p1 == null);
        Assert.True(p2 == null);
        Assert.Equal(10, hidden.CurrentHealth);
    }

    // ---- DamagingArea ----

    [Fact]
    public void DamagingAreaTicksEnemiesInsideItsTriggerUntilItsDurationEnds()
    {
        Begin();
        var go = new GameObject("Fire");
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(2f, 2f);
        var area = go.AddComponent<DamagingArea>();
        area.damagePerTick = 2;
        area.tickRate = 0.5f;
        area.duration = 1.6f;
        // With duration 0 this area is never timed out, which the final assertion checks.
        var endless = new GameObject("Pool").AddComponent<DamagingArea>();
        endless.duration = 0f;
        Enemy stays = Still(0f, 0f);
        Enemy leaves = MakeEnemy(new Vector2(0.5f, 0f), 2f, new Vector2(9f, 0f));
        Enemy later = Still(9f, 9f);

        EngineLoop.Run(0.7f); // ticks at 0 (nobody entered yet) and 0.5 (leaves is out at 0.35)
        Assert.Equal(new[] { 8, 10 }, new[] { stays.CurrentHealth, leaves.CurrentHealth });
        later.transform.position = new Vector2(0.5f, 0.5f);
        EngineLoop.Run(1.8f); // ticks at 1 and 1.5, gone at 1.6
        // stays was hit at 0.5, 1 and 1.5 s (10 to 4); later was hit at 1 and 1.5 s (10 to 6).
        // After 1.6 s the timed area is destroyed and the endless one remains.
        Assert.Equal(new[] { 4, 6 }, new[] { stays.CurrentHealth, later.CurrentHealth });
        Assert.True(area == null);
        Assert.True(endless != null);
    }

    // ---- SpawnManager ----

    static SpawnManager MakeSpawner(Transform prefabs, out Transform pool)
    {
        // Three enemy types whose maxHealth is 1, 2 and 3 let Spawned identify each spawned type
        // by its health.
        var types = Enumerable.Range(0, 3).Select(i =>
        {
            var go = new GameObject("Type" + i);
            go.transform.SetParent(prefabs);
            go.AddComponent<SpriteRenderer>();
            var e = go.AddComponent<Enemy>();
            e.maxHealth = i + 1; // tells the types apart
            e.movementSpeed = 1f;
            return go;
        }).ToArray();
        var sm = new GameObject("Spawner").AddComponent<SpawnManager>();
        sm.enemyPrefabs = types;
        sm.spawnPoint = Point(new Vector2(-5f, 0f));
        // One distant waypoint keeps spawned enemies walking and not reaching a path end during
        // the test.
        sm.waypoints = new[] { Point(new Vector2(50f, 0f)) };
        pool = sm.poolParent = new GameObject("Pool").transform;
        // Base interval 1 s between bursts and 0.25 s between the enemies of one burst.
        sm.spawnDelay = 0.25f;
        sm.ChangeBaseSpawnInterval(1f);
        EngineLoop.Step();
        return sm;
    }

    /// <summary>
    /// Returns the health of each pooled enemy, sorted, so the type mix can be compared regardless
    /// of spawn order.
    /// </summary>
    static int[] Spawned(Transform pool) => pool.Cast<Transform>().Select(t => t.GetComponent<Enemy>().CurrentHealth).OrderBy(h => h).ToArray();

    [Fact]
    public void SpawnManagerRunsTheWaveFromItsCodeInBurstsThenEndsTheGame()
    {
        Transform prefabs = Begin();
        var logs = new List<string>();
        Application.logMessageReceived += (m, s, type) => logs.Add(m);
        SpawnManager sm = MakeSpawner(prefabs, out Transform pool);
        sm.gameDuration = 2.5f;

        // "0_2_2" names type indices 0, 2 and 2, which spawn with health 1, 3 and 3. Two are
        // already in the pool right after the call.
        sm.StartGameWithEnemyTypesFromName("0_2_2");
        Assert.Equal(2, pool.childCount);
        Enemy first = pool.GetChild(0).GetComponent<Enemy>();
        // Spawned enemies share the manager's waypoint array (same reference) and start at the
        // spawn point.
        Assert.Same(sm.waypoints, first.waypoints);
        Assert.Equal(new Vector3(-5f, 0f, 0f), first.transform.position);
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { 1, 3, 3 }, Spawned(pool));
        EngineLoop.Run(1f);
        // A second burst from the code starts after the 1 s interval, giving six. By 2.4 s a third
        // burst has added three more.
        Assert.Equal(new[] { 1, 1, 3, 3, 3, 3 }, Spawned(pool));
        EngineLoop.Run(0.9f);
        Assert.Equal(9, pool.childCount);
        Assert.DoesNotContain(logs, m => m.StartsWith("Game over!"));
        // Past gameDuration 2.5 s the pool is emptied and "Game over!" is logged.
        EngineLoop.Run(0.2f);
        Assert.Equal(0, pool.childCount);
        Assert.Contains(logs, m => m.StartsWith("Game over!"));
    }

    [Fact]
    public void SpawnManagerSkipsUnknownPartsOfTheCode()
    {
        Transform prefabs = Begin();
        SpawnManager sm = MakeSpawner(prefabs, out Transform pool);
        // Only "1" is usable: "x" is not a number, 7 is beyond the three types, and -1 is
        // negative. So a single type-1 enemy with health 2 spawns.
        sm.StartGameWithEnemyTypesFromName("x_1_7_-1");
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { 2 }, Spawned(pool));
    }

    [Fact]
    public void InvokeChangeBaseSpawnIntervalSetsTheGivenIntervalAfterTheDelay()
    {
        Transform prefabs = Begin();
        SpawnManager sm = MakeSpawner(prefabs, out Transform pool);
        sm.StartGameWithEnemyTypesFromName("0");
        sm.InvokeChangeBaseSpawnInterval(0.25f, 0.5f);
        EngineLoop.Run(0.4f);
        // At 0.4 s the 0.5 s delay has not passed, so the interval is still 1.
        Assert.Equal(1f, sm.baseSpawnInterval);
        EngineLoop.Run(1.2f); // spawns at 0 and 1 (base 1), then every 0.25 s
        Assert.Equal(0.25f, sm.baseSpawnInterval);
        Assert.Equal(4, pool.childCount);
    }
}

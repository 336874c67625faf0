/*
 * Exercises the basic and advanced enemy spawners inside an arena, advancing simulated time and
 * then counting live enemies. The Advanced helper builds a spawner with shared defaults, and each
 * test overrides those defaults through its configure callback. The tests cover spawn timing, the
 * enemy cap and refilling, the choice between the two enemy types, placement, crowded spawn points
 * and missing prefabs.
 */
using System.Linq;
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityStub;
using Xunit;
using Object = UnityEngine.Object;

public class SpawnerTests : GameTest
{
    /// <summary>
    /// Queried fresh on every call, so the result reflects spawns and destroys made since the
    /// previous call.
    /// </summary>
    static Enemy[] Enemies() => Object.FindObjectsOfType<Enemy>();

    /// <summary>
    /// The configure callback runs after the defaults are set, so a test can replace any of them,
    /// including setting area to null. The 10×4×10 trigger box is centred on the spawner at (60, 0,
    /// 60), which puts spawns between x = 55 and x = 65.
    /// </summary>
    static EnemySpawnerAdvanced Advanced(System.Action<EnemySpawnerAdvanced> configure)
    {
        EnemySpawnerAdvanced spawner = null;
        Arena(() =>
        {
            spawner = new GameObject("Spawner").AddComponent<EnemySpawnerAdvanced>();
            spawner.transform.position = new Vector3(60f, 0f, 60f);
            spawner.enemyTypeA = GameScenes.EnemyPrefab("Ghost", false);
            spawner.enemyTypeB = GameScenes.EnemyPrefab("Archer", true);
            spawner.spawnInterval = 0.5f;
            spawner.area = spawner.gameObject.AddComponent<BoxCollider>();
            spawner.area.isTrigger = true;
            spawner.area.size = new Vector3(10f, 4f, 10f);
            configure(spawner);
        });
        return spawner;
    }

    [Fact]
    public void SimpleSpawnerSpawnsAtOnceThenEveryInterval()
    {
        Arena(() =>
        {
            var spawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
            spawner.transform.position = new Vector3(60f, 0f, 60f);
            spawner.enemyPrefab = GameScenes.EnemyPrefab("Ghoul", false);
            spawner.spawnInterval = 2f;
            // A second spawner with no prefab set is what produces the warning checked at the end.
            new GameObject("Empty").AddComponent<EnemySpawner>();
        });
        Assert.Single(Enemies());
        Assert.Equal(new Vector3(60f, 0f, 60f).ToString(), Enemies()[0].transform.position.ToString());
        // One enemy appears at start. With a 2-second interval, 1.9 s is too early for the next,
        // and 2.1 s is past it.
        Engine.Run(1.9f);
        Assert.Single(Enemies());
        Engine.Run(0.2f);
        Assert.Equal(2, Enemies().Length);
        Assert.Contains("Warning: EnemySpawner: enemyPrefab není nastaven!", Log.ToString());
    }

    [Fact]
    public void AdvancedSpawnerKeepsToItsCapAndRefillsFreedPlaces()
    {
        Advanced(s => { s.maxEnemies = 3; s.probabilityA = 1f; });
        // At a 0.5-second interval, 3 s would allow more than three spawns, so a count of exactly
        // 3 shows the cap holding.
        Engine.Run(3f);
        var enemies = Enemies();
        Assert.Equal(3, enemies.Length);
        Assert.All(enemies, e => Assert.False(e.isRanged));
        Assert.All(enemies, e => Assert.InRange(e.transform.position.x, 55f, 65f));
        Assert.All(enemies, e => Assert.Equal(0f, e.transform.position.y, 2));
        Object.Destroy(enemies[0].gameObject);
        // 0.6 s is just over one interval, which is enough time to fill the single freed place.
        Engine.Run(0.6f);
        Assert.Equal(3, Enemies().Length);
        Assert.DoesNotContain(enemies[0], Enemies());
    }

    [Fact]
    public void AdvancedSpawnerPicksBAndPlacesByRadiusOrRanges()
    {
        var spawner = Advanced(s => { s.probabilityA = 0f; s.area = null; s.useRadiusAroundSpawner = true; s.radius = 5f; });
        // Spawns at 0, 0.5 and 1.0 s give three enemies inside the 5-unit radius. The spawn at 1.5
        // s uses the new ranges, which are checked here as world coordinates.
        Engine.Run(1.2f);
        spawner.useRadiusAroundSpawner = false;
        spawner.xRange = spawner.zRange = new Vector2(-60f, -50f);
        Engine.Run(0.5f);
        var enemies = Enemies();
        Assert.Equal(4, enemies.Length);
        Assert.All(enemies, e => Assert.True(e.isRanged));
        Assert.Equal(3, enemies.Count(e => Vector3.Distance(e.transform.position, spawner.transform.position) <= 5f));
        Assert.Single(enemies, e => e.transform.position.x <= -50f && e.transform.position.z <= -50f);
    }

    [Fact]
    public void AdvancedSpawnerSkipsCrowdedPointsAndStopsWithoutPrefabs()
    {
        Advanced(s => s.groundMask = 1 << GameScenes.GroundLayer);
        Engine.Run(0.1f);
        Assert.Single(Enemies());
        var rock = new GameObject("Rock");
        // The 500-unit box at the origin overlaps every candidate point. Two more intervals pass
        // without a spawn.
        rock.AddComponent<BoxCollider>().size = new Vector3(500f, 1f, 500f);
        Engine.Run(1f);
        Assert.Single(Enemies());

        // Reset clears the scene, so the second spawner starts with no prefabs at all.
        Engine.Reset();
        Arena(() => new GameObject("Spawner").AddComponent<EnemySpawnerAdvanced>());
        Engine.Run(0.5f);
        Assert.False(Object.FindObjectOfType<EnemySpawnerAdvanced>().enabled);
        Assert.Contains("Error: [EnemySpawnerAdvanced] Není nastaven žádný prefab!", Log.ToString());
        Assert.Empty(Enemies());
    }
}

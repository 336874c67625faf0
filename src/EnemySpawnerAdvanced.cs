using System.Collections;
using UnityEngine;

/// <summary>
/// Pokročilý spawner s možností výběru typů nepřátel a pravděpodobností (0..1).
/// Spawn mohou probíhat podle Inspector parametrů (preview nelze v editoru bez custom editoru).
/// </summary>
public class EnemySpawnerAdvanced : MonoBehaviour
{
    [Header("Enemy prefabs")] 
    public GameObject enemyTypeA; // Např. duch
    public GameObject enemyTypeB; // Např. slime / jiný typ

    /// <summary>
    /// Compared as roll &lt;= probabilityA, so 0.3 picks A about 30% of the time. Only used when
    /// both prefabs are set.
    /// </summary>
    [Range(0f,1f)] public float probabilityA = 0.5f; // Šance že se vybere A; B = 1 - A

    [Header("Spawn timing & limits")] 
    public float spawnInterval = 10f;
    public int maxEnemies = 20; // lokální limit pro tuto instanci
    public int spawnPerTick = 1; // kolik nepřátel najednou

    [Header("Spawn area mode (vyber jednu možnost)")] 
    public BoxCollider area; // Pokud přiřazen collider, spawn v jeho boundu
    public float radius = 30f; // Použije se pokud area == null a useRadiusAroundSpawner = true
    public bool useRadiusAroundSpawner = false;
    public Vector2 xRange = new Vector2(-200f, 200f); // Fallback pokud není area ani radius
    public Vector2 zRange = new Vector2(-200f, 200f);

    [Header("Placement")] 
    public float groundRaycastHeight = 100f; // Odkud zacházíme dolů pro nalezení země
    public LayerMask groundMask = ~0;
    [Header("Anti-overlap")] 
    public float minSpacing = 0.6f; // Minimální vzdálenost od jiných colliderů před spawnem (0 = neřešit)
    public LayerMask blockingLayers = ~0; // Vrstvy které považujeme za blokující při kontrole overlapu
    public int maxAttempts = 12; // Kolikrát zkusit najít volné místo
    public bool alignToGroundNormal = false;

    private int currentCount = 0;

    private void Start()
    {
        Validate();
        StartCoroutine(SpawnLoop());
    }

    private void Validate()
    {
        if (enemyTypeA == null && enemyTypeB == null)
        {
            Debug.LogError("[EnemySpawnerAdvanced] Není nastaven žádný prefab!");
            enabled = false;
        }
        if (area != null && !area.isTrigger)
        {
            Debug.LogWarning("[EnemySpawnerAdvanced] Doporučeno mít BoxCollider oblasti jako trigger (kvůli průchodu).");
        }
    }

    private IEnumerator SpawnLoop()
    {
        // Created once, so changing spawnInterval at runtime has no effect.
        var wait = new WaitForSeconds(spawnInterval);
        while (true)
        {
            for (int i = 0; i < spawnPerTick; i++)
            {
                // Counts live enemies from this instance; SpawnedEnemyNotifier lowers the count
                // when one is destroyed.
                if (currentCount >= maxEnemies) break;
                if (TryGetSpawnPosition(out Vector3 pos, out Quaternion rot))
                {
                    var prefab = PickPrefab();
                    // With no prefab set, this is null and nothing is instantiated.
                    if (prefab != null)
                    {
                        var go = Instantiate(prefab, pos, rot);
                        currentCount++;
                        // Připojit handler na snížení countu při smazání (simple approach)
                        var destroySensor = go.AddComponent<SpawnedEnemyNotifier>();
                        destroySensor.spawner = this;
                    }
                }
            }
            yield return wait;
        }
    }

    private GameObject PickPrefab()
    {
        if (enemyTypeA == null) return enemyTypeB;
        if (enemyTypeB == null) return enemyTypeA;
        float roll = Random.value;
        return roll <= probabilityA ? enemyTypeA : enemyTypeB;
    }

    private bool TryGetSpawnPosition(out Vector3 pos, out Quaternion rot)
    {
        // Each attempt draws a new point. If all maxAttempts fail, this slot is skipped until the
        // next tick.
        for (int attempt = 0; attempt < maxAttempts; attempt++)
        {
            Vector3 origin = transform.position;

            // Urči bázové XZ
            if (area != null)
            {
                // Casts down from the top of the box. The ray is groundRaycastHeight * 2 long, so
                // with 100, ground more than 200 below the top is missed.
                Bounds b = area.bounds;
                origin = new Vector3(
                    Random.Range(b.min.x, b.max.x),
                    b.max.y,
                    Random.Range(b.min.z, b.max.z)
                );
            }
            else if (useRadiusAroundSpawner)
            {
                Vector2 rnd = Random.insideUnitCircle * radius;
                // Starts groundRaycastHeight above the spawner and reaches the same distance below
                // it; with 100, from y + 100 down to y - 100.
                origin = new Vector3(transform.position.x + rnd.x, transform.position.y + groundRaycastHeight, transform.position.z + rnd.y);
            }
            else
            {
                float rx = Random.Range(xRange.x, xRange.y);
                float rz = Random.Range(zRange.x, zRange.y);
                // World coordinates, not relative to the spawner; the ray runs from y =
                // groundRaycastHeight down to -groundRaycastHeight.
                origin = new Vector3(rx, groundRaycastHeight, rz);
            }

            if (Physics.Raycast(origin, Vector3.down, out RaycastHit hit, groundRaycastHeight * 2f, groundMask, QueryTriggerInteraction.Ignore))
            {
                Vector3 candidate = hit.point;
                // Anti-overlap kontrola
                if (minSpacing > 0f)
                {
                    // Any non-trigger collider in blockingLayers within minSpacing of the point
                    // rejects it, apart from the static ground the ray just hit; a body such as
                    // another enemy still does.
                    Collider ground = hit.rigidbody == null ? hit.collider : null;
                    var hits = Physics.OverlapSphere(candidate, minSpacing, blockingLayers, QueryTriggerInteraction.Ignore);
                    if (hits != null && System.Array.Exists(hits, c => c != ground)) continue; // zkus jiný bod
                }

                pos = candidate;
                // Tilts the enemy so its up axis matches the ground slope.
                rot = alignToGroundNormal ? Quaternion.FromToRotation(Vector3.up, hit.normal) : Quaternion.identity;
                return true;
            }
        }

        pos = Vector3.zero;
        rot = Quaternion.identity;
        return false;
    }

    public void OnSpawnedEnemyDestroyed()
    {
        // Clamped so extra notifications cannot push the count below zero.
        currentCount = Mathf.Max(0, currentCount - 1);
    }
}

/// <summary>
/// Pomocná komponenta easier: přidá se na spawnované nepřátele, aby se při zničení informoval spawner (jen lehké sledování).
/// </summary>
public class SpawnedEnemyNotifier : MonoBehaviour
{
    /// <summary>
    /// Set by the spawner in code, so it is hidden from the Inspector.
    /// </summary>
    [HideInInspector] public EnemySpawnerAdvanced spawner;
    private void OnDestroy()
    {
        // The spawner may already be gone, for example during a scene unload.
        if (spawner != null) spawner.OnSpawnedEnemyDestroyed();
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Prosté spawnování nepřátel ve stejné jeskyni co nepřítel.
/// Připevni na GameObject jeskyně/prostoru.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    public GameObject enemyPrefab;
    public float spawnInterval = 10f;

    private void Start()
    {
        // Spustí nekonečný spawn loop
        StartCoroutine(SpawnLoop());
    }

    private IEnumerator SpawnLoop()
    {
        // The first enemy spawns at once, then one every spawnInterval seconds, with no cap on the
        // total.
        while (true)
        {
            SpawnEnemy();
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void SpawnEnemy()
    {
        if (enemyPrefab != null)
        {
            // Spawns at the spawner's own position and rotation.
            Instantiate(enemyPrefab, transform.position, transform.rotation);
        }
        else
        {
            Debug.LogWarning("EnemySpawner: enemyPrefab není nastaven!");
        }
    }
}

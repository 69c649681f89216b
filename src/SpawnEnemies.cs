/*
 * On the server, spawns an enemy prefab every spawnInterval seconds at a random spot near this
 * object, replicates it to clients and destroys it ten seconds later.
 */
using UnityEngine;
using Mirror;

public class SpawnEnemies : NetworkBehaviour
{
    [SerializeField]
    private float spawnInterval = 1.0f;
    [SerializeField]
    private float enemySpeed = 1.0f;
    [SerializeField]
    private GameObject enemyPrefab;

    //On server start, call SpawnEnemy repeatedly after delay
    public override void OnStartServer()
    {
        InvokeRepeating(nameof(SpawnEnemy), spawnInterval, spawnInterval);
    }

    private void SpawnEnemy()
    {

        // The x and z offsets are each picked from -4 to 4 units and the height is unchanged. For
        // example, offsets (1.5, -3) from (0, 0, 0) place the enemy at (1.5, 0, -3).
        Vector3 location = new Vector3(transform.position.x + Random.Range(-4.0f, 4.0f), transform.position.y, transform.position.z + Random.Range(-4.0f, 4.0f));
        GameObject enemy = Instantiate(enemyPrefab, location, Quaternion.identity);
        NetworkServer.Spawn(enemy);
        Destroy(enemy, 10);
    }
}

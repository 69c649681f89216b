/*
 * Fires bullets from the server side. On a mouse click, at most once per fireRate seconds, it
 * spawns the bullet prefab at the spawn point and gives the owning client authority over it.
 */
using UnityEngine;
using Mirror;

public class PlayerFire : NetworkBehaviour
{
    [SerializeField] private GameObject bulletPrefab;
    [SerializeField] private Transform bulletSpawnPoint;

    private float fireRate = 1f;
    private float lastFireTime;

    // Update is called once per frame
    [Server]
    void Update()
    {
        // lastFireTime starts at zero, so the first shot waits until one second of game time has
        // passed.
        if (Input.GetMouseButtonDown(0) && Time.time - lastFireTime >= fireRate)
        {
            SpawnBullet();
            lastFireTime = Time.time;
        }
    }

    [Server]
    void SpawnBullet()
    {
        Debug.Log("CLICK");
        if (!hasAuthority)
        {
            Debug.Log("No authority");
            return;
        }

        Debug.Log($"Has authority  {connectionToClient.clientOwnedObjects}");

        var bulletTemp = Instantiate(bulletPrefab, bulletSpawnPoint.position, Quaternion.identity);


        bulletTemp.transform.rotation = bulletSpawnPoint.transform.rotation;

        NetworkServer.Spawn(bulletTemp, connectionToClient); 
    }
}

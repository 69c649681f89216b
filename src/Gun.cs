/*
 * Holds one gun's tunable data: bullet prefab, spawn points, shot delay, damage, magazine size and
 * reload time. It has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
    [SerializeField] public GameObject bulletPrefab;
    [SerializeField] public List<GameObject> bulletSpawnPoints;

    [SerializeField] public float timeBetweenShots = 0.25f;
    public float damage = 1;
    public int magSize = 12;
    public float reloadTime = 1;
    // Start is called before the first frame update
    void Awake()
    {
        
    }
}

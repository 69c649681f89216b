/*
 * Marks a world object as a collectible gun, identified by its number.
 */
using UnityEngine;

public class GunPickup : MonoBehaviour
{
    public int gunNbr;
}

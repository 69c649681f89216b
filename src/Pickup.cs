/*
 * Lets the local player pick up and drop guns. Trigger events remember the last gun touched. F
 * replaces the current weapon with that gun through ShootBullets and asks the server to destroy
 * the world copy. G hides the active gun locally and has the server spawn a matching pickup at the
 * throw point.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class Pickup : NetworkBehaviour
{
    bool inRange = false;
    bool canPickup = true;
    GunPickup gunToPickUp;
    public List<GunPickup> gunsToPickUp;

    public Transform throwPoint;
    // Update is called once per frame
    void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        if(Input.GetKeyDown(KeyCode.F) && inRange && gunToPickUp != null)
        {
            PickupThing();
            canPickup = false;
        }
        if (Input.GetKeyUp(KeyCode.F) && inRange && gunToPickUp != null)
        {
            canPickup = true;
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            DropWeapon();
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.GetComponent<GunPickup>())
        {
            gunToPickUp = other.gameObject.GetComponent<GunPickup>();
            inRange = true;
        }
    }

    /// <summary>
    /// Leaving some other pickup keeps inRange set, so only leaving the remembered gun ends the
    /// chance to take it.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<GunPickup>() == gunToPickUp)
        {
            inRange = false;
        }
    }

    [Client]
    public void PickupThing()
    {
        if (gameObject.GetComponent<ShootBullets>())
        {
            // Dropping comes before LocalChangeWeapon so the drop still refers to the gun being
            // replaced.
            DropWeapon();
            if (gunToPickUp != null)
            {
                CmdPickupThing();
                gameObject.GetComponent<ShootBullets>().LocalChangeWeapon(gunToPickUp.gunNbr);

                Destroy(gunToPickUp.gameObject);
            }
        }
    }

    [Command]
    public void CmdPickupThing()
    {
        // Runs on the server with the server's own copy of gunToPickUp, which that instance's
        // trigger events set.
        Destroy(gunToPickUp.gameObject);
    }

    [Client]
    public void DropWeapon()
    {
        if (gameObject.GetComponent<ShootBullets>().isArmed && GetComponent<ShootBullets>().guns[gameObject.GetComponent<ShootBullets>().activeGunNbr])
        {
            CmdDropWeapon();
            GetComponent<ShootBullets>().guns[gameObject.GetComponent<ShootBullets>().activeGunNbr].gameObject.SetActive(false);
        }
    }

    [Command]
    public void CmdDropWeapon()
    {
        GetComponent<ShootBullets>().IsArmed(false);
        // The pickup prefab is chosen by the same index as the active gun, so gunsToPickUp must be
        // ordered like the guns list.
        GunPickup toDrop = Instantiate(gunsToPickUp[gameObject.GetComponent<ShootBullets>().activeGunNbr], throwPoint.position, Quaternion.identity);
        toDrop.transform.rotation = throwPoint.rotation;
        // This small push is along world forward, not along the throw point's facing.
        toDrop.GetComponent<Rigidbody>().AddForce(Vector3.forward*0.001f);
        NetworkServer.Spawn(toDrop.gameObject);
    }
}

/*
 * Handles weapon selection and fire timing for a networked player. Update counts down the reload
 * timer. While the local player holds the mouse button, is armed and is not reloading, Update
 * sends a shot to the server and starts a reload, so the active gun's reloadTime sets the delay
 * between shots. LocalChangeWeapon swaps the visible gun locally, then a Command repeats the swap
 * and a ClientRpc applies it on every client. IsArmed(false) clears the ammo display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class ShootBullets : NetworkBehaviour
{
    public bool isArmed;
    [SerializeField]
    private Transform gunHolster;
    [SerializeField]
    private GameObject bulletPrefab;
    [SerializeField]
    private float timeSinceLastShot;
    public int activeGunNbr;
    public List<Gun> guns;
    private bool reloading;
    private float reloadTimer;

    public void IsArmed(bool status){
        if (!status)
        {
            // Writes "0 | 0" into the ammo text, which needs a HealthDisplay on the same object.
            gameObject.GetComponent<HealthDisplay>().ammoText.text = 0 + " | " + 0;
        }
        isArmed = status;
    }

    // Update is called once per frame

    void Update()
    {
        if (reloading)
        {
            // The timer drops by the frame time in seconds. At zero or below, reloading clears and
            // the next shot is allowed.
            reloadTimer -= Time.deltaTime;
            if (reloadTimer <= 0)
            {                
                reloading = false;
            }
        }
        if (isLocalPlayer && Input.GetKeyDown(KeyCode.R))
        {
            Reload();
        }
        timeSinceLastShot += Time.deltaTime;
        if (isLocalPlayer && Input.GetMouseButton(0) && !reloading && isArmed)
        {
            timeSinceLastShot = 0;
            LocalShoot();
            // A reload starts right after each shot, which sets the fire interval. With a
            // reloadTime of 0.5, holding the button fires about twice a second.
            Reload();
        }
    }

    [Command]
    private void CmdShoot(List<Quaternion> rotation)
    {
        RpcShoot(rotation);
    }

    [Command(requiresAuthority = false)]
    private void CmdChangeWeapon(int weaponNbr)
    {
        isArmed = true;
        RpcChangeWeapon(weaponNbr);
    }

    [Client]
    private void Reload()
    {
        reloading = true;
        // activeGunNbr must be a valid index into guns.
        reloadTimer = guns[activeGunNbr].reloadTime;
    }

    [Client]
    public void LocalChangeWeapon(int weaponNbr)
    {
        isArmed = true;
        // The old gun is hidden before the index changes, so only the chosen gun stays active.
        guns[activeGunNbr].gameObject.SetActive(false);
        activeGunNbr = weaponNbr;
        guns[activeGunNbr].gameObject.SetActive(true);
        timeSinceLastShot += 2f;
        CmdChangeWeapon(weaponNbr);
    }

    [Client]
    private void LocalShoot()
    {
        CmdShoot(new List<Quaternion>());
    }

    [ClientRpc]
    private void RpcChangeWeapon(int weaponNbr)
    {
        isArmed = true;
        guns[activeGunNbr].gameObject.SetActive(false);
        activeGunNbr = weaponNbr;
        guns[activeGunNbr].gameObject.SetActive(true);
    }

    [ClientRpc]
    private void RpcShoot(List<Quaternion> rotations)
    {
        if (isLocalPlayer)
        {
            return;
        }
    }
}

/*
 * Handles a player's guns: picking up gun pickups in trigger range, firing, reloading and
 * dropping. guns holds one child gun per gun number, with activeGunNbr choosing which one is
 * shown, and gunsToPickUp holds the pickup prefab for the same index. The local player's input in
 * Update starts each action. Equip, drop and shoot each go from client to Command to ClientRpc so
 * that other clients mirror the change. Ammo and fire timing are tracked only on the owning
 * client, and bullets are plain local objects on each client.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class WeaponController : NetworkBehaviour
{
	/// <summary>
	/// Counts up every frame. A shot is allowed once it reaches the active gun's timeBetweenShots.
	/// </summary>
	private float timeSinceLastShot;
	/// <summary>
	/// Counts down every frame and goes negative. Firing and reloading wait until it is zero or
	/// less.
	/// </summary>
	private float reloadTimer;
	[SyncVar] public bool isArmed;
	public int activeGunNbr;
	public List<Gun> guns;
	private bool inRange;
	private GunPickup gunToPickUp;
	public List<GunPickup> gunsToPickUp;
	public Transform throwPoint;

	int shotsLeft;

	private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.GetComponent<GunPickup>())
        {
			gunToPickUp = other.gameObject.GetComponent<GunPickup>();
			inRange = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
		// Only leaving the most recently entered pickup clears inRange. Leaving an earlier one
		// keeps it set.
		if (other.gameObject.GetComponent<GunPickup>() == gunToPickUp)
		{
			inRange = false;
		}
    }

    void Start()
	{
		// Starts full for the initially active gun, while the display shows 0 | 0 until an equip
		// or a reload.
		shotsLeft = guns[activeGunNbr].magSize;
		UIAmmoDisplay(0, 0);
	}

	[Client]
	void UIAmmoDisplay(int shotsLeft, int magSize)
	{
		gameObject.GetComponent<HealthDisplay>().ammoText.text = shotsLeft.ToString() + " | " + magSize.ToString();
	}

	void Update()
	{
		timeSinceLastShot += Time.deltaTime;
		reloadTimer -= Time.deltaTime;

		if(isLocalPlayer)
        {
			// Holding the button fires repeatedly, at most once per timeBetweenShots, while the
			// magazine is not empty.
			if (Input.GetMouseButton(0) && isArmed && reloadTimer <= 0 && timeSinceLastShot >= guns[activeGunNbr].timeBetweenShots && shotsLeft > 0)
			{
				LocalShoot();
			}

			if(Input.GetKeyDown(KeyCode.R) && isArmed && reloadTimer <= 0)
            {
				Reload();
            }

			if(Input.GetKeyDown(KeyCode.F) && inRange && gunToPickUp != null)
            {
				EquipWeapon();
            }

			if(Input.GetKeyDown(KeyCode.G))
            {
				DropWeapon();
            }
        }
	}

	[Client]
	public void EquipWeapon()
    {
		// An armed player drops the current gun first, so its pickup is spawned before the switch.
		if (isArmed)
        {
			DropWeapon();
        }

		if(gunToPickUp != null)
        {
			Debug.Log("Equipweapon");
			isArmed = true;
			CmdEquipWeapon(gunToPickUp.gunNbr, gunToPickUp.gameObject);

			guns[activeGunNbr].gameObject.SetActive(false);
			activeGunNbr = gunToPickUp.gunNbr;
			guns[activeGunNbr].gameObject.SetActive(true);
			shotsLeft = guns[activeGunNbr].magSize;
			UIAmmoDisplay(shotsLeft, guns[activeGunNbr].magSize);
			Destroy(gunToPickUp.gameObject);
        }
	}

	[Command]
	void CmdEquipWeapon(int weaponNbr, GameObject gunToPickUp)
    {
		// Rejects out-of-range gun numbers and missing objects, and below that a pickup whose
		// gunNbr differs, so such requests do nothing.
		if (weaponNbr < 0 || weaponNbr >= guns.Count || gunToPickUp == null)
			return;

		GunPickup pickup = gunToPickUp.GetComponent<GunPickup>();
		if (pickup == null || pickup.gunNbr != weaponNbr)
			return;

		isArmed = true;
		activeGunNbr = weaponNbr;
		Destroy(gunToPickUp);
		RpcEquipWeapon(weaponNbr);
    }

	[ClientRpc]
	void RpcEquipWeapon(int weaponNbr)
	{
		isArmed = true;
		// Hides the old gun before changing the index, as EquipWeapon does on the owner.
		guns[activeGunNbr].gameObject.SetActive(false);
		activeGunNbr = weaponNbr;
		guns[activeGunNbr].gameObject.SetActive(true);
	}

	public void DropWeapon()
    {
		if (isArmed && isLocalPlayer)
        {
			CmdDropWeapon();
		}
    }

	[Command]
	public void CmdDropWeapon()
    {
		isArmed = false;

		// gunsToPickUp is indexed by the same gun number as guns. Spawn then creates the pickup on
		// all clients.
		GunPickup newPickup =  Instantiate(gunsToPickUp[activeGunNbr], throwPoint.position, Quaternion.identity);
		newPickup.transform.rotation = throwPoint.rotation;
		newPickup.GetComponent<Rigidbody>().AddForce(Vector3.forward * 0.001f);
		NetworkServer.Spawn(newPickup.gameObject);
		RpcDropWeapon();
	}

	[ClientRpc]
	public void RpcDropWeapon()
    {
		if (isLocalPlayer)
		{
			UIAmmoDisplay(0, 0);
		}

		isArmed = false;
		guns[activeGunNbr].gameObject.SetActive(false);
	}

	[Client]
	void Reload()
	{
		// Refills at once. The timer blocks firing and further reloads for reloadTime seconds.
		reloadTimer = guns[activeGunNbr].reloadTime;
		shotsLeft = guns[activeGunNbr].magSize;
		UIAmmoDisplay(shotsLeft, guns[activeGunNbr].magSize);
	}

	[Client]
	void LocalShoot()
	{
		timeSinceLastShot = 0;
		shotsLeft -= 1;
		List<Quaternion> rotations = new List<Quaternion>();

		UIAmmoDisplay(shotsLeft, guns[activeGunNbr].magSize);
		// One bullet per spawn point, with rotations collected in the same order so that receivers
		// can match them by index.
		for (int i = 0; i < guns[activeGunNbr].bulletSpawnPoints.Count; i++)
		{
			GameObject bullet = Instantiate(guns[activeGunNbr].bulletPrefab, guns[activeGunNbr].bulletSpawnPoints[i].transform.position, Quaternion.identity);
			bullet.transform.rotation = guns[activeGunNbr].bulletSpawnPoints[i].transform.rotation;
			bullet.GetComponent<Bullet>().damage = (int)guns[activeGunNbr].damage;
			rotations.Add(guns[activeGunNbr].bulletSpawnPoints[i].transform.rotation);
			Destroy(bullet, 5f);
		}
        CmdShoot(rotations);
    }

	[Command]
	void CmdShoot(List<Quaternion> rotation)
	{
		RpcShoot(rotation);
	}

	[ClientRpc]
	void RpcShoot(List<Quaternion> rotations)
	{
		// The owner already spawned these bullets in LocalShoot. Other clients use their own spawn
		// point positions with the rotations sent, where index i matches spawn point i.
		if(!isLocalPlayer)
        {
			for (int i = 0; i < rotations.Count; i++)
			{
				GameObject bullet = Instantiate(guns[activeGunNbr].bulletPrefab, guns[activeGunNbr].bulletSpawnPoints[i].transform.position, Quaternion.identity);
				bullet.transform.rotation = rotations[i];
				bullet.GetComponent<Bullet>().isLocal = false;
				Destroy(bullet, 5f);
			}
		}
	}
}

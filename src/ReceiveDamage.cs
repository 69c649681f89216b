/*
 * Tracks a networked object's health and sends damage and respawn through Mirror. TakeDamage and
 * Respawn call the ClientRpc directly on the server, or relay it through a Command from a client,
 * so every client applies the change. Health is a SyncVar whose hook routes the HealthDisplay text
 * and bar update the same way. When health reaches zero, the object either goes to KillPlayer or
 * is reset to maxHealth and moved back to where it started.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ReceiveDamage : NetworkBehaviour
{
    [SyncVar(hook = nameof(UpdateHealth))]
    private int currentHealth;

    [SerializeField]
    private int maxHealth = 10;

    [SerializeField]
    private string enemyTag;

    [SerializeField]
    private bool destroyOnDeath = false;

    private Vector3 initialPosition;



    [Client]
    private void Start()
    {
        // Each instance starts at full health. The spawn position is stored here so RpcRespawn can
        // return the object to it later.
        currentHealth = maxHealth;
        if (GetComponent<HealthDisplay>())
        {
            gameObject.GetComponent<HealthDisplay>().hpText.text = currentHealth + " | " + maxHealth;
        }
        initialPosition = transform.position;
        if (gameObject.GetComponent<HealthDisplay>() && isLocalPlayer)
        {
            // Only the locally owned player activates its health UI panel.
            gameObject.GetComponent<HealthDisplay>().UIParent.SetActive(true);
        }
    }

    private void Respawn()
    {
        GetComponent<WeaponController>().DropWeapon();
        if (isServer)
        {
            RpcRespawn();
        }
        else
        {
            CmdRespawn();
        }
    }

    [Command(requiresAuthority = false)]
    private void CmdRespawn()
    {
        RpcRespawn();
    }

    [ClientRpc]
    private void RpcRespawn()
    {
        CharacterController controller = GetComponent<CharacterController>();
        // The CharacterController is disabled around the teleport because an enabled controller
        // can override a direct transform.position change. Re-enabling it restores movement.
        controller.enabled = false;
        controller.transform.position = initialPosition;
        controller.enabled = true;
    }

    //Command because client can only change its own currentHealth
    public void TakeDamage(int damage)
    {
        if (isServer)
        {
            RpcTakeDamage(damage);
        }
        else
        {
            CmdTakeDamage(damage);
        }
    }

    [Command(requiresAuthority = false)]
    public void CmdTakeDamage(int damage)
    {
        RpcTakeDamage(damage);
    }

    //ClientRpc because all clients should see the damage when, for example, a rocket strikes an enemy
    [ClientRpc]
    public void RpcTakeDamage(int damage)
    {
        // Example: with currentHealth 3 and damage 5, health becomes -2 and the check below
        // passes. If destroyOnDeath is false, health resets to maxHealth (10 by default) before
        // Respawn moves the object.
        currentHealth = currentHealth - damage;
        if (currentHealth <= 0)
        {
            if (destroyOnDeath)
            {
                KillPlayer();
                // The early return skips the health reset and respawn for an object being removed.
                return;
            }
            currentHealth = maxHealth;
            Respawn();
        }
    }

    // Command because server should check if something else is necessary 
    private void UpdateHealth(int oldHealth, int newHealth)
    {
        // The hook uses the same routing as TakeDamage: the server calls the Rpc directly, and a
        // client goes through the Command.
        if (isServer)
        {
            RpcUpdateHealth(oldHealth, newHealth);
        }
        else
        {
            CmdUpdateHealth(oldHealth, newHealth);
        }
    }

    [Command(requiresAuthority = false)]
    private void CmdUpdateHealth(int oldHealth, int newHealth)
    {
        RpcUpdateHealth(oldHealth, newHealth);

    }

    [ClientRpc]
    private void RpcUpdateHealth(int oldHealth, int newHealth)
    {
        if (GetComponent<HealthDisplay>())
        {
            // The text shows current then max health, e.g. "7 | 10". It reads the currentHealth
            // field rather than the newHealth argument.
            gameObject.GetComponent<HealthDisplay>().hpText.text = currentHealth + " | " + maxHealth;
            gameObject.GetComponent<HealthDisplay>().HandleHealthUpdated(currentHealth, maxHealth);
        }
    }

    [Command(requiresAuthority = false)]
    private void KillPlayer()
    {
        Destroy(gameObject);
    }
}

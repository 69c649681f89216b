/*
 * Fires a projectile when the owning client presses the left mouse button, so that every machine
 * runs its own copy. The owner spawns its copy at once and sends its position and network time to
 * the server. The server spawns a copy and relays the shot to the other clients. Each receiver
 * passes the time elapsed since firing to Initialize, so its copy can catch up to the owner's.
 */
using Mirror;
using UnityEngine;

namespace FirstGearGames.Mirrors.SyncingProjectiles
{
    public class Player : NetworkBehaviour
    {
        [Tooltip("Projectile prefab.")]
        [SerializeField]
        private Projectile _projectilePrefab;

        private void Update()
        {
            ClientUpdate();
        }

        private void ClientUpdate()
        {
            if (!base.isClient)
                return;

            Fire();
        }

        private void Fire()
        {
            if (!base.hasAuthority)
                return;

            if (!Input.GetKeyDown(KeyCode.Mouse0))
                return;

            //Spawn on players computer immediately.
            if (!base.isServer)
                Instantiate(_projectilePrefab, transform.position, Quaternion.identity).Initialize(0f);

            // On a host isServer is true, so the local spawn above is skipped and this command
            // alone spawns the host's copy.
            CmdFire(transform.position, NetworkTime.time);
        }

        [Command]
        private void CmdFire(Vector3 position, double networkTime)
        {
            // Example: fired at network time 10.00 and handled at 10.12 gives a delay of 0.12
            // seconds.
            double delay = NetworkTime.time - networkTime;
            Instantiate(_projectilePrefab, position, Quaternion.identity).Initialize((float)delay);

            RpcFire(position, networkTime);
        }

        [ClientRpc]
        private void RpcFire(Vector3 position, double networkTime)
        {
            //Ignore if owner of projectile, else spawn localy.
            if (base.hasAuthority)
                return;

            double delay = NetworkTime.time - networkTime;
            Instantiate(_projectilePrefab, position, Quaternion.identity).Initialize((float)delay);
        }

    }


}

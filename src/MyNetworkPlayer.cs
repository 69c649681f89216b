/*
 * Drives a networked player that moves, looks with the mouse and fires on its owning machine. A
 * non-host client shows its own bullet at once and asks the server to fire. The server spawns its
 * own copy and tells every other client to spawn a non-damaging echo. Each machine therefore
 * creates its bullets locally instead of syncing one networked object.
 */
using UnityEngine;
using Mirror;

public class MyNetworkPlayer : NetworkBehaviour
{
    [SerializeField] private CharacterController controller;


    private Camera cam;

    [SerializeField] private Transform playerBody;

    [SerializeField] private GameObject camPos;

    private Vector3 velocity;

    public Transform groundCheck;
    public LayerMask groundMask;

    private bool isGrounded;
    public float speed = 12f;

    public float gravity = -9.81f;
    public float groundDistance = 0.4f;
    public float jumpHeight = 5;
    public float mouseSens = 100f;

    /// <summary>
    /// Accumulated pitch in degrees, which Move keeps within -90 to 90.
    /// </summary>
    private float xRotation;
    private float yRotation;

    [SerializeField] private Bullet bulletPrefab;

    // Update is called once per frame
    void Update()
    {
        if (!hasAuthority)
        {
            return;
        }
        Move();
        Fire();
    }

    private void Fire()
    {
        if (!hasAuthority)
        {
            return;
        }

        if (!Input.GetKeyDown(KeyCode.Mouse0))
        {
            return;
        }

        // The host skips this because its CmdFire runs on the server directly, and that server
        // copy is the bullet it sees.
        if (!isServer)
        {
            Instantiate(bulletPrefab, transform.position, transform.rotation);
        }

        CmdFire(transform.position, NetworkTime.time);
    }

    [Command]
    void CmdFire(Vector3 position, double networkTime)
    {
        float timePassed = (float)(NetworkTime.time - networkTime);
        // The rotation comes from this object on the server at that moment, since only the
        // position is sent.
        var bullet = Instantiate(bulletPrefab, position, transform.rotation);
        // Only the host's own shot deals damage here; a client's shot hits with its own copy.
        bullet.isLocal = isLocalPlayer;

        RpcFire(position, networkTime);
    }

    [ClientRpc]
    void RpcFire(Vector3 position, double networkTime)
    {
        // The owning client already spawned its bullet in Fire, and on the host the server copy
        // stands in, so both skip here.
        if (hasAuthority)
        {
            return;
        }

        float timePassed = (float)(NetworkTime.time - networkTime);
        var bullet = Instantiate(bulletPrefab, position, transform.rotation);
        bullet.isLocal = false;
    }

    /// <summary>
    /// Update calls it for the player with authority, so the movement runs on the owner.
    /// </summary>
    private void Move()
    {
        if (isLocalPlayer && controller != null)
        {
            isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

            if (isGrounded && velocity.y < 0)
            {
                velocity.y = -2f;
            }

            velocity.y += gravity * Time.deltaTime;

            controller.Move(velocity * Time.deltaTime);
            if (Input.GetButtonDown("Jump") && isGrounded)
            {
                velocity.y += jumpHeight;
            }

            float x = Input.GetAxis("Horizontal");
            float z = Input.GetAxis("Vertical");

            Vector3 move = transform.right * x + transform.forward * z;

            controller.Move(move * speed * Time.deltaTime);

            float mouseX = Input.GetAxis("Mouse X") * mouseSens * Time.deltaTime;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSens * Time.deltaTime;
            // For example, a Mouse Y of 0.5 with sensitivity 100 and a 0.02 s frame tilts the view
            // up by 1 degree.
            xRotation -= mouseY;
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);

            // Pitch goes on the body child and yaw on the root, so turning sideways also turns the
            // movement axes.
            playerBody.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            transform.Rotate(Vector3.up * mouseX);
        }
    }
}

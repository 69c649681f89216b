/*
 * Moves the local player with gravity, ground checks and the keyboard axes. When the player gains
 * authority, it locks the cursor and moves the main camera onto the player's body at camPos.
 */
using UnityEngine;
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    [SerializeField] private CharacterController controller;

    private Vector3 velocity;

    public Transform playerBody;
    public Transform groundCheck;
    public LayerMask groundMask;

    private float xRotation = 0;
    public float mouseSens = 100f;

    public float speed = 12f;

    public float gravity = -9.81f;
    public float groundDistance = 0.4f;
    public float jumpHeight = 5;

    private bool isGrounded;

   
    public Camera playerCam;

    [SerializeField] private GameObject camPos;

    /// <summary>
    /// Runs on each client, and only the local player moves, from that client's own input.
    /// </summary>
    private void Move()
    {
        if (isLocalPlayer && controller != null)
        {
            isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

            // The slight downward speed keeps the controller on the ground, so the next sphere
            // check keeps succeeding.
            if (isGrounded && velocity.y < 0)
            {
                velocity.y = -2f;
            }

            velocity.y += gravity * Time.deltaTime;

            controller.Move(velocity * Time.deltaTime);
            // The jump speed is added after this frame's vertical move, so it takes effect on the
            // next frame.
            if (Input.GetButtonDown("Jump") && isGrounded)
            {
                velocity.y += jumpHeight;
            }

            float x = Input.GetAxis("Horizontal");
            float z = Input.GetAxis("Vertical");

            Vector3 move = transform.right * x + transform.forward * z;

            controller.Move(move * speed * Time.deltaTime);
        }
    }

    public override void OnStartAuthority()
    {
        Cursor.lockState = CursorLockMode.Locked;
        controller = gameObject.GetComponent<CharacterController>();

        playerCam = Camera.main;

        // Parenting the main camera to playerBody makes it follow the player's turns and moves;
        // only its position is set here, not its rotation.
        playerCam.transform.SetParent(playerBody.transform);
        playerCam.transform.position = camPos.transform.position;
    }
    [ClientCallback]
    private void Update()
    {
        // Moves the local player every frame the client runs.
        Move();
    }
}

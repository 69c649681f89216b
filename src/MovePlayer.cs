/*
 * Moves the local player with a CharacterController. Gravity builds up in a vertical velocity, a
 * sphere check at groundCheck detects the ground, and the keyboard axes move the player relative
 * to its facing.
 */
using UnityEngine;
using Mirror;

public class MovePlayer : NetworkBehaviour
{
    [SerializeField] private float speed = 6f;
    private Vector3 velocity;
    public float gravity = -9.81f;
    public Transform groundCheck;
    public float groundDistance = 0.4f;
    public LayerMask groundMask;
    public float jumpHeight = 5;
    private bool isGrounded;
    CharacterController controller;
    // Start is called before the first frame update
    void Start()
    {
        controller = gameObject.GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isLocalPlayer)
        {
            isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

            // A small negative value instead of zero keeps the controller pressed onto the ground,
            // so the next sphere check still finds it.
            if (isGrounded && velocity.y < 0)
            {
                velocity.y = -2f;
            }

            // With the default gravity and a 0.02 s frame, vertical speed drops by about 0.196
            // each frame.
            velocity.y += gravity * Time.deltaTime;

            controller.Move(velocity * Time.deltaTime);
            // The jump is added after this frame's vertical move, so it shows from the next frame.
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
}

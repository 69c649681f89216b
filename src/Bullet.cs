/*
 * Launches a projectile along its forward axis at launchForce when it starts, and applies its
 * damage to a collider carrying the configured tag, but only when this copy is local.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private float launchForce = 10f;
    private Rigidbody rb;
    [SerializeField] private string enemyTag;
    public int damage = 1;
    public bool isLocal = true;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = transform.forward * launchForce;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Echo copies spawned for other players' shots have isLocal false, so they still fly and
        // collide but deal no damage.
        if (other.tag == enemyTag && isLocal)
        {
            other.gameObject.GetComponent<ReceiveDamage>().TakeDamage(damage);
        }
    }
}

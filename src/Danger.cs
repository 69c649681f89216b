/*
 * Hits any collider whose object has a ReceiveDamage component with a fixed damage amount,
 * whatever its tag.
 */
using UnityEngine;

public class Danger : MonoBehaviour
{
    public  int damage = 100;
    public string enemyTag;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<ReceiveDamage>())
        {
            other.gameObject.GetComponent<ReceiveDamage>().TakeDamage(damage);
        }
    }
}

/*
 * Holds the player's health, armor and ammo UI references and drives only the health bar, filling
 * it by the share of maximum health left.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class HealthDisplay : NetworkBehaviour
{
    [SerializeField] private ReceiveDamage health;
    [SerializeField] public GameObject UIParent;
    [SerializeField] public Image healthBarImage;
    [SerializeField] public Text hpText;
    [SerializeField] public Image ArmorImage;
    [SerializeField] public Text armorText;
    [SerializeField] public Image AmmoImage;
    [SerializeField] public Text ammoText;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }


    /// <summary>
    /// Casting before dividing keeps the fraction, so 30 of 100 gives 0.3 rather than integer 0.
    /// </summary>
    public void HandleHealthUpdated(int currentHealth, int maxHealth)
    {
        healthBarImage.fillAmount = (float)currentHealth / maxHealth;
    }
}

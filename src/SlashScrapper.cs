using UnityEngine;

/// <summary>
/// Sits on Slash: what the player gets back from scrapping a part heals Slash as well, up to his
/// maximum health.
/// </summary>
[RequireComponent(typeof(Enemy_CharacterController))]
public class SlashScrapper : MonoBehaviour
{
    private static SlashScrapper _instance;

    private Enemy_CharacterController slash;

    void Awake()
    {
        _instance = this;
        slash = GetComponent<Enemy_CharacterController>();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Does nothing when Slash is not in the level, or is already dead.
    /// </summary>
    public static void Scrapped(int amount)
    {
        if (_instance != null && _instance.slash.currentHealth > 0)
        {
            _instance.slash.currentHealth = Mathf.Min(_instance.slash.currentHealth + amount, _instance.slash.maxHealth);
        }
    }
}

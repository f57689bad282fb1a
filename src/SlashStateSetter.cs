using UnityEngine;

/// <summary>
/// Sits on Slash, so that cinematic events can set Slash's state without holding a reference to
/// him.
/// </summary>
[RequireComponent(typeof(Enemy_CharacterController))]
public class SlashStateSetter : MonoBehaviour
{
    private static SlashStateSetter _instance;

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

    public static void SetFall()
    {
        _instance.slash.SetFall();
    }

    public static void SetState(EnemyState state)
    {
        _instance.slash.SetState(state);
    }
}

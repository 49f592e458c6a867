// Replacement for the outside first-person kit's player: its health.
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100f;

    public void ApplyDamage(float damage, Transform attacker, bool isMeleeDamage)
    {
        hitPoints -= damage;
    }
}

using UnityEngine;

/// <summary>
/// Damage is a whole number here, unlike the float damage values that HitPoint receives.
/// </summary>
public class DamageBase : MonoBehaviour
{
    public GameObject Effect;    //Effects for the hitted

    [HideInInspector]
    public GameObject Owner;        //This automatically set when trigger the weapon
    public int Damage = 20;        // Damage given when the weapons hits the enemy

    /// <summary>
    /// Only objects tagged Enemy count as targets by default.
    /// </summary>
    public string[] TargetTag = { "Enemy" };

}

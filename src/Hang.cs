using UnityEngine;

/// <summary>
/// Sits on a soldier enemy; ShipEnemy sets isDie when the enemy dies.
/// </summary>
public class Hang : MonoBehaviour
{
    public bool isDie;
}

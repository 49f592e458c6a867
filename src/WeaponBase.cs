using UnityEngine;

public class WeaponBase : MonoBehaviour
{
    [HideInInspector]
    public GameObject Owner;        //This automatically set when trigger the weapon
    [HideInInspector]
    public GameObject Target;        //This automatically set when trigger the weapon

    public bool RigidbodyProjectile;
    public Vector3 TorqueSpeedAxis;
    public GameObject TorqueObject;

    /// <summary>
    /// The default target list holds only the Enemy tag. Add tags here to widen it.
    /// </summary>
    public string[] TargetTag = { "Enemy" };

}

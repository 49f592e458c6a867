using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One aiming handler of the car's weapons; WeaponController sets which ones aim and shows their
/// crosshairs.
/// </summary>
public class WeaponMovementHandler : MonoBehaviour
{
    public bool IsAiming;
    public Image currentCrosshair;
}

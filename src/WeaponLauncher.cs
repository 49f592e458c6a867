using UnityEngine;

/// <summary>
/// Launches copies of Missile from this launcher, handing on who fired them and at what.
/// </summary>
public class WeaponLauncher : WeaponBase
{
    public GameObject Missile;

    public void Shoot()
    {
        GameObject missile = Instantiate(Missile, transform.position, transform.rotation);

        // ====== Owner is the car this launcher is mounted on ======
        WeaponBase weapon = missile.GetComponent<WeaponBase>();
        if (weapon)
        {
            weapon.Owner = transform.root.gameObject;
            weapon.Target = Target;
        }
        DamageBase damage = missile.GetComponent<DamageBase>();
        if (damage)
        {
            damage.Owner = transform.root.gameObject;
        }
    }
}

using UnityEngine;

/// <summary>
/// Fires one bullet as a ray along its forward; a hit on a target deals Damage to its HitPoint, or
/// else to the CarFSM it belongs to.
/// </summary>
public class BulletLuncher : DamageBase
{
    private RaycastHit hitInfo;

    public void OnShoot()
    {
        if (Physics.Raycast(transform.position, transform.forward, out hitInfo, 200f) && System.Array.IndexOf(TargetTag, hitInfo.collider.tag) >= 0)
        {
            HitPoint hitPoint = hitInfo.collider.GetComponent<HitPoint>();
            if (hitPoint)
            {
                hitPoint.ApplyDamage(Damage, false);
            }
            else
            {
                CarFSM car = hitInfo.collider.GetComponentInParent<CarFSM>();
                if (car)
                {
                    car.OnGetHit(Damage);
                }
            }
            if (Effect)
            {
                Instantiate(Effect, hitInfo.point, Quaternion.identity);
            }
        }
    }
}

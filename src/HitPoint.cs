/*
 * Passes hits and nearby contacts of a body part to the ShipEnemy above it in the hierarchy.
 * Damage calls send a value and this transform to the parent's getDamage. When doDetect turns
 * detection on, trigger entries raise the parent's alert or pass it to an NPC that is not yet
 * alerted.
 */
using UnityEngine;

public class HitPoint : MonoBehaviour
{
    bool canDetectPlayer = false;
    bool canAllowAlert = false;
    bool canAlertOthers = false;

    public ShipEnemy _Parent;
    public bool isBombDie;
    public float Damage = 25;

    void OnTriggerEnter(Collider Coll)
    {
        // While alert spreading is allowed, any trigger entry enables passing the alert on to
        // NPCs.
        if (canAllowAlert)
        {
            canAlertOthers = true;
        }

        if (canDetectPlayer && Coll.tag == "Player")
        {
            _Parent.CanAlert(true);
        }

        if (canDetectPlayer && Coll.tag == "Car")
        {
            _Parent.setTarget(Coll.gameObject);
            _Parent.CanAlert(true);
        }
        else if (_Parent.statusAlert() && canAlertOthers && Coll.tag == "NPC" && !Coll.gameObject.GetComponent<HitPoint>()._Parent.statusAlert())
        {
            Coll.gameObject.GetComponent<HitPoint>()._Parent.CanAlert(true);
        }
    }

    public void doDetect(float radius, bool value, bool alertOthers)
    {
        canDetectPlayer = value;
        canAllowAlert = alertOthers;
        // The sphere's radius sets the detection range, and the sphere is enabled only while
        // detection is on.
        GetComponent<SphereCollider>().radius = radius;
        GetComponent<SphereCollider>().enabled = value;
    }

    // allow ai to alert other friend ai
    public void alertOthers(bool value)
    {
        canAlertOthers = value;
    }

    void Awake()
    {
        _Parent = GetComponentInParent<ShipEnemy>();
    }

    public void ApplyDamage(bool isGrenade)
    {
        _Parent.getDamage(Damage, transform, isGrenade);
    }

    public void ApplyDamage(float _weaponDamage, bool isGrenade)
    {
        if (isBombDie) return;
        
        // Head parts always deal their own Damage, so a 10 point weapon hit on a head still sends
        // 25 by default.
        if (gameObject.tag == "Head")
        {
            _Parent.getDamage(Damage, transform, isGrenade);
        }
        else
        {
            _Parent.getDamage(_weaponDamage, transform, isGrenade);
        }
    }
}

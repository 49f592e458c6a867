/*
 * Checks the ShipEnemy soldiers in small scenes: setup on load, patrol and idle movement, alerting
 * by the player and between soldiers, firing at the player car, damage through HitPoint parts,
 * death with its ragdoll and loose gun, and damage from being run over. Tests drive time with
 * SceneDriver.Play or Frame and read public fields, the NavMeshAgent and the Animator; sounds are
 * checked through SceneTest.Output, which captures the console, where each sound appears as a line
 * such as "Guard plays rifle".
 */
using System;
using System.Linq;
using Greyman;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SoldierTests : SceneTest
{
    /// <summary>
    /// The trailing vectors become the soldier's waypoints (the walker's CurrentWaypoints check
    /// shows this), so this helper gives a single waypoint on the spawn point.
    /// </summary>
    static ShipEnemy Soldier(string name, Vector3 position, ShipEnemy.Movement movement = ShipEnemy.Movement.IDLE)
    {
        return ExampleScene.Soldier(name, position, movement, position);
    }

    static HitPoint Head(ShipEnemy enemy)
    {
        return enemy.transform.Find("Head").GetComponent<HitPoint>();
    }

    [Fact]
    public void SpawnedEnemiesSetUpThenWalkersPatrolAndOthersIdle()
    {
        ExampleScene.Level();
        ExampleScene.PlayerCar(new Vector3(0f, 0f, -60f));
        ShipEnemy walker = ExampleScene.Soldier("Walker", Vector3.zero, ShipEnemy.Movement.WALKER, Vector3.zero, new Vector3(0f, 0f, 6f));
        // The guard's only waypoint is 10 units off, yet as an IDLE soldier it must still be at
        // its spawn point with zero speed at the end.
        ShipEnemy guard = ExampleScene.Soldier("Guard", new Vector3(20f, 0f, 0f), ShipEnemy.Movement.IDLE, new Vector3(20f, 0f, 10f));
        ShipEnemy late = Soldier("Late", new Vector3(-20f, 0f, 0f));
        walker.StayTime = 1f;
        // The delayed alert of 1 s must not have fired at 0.5 s but must have fired by 1.5 s.
        late.AlertDelayed = true;
        late.alertDelayedTime = 1f;
        ExampleScene.Load();
        Assert.Equal(("MuzzleFlash", false, "Model 16 Assault Rifle"), (walker.Muzzle.name, walker.Muzzle.activeSelf, walker.GunObject.name));
        Assert.Equal(new[] { Vector3.zero, new Vector3(0f, 0f, 6f) }, walker.CurrentWaypoints);
        SphereCollider detector = walker.Detector.GetComponent<SphereCollider>();
        Assert.Equal((true, 4f), (detector.enabled, detector.radius));
        Assert.Same(walker.Textures[walker.selectedTexture], walker.bodyMeshes[0].material.mainTexture);

        SceneDriver.Play(0.5f);
        // The indicator's targets are expected in creation order: walker, guard, late.
        Assert.Equal(new[] { walker.transform, guard.transform, late.transform }, OffScreenIndicator.instance.targets);
        Assert.False(late.Alerted);
        SceneDriver.Play(1f);
        Assert.True(late.Alerted);
        Assert.InRange(walker.transform.position.z, 0.5f, 5.5f);
        Assert.Equal(walker.walkSpeed, walker.GetComponent<NavMeshAgent>().speed);
        // With StayTime 1, the walker is expected to stand at its far waypoint with zero speed at
        // 4.5 s, and to be heading back to the origin by 5.5 s.
        SceneDriver.Play(3f);
        Assert.Equal(0f, walker.GetComponent<NavMeshAgent>().speed);
        SceneDriver.Play(1f);
        Assert.Equal(Vector3.zero, walker.GetComponent<NavMeshAgent>().destination);
        Assert.Equal(new Vector3(20f, 0f, 0f), guard.transform.position);
        Assert.Equal(0f, guard.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void CarsAndPlayersInRangeAlertEnemiesThatAlertOtherNpcsUntilSetNormal()
    {
        WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, -30f));
        ShipEnemy first = Soldier("First", Vector3.zero);
        ShipEnemy second = Soldier("Second", new Vector3(20f, 0f, 0f));
        ShipEnemy third = Soldier("Third", new Vector3(-20f, 0f, 0f));
        ShipEnemy fourth = Soldier("Fourth", new Vector3(-40f, 0f, 0f));
        third.canAlertOther = false;
        GameObject walker = ExampleScene.Make("Walker", new Vector3(-20f, 0f, 30f), null, "Player");
        walker.AddComponent<SphereCollider>();
        ExampleScene.Load();
        // The player starts 30 away; moving it to 5 from First alerts First and makes the player
        // its target.
        SceneDriver.Play(0.25f);
        player.transform.position = new Vector3(0f, 0f, -5f);
        SceneDriver.Play(0.25f);
        Assert.True(first.Alerted);
        Assert.Same(player.transform, first.PlayerTaregt);
        Assert.False(second.Alerted);
        // Second, moved to 7 from First, is alerted by First; Third has canAlertOther off, so a
        // Player-tagged object 4 from it is needed to alert it.
        second.transform.position = new Vector3(7f, 0f, 0f);
        SceneDriver.Play(0.25f);
        Assert.True(second.Alerted);
        walker.transform.position = new Vector3(-20f, 0f, 4f);
        SceneDriver.Play(0.25f);
        Assert.True(third.Alerted);

        // setNormalState is expected to take effect at once, without a frame: not alerted,
        // detector collider off. The player is then put 3 from Second, and Second must stay
        // normal.
        second.setNormalState();
        Assert.False(second.Alerted || second.Detector.GetComponent<SphereCollider>().enabled);
        player.transform.position = new Vector3(7f, 0f, -3f);
        SceneDriver.Play(0.25f);
        Assert.False(second.Alerted);
        // Fourth moves to 7 from Third, the same gap that let First alert Second, but Third cannot
        // alert others, so Fourth stays calm.
        fourth.transform.position = new Vector3(-27f, 0f, 0f);
        SceneDriver.Play(0.25f);
        Assert.False(fourth.Alerted);
    }

    [Fact]
    public void AlertedFollowerClosesInAndFiresAtTheCarDamagingItWithEachHit()
    {
        WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, 8f));
        ShipEnemy enemy = Soldier("Guard", Vector3.zero);
        enemy.fireRate = 0.5f;
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        enemy.CanAlert(true);
        // At a fireRate of 0.5 s, 4 s allows at most 8 shots; at least 2 are required. Each shot
        // must take 0.5 from the player's 100 hit points, so 6 shots leave 97.
        string heard = Output(() => SceneDriver.Play(4f));
        int shots = heard.Split('\n').Count(line => line == "Guard plays rifle");
        Assert.InRange(shots, 2, 8);
        Assert.Equal(100f - 0.5f * shots, player.GetComponent<FPSPlayer>().hitPoints);
        Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 4f, 5f);
        // After 2 more seconds the follower's destination must be the player car's position.
        SceneDriver.Play(2f);
        Assert.Equal(player.transform.position, enemy.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void AlertedWalkersMoveToFireElsewhereOrCrouchAtTheirWaypoint()
    {
        // A fixed seed makes the mover's random choices, and so the result, repeat from run to
        // run.
        Random.InitState(7);
        WeaponController player = ExampleScene.PlayerCar(Vector3.zero);
        ShipEnemy mover = Soldier("Mover", new Vector3(0f, 0f, -4.5f), ShipEnemy.Movement.WALKER);
        mover.timeToChangePosition = 1f;
        mover.sphereRadius = 20f;
        ShipEnemy croucher = Soldier("Croucher", new Vector3(0f, 0f, 4.5f), ShipEnemy.Movement.WALKER);
        croucher.AlertMotions = ShipEnemy.AlertBehaviour.CROUCHER;
        // The croucher's 100 s interval is longer than the 80 frames of 0.125 s (10 s), so it must
        // never change position and must stay crouched (State_ID 4) at its spawn point.
        croucher.timeToChangePosition = 100f;
        ExampleScene.Load();
        float farthest = 0f;
        string heard = Output(() =>
        {
            for (int i = 0; i < 80; i++)
            {
                SceneDriver.Frame(0.125f);
                // The largest distance reached must exceed 6, although the mover starts 4.5 from
                // the player.
                farthest = Math.Max(farthest, Vector3.Distance(mover.transform.position, player.transform.position));
            }
        });
        Assert.True(mover.Alerted && croucher.Alerted);
        Assert.True(farthest > 6f);
        Assert.Contains("Mover plays rifle", heard);
        Assert.Equal(new Vector3(0f, 0f, 4.5f), croucher.transform.position);
        Assert.Equal(4f, croucher.GetComponent<Animator>().GetFloat("State_ID"));
        Assert.Contains("Croucher plays rifle", heard);
    }

    [Fact]
    public void WeaponHitsTakeHealthPlayAHitAndAlert()
    {
        ShipEnemy enemy = Soldier("Guard", Vector3.zero);
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        // A hit of 10 on the detector's HitPoint takes 100 down to 90, and exactly one of the
        // three hit flags on the Animator must be set.
        string heard = Output(() => enemy.Detector.GetComponent<HitPoint>().ApplyDamage(10f, false));
        Assert.Equal(90f, enemy.TotalHelath);
        Assert.Contains("Guard plays grunt", heard);
        Animator anim = enemy.GetComponent<Animator>();
        Assert.Single(new[] { "Hit_1", "Hit_2", "Hit_3" }, anim.GetBool);
        Assert.True(enemy.Alerted);
    }

    [Fact]
    public void HeadsDealTheirOwnDamageAndBombOnlyPointsIgnoreWeapons()
    {
        ShipEnemy enemy = Soldier("Guard", Vector3.zero);
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        HitPoint head = Head(enemy);
        // A head hit of 60 takes health from 100 to 75, so the head deals 25 of its own whatever
        // the weapon. Once isBombDie is set, a weapon hit changes nothing, while a bomb hit still
        // takes 25, leaving 50.
        head.ApplyDamage(60f, false);
        Assert.Equal(75f, enemy.TotalHelath);
        head.isBombDie = true;
        head.ApplyDamage(60f, false);
        Assert.Equal(75f, enemy.TotalHelath);
        head.ApplyDamage(true);
        Assert.Equal(50f, enemy.TotalHelath);
    }

    [Fact]
    public void EnemyDiesAtExactlyZeroHealthLeavingARagdollALooseGunAndArrows()
    {
        LevelHandler level = ExampleScene.Level();
        ShipEnemy enemy = Soldier("Guard", new Vector3(3f, 0f, 4f));
        enemy.destroyTime = 2f;
        GameObject arrow = ExampleScene.Make("Arrow", new Vector3(0f, 1f, 0f), enemy.transform);
        ArrowObject stuck = arrow.AddComponent<ArrowObject>();
        stuck.myRigidbody = arrow.AddComponent<Rigidbody>();
        stuck.myRigidbody.isKinematic = true;
        stuck.myBoxCol = arrow.AddComponent<BoxCollider>();
        stuck.myBoxCol.isTrigger = true;
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        // Three bomb hits on the head take 25 each, leaving 25, so the fourth must land on exactly
        // 0 and kill; the killing hit plays the death cry without a grunt.
        for (int i = 0; i < 3; i++)
        {
            Head(enemy).ApplyDamage(true);
        }
        Assert.False(enemy.Dead);
        string heard = Output(() => Head(enemy).ApplyDamage(true));
        GameObject gun = enemy.GunObject;
        Assert.Equal((true, 0f), (enemy.Dead, enemy.TotalHelath));
        Assert.Contains("Guard plays death cry", heard);
        Assert.DoesNotContain("grunt", heard);
        Assert.True(enemy.GetComponent<NavMeshAgent>().isStopped);
        // The gun must come loose with a Rigidbody and a convex MeshCollider, and the arrow stuck
        // in the body must be unparented, retagged Usable and made physical.
        Assert.Null(gun.transform.parent);
        Assert.True(gun.GetComponent<Rigidbody>() && gun.GetComponent<MeshCollider>().convex);
        Assert.Empty(OffScreenIndicator.instance.targets);
        Assert.True(enemy.GetComponentInChildren<Hang>().isDie);
        Assert.False(enemy.Detector.activeSelf || enemy.circle.activeSelf || enemy.GetComponent<Collider>().enabled || enemy.enabled);
        Assert.Equal(1, level.enemyKillCount);
        Assert.True(enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Death"));
        RagdolSettings ragdoll = Object.FindObjectOfType<RagdolSettings>();
        Assert.Equal(enemy.transform.position, ragdoll.transform.position);
        Assert.Same(ragdoll.transform.Find("Body"), ragdoll.bodyMesh.transform);
        Assert.Same(enemy.Textures[enemy.selectedTexture], ragdoll.bodyMesh.material.mainTexture);
        RemoveBody remover = ragdoll.GetComponent<RemoveBody>();
        Assert.Equal((true, 2f), (remover.enabled, remover.bodyStayTime));
        Assert.Equal((null, "Usable"), (arrow.transform.parent, arrow.tag));
        Assert.True(stuck.falling && !stuck.myRigidbody.isKinematic && !stuck.myBoxCol.isTrigger);

        // One frame later the soldier object must be destroyed while its gun and ragdoll remain;
        // with destroyTime and bodyStayTime at 2, both must be gone after 2 more seconds.
        SceneDriver.Frame(0.125f);
        Assert.False(enemy);
        Assert.True(gun && ragdoll);
        SceneDriver.Play(2f);
        Assert.False(gun || ragdoll);
    }

    [Fact]
    public void CarsRunningOverEnemiesDeal50UnderSpeed30AndKillFromIt()
    {
        LevelHandler level = ExampleScene.Level();
        WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, -20f));
        ShipEnemy slow = Soldier("Slow", Vector3.zero);
        ShipEnemy fast = Soldier("Fast", new Vector3(20f, 0f, 0f));
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        RCC_CarControllerV3 driving = player.GetComponent<RCC_CarControllerV3>();
        // The player is put 1.5 in front of each soldier. At speed 29 the hit takes 50 from 100
        // and does not kill; at 30 it kills Fast outright, which leaves the indicator and tests
        // false within the same 0.25 s.
        driving.speed = 29f;
        player.transform.position = new Vector3(0f, 0f, -1.5f);
        SceneDriver.Play(0.25f);
        Assert.Equal((50f, false, 0), (slow.TotalHelath, slow.Dead, level.enemyKillCount));
        driving.speed = 30f;
        player.transform.position = new Vector3(20f, 0f, -1.5f);
        SceneDriver.Play(0.25f);
        Assert.Equal(1, level.enemyKillCount);
        Assert.Equal(new[] { slow.transform }, OffScreenIndicator.instance.targets);
        Assert.False(fast);
    }
}

/*
 * Builds the example level's objects in code and holds every parentless object inactive in a
 * shared list until Load switches them on together. Make is where each object comes from. Without
 * a parent it creates and records an inactive root; with a parent it places the object at a local
 * offset under it. The level, player car, enemy car and soldier builders assemble their objects
 * from Make and set their components' fields. Aim is used later, while the level runs.
 */
using System.Collections.Generic;
using System.Linq;
using Greyman;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the objects of a level's scene with the engine stand-in, as the scene file would hold
/// them; roots are built inactive and Load activates them when whole.
/// </summary>
public static class ExampleScene
{
    /// <summary>
    /// Parentless objects made since the last Load, each created inactive.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Load()
    {
        // AddComponent wakes a component only on an active object, so the components of these
        // roots and of their children first wake here, after every field the builders set is
        // already in place.
        roots.ForEach(root => root.SetActive(true));
        // Clearing keeps a later Load from touching roots it has already switched on.
        roots.Clear();
    }

    public static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        if (parent == null)
        {
            // Children need no such step, since an inactive parent makes them inactive in the
            // hierarchy.
            made.SetActive(false);
            roots.Add(made);
        }
        made.transform.parent = parent;
        // The parent is set first because its setter keeps the world position; localPosition then
        // places the object relative to the parent, so a gun at (0.5, 1, 1) under a car at (0, 0,
        // 25) facing +z lands at world (0.5, 1, 26).
        made.transform.localPosition = position;
        return made;
    }

    // The player's aiming: turns a weapon toward the target.
    public static void Aim(GameObject weapon, Vector3 target)
    {
        // The world rotation set here is turned into a local one under the car, so the weapon
        // faces the target however the car is turned.
        weapon.transform.rotation = Quaternion.LookRotation(target - weapon.transform.position);
    }

    static GameObject Prefab(string name, string tag = "Untagged")
    {
        return SceneDriver.Prefab(Make(name, Vector3.zero, null, tag));
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static LevelHandler Level()
    {
        // OffScreenIndicator sets its static instance in Awake, so that instance exists only after
        // Load.
        GameObject level = Make("Level", Vector3.zero);
        level.AddComponent<OffScreenIndicator>();
        return level.AddComponent<LevelHandler>();
    }

    /// <summary>
    /// The player's car: guns 0 and 1 with a BulletLuncher, launcher 2 with a WeaponLauncher.
    /// </summary>
    public static WeaponController PlayerCar(Vector3 position)
    {
        GameObject car = Make("PlayerCar", position, null, "Car");
        car.AddComponent<SphereCollider>().radius = 1.5f;
        car.AddComponent<RCC_CarControllerV3>();
        car.AddComponent<FPSPlayer>();
        car.AddComponent<AudioSource>();
        Make("Driver", Vector3.zero, car.transform, "Player").AddComponent<SphereCollider>();
        WeaponController controller = car.AddComponent<WeaponController>();
        SceneDriver.SetField(controller, "fireSound", Clip("gun fire"));
        SceneDriver.SetField(controller, "switchSound", Clip("weapon switch"));
        controller.weaponMovementHandlers = Enumerable.Range(0, 5).Select(i =>
        {
            WeaponMovementHandler handler = Make("Aim " + i, Vector3.zero, car.transform).AddComponent<WeaponMovementHandler>();
            handler.currentCrosshair = handler.gameObject.AddComponent<Image>();
            return handler;
        }).ToArray();
        GameObject launcher = Make("Launcher", new Vector3(0f, 1.5f, 0f), car.transform);
        // WeaponLauncher.Shoot sets Owner on both the WeaponBase and the DamageBase of each copy
        // it makes.
        GameObject missile = Prefab("Missile", "Missile");
        missile.AddComponent<WeaponBase>();
        missile.AddComponent<DamageBase>();
        launcher.AddComponent<WeaponLauncher>().Missile = missile;
        // The array index is the weapon number: 0 is Gun A on the left, 1 is Gun B on the right,
        // and 2 is the launcher that Program fires with LaunchWeapon(2).
        controller.WeaponLists = new[] { Gun("Gun A", car, -0.5f), Gun("Gun B", car, 0.5f), launcher };
        return controller;
    }

    static GameObject Gun(string name, GameObject car, float side)
    {
        GameObject gun = Make(name, new Vector3(side, 1f, 1f), car.transform);
        // The gun deals damage only to colliders whose tag is listed: Enemy, as on the enemy
        // roots, or Head, as on a soldier's head.
        gun.AddComponent<BulletLuncher>().TargetTag = new[] { "Enemy", "Head" };
        return gun;
    }

    /// <summary>
    /// An enemy car that patrols the route; the first point is the route's parent. Its detector
    /// sits in front of it.
    /// </summary>
    public static CarFSM EnemyCar(Vector3 position, Detector.Position side, params Vector3[] route)
    {
        // Later points are children at their offset from route[0], so route (0,0,0), (0,0,40) puts
        // Point 1 at world (0,0,40); an empty route throws here.
        GameObject path = Make("Route", route[0]);
        for (int i = 1; i < route.Length; i++)
        {
            Make("Point " + i, route[i] - route[0], path.transform);
        }
        GameObject car = Make("EnemyCar", position, null, "Enemy");
        car.AddComponent<SphereCollider>().radius = 1.5f;
        car.AddComponent<NavMeshAgent>();
        CarFSM fsm = car.AddComponent<CarFSM>();
        TweenRotation[] wheels = Enumerable.Range(0, 4).Select(i => Make("Wheel " + i, Vector3.zero, car.transform).AddComponent<TweenRotation>()).ToArray();
        fsm.carSettings = new CarFSM.CarSetting
        {
            totalHealth = 60f,
            destroyEffect = Prefab("Explosion", "Explosion"),
            wayPointParent = path.transform,
            wayPoints = new List<Transform>(),
            currentState = CarState.PATROL,
            leftFW = wheels[0],
            rightFW = wheels[1],
            leftRW = wheels[2],
            rightRW = wheels[3],
            sound = car.AddComponent<AudioSource>()
        };
        GameObject front = Make("Detector", new Vector3(0f, 0f, 2f), car.transform);
        SceneDriver.SetField(front.AddComponent<Detector>(), "detectionSettings", new Detector.DetectionSetting
        {
            originePoint = front.transform,
            distance = 5f,
            carFSM = fsm,
            detectorPosition = side
        });
        return fsm;
    }

    /// <summary>
    /// A soldier enemy with its gun, detector, head, sounds, skins and ragdoll.
    /// </summary>
    public static ShipEnemy Soldier(string name, Vector3 position, ShipEnemy.Movement movement, params Vector3[] waypoints)
    {
        GameObject root = Make(name, position, null, "Enemy");
        root.AddComponent<SphereCollider>();
        root.AddComponent<NavMeshAgent>();
        root.AddComponent<Animator>();
        root.AddComponent<AudioSource>();
        ShipEnemy enemy = root.AddComponent<ShipEnemy>();
        enemy.BasicBehavior = movement;
        enemy.DetectorRange = 4f;
        enemy.fireRate = 1f;
        enemy.removeBody = true;
        enemy.Waypoints = waypoints.Select(p => Make(name + " waypoint", p).transform).ToArray();
        Make("MuzzleFlash", new Vector3(0f, 1.5f, 0.6f), root.transform);
        Make("Model 16 Assault Rifle", new Vector3(0.2f, 1.3f, 0.3f), root.transform);
        enemy.RaycastPoint = Make("RaycastPoint", new Vector3(0f, 1.5f, 0.5f), root.transform);
        enemy.circle = Make("circle", Vector3.zero, root.transform);
        Make("Hang", Vector3.zero, root.transform).AddComponent<Hang>();
        enemy.Detector = Make("Detector", Vector3.zero, root.transform, "NPC");
        enemy.Detector.AddComponent<SphereCollider>().isTrigger = true;
        enemy.Detector.AddComponent<Rigidbody>().isKinematic = true;
        enemy.Detector.AddComponent<HitPoint>();
        // The 1.8 height matches the offset Program adds when it aims at the guard, and the
        // HitPoint here is what takes a bullet's damage.
        GameObject head = Make("Head", new Vector3(0f, 1.8f, 0f), root.transform, "Head");
        head.AddComponent<SphereCollider>().radius = 0.3f;
        head.AddComponent<HitPoint>();
        enemy.bodyMeshes = new[] { Make("Body", Vector3.zero, root.transform).AddComponent<SkinnedMeshRenderer>() };
        enemy.Textures = new[] { new Texture { name = "camo" }, new Texture { name = "desert" } };
        enemy.FireSound = Clip("rifle");
        enemy.DeadSound = Clip("death cry");
        enemy.hitSounds = new[] { Clip("grunt") };
        enemy.AlertAnnouncings = new[] { Clip("contact!") };
        GameObject ragdoll = Prefab(name + " ragdoll");
        ragdoll.AddComponent<RemoveBody>();
        ragdoll.AddComponent<RagdolSettings>().bodyMesh = Make("Body", Vector3.zero, ragdoll.transform).AddComponent<SkinnedMeshRenderer>();
        enemy.deadReplacement = ragdoll;
        return enemy;
    }
}

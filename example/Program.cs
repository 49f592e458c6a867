/*
 * Runs one scripted session of the example level. It builds the scene through ExampleScene and
 * activates it with Load. It then alternates player moves or shots with SceneDriver.Play spans and
 * prints the state of every actor. Report reads objects that may have been destroyed, so it relies
 * on a destroyed object testing false.
 */
using System;
using System.Linq;
using Greyman;
using UnityEngine;
using Object = UnityEngine.Object;

// Plays one small level: the engine's part is done here (the scene, the player's input and
// driving); everything that happens to the objects is the game's own code.
LevelHandler level = ExampleScene.Level();
WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, 25f));
// The enemy car's route runs from (0,0,0) to (0,0,40), through the player car's spot at (0,0,25).
CarFSM enemyCar = ExampleScene.EnemyCar(Vector3.zero, Detector.Position.CENTER, Vector3.zero, new Vector3(0f, 0f, 40f));
enemyCar.carSettings.IsEnemyCar = true;
ShipEnemy guard = ExampleScene.Soldier("Guard", new Vector3(10f, 0f, 25f), ShipEnemy.Movement.IDLE, new Vector3(10f, 0f, 25f));
ShipEnemy walker = ExampleScene.Soldier("Walker", new Vector3(29f, 0f, 29f), ShipEnemy.Movement.WALKER, new Vector3(29f, 0f, 29f), new Vector3(13f, 0f, 29f));
ExampleScene.Load();
Transform car = player.transform;

void Report(string moment)
{
    Console.WriteLine($"== {moment} (t = {Time.time:F1} s)");
    Console.WriteLine($"   player car {car.position} health {car.GetComponent<FPSPlayer>().hitPoints} weapon {player.CurrentWeapon} aiming {string.Join(" ", player.weaponMovementHandlers.Select(h => h.IsAiming ? "on" : "off"))}");
    Console.WriteLine(enemyCar ? $"   enemy car {enemyCar.transform.position} {enemyCar.carSettings.currentState} health {enemyCar.carSettings.totalHealth}" : "   enemy car removed");
    foreach (ShipEnemy soldier in new[] { guard, walker })
    {
        // ReferenceEquals is needed because, once both soldiers are destroyed, soldier == guard
        // also holds for the walker, since both sides count as null; it would then be named Guard.
        Console.WriteLine(soldier ? $"   {soldier.name} {soldier.transform.position} alerted {soldier.Alerted} health {soldier.TotalHelath}" : $"   {(ReferenceEquals(soldier, guard) ? "Guard" : "Walker")} removed");
    }
    Console.WriteLine($"   kills {level.enemyKillCount}, ragdolls {Object.FindObjectOfType<RagdolSettings>() != null}, indicators {OffScreenIndicator.instance.targets.Count}, missile owner {GameObject.FindGameObjectWithTag("Missile")?.GetComponent<WeaponBase>().Owner.name}");
}

void Fire(GameObject target, Vector3 offset, int shots)
{
    // The loop ends early once the target is destroyed, so 4 shots take at most 2 seconds of play.
    for (int i = 0; i < shots && target; i++)
    {
        ExampleScene.Aim(player.WeaponLists[player.CurrentWeapon], target.transform.position + offset);
        player.LaunchWeapon();
        SceneDriver.Play(0.5f);
    }
}

PlayerPrefs.SetString("MUSIC_VOL", "False");
SceneDriver.Play(6f);
Report("the enemy car patrols and stops for the player's car in its way");

car.position = new Vector3(5f, 0f, 25f);
SceneDriver.Play(8f);
Report("the player drives near the guard, who is alerted, alerts the walker and fires at the car");

player.SwitchWeapon();
// The offset (0, 1.8, 0) aims at the guard's Head collider.
Fire(guard.gameObject, new Vector3(0f, 1.8f, 0f), 4);
Report("the player switches to gun B and shoots the guard in the head until it dies");

player.LaunchWeapon(2);
EventsManager.OnCarWeaponSwitch();
SceneDriver.Play(0.5f);
Report("the player launches a missile");

player.SwitchWeapon();
Fire(enemyCar.gameObject, Vector3.zero, 6);
SceneDriver.Play(1f);
Report("the player switches to gun A and shoots the enemy car until it is destroyed");

car.GetComponent<RCC_CarControllerV3>().speed = 45f;
// Each frame moves the car 0.5 toward the walker, for at most 100 frames of 0.125 s, and stops
// once the walker is destroyed.
for (int i = 0; i < 100 && walker; i++)
{
    car.position += (walker.transform.position - car.position).normalized * 0.5f;
    SceneDriver.Frame(0.125f);
}
SceneDriver.Play(0.5f);
Report("the player runs over the walker at 45 km/h");

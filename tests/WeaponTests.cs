/*
 * Each test builds a scene from a player car and optional targets, loads it and plays a quarter
 * second, then drives the car's WeaponController and checks health, spawned missiles, the current
 * weapon index, sound output and aiming state. Output runs a call and returns the text that the
 * sound assertions search. Aiming turns the movement handlers' state into a string so that one
 * assertion checks them all.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : SceneTest
{
    // Per handler: 1 when aiming, plus 2 when its crosshair shows.
    static string Aiming(WeaponController player)
    {
        // Handlers give one digit each, in list order. For example, "33000" means the first two
        // handlers aim with crosshairs shown and the other three are idle.
        return string.Concat(player.weaponMovementHandlers.Select(h => (h.IsAiming ? 1 : 0) + (h.currentCrosshair.enabled ? 2 : 0)));
    }

    [Fact]
    public void FiringShootsTheCurrentGunAtSoldiersAndCarsWithItsSound()
    {
        WeaponController player = ExampleScene.PlayerCar(Vector3.zero);
        ShipEnemy enemy = ExampleScene.Soldier("Guard", new Vector3(0f, 0f, 10f), ShipEnemy.Movement.IDLE, new Vector3(0f, 0f, 10f));
        CarFSM car = ExampleScene.EnemyCar(new Vector3(-20f, 0f, 0f), Detector.Position.CENTER, new Vector3(-20f, 0f, 0f));
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        // The aim point is 1.8 units above the soldier's base, not its base itself.
        ExampleScene.Aim(player.WeaponLists[0], enemy.transform.position + new Vector3(0f, 1.8f, 0f));
        Assert.Contains("PlayerCar plays gun fire", Output(player.LaunchWeapon));
        Assert.Equal(75f, enemy.TotalHelath);
        ExampleScene.Aim(player.WeaponLists[0], car.transform.position);
        player.LaunchWeapon();
        Assert.Equal(40f, car.carSettings.totalHealth);
    }

    [Fact]
    public void NoSoundUnlessMusicVolIsFalseAndNothingFiresPastTheList()
    {
        // With MUSIC_VOL set to "True", the shot below still drops health to 75 but produces no
        // gun fire output.
        PlayerPrefs.SetString("MUSIC_VOL", "True");
        WeaponController player = ExampleScene.PlayerCar(Vector3.zero);
        ShipEnemy enemy = ExampleScene.Soldier("Guard", new Vector3(0f, 0f, 10f), ShipEnemy.Movement.IDLE, new Vector3(0f, 0f, 10f));
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        ExampleScene.Aim(player.WeaponLists[0], enemy.transform.position + new Vector3(0f, 1.8f, 0f));
        Assert.DoesNotContain("gun fire", Output(player.LaunchWeapon));
        Assert.Equal(75f, enemy.TotalHelath);
        // Three weapons exist (switching cycles through 0, 1 and 2), so 3 and 5 are past the list.
        // Health stays at 75, yet LaunchWeapon(5) still leaves CurrentWeapon at 5.
        player.CurrentWeapon = 3;
        player.LaunchWeapon();
        player.LaunchWeapon(5);
        Assert.Equal((5, 75f), (player.CurrentWeapon, enemy.TotalHelath));
    }

    [Fact]
    public void LaunchByIndexMakesItCurrentAndLaunchesAMissileOwnedByTheCar()
    {
        WeaponController player = ExampleScene.PlayerCar(new Vector3(3f, 0f, 0f));
        GameObject target = ExampleScene.Make("Target", new Vector3(3f, 0f, 30f));
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        WeaponLauncher launcher = player.WeaponLists[2].GetComponent<WeaponLauncher>();
        launcher.Target = target;
        player.LaunchWeapon(2);
        // The missile is found by its tag. The checks show it spawns at the launcher and carries
        // the car as owner on both components, and the launcher's target on WeaponBase.
        GameObject missile = GameObject.FindGameObjectWithTag("Missile");
        Assert.Equal(2, player.CurrentWeapon);
        Assert.Equal(launcher.transform.position, missile.transform.position);
        Assert.Same(player.gameObject, missile.GetComponent<WeaponBase>().Owner);
        Assert.Same(target, missile.GetComponent<WeaponBase>().Target);
        Assert.Same(player.gameObject, missile.GetComponent<DamageBase>().Owner);
    }

    [Fact]
    public void SwitchingCyclesTheWeaponsAndSetsTheirAimingGroups()
    {
        WeaponController player = ExampleScene.PlayerCar(Vector3.zero);
        ExampleScene.Load();
        SceneDriver.Play(0.25f);
        // Weapon 0 drives the first two handlers, weapon 1 the third and weapon 2 the last two.
        Assert.Equal("33000", Aiming(player));
        Assert.Contains("PlayerCar plays weapon switch", Output(player.SwitchWeapon));
        Assert.Equal((1, "00300"), (player.CurrentWeapon, Aiming(player)));
        player.SwitchWeapon();
        Assert.Equal((2, "00033"), (player.CurrentWeapon, Aiming(player)));
        player.SwitchWeapon();
        Assert.Equal((0, "33000"), (player.CurrentWeapon, Aiming(player)));

        // Assigning CurrentWeapon alone does not change the aiming state; the switch event does,
        // but only while the controller is enabled, so "00300" remains after disabling it.
        player.CurrentWeapon = 1;
        EventsManager.OnCarWeaponSwitch();
        Assert.Equal("00300", Aiming(player));
        player.enabled = false;
        player.CurrentWeapon = 2;
        EventsManager.OnCarWeaponSwitch();
        Assert.Equal("00300", Aiming(player));
    }
}

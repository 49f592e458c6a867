/*
 * Checks the enemy car's state machine in small scenes: patrolling a route and looping, driving a
 * reversed route, holding still in STOP and IDLE, reacting to hits, and stopping for what its
 * detector sees. Each test sets the car up before ExampleScene.Load, either through public
 * settings or through SceneDriver.SetField for fields it cannot reach, then alternates
 * SceneDriver.Play with assertions on the settings, the NavMeshAgent and the position. The seconds
 * passed to Play are the checkpoints; with the default 0.125 s frame, Play(1f) is 8 frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CarTests : SceneTest
{
    /// <summary>
    /// The three trailing vectors lie on the z axis at 0, 10 and 20, so the tests measure the car's
    /// progress by transform.position.z alone.
    /// </summary>
    static CarFSM Car(Vector3 position, Detector.Position side = Detector.Position.CENTER)
    {
        return ExampleScene.EnemyCar(position, side, Vector3.zero, new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 20f));
    }

    [Fact]
    public void PatrolWaitsThenDrivesTheParentAndItsChildrenInTurnAndLoops()
    {
        CarFSM car = Car(Vector3.zero);
        // SetField walks the type and its base types with non-public flags, so it reaches a
        // private field; a misspelt name throws MissingFieldException rather than passing
        // silently.
        SceneDriver.SetField(car, "StartingWait", 1f);
        car.carSettings.leftFW.enabled = false;
        car.carSettings.sound.volume = 0f;
        ExampleScene.Load();
        // Eight frames, exactly the 1 s StartingWait, so the car is expected to be still at the
        // origin, and Load is expected to have gathered the route parent and its two children in
        // that order.
        SceneDriver.Play(1f);
        Assert.Equal(Vector3.zero, car.transform.position);
        Assert.Equal(new[] { "Route", "Point 1", "Point 2" }, car.carSettings.wayPoints.Select(w => w.name));

        // At 2.5 s the wait is over: driving speed 3.5 and turning 180, sound back to 1, the wheel
        // re-enabled and the car heading for waypoint index 1 past z = 1.
        SceneDriver.Play(1.5f);
        NavMeshAgent agent = car.GetComponent<NavMeshAgent>();
        Assert.Equal((3.5f, 180f, 1f), (agent.speed, agent.angularSpeed, car.carSettings.sound.volume));
        Assert.True(car.carSettings.leftFW.enabled);
        Assert.Equal(1, car.carSettings.wayPointIndx);
        Assert.True(car.transform.position.z > 1f);

        // At 8.5 s the index is back to 0, which shows the route looping, and z must stay between
        // 3.5 and 16.5.
        SceneDriver.Play(6f);
        Assert.Equal((CarState.PATROL, 0), (car.carSettings.currentState, car.carSettings.wayPointIndx));
        Assert.InRange(car.transform.position.z, 3.5f, 16.5f);
    }

    [Fact]
    public void EnemyCarDrivesAReversedRouteAndStopsWithin3Point5UnitsOfItsEnd()
    {
        CarFSM car = Car(new Vector3(0f, 0f, 20f));
        car.carSettings.isReverseOrder = true;
        car.carSettings.IsEnemyCar = true;
        // A second car with IsUseWayPoint and its route parent listed by hand must keep that
        // single entry after Load instead of having the list rebuilt; IDLE keeps it out of the
        // way.
        CarFSM listed = Car(new Vector3(50f, 0f, 0f));
        listed.carSettings.IsUseWayPoint = true;
        listed.carSettings.wayPoints.Add(listed.carSettings.wayPointParent);
        listed.carSettings.currentState = CarState.IDLE;
        ExampleScene.Load();
        Assert.Equal(new[] { "Point 2", "Point 1", "Route" }, car.carSettings.wayPoints.Select(w => w.name));
        Assert.Single(listed.carSettings.wayPoints);

        // Ten seconds is 80 frames: the reversed car must end in STOP at index 0 with z between
        // 2.5 and 3.5.
        SceneDriver.Play(10f);
        Assert.Equal((CarState.STOP, 0), (car.carSettings.currentState, car.carSettings.wayPointIndx));
        Assert.InRange(car.transform.position.z, 2.5f, 3.5f);
    }

    [Fact]
    public void StopAndIdleHoldTheCarAtStopSpeedWithWheelsOffAndSoundLow()
    {
        foreach (CarState state in new[] { CarState.STOP, CarState.IDLE })
        {
            // The constructor clears the scene only once per test, so each pass of the loop clears
            // it again and rebuilds the car from scratch.
            SceneDriver.Clear();
            CarFSM car = Car(Vector3.zero);
            car.carSettings.stopSpeed = 0.5f;
            ExampleScene.Load();
            SceneDriver.Play(2f);
            // The state is forced after 2 s of driving, given two frames to take hold, then the
            // position is sampled and must not move over the next 8 frames.
            car.carSettings.currentState = state;
            SceneDriver.Play(0.25f);
            Vector3 held = car.transform.position;
            SceneDriver.Play(1f);
            Assert.Equal(held, car.transform.position);
            Assert.Equal((0.5f, 0.3f), (car.GetComponent<NavMeshAgent>().speed, car.carSettings.sound.volume));
            Assert.False(car.carSettings.leftFW.enabled || car.carSettings.rightFW.enabled || car.carSettings.leftRW.enabled || car.carSettings.rightRW.enabled);
        }
    }

    [Fact]
    public void HitsAlertTheCarFor15SecondsAndDestroyItAtZeroHealth()
    {
        CarFSM car = Car(Vector3.zero);
        ExampleScene.Load();
        SceneDriver.Play(1f);
        car.carSettings.currentState = CarState.STOP;
        SceneDriver.Play(0.25f);
        // The hit of 20 leaves 40 health, so the later hit of 40 is the one expected to bring the
        // car to zero.
        car.OnGetHit(20f);
        SceneDriver.Play(0.25f);
        NavMeshAgent agent = car.GetComponent<NavMeshAgent>();
        Assert.Equal((CarState.ALERT, 40f), (car.carSettings.currentState, car.carSettings.totalHealth));
        Assert.Equal((8f, 250f, false), (agent.speed, agent.angularSpeed, agent.isStopped));
        Assert.True(car.carSettings.leftFW.enabled);
        // The hit landed at 1.25 s: the car must still be alerted 14.75 s after it (at 16 s) and
        // patrolling again 15.25 s after it, so the alert ends between the two.
        SceneDriver.Play(14.5f);
        Assert.Equal(CarState.ALERT, car.carSettings.currentState);
        SceneDriver.Play(0.5f);
        Assert.Equal(CarState.PATROL, car.carSettings.currentState);

        car.OnGetHit(40f);
        SceneDriver.Play(0.25f);
        Assert.Equal((false, 0f), (car.carSettings.IsDrivable, car.carSettings.sound.volume));
        // A destroyed UnityEngine.Object tests false, so the car is expected to survive these two
        // frames and be gone 0.5 s later.
        Assert.True(car);
        Assert.Equal(car.transform.position, GameObject.FindGameObjectWithTag("Explosion").transform.position);
        SceneDriver.Play(0.5f);
        Assert.False(car);
    }

    [Fact]
    public void CenterDetectorStopsTheCarForACarAheadAndPatrols5SecondsLater()
    {
        CarFSM car = Car(Vector3.zero);
        WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, 10f));
        ExampleScene.Load();
        SceneDriver.Play(1f);
        Assert.Equal(CarState.STOP, car.carSettings.currentState);
        player.transform.position = new Vector3(50f, 0f, 0f);
        // The player left at 1 s; STOP must still hold at 4.75 s and give way to PATROL by 5.25 s.
        SceneDriver.Play(3.75f);
        Assert.Equal(CarState.STOP, car.carSettings.currentState);
        SceneDriver.Play(0.5f);
        Assert.Equal(CarState.PATROL, car.carSettings.currentState);
        // With the player 6 ahead again, a hit must still win and put the car in ALERT.
        player.transform.position = car.transform.position + new Vector3(0f, 0f, 6f);
        car.OnGetHit(20f);
        SceneDriver.Play(0.5f);
        Assert.Equal(CarState.ALERT, car.carSettings.currentState);
    }

    [Fact]
    public void SideDetectorStopsOnlyForPlayersAndEnemiesWithinItsUndoubledDistance()
    {
        CarFSM car = Car(Vector3.zero, Detector.Position.LEFT);
        // The 60 s wait keeps the car from setting off, so only the detector can change the state.
        SceneDriver.SetField(car, "StartingWait", 60f);
        WeaponController player = ExampleScene.PlayerCar(new Vector3(0f, 0f, 6f));
        // A bare object tagged Enemy, with only a SphereCollider added, is moved to the same spot
        // 6 ahead where the player was, and this time the car must stop within two frames.
        GameObject enemy = ExampleScene.Make("Enemy", new Vector3(0f, 0f, 10f), null, "Enemy");
        enemy.AddComponent<SphereCollider>();
        ExampleScene.Load();
        SceneDriver.Play(0.5f);
        Assert.Equal(CarState.PATROL, car.carSettings.currentState);
        player.transform.position = new Vector3(50f, 0f, 0f);
        SceneDriver.Play(0.5f);
        Assert.Equal(CarState.PATROL, car.carSettings.currentState);
        enemy.transform.position = new Vector3(0f, 0f, 6f);
        SceneDriver.Play(0.25f);
        Assert.Equal(CarState.STOP, car.carSettings.currentState);
    }
}

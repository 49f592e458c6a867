/*
 * Drives a NavMeshAgent car through a state machine. A coroutine starts after StartingWait, reads
 * carSettings.currentState every frame and calls the matching behaviour, which sets the agent's
 * speed and turn speed, the wheel tweens and the engine volume. Patrol and alert both follow the
 * wayPoints list in order and loop back to the first point. Outside code changes the state by
 * writing currentState directly or by calling OnGetHit, which switches to ALERT for fifteen
 * seconds or to DESTROY once health is spent. Clearing IsDrivable ends the loop, and any Detector
 * polling this car stops with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CarFSM : MonoBehaviour
{
    /// <summary>
    /// Settings edited in the Inspector and shared with Detector, which reads and writes
    /// currentState and reads IsDrivable directly.
    /// </summary>
    [System.Serializable]
    public class CarSetting
    {
        [Header(" - Car Health - ")]
        [SerializeField]
        public float totalHealth;
        public bool IsDestroy;

        [Header("--- Stop Settings ---")]
        public float stopSpeed;

        [Header("--- Destroy Settings ---")]
        public float destroySpeed;
        public GameObject destroyEffect;

        [Header("--- WayPoint Settings ---")]
        public Transform wayPointParent;
        public bool IsUseWayPoint;
        public List<Transform> wayPoints;
        public int wayPointIndx;
        public bool isReverseOrder;

        [Header("--- Car Status ---")]
        public CarState currentState;
        public bool IsDrivable;
        public bool IsEnemyCar;

        [Header("--- Wheel Settings ---")]
        public TweenRotation leftFW;
        public TweenRotation rightFW;
        public TweenRotation leftRW;
        public TweenRotation rightRW;

        [Header("--- Sound Setting ---")]
        public AudioSource sound;

        [Header("--- Patrol Settings ---")]
        public float patrolSpeed = 3.5f;
        public float patrolTurnSpeed = 180f;

        [Header("--- Alert Settings ---")]
        public float alertSpeed = 8f;
        public float alertTrunSpeed = 250f;
    }

    public CarSetting carSettings;

    [SerializeField] private NavMeshAgent agent;
    /// <summary>
    /// Seconds that Start waits before the state machine first runs; the Inspector limits it to 0
    /// to 60.
    /// </summary>
    [SerializeField, Range(0, 60)] private float StartingWait;

    private void Awake()
    {
        // When IsUseWayPoint is false, the list is filled from wayPointParent's hierarchy during
        // Awake, before Start begins the loop.
        if (!carSettings.IsUseWayPoint)
        {
            SetupWayPoint();
        }
    }

    IEnumerator Start()
    {
        agent = GetComponent<NavMeshAgent>();
        // Set before the wait, so the state loop and Detector's loop see a drivable car when they
        // start.
        carSettings.IsDrivable = true;

        yield return new WaitForSeconds(StartingWait);
        StartCoroutine(CarBehaviourFSM());
    }

    private void SetupWayPoint()
    {
        // GetComponentsInChildren also returns wayPointParent itself first, so the parent's own
        // position becomes the first waypoint, followed by its descendants in hierarchy order.
        Transform[] wayPoints = carSettings.wayPointParent.GetComponentsInChildren<Transform>();

        // ====== SET WAYPOINT ======
        foreach (Transform wp in wayPoints)
        {
            carSettings.wayPoints.Add(wp);
        }

        // Reversing after the copy makes the car run the route backwards, starting from the last
        // descendant and ending at the parent.
        if (carSettings.isReverseOrder)
        {
            carSettings.wayPoints.Reverse();
        }
    }

    /// <summary>
    /// Runs one state step, yields a frame, then starts a fresh copy of itself while IsDrivable
    /// holds, so the behaviour repeats once per frame until OnDestroyCar clears the flag.
    /// </summary>
    private IEnumerator CarBehaviourFSM()
    {
        // ======= FSM Settings ======
        if (carSettings.IsDrivable)
        {
            switch (carSettings.currentState)
            {
                case CarState.IDLE:
                    OnIdleCar();
                    break;
                case CarState.STOP:
                    OnStopCar();
                    break;
                case CarState.PATROL:
                    OnPatrolCar();
                    break;
                case CarState.ALERT:
                    OnAlertCar();
                    break;
                case CarState.DESTROY:
                    OnDestroyCar();
                    break;
                default:
                    break;
            }
            yield return null;
        }
        StopCoroutine(CarBehaviourFSM());
        if (carSettings.IsDrivable)
        {
            StartCoroutine(CarBehaviourFSM());
        }
    }

    #region ======= Car Behaviour =======
    private void OnIdleCar()
    {
        // ====== Control car movement ======
        agent.speed = carSettings.stopSpeed;
        agent.Stop();

        // leftFW's enabled flag stands for whether the wheels are spinning, so the volume and
        // wheel tweens change only on the first frame of stopping.
        if (carSettings.leftFW.isActiveAndEnabled)
        {
            carSettings.sound.volume = 0.3f;
            OnEnableWheel(false);
        }
    }

    public void OnStopCar()
    {
        // ====== Control car movement ======
        agent.speed = carSettings.stopSpeed;
        agent.Stop();
        
        if (carSettings.leftFW.isActiveAndEnabled)
        {
            carSettings.sound.volume = 0.3f;
            OnEnableWheel(false);
        }
    }

    private void OnPatrolCar()
    {
        // ====== Control car movement ======
        agent.speed = carSettings.patrolSpeed;
        agent.angularSpeed = carSettings.patrolTurnSpeed;

        // The wheels, full volume and agent restart only on the change out of a stopped state;
        // OnMoveCar still runs every frame.
        if (!carSettings.leftFW.isActiveAndEnabled)
        {
            carSettings.sound.volume = 1f;
            OnEnableWheel(true);
            agent.Resume();
        }
        OnMoveCar();
    }

    private void OnAlertCar()
    {
        // ====== Control car movement ======
        agent.speed = carSettings.alertSpeed;
        agent.angularSpeed = carSettings.alertTrunSpeed;
        
        if (!carSettings.leftFW.isActiveAndEnabled)
        {
            carSettings.sound.volume = 1f;
            OnEnableWheel(true);
            agent.Resume();
        }
        OnMoveCar();
    }

    private void OnDestroyCar()
    {
        // The object is removed half a second later. The effect is spawned at the current position
        // without a parent, so it outlives the car. Clearing IsDrivable below makes this the last
        // step of the state loop and also ends Detector's polling.
        Destroy(gameObject, 0.5f);
        
        // ====== Destroy Effect ======
        Instantiate(carSettings.destroyEffect, transform.position, Quaternion.identity);

        // ====== Change Value ======
        carSettings.IsDrivable = false;
        agent.speed = carSettings.destroySpeed;
        carSettings.sound.volume = 0f;
    }
    #endregion

    /// <summary>
    /// All four wheel tweens switch together, while the behaviours test only leftFW's state.
    /// </summary>
    private void OnEnableWheel(bool _active)
    {
        // ====== Enable animation for car wheel ======
        carSettings.leftFW.enabled = _active;
        carSettings.rightRW.enabled = _active;
        carSettings.leftRW.enabled = _active;
        carSettings.rightFW.enabled = _active;
    }

    private void OnMoveCar()
    {
        // Within 3.5 units of the current waypoint the index advances; farther away, the agent is
        // sent on toward it. With four waypoints, reaching index 3 makes it 4, which equals Count,
        // so it wraps to 0 and an enemy car switches to STOP.
        if (CalculateDistance(transform, carSettings.wayPoints[carSettings.wayPointIndx]) >= 3.5f)
        {
            agent.SetDestination(carSettings.wayPoints[carSettings.wayPointIndx].position);
        }
        else if (CalculateDistance(transform, carSettings.wayPoints[carSettings.wayPointIndx]) <= 3.5f)
        {
            carSettings.wayPointIndx++;
            if (carSettings.wayPointIndx >= carSettings.wayPoints.Count)
            {
                if (carSettings.IsEnemyCar)
                {
                    carSettings.currentState = CarState.STOP;
                }
                carSettings.wayPointIndx = 0;
            }
        }
    }

    float CalculateDistance(Transform _current, Transform _target)
    {
        return Vector3.Distance(_current.position, _target.position);
    }

    /// <summary>
    /// With 100 health, a 30 damage hit leaves 70 and alerts the car, and a later hit of 70 or more
    /// leaves 0 or less and switches to DESTROY. Each non-fatal hit starts its own Wait, so the
    /// earliest timer still running returns the car to PATROL.
    /// </summary>
    public void OnGetHit(float damage)
    {
        carSettings.totalHealth -= damage;
        if (carSettings.totalHealth <= 0)
        {
            carSettings.currentState = CarState.DESTROY;
        }
        else
        {
            print("car alerted...");
            carSettings.currentState = CarState.ALERT;
            StartCoroutine(Wait());
        }
    }

    /// <summary>
    /// After fifteen seconds this sets PATROL whatever the state is at that moment.
    /// </summary>
    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(15f);
        carSettings.currentState = CarState.PATROL;
        StopCoroutine(Wait());
    }
}

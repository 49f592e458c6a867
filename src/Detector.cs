/*
 * Casts a ray forward from originePoint every frame and puts the linked CarFSM into STOP when
 * something is in range, then lets the car patrol again five seconds later. A Player or Enemy hit
 * stops the car from any detector. Cars and road blocks stop it only from the CENTER detector,
 * whose reach is doubled at Start. The loop ends once the car is no longer drivable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Detector : MonoBehaviour
{
    public enum Position
    {
        CENTER,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// carFSM is the car whose state this detector writes; distance is the ray length before any
    /// CENTER doubling.
    /// </summary>
    [System.Serializable]
    public class DetectionSetting
    {
        [Header("--- Detector Settings ---")]
        public Transform originePoint;
        public float distance;
        public CarFSM carFSM;
        public Position detectorPosition;
    }

    [SerializeField] private DetectionSetting detectionSettings;
    private RaycastHit hitInfo;

    private void Start()
    {
        // ====== Hit range extend if position is CENTER ======
        if (detectionSettings.detectorPosition == Position.CENTER)
        {
            // Doubled once at Start, so a CENTER detector with distance 10 reaches 20 units while
            // LEFT and RIGHT still reach 10.
            detectionSettings.distance *= 2;
        }
        StartCoroutine(OnDetectionBehave());
    }

    private void Update()
    {
    }

    /// <summary>
    /// One check per frame: it yields, then restarts itself while the car is drivable.
    /// </summary>
    IEnumerator OnDetectionBehave()
    {
        Debug.DrawRay(transform.position, transform.forward, Color.red);

        // ALERT and DESTROY outrank an obstacle, so the detector leaves those states alone.
        CarState state = detectionSettings.carFSM.carSettings.currentState;
        if (state != CarState.ALERT && state != CarState.DESTROY && Physics.Raycast(detectionSettings.originePoint.position, detectionSettings.originePoint.forward, out hitInfo, detectionSettings.distance))
        {
            // ======= Only Player and Enemy can set this condition ======
            if (hitInfo.collider.tag == "Player" || hitInfo.collider.tag == "Enemy")
            {
                // ====== change Enemy state after Collision ======
                detectionSettings.carFSM.carSettings.currentState = CarState.STOP;
                // A new five-second timer starts on every frame the target stays in the ray.
                StartCoroutine(OnMoveCar());
            }
            else if (hitInfo.collider.tag == "Car" || hitInfo.collider.tag == "RoadBlockA" ||
               hitInfo.collider.tag == "RoadBlockB" || hitInfo.collider.tag == "ConcreteBlock")
            {
                if (detectionSettings.detectorPosition == Position.CENTER)
                {
                    detectionSettings.carFSM.carSettings.currentState = CarState.STOP;
                    StartCoroutine(OnMoveCar());
                }
            }

        }
        yield return null;
        StopCoroutine(OnDetectionBehave());
        if (detectionSettings.carFSM.carSettings.IsDrivable)
        {
            StartCoroutine(OnDetectionBehave());
        }
    }

    private IEnumerator OnMoveCar()
    {
        yield return new WaitForSeconds(5);
        // Only a car still in STOP resumes patrol; if it was alerted or destroyed in the meantime,
        // its state is left alone.
        if (detectionSettings.carFSM.carSettings.currentState == CarState.STOP)
        {
            detectionSettings.carFSM.carSettings.currentState = CarState.PATROL;
        }
        StopCoroutine(OnMoveCar());
    }
}

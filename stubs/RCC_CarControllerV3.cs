// Replacement for the outside car physics package's car controller: it holds the car's speed.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    // km/h, as the driving sets it.
    public float speed;
}

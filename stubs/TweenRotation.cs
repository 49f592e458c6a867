// Replacement for the outside tween library's TweenRotation: CarFSM only switches it on and off.
using UnityEngine;

public class TweenRotation : MonoBehaviour
{
}

// Replacement for the outside first-person kit's walker: only its type is used.
using UnityEngine;

public class FPSRigidBodyWalker : MonoBehaviour
{
}

// Replacement for the outside first-person kit's ArrowObject: an arrow stuck in a body.
using UnityEngine;

public class ArrowObject : MonoBehaviour
{
    public Rigidbody myRigidbody;
    public BoxCollider myBoxCol;
    public bool falling;
}

// Replacement for the outside first-person kit's RemoveBody: once it starts (it is enabled), its
// object is removed bodyStayTime seconds later.
using UnityEngine;

public class RemoveBody : MonoBehaviour
{
    public float bodyStayTime = 15f;

    void Start()
    {
        Destroy(gameObject, bodyStayTime);
    }
}

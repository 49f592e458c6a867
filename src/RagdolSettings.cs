/*
 * Holds the skinned mesh whose texture ShipEnemy.Die copies onto a spawned ragdoll.
 */
using UnityEngine;

public class RagdolSettings : MonoBehaviour {

	public SkinnedMeshRenderer bodyMesh;
}

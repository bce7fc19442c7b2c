using UnityEngine;

[ExecuteInEditMode]
public class ShowAllCollider : MonoBehaviour {

	public bool showBoxCollider;
	public Color BoxColliderColor;

	private BoxCollider[] allBoxCollider;

	// Use this for initialization
	void Start () {
		// Colliders are gathered once in Start, so colliders created later are not drawn.
		allBoxCollider = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
	}
	
	 void OnDrawGizmos () {
		if (showBoxCollider) {
			Gizmos.color = BoxColliderColor;
			foreach (BoxCollider bcol in allBoxCollider) {
				// A collider with no x or z center offset is drawn at its object's position raised
				// by center.y. Otherwise center itself is used as the drawn position.
				if (bcol.center.x == 0 && bcol.center.z == 0) {
					Gizmos.DrawCube(bcol.transform.position + Vector3.up * bcol.center.y, bcol.size);
				}
				else {
					Gizmos.DrawCube(bcol.center, bcol.size);
				}
			}
		}
	}
}

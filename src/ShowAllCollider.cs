using UnityEngine;

[ExecuteInEditMode]
public class ShowAllCollider : MonoBehaviour {

	public bool showBoxCollider;
	public Color BoxColliderColor;

	private BoxCollider[] allBoxCollider;

	// Use this for initialization
	void Start () {
		// Colliders are gathered once in Start, so colliders created later are not drawn, and
		// those destroyed since are skipped.
		allBoxCollider = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
	}
	
	 void OnDrawGizmos () {
		if (showBoxCollider) {
			Gizmos.color = BoxColliderColor;
			foreach (BoxCollider bcol in allBoxCollider) {
				if (bcol == null) {continue;}
				// A collider with no x or z center offset is drawn at its object's position raised
				// by center.y. Otherwise center is taken from the object's space to the world.
				if (bcol.center.x == 0 && bcol.center.z == 0) {
					Gizmos.DrawCube(bcol.transform.position + Vector3.up * bcol.center.y, bcol.size);
				}
				else {
					Gizmos.DrawCube(bcol.transform.TransformPoint(bcol.center), bcol.size);
				}
			}
		}
	}
}

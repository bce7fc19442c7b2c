/*
 * Applies air drag each physics step as 0.5 × Cx × Area × airDensity (read from CarDynamics) ×
 * speed², pushed against the velocity; it is zero below a tiny speed.
 */
using UnityEngine;

public class AerodynamicResistance : MonoBehaviour {

	public float Cx = 0.3f;
	public float Area = 1.858f;
	public float dragForce;

	private Rigidbody body;
	private CarDynamics cardynamics;
	
	// Use this for initialization
	void Start () {
		body = rigidbody;
		cardynamics = GetComponent<CarDynamics>();
	}
	
	void FixedUpdate () {
		if (body.velocity.sqrMagnitude <= 0.001f) dragForce = 0f;
		else dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
		body.AddForce(-dragForce * body.velocity.normalized);
	}
}

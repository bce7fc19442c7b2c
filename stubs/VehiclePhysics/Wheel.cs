// Stand-in for the vehicle-physics package's Wheel: one wheel of the car, its transform at the wheel's centre.
// A ray down from it finds the ground; there the wheel holds the car up on a spring, drives and brakes it along
// its rolling direction and grips against sliding sideways by its slip angle, all within the tyre's grip.
using UnityEngine;

public class Wheel : MonoBehaviour
{
	/// <summary>True while the ray down from the wheel finds ground within the suspension's reach.</summary>
	public bool onGroundDown;
	/// <summary>The tyre's speed along its rolling direction (m/s, negative backwards) and its sideways sliding speed (m/s).</summary>
	public float wheelTireVelo, slipVelo;
	internal const float radius = 0.34f;
	const float travel = 0.2f, grip = 1f, rolling = 0.02f, cornering = 10f;

	/// <summary>One fixed step of this wheel, one of <paramref name="count"/> carrying the body: the spring settles
	/// with the wheel's centre a radius above the ground.</summary>
	internal void Simulate(Rigidbody body, int count, float steerAngle, float driveForce, float brake, float dt)
	{
		Vector3 pos = transform.position, up = body.transform.up, v = body.GetPointVelocity(pos);
		Vector3 fwd = Quaternion.AngleAxis(steerAngle, up) * body.transform.forward;
		float reach = radius + travel * 0.5f;
		var ground = new RaycastHit();
		onGroundDown = false;
		foreach (var hit in Physics.RaycastAll(pos, -up, reach, Physics.DefaultRaycastLayers))
			if (hit.collider.attachedRigidbody != body && (!onGroundDown || hit.distance < ground.distance)) { ground = hit; onGroundDown = true; }
		wheelTireVelo = Vector3.Dot(v, fwd);
		slipVelo = 0;
		if (!onGroundDown) return;
		float share = body.mass / count, k = share * Physics.gravity.magnitude / (travel * 0.5f), c = 1.4f * Mathf.Sqrt(k * share);
		float load = Mathf.Max(0, k * (reach - ground.distance) - c * Vector3.Dot(v, up));
		fwd = Vector3.ProjectOnPlane(fwd, ground.normal).normalized;
		Vector3 side = Vector3.Cross(ground.normal, fwd);
		float vx = Vector3.Dot(v, fwd), vy = Vector3.Dot(v, side);
		// Brake and rolling resistance oppose the rolling, never more than stops it in this step.
		float fx = driveForce - Mathf.Sign(vx) * Mathf.Min(share * Mathf.Abs(vx) / dt, (brake * grip + rolling) * load);
		// Sideways the tyre pulls by its slip angle (cornering stiffness per radian of the load), never more than stops the slide.
		float fy = Mathf.Min(Mathf.Abs(vy) * share / dt * 0.5f, cornering * load * Mathf.Atan2(Mathf.Abs(vy), Mathf.Abs(vx)));
		Vector3 f = fwd * fx - side * (Mathf.Sign(vy) * fy);
		if (f.magnitude > load * grip) f *= load * grip / f.magnitude;
		slipVelo = Mathf.Abs(vy);
		body.AddForceAtPosition(up * load + f, pos);
	}
}

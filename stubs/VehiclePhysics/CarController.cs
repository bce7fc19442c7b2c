// Stand-in for the vehicle-physics package's CarController: the base of the car's input scripts. Each frame it
// asks the subclass for its input, keeps it clamped and shifts one step towards the wanted gear; each fixed step
// it drives the car's Rigidbody through the Drivetrain and the wheels of the Axles (the front wheels steer and drive).
using UnityEngine;

public abstract class CarController : MonoBehaviour
{
	protected Drivetrain drivetrain;
	/// <summary>The kept input: throttle and brake 0..1, steering -1..1 (negative turns left).</summary>
	public float throttle, brake, steering;
	/// <summary>True while the brake or the throttle is pressed.</summary>
	public bool brakeKey, accelKey;
	float handbrake;
	Axles axles;
	const float maxSteerAngle = 35f;

	protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear);

	void Start() { drivetrain = GetComponent<Drivetrain>(); axles = GetComponent<Axles>(); }

	void Update()
	{
		if (!drivetrain) return;
		GetInput(out float t, out float b, out float s, out float h, out _, out _, out int target);
		throttle = Mathf.Clamp01(t); brake = Mathf.Clamp01(b); steering = Mathf.Clamp(s, -1f, 1f); handbrake = Mathf.Clamp01(h);
		accelKey = throttle > 0; brakeKey = brake > 0;
		if (target != drivetrain.gear) drivetrain.gear = Mathf.Clamp(drivetrain.gear + (target > drivetrain.gear ? 1 : -1), 0, drivetrain.gearRatios.Length - 1);
	}

	void FixedUpdate()
	{
		var body = rigidbody;
		if (!drivetrain || !axles || !body) return;
		drivetrain.velo = body.velocity.magnitude;
		float wheelTorque = drivetrain.Run(throttle, Vector3.Dot(body.velocity, transform.forward) / Wheel.radius, Time.deltaTime);
		var wheels = axles.allWheels;
		foreach (var w in wheels)
		{
			if (!w) continue;
			bool front = w == axles.frontAxle.leftWheel || w == axles.frontAxle.rightWheel;
			w.Simulate(body, wheels.Length, front ? steering * maxSteerAngle : 0, front ? wheelTorque * 0.5f / Wheel.radius : 0, Mathf.Max(brake, front ? 0 : handbrake), Time.deltaTime);
		}
	}
}

// Stand-in for the vehicle-physics package's AxisCarController: a CarController driven by the keyboard axes.
// "Vertical" pushes the way the gear drives (throttle) or against it (brake); from a stop, pushing the other
// way goes through neutral into reverse or drive. "Horizontal" steers.
using UnityEngine;

public class AxisCarController : CarController
{
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		float v = Input.GetAxis("Vertical"), go = drivetrain.gear == 0 ? -v : v;
		throttleInput = Mathf.Clamp01(go); brakeInput = Mathf.Clamp01(-go);
		steerInput = Input.GetAxis("Horizontal");
		handbrakeInput = clutchInput = 0; startEngineInput = false;
		targetGear = drivetrain.gear;
		if (drivetrain.gear == 1 && v != 0) targetGear = v > 0 ? 2 : 0;
		else if (go < 0 && drivetrain.velo < 0.5f) targetGear = 1;
	}
}

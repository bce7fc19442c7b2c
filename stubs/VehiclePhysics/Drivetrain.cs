// Stand-in for the vehicle-physics package's Drivetrain: engine and gearbox. Gear 0 is reverse, 1 neutral, 2 and up
// forward; among the forward gears it shifts itself at shiftUpRPM and shiftDownRPM.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	/// <summary>Index into gearRatios; writing it shifts at once.</summary>
	public int gear = 1;
	public float[] gearRatios = { -3.3f, 0f, 3.4f, 2.1f, 1.5f, 1.15f, 0.92f };
	public float maxTorque = 160f, maxRPM = 6500f, shiftUpRPM = 5000f, shiftDownRPM = 2200f;
	/// <summary>Of the last fixed step: engine rpm (never below idle), throttle 0..1, engine torque (Nm), the car's speed (m/s, never negative).</summary>
	public float rpm = idle, throttle, torque, velo;
	const float idle = 900f, finalDrive = 3.6f;

	/// <summary>One fixed step at the given wheel speed (rad/s, forward positive): sets rpm and torque, shifts itself,
	/// and returns the torque at the driven wheels (negative drives backwards).</summary>
	internal float Run(float throttleInput, float wheelSpeed, float dt)
	{
		throttle = throttleInput;
		float ratio = gearRatios[Mathf.Clamp(gear, 0, gearRatios.Length - 1)] * finalDrive;
		rpm = Mathf.Max(idle, ratio == 0 ? Mathf.Lerp(rpm, idle + throttle * (maxRPM - idle), dt * 5f) : Mathf.Abs(wheelSpeed * ratio) * 30f / Mathf.PI);
		torque = rpm < maxRPM ? throttle * maxTorque : 0;
		if (gear >= 2 && gear < gearRatios.Length - 1 && rpm > shiftUpRPM) gear++;
		else if (gear > 2 && rpm < shiftDownRPM) gear--;
		return torque * ratio;
	}
}

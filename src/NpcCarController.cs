/*
 * Supplies a CarController with inputs from script instead of a player. GetInput returns the
 * public override values on every call and adjusts the target gear from gearTask.
 */
using UnityEngine;

public class NpcCarController : CarController {
	
	public float overrideGas;
	public float overrideBrake;
	public float overrideSteer;
	public float overrideHandbrake;
	
	public enum GearTask {Automatic, Drive, Neutral, Reverse};
	public GearTask gearTask = GearTask.Automatic;

	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear) {
		clutchInput = 0;
		startEngineInput = false;
		throttleInput = overrideGas;
		brakeInput = overrideBrake;
		steerInput = overrideSteer;
        handbrakeInput = overrideHandbrake;
		
		targetGear = drivetrain.gear;
		
		// Drive and Neutral move targetGear one step from the current gear per call; once the gear
		// is reached, the task falls back to Automatic. Reverse skips targetGear, writes gear 0
		// straight into the drivetrain, and stays set.
		if (gearTask != GearTask.Automatic) {
			if (gearTask == GearTask.Drive && drivetrain.gear < 2) {targetGear++;} else if (gearTask == GearTask.Drive) {gearTask = GearTask.Automatic;}
			if (gearTask == GearTask.Neutral && drivetrain.gear != 1) {if (drivetrain.gear > 1) {targetGear--;} else {targetGear++;}} else if (gearTask == GearTask.Neutral) {gearTask = GearTask.Automatic;}
		}
		if (gearTask == GearTask.Reverse) {drivetrain.gear = 0;}
	}
}

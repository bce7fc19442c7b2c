// Stand-in for the vehicle-physics package's CarDynamics: which kind of controller drives the car, and the air
// density its aerodynamic drag uses.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
	public enum ControllerType { Axis, Mobile }
	public ControllerType controller;
	/// <summary>kg/m³, read by AerodynamicResistance.</summary>
	public float airDensity = 1.2f;
}

// Stand-in for the vehicle-physics package's Axles: the car's front and rear pairs of wheels.
using UnityEngine;

public class Axles : MonoBehaviour
{
	[System.Serializable]
	public class Axle
	{
		public Wheel leftWheel, rightWheel;
		/// <summary>The left and the right wheel.</summary>
		public Wheel[] wheels { get { return new[] { leftWheel, rightWheel }; } }
	}
	public Axle frontAxle = new Axle(), rearAxle = new Axle();
	/// <summary>Front left, front right, rear left, rear right.</summary>
	public Wheel[] allWheels { get { return new[] { frontAxle.leftWheel, frontAxle.rightWheel, rearAxle.leftWheel, rearAxle.rightWheel }; } }
}

/*
 * Sets up a physics obstacle according to the quality setting and knocks it away the first time
 * the car's chassis hits it. Start picks the material, the interpolation, whether the shadow and
 * occlusion children survive, and a termination mode. On first chassis contact OnCollisionEnter
 * moves the obstacle and its "collider" child to layer 12, lifts it with an impulse and starts the
 * coroutine for that mode. Terminate destroys it after TerminateTimeInSec, Sleep strips its
 * physics, and Never leaves it; after a hit, Update removes it if it falls below -20 in y.
 */
using System.Collections;
using UnityEngine;

public class ObstacleController : MonoBehaviour
{
	[HideInInspector]
	public TerminationMode terminationMode;
	public enum TerminationMode
	{
		Sleep,
		Terminate,
		Never
	}

	public int TerminateTimeInSec;
	public float liftForce, cogDepth;
	public Transform AmbientOcclusion, Shadow;
	public Material MatLow, MatMedium, MatHigh;
	public float LightDirection = 1f;
	public bool DestroyParent = true;
	public bool dontApplyMat =  false;
	bool hitDetected = false;
	GameObject myCol;

	// Use this for initialization
	void Start()
	{
		// Appends 0..9998 (upper bound exclusive) to tell obstacles apart in log lines; suffixes
		// can repeat.
		gameObject.name += "_"+Random.Range(0, 9999);
		// Quality 0 and any unlisted value take the low path; 2 and 3 are identical.
		switch (IO.Settings.Quality)
		{
		case 0:
			terminationMode = TerminationMode.Terminate;
			rigidbody.interpolation = RigidbodyInterpolation.None;
			if (AmbientOcclusion != null)
			{
				// Nulling the field after destroying keeps later null checks from touching the
				// destroyed child.
				Destroy(AmbientOcclusion.gameObject);
				AmbientOcclusion = null;
			}
			if (Shadow != null)
			{
				Destroy(Shadow.gameObject);
				Shadow = null;
			}
			if (!dontApplyMat)
			{
				renderer.material = MatLow;
			}
			break;
		case 1:
			terminationMode = TerminationMode.Sleep;
			rigidbody.interpolation = RigidbodyInterpolation.None;
			if (Shadow != null)
			{
				Destroy(Shadow.gameObject);
				Shadow = null;
			}
			if (!dontApplyMat)
			{
				renderer.material = MatMedium;
			}
			break;
		case 2:
			terminationMode = TerminationMode.Never;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			if (Shadow != null)
			{
				Shadow.transform.rotation = Quaternion.AngleAxis(LightDirection, Vector3.up);
			}
			if (!dontApplyMat)
			{
				renderer.material = MatHigh;
			}
			break;
		case 3:
			terminationMode = TerminationMode.Never;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			if (Shadow != null)
			{
				Shadow.transform.rotation = Quaternion.AngleAxis(LightDirection, Vector3.up);
			}
			if (!dontApplyMat)
			{
				renderer.material = MatHigh;
			}
			break;
		default:
			terminationMode = TerminationMode.Terminate;
			rigidbody.interpolation = RigidbodyInterpolation.None;
			if (AmbientOcclusion != null)
			{
				Destroy(AmbientOcclusion.gameObject);
				AmbientOcclusion = null;
			}
			if (Shadow != null)
			{
				Destroy(Shadow.gameObject);
				Shadow = null;
			}
			if (!dontApplyMat)
			{
				renderer.material = MatLow;
			}
			break;
		}

		if (cogDepth != 0f)
		{
			// centerOfMass is local, so a negative cogDepth lowers it along the body's up axis.
			rigidbody.centerOfMass += Vector3.up * cogDepth;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Only hit obstacles are checked for falling out of the world; DestroyParent chooses
		// whether the parent goes with it.
		if (hitDetected)
		{
			if (rigidbody.transform.position.y <= -20f)
			{
				Debug.Log("["+name+"]: <Terminated_Out_Of_Bounds>");
				if(DestroyParent)
				{
					Destroy(transform.parent.gameObject);
				} else
				{
					Destroy(gameObject);
				}
			}
		}
	}

	void OnCollisionEnter(Collision collInfo)
	{
		// Layer 12 marks an obstacle as already hit, so this block runs once per obstacle.
		if (gameObject.layer != 12 && collInfo.collider.gameObject.layer == LayerMask.NameToLayer("chassie"))
		{
			myCol = transform.FindChild("collider").gameObject;
			gameObject.layer = myCol.layer = 12;
			rigidbody.AddForce(Vector3.up * liftForce, ForceMode.Impulse);
			hitDetected = true;
			if (Shadow != null)
			{
				Destroy(Shadow.gameObject);
			}

			// Never has no case, so such obstacles stay until they fall below -20.
			switch (terminationMode)
			{
				case TerminationMode.Terminate:
					StartCoroutine(WaitForTermination());
					break;
				case TerminationMode.Sleep:
					StartCoroutine(WaitForSleepByTime());
					break;
			}
		}
	}
	
	IEnumerator WaitForTermination()
	{
		yield return new WaitForSeconds(TerminateTimeInSec);
		if(DestroyParent)
		{
			Destroy(transform.parent.gameObject);
		} else
		{
			Destroy(gameObject);
		}
	}

	IEnumerator WaitForSleepByTime()
	{
		yield return new WaitForSeconds(TerminateTimeInSec);
		
		// After the delay the body stops simulating, and the child collider, the Rigidbody and
		// this script are removed, leaving a static mesh.
		rigidbody.isKinematic = true;
		rigidbody.detectCollisions = false;
		Destroy(myCol);
		Destroy(rigidbody);
		Destroy(this);
	}
}

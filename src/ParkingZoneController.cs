/*
 * Runs one parking zone. It tints its material by state and checks whether the car's front and
 * rear points stay within a difficulty-based distance of the zone's own front and rear points for
 * clearingTime seconds. currentZoneID on the shared LevelController decides whether this zone is
 * current, next or inactive. The distance field picks between the precise check, the wrong-way
 * check on approach, and idle tinting; this component never changes it, so at its 10000 default
 * only idle tinting runs. While current, the zone writes its state into NaviGuide. On clearing it
 * advances the level's zone index, updates the sector timer and HUD text, and removes itself and
 * its ZoneID.
 */
using UnityEngine;
using System.Collections;

public class ParkingZoneController : MonoBehaviour
{
	/// <summary>
	/// Thresholds: under 3 runs the parking check, 3 to 12 only the wrong-way check, otherwise idle
	/// tinting.
	/// </summary>
	[HideInInspector]
	public float distance = 10000f;
	public States state;
	public enum States
	{
		Active,
		Inactive,
		Next,
		WrongTurn,
		Match,
		Wait,
		Clear
	}
	Transform test_front, test_rear, cars_front, cars_rear;
	bool pointsIdentified, frontChecked, rearChecked, wrongTurn;
	int id;
	/// <summary>
	/// precision is the largest distance, in world units, allowed between each pair of points;
	/// Start overwrites it: difficulty 0 gives 0.5, 1 gives 0.38 and any other value 0.28.
	/// </summary>
	public float PrecisionHard = 0.28f, PrecisionNormal = 0.38f, PrecisionEasy = 0.5f, precision = 0.1f;
	/// <summary>
	/// timeArrived is when both points last started matching; timeToClear is the time since then,
	/// or 0 while they don't match.
	/// </summary>
	float timeToClear, timeArrived;
	public float clearingTime = 3f;
	bool requestOffset;
	/// <summary>
	/// All tints have zero alpha; only the RGB of _TintColor changes between states.
	/// </summary>
	Color activeColor = new Color(0.816f, 0.698f, 0.373f, 0f), nextColor = new Color(0.627f, 0.588f, 0.471f, 0f), matchColor = new Color(0.808f, 0.808f, 0.808f, 0f), waitColor = new Color(0.357f, 0.522f, 0.776f, 0f);
	Color clearedColor = new Color(0.459f, 0.702f, 0.337f, 0f), wrongTurnColor = new Color(0.98f, 0.451f, 0.404f, 0f), inactiveColor = new Color(0.502f, 0.502f, 0.502f, 0f);
	[HideInInspector]
	public bool passed;

	LevelController levelControl;
	NaviGuide nguide;

	void Start()
	{
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		id = GetComponent<ZoneID>().id;
		nguide = GameObject.Find("_logic").GetComponent<NaviGuide>();
		int diff = IO.Settings.Difficulty;
		precision = (diff == 0 ? PrecisionEasy : (diff == 1 ? PrecisionNormal : PrecisionHard));
		test_front = transform.FindChild("front");
		test_rear = transform.FindChild("rear");

		if (levelControl.currentZoneID == id)
		{
			state = States.Active;
			renderer.material.SetColor("_TintColor", activeColor);
		} else
		{
			state = States.Inactive;
			renderer.material.SetColor("_TintColor", inactiveColor);
		}
		
		StartCoroutine(waitForPoints());
	}
	
	/// <summary>
	/// Records the arrival time once per unbroken match; requestOffset is cleared whenever a point
	/// leaves the tolerance, so the next match starts timing again.
	/// </summary>
	void requestTimeOffset()
	{
		requestOffset = true;
		timeArrived = Time.time;
	}
	
	IEnumerator waitForPoints()
	{
		// Waits until both car points exist.
		while (!GameObject.Find("point_frontal") || !GameObject.Find("point_rear"))
		{
			// Polls once per frame end; Update does nothing until both car points are found.
			yield return new WaitForEndOfFrame();
		}
		
		cars_front = GameObject.Find("point_frontal").transform;
		cars_rear = GameObject.Find("point_rear").transform;
		pointsIdentified = true;
	}
	
	void Update()
	{
		if (pointsIdentified)
		{
			if (levelControl.currentZoneID == id && !passed && distance < 3f)
			{
				float frontDistance = Vector3.Distance(cars_front.position, test_front.position);
				float rearDistance = Vector3.Distance(cars_rear.position, test_rear.position);
				// Signed yaw difference; beyond 110 degrees either way the car faces the wrong way
				// and the guide shows the uTurn cue.
				float turnAngle = Mathf.DeltaAngle(cars_front.rotation.eulerAngles.y, test_front.rotation.eulerAngles.y);
				
				frontChecked = (frontDistance < precision);
				rearChecked = (rearDistance < precision);
				
				wrongTurn = (turnAngle > 110f || turnAngle < -110f);
				
				if (wrongTurn && state != States.WrongTurn)
				{
					state = States.WrongTurn;
					renderer.material.SetColor("_TintColor", wrongTurnColor);
					nguide.state = NaviGuide.GuideStateCollection.uTurn;
				}

				// While either point is outside tolerance the zone shows Match, unless the car
				// faces the wrong way.
				if (!frontChecked || !rearChecked)
				{
					if (!wrongTurn && state != States.Match)
					{
						state = States.Match;
						renderer.material.SetColor("_TintColor", matchColor);
						nguide.state = NaviGuide.GuideStateCollection.Match;
					}
				}

				// On the first matched frame timeToClear is still 0, so Wait shows from the next
				// frame; state and guide are written every frame from then on.
				if (frontChecked && rearChecked && timeToClear > 0.01f)
				{
					state = States.Wait;
					nguide.state = NaviGuide.GuideStateCollection.Wait;
					renderer.material.SetColor("_TintColor", waitColor);
				}

				if (frontChecked && rearChecked)
				{
					if (!requestOffset)
					{
						requestTimeOffset();
					}
					timeToClear = Time.time - timeArrived;
					// With clearingTime 3, passed turns true once the points have matched for more
					// than 3 s without a break.
					passed = (timeToClear > clearingTime);
				} else
				{
					timeToClear = 0f;
					requestOffset = false;
				}
			} else
			if (levelControl.currentZoneID == id && !passed && distance < 12f)
			{
				float turnAngle = Mathf.DeltaAngle(cars_front.rotation.eulerAngles.y, test_front.rotation.eulerAngles.y);
				wrongTurn = (turnAngle > 110f || turnAngle < -110f);
				if (wrongTurn && state != States.WrongTurn)
				{
					state = States.WrongTurn;
					renderer.material.SetColor("_TintColor", wrongTurnColor);
					nguide.state = NaviGuide.GuideStateCollection.uTurn;
				}
				// Facing the right way on approach restores the Active tint and hides the guide.
				if (!wrongTurn && state != States.Active)
				{
					state = States.Active;
					renderer.material.SetColor("_TintColor", activeColor);
					nguide.state = NaviGuide.GuideStateCollection.Invisible;
				}
			} else
			{
				// The zone right after the current one is tinted Next; every zone other than these
				// two is tinted Inactive.
				if (levelControl.currentZoneID + 1 == id && state != States.Next)
				{
					state = States.Next;
					renderer.material.SetColor("_TintColor", nextColor);
				}
				if (levelControl.currentZoneID == id && state != States.Active)
				{
					state = States.Active;
					renderer.material.SetColor("_TintColor", activeColor);
				}
				if (levelControl.currentZoneID != id && levelControl.currentZoneID + 1 != id && state != States.Inactive)
				{
					state = States.Inactive;
					renderer.material.SetColor("_TintColor", inactiveColor);
				}
			}
			
			// Runs once: the zone clears, advances currentZoneID so the next zone becomes current,
			// and counts down the zones still to complete.
			if (passed && state != States.Clear)
			{
				state = States.Clear;
				renderer.material.SetColor("_TintColor", clearedColor);
				levelControl.currentZoneID++;
				levelControl.zonesToComplete--;
				ZoneID zID = GetComponent<ZoneID>();
				switch (zID.sectionTimeType)
				{
				case ZoneID.SectionTimeType.Start:
					// A Start zone offsets the sector time and starts the timer with the zone's
					// given time; an End zone stops it.
					levelControl.sectorTimeOffset();
					levelControl.sectorTimer.enabled = true;
					levelControl.sectorTimer.total = zID.GivenSectiontime;
					break;
				case ZoneID.SectionTimeType.End:
					levelControl.sectorTimer.enabled = false;
					break;
				}
				// Shows entry 1 of the language strings, falling back to English when the
				// translation has fewer than two characters.
				var text = levelControl.multiLangStrings[1];
				switch (IO.Settings.SysLang)
				{
				case "English":
					levelControl.outHUD.SectorTime.setText(-1, text.English, false);
					break;
				case "German":
					levelControl.outHUD.SectorTime.setText(-1, text.German.Length > 1 ? text.German : text.English, false);
					break;
				case "French":
					levelControl.outHUD.SectorTime.setText(-1, text.French.Length > 1 ? text.French : text.English, false);
					break;
				case "Russian":
					levelControl.outHUD.SectorTime.setText(-1, text.Russian.Length > 1 ? text.Russian : text.English, false);
					break;
				default:
					levelControl.outHUD.SectorTime.setText(-1, text.English, false);
					break;
				}
				// Removing ZoneID and this script ends all processing for the cleared zone.
				Destroy(zID);
				Destroy(this);
			}
		}
	}
}

/*
 * Holds per-zone timing and routing data. Start picks the section time for the current difficulty
 * and caches either a ParkingZoneController or a DriveThruZone, chosen by connectingType. While
 * active is set, each frame copies distance into that component.
 */
using UnityEngine;


public class ZoneID : MonoBehaviour{
	public int id;
	public float GivenSectiontimeHard = 10;
	public float GivenSectiontimeNormal = 10;
	public float GivenSectiontimeEasy = 10;
	public float GivenSectiontime = 10;
	public SectionTimeType sectionTimeType;
	public enum SectionTimeType{ None,Start,End }
	public ConnectingType connectingType;
	public enum ConnectingType{ Parking,DriveThru }
	[HideInInspector]
	public bool active;
	[HideInInspector]
	public float distance = 10000;
	ParkingZoneController cPark;
	DriveThruZone cThru;

	void Start(){
		int diff = IO.Settings.Difficulty;
		// Difficulty 0 picks Easy and 1 picks Normal. Any other value falls through to Hard.
		GivenSectiontime = diff==0 ? GivenSectiontimeEasy : diff==1 ? GivenSectiontimeNormal : GivenSectiontimeHard;

		if( connectingType== ConnectingType.Parking ){
			cPark = GetComponent<ParkingZoneController>();
		}else{
			cThru = GetComponent<DriveThruZone>();
		}
	}

	void Update(){
		// The cached component matches connectingType as it was at Start. Changing the type later
		// would leave the other reference null.
		if( active ){
			if( connectingType == ConnectingType.Parking ){
				cPark.distance = distance;
			}else{
				cThru.distance = distance;
			}
		}
	}
}

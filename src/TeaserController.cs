/*
 * Runs the start-up screen. It asks the ad consent helper for consent info, applies first-start
 * defaults and one-time preference migrations, and stores which link a tapped ad should open. It
 * then waits for the logo animation before loading the next scene. Each migration is guarded by
 * its own PlayerPrefs key. Update loads loader_aml only when this is not a first start and policy
 * consent is still set; otherwise it loads loader_policy.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds;

public class TeaserController : MonoBehaviour
{
	private bool firstStartDetected = false;
	private bool logoUnavailable = false;

	private WsLogoController wl;

	public enum SetBackLink {
		GooglePlay = 0,
		SlideMe,
		QuasavioWebsite
	}

	public SetBackLink setBackLink;

	void Start()
	{
		// The callback may clear IO.PolicyConsented, which Update checks before choosing the next
		// scene.
		AdConsentManager.Prepare("pub-0000000000000000", onAdConsentInfoReady, DebugLocation.TESTDEVICES);

		// A missing FirstStart key is treated as a fresh install. Rankings and settings are reset,
		// and firstStartDetected makes Update go to the policy scene.
		if(!PlayerPrefs.HasKey("FirstStart")) {
			IO.Ranking.RankRESET();
			IO.Settings.Music = 1;
			IO.Settings.Difficulty = 1; // NORMAL
			IO.Settings.MirrorHud = 0; // NONE
			IO.Settings.InputHud = 0; // NONE
			IO.State.LoadCar = 1;
			IO.State.LoadMission = 1;
			IO.State.LoadTheme = (int)Theme.Track;
			// Devices reporting 600 MB or less of system memory get low quality and the reduced
			// lightmap set, which CarparkWorldLod selects through sysLRAM.
			if(SystemInfo.systemMemorySize <= 600) { // <- use LRAM
				IO.Settings.Quality = 0; // low
				PlayerPrefs.SetInt("sysLRAM", 1);
			} else {
				IO.Settings.Quality = 1; // normal
				PlayerPrefs.SetInt("sysLRAM", 0);
			}
			firstStartDetected = true;
			Debug.Log("First-Start detected: Restoring to factory defaults.");
		}

		// The value stored in these marker keys isn't read here. Only the key's presence stops the
		// step from running again.
		if(!PlayerPrefs.HasKey("sys_patched_1")) {
			PlayerPrefs.SetInt("sys_patched_1", 0);
			IO.Settings.DefaultCam = 0;
			IO.Settings.AutoReverse = 1;
		}

		// Writes a key with value 0 for each car found unlocked. Cars 1 to 3 are tested with
		// carLockState, where true means locked. Cars 4 and 5 are tested with specialCondState,
		// where true means unlocked.
		if(!PlayerPrefs.HasKey("sys_patched_2")) {
			Debug.Log("[SysPatch2]: Checking '" + IO.Car[1].Name + "' " +
			          ((IO.State.carLockState(1))?"is locked.":"is already unlocked.")) ;
			if(!IO.State.carLockState(1)) {
				PlayerPrefs.SetInt("CargoE", 0);
				Debug.Log("[SysPatch2]: Writing key 'CargoE'.");
			}

			Debug.Log("[SysPatch2]: Checking '" + IO.Car[2].Name + "' " +
			          ((IO.State.carLockState(2))?"is locked.":"is already unlocked.")) ;
			if(!IO.State.carLockState(2)) {
				PlayerPrefs.SetInt("StrongE", 0);
				Debug.Log("[SysPatch2]: Writing key 'StrongE'.");
			}

			Debug.Log("[SysPatch2]: Checking '" + IO.Car[3].Name + "' " +
			          ((IO.State.carLockState(3))?"is locked.":"is already unlocked.")) ;
			if(!IO.State.carLockState(3)) {
				PlayerPrefs.SetInt("RapidE", 0);
				Debug.Log("[SysPatch2]: Writing key 'RapidE'.");
			}

			Debug.Log("[SysPatch2]: Checking '" + IO.Car[4].Name + "' " +
			          ((!IO.State.specialCondState("Law"))?"is locked.":"is already unlocked.")) ;
			if(IO.State.specialCondState("Law")) { // <- old savestates cheked not "IO.State.carLockState(4)" for some reason
				PlayerPrefs.SetInt("LawE", 0);
				Debug.Log("[SysPatch2]: Writing key 'LawE'.");
			}

			Debug.Log("[SysPatch2]: Checking '" + IO.Car[5].Name + "' " +
			          ((!IO.State.specialCondState("Bolt"))?"is locked.":"is already unlocked.")) ;
			if(IO.State.specialCondState("Bolt")) { // <- old savestates cheked not "IO.State.carLockState(5)" for some reason
				PlayerPrefs.SetInt("BoltE", 0);
				Debug.Log("[SysPatch2]: Writing key 'BoltE'.");
			}
			PlayerPrefs.SetInt("sys_patched_2", 0);
		}

		// Aic defaults to 0 when its key is missing, and stored values of 3 or more are capped to
		// 2.
		if(!PlayerPrefs.HasKey("_io_sys_aic")) {
			IO.Settings.Aic = 0;
		} else if(IO.Settings.Aic >= 3) {
			IO.Settings.Aic = 2;
		}

		// wsSuperAd reads GsSBL (0, 1 or 2) to choose which link a tapped ad opens.
		switch(setBackLink) {
			case SetBackLink.GooglePlay:
				PlayerPrefs.SetInt("GsSBL",0);
				break;
			case SetBackLink.SlideMe:
				PlayerPrefs.SetInt("GsSBL",1);
				break;
			case SetBackLink.QuasavioWebsite:
				PlayerPrefs.SetInt("GsSBL",2);
				break;
			default:
				PlayerPrefs.SetInt("GsSBL",2);
				break;
		}

		wl = GetComponent<WsLogoController>();
		// Without a WsLogoController, Update doesn't wait and changes scene on its first frame.
		if(wl == null) {
			logoUnavailable = true;
		}
	}

	/// <summary>
	/// Can only clear the consent flag; a positive answer leaves IO.PolicyConsented unchanged.
	/// </summary>
	private void onAdConsentInfoReady(AdConsentInfo info) {
		if(!info.HasConsented) {
			IO.PolicyConsented = false;
		}
		Debug.Log(
			string.Format(
				"Current ad consent information: \n- {0}\n- {1}\n- {2}\n- {3}\nThe ads we will display will be {4}.",
				info.HasConsented ? "You consented before." : "You have not yet consented.",
				info.HasAcceptedPersonalizedAds ? "You selected personalized ads." : (info.HasConsented ? "You selected non-personalized ads." : "You did not opt for personalized ads yet."),
				info.IsUnderAgeOfConsent ? "By our information you are under age and hence we must ignore your consent." : "We assume you are old enough to consent.",
				info.UserLocationRequiresConsent ? "You need to give your consent for use of any personal data." : "You are based in a country without regulation of your privacy and use of your personal data does not require consent.",
				info.MayShowPersonalizedAds ? "personalized" : "non-personalized"
			));
	}

	void Update()
	{
		if(logoUnavailable || wl.done) {
			if(!firstStartDetected && IO.PolicyConsented) {
				Application.LoadLevel("loader_aml");
			} else {
				Application.LoadLevel("loader_policy");
			}
		}
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {

	/// <summary>
	/// The load override flag easy to test.
	/// </summary>
	public bool loadOverride = false;

	/// <summary>
	/// The load mission/track ID ... easy to test.
	/// </summary>
	public int LoadMissionID;

	/// <summary>
	/// The prefab of the selected car.
	/// </summary>
	public GameObject CarPrefab;

	/// <summary>
	/// The car ID to select the CarPrefab (index is one lower).
	/// </summary>
	public int CarID;

	/// <summary>
	/// Mission/track properties.
	/// </summary>
	public Mission[] Missions;

	/// <summary>
	/// The start counter which will get slide into the ui (audio is used from the hud).
	/// </summary>
	public GUITexture[] StartCounter;

	/// <summary>
	/// The properties of the pause dialog.
	/// </summary>
	public PauseDialogProps PauseDialog;

	/// <summary>
	/// The properties of the failed dialog.
	/// </summary>
	public FinishFailedProps FinishFailed;

	/// <summary>
	/// The properties of the victory dialog.
	/// </summary>
	public FinishVictoryProps FinishVictory;

	/// <summary>
	/// The properties of the head-up-display outside the car.
	/// </summary>
	public OutHUD outHUD;

	/// <summary>
	/// the last zone for comparison with the current zone
	/// </summary>
	private int lastZone;
	private int lastLife;

	public MenuTextButton simLoad;

	public multiLangString[] multiLangStrings;

	[HideInInspector]
	public SectorTimer sectorTimer;

	/// <summary>
	/// The player's car instance.
	/// </summary>
	[HideInInspector]
	public GameObject Player;

	/// <summary>
	/// The level has started flag which will be set when the countdown ends.
	/// </summary>
	[HideInInspector]
	public bool levelHasStarted = false;

	/// <summary>
	/// The level has finished flag which will be set as soon as an win or lose condtion is fulfilled.
	/// </summary>
	[HideInInspector]
	public bool levelHasFinished = false;

	/// <summary>
	/// The try-able lives which can be decreases by crashes from the player's car.
	/// </summary>
	[HideInInspector]
	public int lifes = 0;

	/// <summary>
	/// The zones to complete which will decrease by reaching a new zone.
	/// </summary>
	[HideInInspector]
	public int zonesToComplete;

	/// <summary>
	/// The failed by stuck flag which will appear when a player's car is immobil.
	/// </summary>
	[HideInInspector]
	public bool failedByStuck;

	/// <summary>
	/// The show hud flag which descibes either the State of the in-game hud or if it hides if a dialog is active.
	/// </summary>
	[HideInInspector]
	public bool showHud;

	/// <summary>
	/// The total zones of the current mission.
	/// </summary>
	private int zonesTotal;

	/// <summary>
	/// The actual speed of the player's car.
	/// </summary>
	[HideInInspector]
	public float speedometer;

	/// <summary>
	/// The level start offset used to deter the time on level start.
	/// </summary>
	[HideInInspector]
	public float startTimeOffset;

	/// <summary>
	/// The determined rank of the current mission (1=bronze, 4=platin).
	/// </summary>
	[HideInInspector]
	public int determinedRank;

	/// <summary>
	/// The lifes which are awaliable.
	/// </summary>
	[HideInInspector]
	public int lifesByDifficulty;
	
	private int ThemeID=0;

	private string language;
	/// <summary>
	/// The current remaining time to complete the current mission.
	/// </summary>
	private float currentTime;

	/// <summary>
	/// The mission timeout in sec.
	/// </summary>
	private float timeTotal;

	/// <summary>
	/// The arrow markers height used for smooth animation.
	/// </summary>
	private float arrowMarkerStaticHeight;

	/// <summary>
	/// The car chassie to collaborate with a mobile physic driving controller.
	/// </summary>
	[HideInInspector]
	public Transform chassie;

	/// <summary>
	/// The arrow marker instance.
	/// </summary>
	[HideInInspector]
	public Transform arrowMarker;

	/// <summary>
	/// The determine rank flag wich wait until the coroutine has finised.
	/// </summary>
	bool determineRank;

	MobileCarController hudControl;
	Mission cTrack;
	ZoneID[] collectZones;
	ZoneID activeZone;

	NaviGuide nguide;

	/// <summary>
	/// The id of the zone which has to be reached next.
	/// </summary>
	[HideInInspector]
	public int currentZoneID = 1;

	void Start()
	{
		// loaded mission
		if(loadOverride)
		{
			LoadMissionID = LoadMissionID;
		}
		else
		{
			LoadMissionID = IO.State.LoadMission;
		}
		// Both the override and the saved state hold a 1-based mission number, so it is made
		// 0-based here. The clamp keeps it inside Missions, so a stored 0 or a number past the end
		// falls back to the first or last mission.
		LoadMissionID = LoadMissionID - 1;
		LoadMissionID = Mathf.Clamp(LoadMissionID, 0, Missions.Length - 1);

		// loaded car
		if(loadOverride)
		{
			// CarID is 1-based in the inspector and in the saved state alike. The clamp below
			// keeps it a valid index into IO.Car, so 0 becomes the first car.
			CarID = CarID - 1;
		}
		else
		{
			CarID = IO.State.LoadCar - 1;
		}
		CarID = Mathf.Clamp(CarID, 0, IO.Car.Length - 1);

		// theme check
		ThemeID=IO.State.LoadTheme;
		int activeMissionIndex;
		if(ThemeID==(int)Theme.Track){
			cTrack = Missions[LoadMissionID];
			activeMissionIndex = LoadMissionID;
			
		}else if(ThemeID==(int)Theme.Country){
			int missionGroup = 0;
			// In theme 1 each car owns two adjacent mission groups. Odd mission numbers (1, 3,
			// ...) pick the first group and even ones the second. For example, car index 2 with
			// mission number 4 picks group 5.
			bool oddMission = (LoadMissionID + 1) % 2 != 0;
			
			// A car index above 5 leaves missionGroup at 0, so group 0 is used.
			switch (CarID) {
			case 0: missionGroup = oddMission ? 0 : 1;
				break;
				
			case 1: missionGroup = oddMission ? 2 : 3;
				break;
			case 2: missionGroup = oddMission ? 4 : 5;
				break;
				
			case 3: missionGroup = oddMission ? 6 : 7;
				break;
			case 4: missionGroup = oddMission ? 8 : 9;
				break;
				
			case 5: missionGroup = oddMission ? 10 : 11;
				break;
			}
			activeMissionIndex = missionGroup;
			
			cTrack = Missions[missionGroup];
		}else{
			// For any other theme cTrack is never assigned. Only group 0 is kept, and the later
			// access to cTrack.startPos needs cTrack to be set.
			activeMissionIndex = 0;
		}
		// Every mission group except the active one is destroyed. That way the zone search below
		// only finds ZoneID objects belonging to the chosen mission.
		for (int i = 0; i < Missions.Length; i++)
		{
			if(i!=activeMissionIndex){
				Destroy (this.Missions[i].Group.gameObject);
			}else{
				setActiveRecursiv(this.Missions[i].Group,true);
			}
		} 
		
		
		// get lifes by difficulty
		lifesByDifficulty = IO.Settings.Difficulty == 0
						  ? IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].Lifes * 2
						  : IO.Settings.Difficulty == 1
							? IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].Lifes
				 			: ThemeID==(int)Theme.Track ? 1 : IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].Lifes / 2; // hell mode

		// The HUD rumble compares lastLife against lifes, so both start equal to avoid a rumble on
		// the first frame.
		lastLife = lifes = lifesByDifficulty;

		// initalize time
		currentTime = timeTotal = IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].TimeLimit;

		// find the arrow marker and the zones of the level
		arrowMarker = GameObject.Find("arrowMarker").transform;
		// zonesTotal and zonesToComplete depend on this count, so it must run after the unused
		// groups are destroyed. Destroy is deferred until the end of the frame, though, so zones
		// from destroyed groups may still be found in this same Start.
		collectZones = FindObjectsOfType(typeof(ZoneID)) as ZoneID[];

		// section timer checks
		int sectionStart = 0;
		int sectionEnd = 0;

		// Each sector timer Start zone needs a matching End zone. A mismatch is only logged and
		// does not stop the level.
		foreach(ZoneID findZone in collectZones)
		{
			if(findZone.sectionTimeType == ZoneID.SectionTimeType.Start)
			{
				sectionStart++;
			}
			
			if(findZone.sectionTimeType == ZoneID.SectionTimeType.End)
			{
				sectionEnd++;
			}
		}

		// This check compares counts only. It does not check whether starts and ends come in the
		// right order.
		if(sectionStart != sectionEnd)
		{
			Debug.LogError("[Section Timer]: Validity check failed. [Starts: "+sectionStart+"] [Ends: "+sectionEnd+"] in "+IO.Car[CarID].Name+"'s mission "+(LoadMissionID + 1));
		}
		
		// find zones from level
		zonesTotal = zonesToComplete = collectZones.Length;

		// select inital zone
		selectZone();

		// start position
		cTrack.startPos = GameObject.Find("startPos").transform;

		// spawn chosen car at start position
		if(CarPrefab == null)
		{
			CarPrefab = Resources.Load("Prefabs/Cars/" + IO.Car[CarID].Name) as GameObject;
		}
		
		// The car is raised by the prefab's own Y offset so that it spawns at its authored height
		// above the start point.
		Instantiate(CarPrefab, cTrack.startPos.position + Vector3.up * CarPrefab.transform.position.y, cTrack.startPos.rotation);
		// The instance is looked up by its "(Clone)" name instead of using the reference
		// Instantiate returns. The rename that follows means a second lookup by that name would
		// fail.
		this.Player =GameObject.Find(CarPrefab.name+"(Clone)");
		this.Player.name="Player";
		// set player object and hud control
		chassie = GameObject.Find("Car").transform;
		hudControl = chassie.GetComponent<MobileCarController>();
		nguide = GetComponent<NaviGuide>();

		// dialog config
		Rect guirect = new Rect(
			-2,
			-2,
			Screen.width+4,
			Screen.height+4);

		// Each overlay is inset by 2 pixels beyond every screen edge so it fully covers the
		// screen. For example, on 800x480 the rect is (-2, -2, 804, 484).
		PauseDialog.Overlay.pixelInset = FinishFailed.Overlay.pixelInset = FinishVictory.Overlay.pixelInset = guirect;
		PauseDialog.Overlay.enabled = FinishVictory.Overlay.enabled = FinishFailed.Overlay.enabled = false;
		FinishVictory.Overlay.transform.position = FinishFailed.Overlay.transform.position = PauseDialog.Overlay.transform.position = new Vector3(0, 0, 4);
		simLoad.gameObject.SetActive(false);

		language = IO.Settings.SysLang;

		// Aic counts restarts and next-mission loads. An ad is prepared only once two or more have
		// happened, and it is shown and reset to 0 when the level ends.
		if(IO.Settings.Aic >=2)
		{
			InterstitialManager.Prepare("YOUR_INTERSTITIAL_AD_UNIT_ID", null);
			InterstitialManager.LoadAd();
		}
		
		// setup the music
		if(IO.Settings.Music == 0)
		{
			GameObject[] music_sources;
			
			music_sources = GameObject.FindGameObjectsWithTag("Music");
			foreach(GameObject musicSource in music_sources)
			{
				if(musicSource.GetComponent<AudioSource>() != null)
				{
					musicSource.audio.mute = true;
					musicSource.audio.Stop();
				}
			}
		}
		
		// stop some audio management
		FinishFailed.Audio.Stop();
		FinishVictory.Audio.Stop();

		IO.LogLevelStatus(lsa, LevelLogState.Start);

		StartCoroutine(Countdown());
	}
	
	IEnumerator Countdown()
	{
		// Volume is restored here because every scene load from this controller sets it to 0
		// first.
		AudioListener.volume = 1;
		Resources.UnloadUnusedAssets();
		
		// hide the rim
		hudControl.hudVisibility(false, false);
		
		for(int i = 0; i < StartCounter.Length; i++)
		{
			// Element 0 is the black overlay, and it fades out over 3 seconds. All other elements
			// are the countdown numbers and stay hidden until the second loop.
			if(i == 0)		// fade black overlay
			{
				StartCounter[i].pixelInset = new Rect(0, 0, Screen.width + 5, Screen.height + 5);
				StartCoroutine(dialogOverlay(false, 3, StartCounter[i]));
			}
			else			// disable counters
			{
				StartCounter[i].pixelInset = new Rect(-122.5f, -82.5f, 245, 165);
				StartCounter[i].enabled = false;
			}
		}
		
		System.GC.Collect();
		
		// Each number is shown for exactly one second and then destroyed. With N elements, the
		// countdown lasts N-1 seconds.
		for(int i = 0; i < StartCounter.Length; i++)
		{
			if(i != 0)
			{
				StartCounter[i].enabled = true;
				yield return new WaitForSeconds(1f);
				Destroy(StartCounter[i]);
			}
		}
		
		// set start time
		startTimeOffset = Time.timeSinceLevelLoad;
		
		// make sure that there are no runnable dialogs
		PauseDialog.active
		= FinishFailed.active 
		= FinishVictory.active = false;
		
		// show the rim
		hudControl.hudVisibility(true, false);
		
		levelHasStarted = true;
	}

	/// <summary>
	/// This restarts the sector countdown from now. The timer runs from sectorTimer.total down from
	/// this offset.
	/// </summary>
	public void sectorTimeOffset()
	{
		this.sectorTimer.offset = Time.timeSinceLevelLoad;
	}

	// Main Update Routine
	void Update()
	{
		if(levelHasStarted && !levelHasFinished)
		{
			// read actual remaining time
			currentTime = timeTotal - (Time.timeSinceLevelLoad - startTimeOffset);

			// section timer
			if(this.sectorTimer.enabled && !this.sectorTimer.failed)
			{
				// set timer hud active
				if(outHUD.SectorTime.isVisible == false && levelHasStarted == true)
				{
					outHUD.SectorTime.blend(true);
					Instantiate(Resources.Load("Prefabs/Gui/gui_timer_start"), Vector3.zero , Quaternion.identity);
				}

				// The sector time shown is rounded and clamped to 0..1000. failed is set as soon
				// as the raw value reaches 0 or below.
				this.sectorTimer.current = sectorTimer.total - (Time.timeSinceLevelLoad - this.sectorTimer.offset);
				outHUD.SectorTime.setText(Mathf.Clamp(Mathf.RoundToInt(this.sectorTimer.current), 0, 1000), string.Empty, true);

				this.sectorTimer.failed = this.sectorTimer.current <= 0;
			}
			// deactivate
			else
			{
				// set timer hud inactive
				if(outHUD.SectorTime.isVisible == true)
				{
					// determine if failed
					if(this.sectorTimer.failed == true)
						Instantiate(Resources.Load("Prefabs/Gui/gui_timer_failed"), Vector3.zero , Quaternion.identity);
					else
						Instantiate(Resources.Load("Prefabs/Gui/gui_timer_passed"), Vector3.zero , Quaternion.identity);
					
					// destroy
					outHUD.SectorTime.blend(false);
				}
			}
		}
		
		// check if any dialog (incl. pause) is active for hud visiblity
		showHud = !PauseDialog.active && !FinishVictory.active && !FinishFailed.active && levelHasStarted;
		if(hudIsShown != showHud)
		{
			// The HUD is hidden instantly but shown with a blend. hudIsShown makes sure each
			// switch runs only once per change.
			if(!showHud)
			{
				// deactivate hud instantly due gui issues while getting pause and blur
				this.outHUD.Speedometer.blendInstant(false);
				this.outHUD.Lifes.blendInstant(false);
				this.outHUD.Zones.blendInstant(false);
				this.setActiveRecursiv(this.outHUD.SectorTime.gameObject, false);
			}
			else
			{
				this.outHUD.Speedometer.blend(true);
				this.outHUD.Lifes.blend(true);
				this.outHUD.Zones.blend(true);
				this.setActiveRecursiv(this.outHUD.SectorTime.gameObject, true);
			}
			
			hudIsShown = showHud;
		}
		
		// update hud
		if(lifes != lastLife)
			this.outHUD.Lifes.doRumble(true);
		
		this.outHUD.Lifes.setText(Mathf.Max(lifes, 0), string.Empty, false);
		lastLife = lifes;
		
		// update hud zone
		if(currentZoneID - 1 != lastZone)
		{
			this.outHUD.Zones.doRumble(true);
			
			if((currentZoneID - 1) != zonesTotal)
				selectZone();
			
			nguide.state = NaviGuide.GuideStateCollection.Cleared;
		}
		
		this.outHUD.Zones.setText((currentZoneID - 1), "/" + zonesTotal.ToString(), false);
		
		// set is the last time frame of the zones
		lastZone = (currentZoneID - 1);
		
		// update speed
		this.outHUD.Speedometer.setText(Mathf.FloorToInt(speedometer), string.Empty, false);
		
		// update arrow marker
		if((currentZoneID - 1) != zonesTotal)
		{
			// distance
			Vector3 chassiePos = new Vector3(chassie.position.x, 0, chassie.position.z);
			Vector3 zonePos = new Vector3(activeZone.transform.position.x, 0, activeZone.transform.position.z);
			
			// The distance is measured on the ground plane only, so height differences between car
			// and zone are ignored.
			p2zDist = activeZone.distance = Vector3.Distance(zonePos, chassiePos);

			// arrow
			if(p2zDist < 6)
			{
				// Inside 6 units the arrow rises linearly up to 0.5 above its rest height. For
				// example, at a distance of 3 it rises by 0.25.
				float highOffsetIntensity = 1 - p2zDist / 6;
				arrowMarker.position = new Vector3(
					arrowMarker.position.x, 
					arrowMarkerStaticHeight + 0.5f * highOffsetIntensity, 
					arrowMarker.position.z);
			}
		}
		
		// check time
		if(levelHasStarted && !levelHasFinished)
		{
			// This check runs only once, because levelHasFinished is set right away. A loss takes
			// priority over a win if both happen in the same frame.
			if(lifes == 0 || zonesToComplete == 0 || currentTime <= 0)
			{
				levelHasFinished = true;
				
				if(IO.Settings.Aic >= 2)
				{
					InterstitialManager.OpenInterstitial();
					IO.Settings.Aic = 0;
				}
				
				if(lifes == 0 || currentTime <= 0) { // player has lose!
					
					IO.LogLevelStatus(lsa, LevelLogState.Fail);
					StartCoroutine(dialogFinishFailed(true));
			
				} else if(zonesToComplete == 0) { // player has won!
					
					IO.LogLevelStatus(lsa, LevelLogState.Success);
					StartCoroutine(dialogFinishVictory(true));
				}
				
			}
		}
		
		// check finish failed dialog input
		if(FinishFailed.active == true) {
			// restart
			if(Input.GetMouseButtonDown(0) && FinishFailed.Restart.guiText.HitTest(Input.mousePosition)) {
				Time.timeScale = 1;
				AudioListener.volume = 0;
				
				IO.LogLevelStatus(lsa, LevelLogState.RestartOnFail);
				showLoadOverlay();
				IO.Settings.Aic++;
				
				Application.LoadLevel(Application.loadedLevel);
			}
			
			// back
			if(Input.GetMouseButtonDown(0) && FinishFailed.Exit.guiText.HitTest(Input.mousePosition)) {
				Time.timeScale = 1;
				AudioListener.volume = 0;
				
				Application.LoadLevel("loader_mm");
			}
		}
		
		// check finish victory dialog input
		if(FinishVictory.active == true && determineRank == true) {
			// restart
			if(Input.GetMouseButtonDown(0) && FinishVictory.Next.guiText.HitTest(Input.mousePosition)
			   && (LoadMissionID + 1) < IO.Car[CarID].Theme[ThemeID].Mission.Length) {
				Time.timeScale = 1;
				AudioListener.volume = 0;
				
				IO.Settings.Aic++;
				// LoadMission is stored 1-based, so this increment selects the following mission
				// for the next load.
				IO.State.LoadMission++;
				showLoadOverlay();
				if(IO.State.LoadTheme==(int)Theme.Track){
					Application.LoadLevel(Application.loadedLevel);
					}else{
					Application.LoadLevel(IO.State.getLoadString());
				}
			}
			
			// restart
			if(Input.GetMouseButtonDown(0) && FinishVictory.Restart.guiText.HitTest(Input.mousePosition)) {
				Time.timeScale = 1;
				AudioListener.volume = 0;
				
				IO.LogLevelStatus(lsa, LevelLogState.RestartOnSuccess);
				showLoadOverlay();
				IO.Settings.Aic++;
				
				Application.LoadLevel(Application.loadedLevel);
			}
			
			// back
			if(Input.GetMouseButtonDown(0) && FinishVictory.Exit.guiText.HitTest(Input.mousePosition)) {
				Time.timeScale = 1;
				AudioListener.volume = 0;
				
				Application.LoadLevel("loader_mm");
			}
		}
		
		// check pause state for input
		if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.P)) {
			if(!levelHasFinished) {
				PauseDialog.active = true;
				hudControl.hudVisibility(false, true);
			}
		}
		
		// check pause dialog input
		if(PauseDialog.active == true) {
			// The pause dialog sets timeScale to 0 every frame while it is open. Each exit path
			// restores it to 1 before loading or continuing.
			Time.timeScale = 0;
			AudioListener.volume = 0;
			
			// show the center dialog elements
			PauseDialog.Overlay.enabled 
			= PauseDialog.Exit.guiText.enabled
			= PauseDialog.Restart.guiText.enabled
			= PauseDialog.Continue.guiText.enabled
			= PauseDialog.Head.guiText.enabled
			= true;
			
			// set menu
			if(Input.GetMouseButtonDown(0) && PauseDialog.Exit.guiText.HitTest(Input.mousePosition)) { // exit
				Time.timeScale = 1;
				IO.LogLevelStatus(lsa, LevelLogState.Cancel);
				Application.LoadLevel("loader_mm");
			}
			
			if(Input.GetMouseButtonDown(0) && PauseDialog.Restart.guiText.HitTest(Input.mousePosition)) { // restart
				Time.timeScale = 1;
				showLoadOverlay();
				
				IO.LogLevelStatus(lsa, LevelLogState.RestartOnPause);
				Application.LoadLevel(Application.loadedLevel);
			}
			
			if(Input.GetMouseButtonDown(0) && PauseDialog.Continue.guiText.HitTest(Input.mousePosition)) { // continue
				// hide the dialog
				PauseDialog.Overlay.enabled
				= PauseDialog.active
				= PauseDialog.Restart.guiText.enabled
				= PauseDialog.Exit.guiText.enabled
				= PauseDialog.Continue.guiText.enabled
				= PauseDialog.Head.guiText.enabled
				= false;
				
				AudioListener.volume = 1;
				Time.timeScale = 1;

				// show the rim and speedometer if the level has started
				if(levelHasStarted)
					hudControl.hudVisibility(true, false);
			}
		}
	}
	
	IEnumerator dialogFinishFailed(bool visible)
	{
		// shutup audio
		AudioSource[] activeAudios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource activeAudio in activeAudios) {
			// Audio sources are kept or muted by comparing GameObject names, so any other object
			// sharing the failure audio's name also keeps playing.
			if(activeAudio.gameObject.name!=this.FinishFailed.Audio.gameObject.name) {
				activeAudio.mute = true;
				activeAudio.Stop();
			}
		} 
		
		//only play if wanted
		if(FinishFailed.Audio != null && IO.Settings.Music == 1) {
			FinishFailed.Audio.Play();
		}
		// prepare
		hudControl.hudVisibility(false, false);
		FinishFailed.Overlay.enabled = true;
		
		// shwubble
		StartCoroutine(dialogOverlay(visible, 1, FinishFailed.Overlay));
		
		// Dialog elements fly in one after another with BlendInOffset seconds between them. Input
		// is enabled only after the last one has started.
		StartCoroutine(Shwubble(FinishFailed.Head, visible, FinishFailed.Head.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		
		StartCoroutine(Shwubble(FinishFailed.Restart, visible, FinishFailed.Restart.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		
		StartCoroutine(Shwubble(FinishFailed.Exit, visible, FinishFailed.Exit.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		
		// show input
		FinishFailed.active = visible;
		
		// message bl
		deterReason();
		
	}
	
	IEnumerator dialogFinishVictory(bool visible)
	{
		// shutup audio
		AudioSource[] activeAudios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource activeAudio in activeAudios) {
			if(activeAudio.gameObject.name != this.FinishVictory.Audio.gameObject.name 
			   && activeAudio.gameObject.name != this.FinishVictory.rankControl.AudioStar.name 
			   && activeAudio.gameObject.name != this.FinishVictory.rankControl.AudioPerfect.name) {
				activeAudio.mute = true;
				activeAudio.Stop();
			}
		} 
		
		//only play if wanted
		if(FinishVictory.Audio != null && IO.Settings.Music == 1) {
			FinishVictory.Audio.Play();
		}
		
		// prepare
		hudControl.hudVisibility(false, false);
		FinishVictory.Overlay.enabled = true;
		
		StartCoroutine(dialogOverlay(visible, 1, FinishVictory.Overlay));
		
		StartCoroutine(Shwubble(FinishVictory.Head, visible, FinishVictory.Head.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		
		// The buttons wait until the rank has been worked out and saved. determineRank also gates
		// the victory input in Update.
		StartCoroutine(deterRank());
		while(determineRank == false)
			yield return new WaitForEndOfFrame();
		
		StartCoroutine(Shwubble(FinishVictory.Restart, visible, FinishVictory.Restart.shwubbleParameter.fromToSide));
		if((LoadMissionID + 1) < IO.Car[CarID].Theme[ThemeID].Mission.Length) {
			yield return new WaitForSeconds(BlendInOffset);
			
			StartCoroutine(Shwubble(FinishVictory.Next, visible, FinishVictory.Next.shwubbleParameter.fromToSide));
		}
		yield return new WaitForSeconds(BlendInOffset);
		
		StartCoroutine(Shwubble(FinishVictory.Exit, visible, FinishVictory.Exit.shwubbleParameter.fromToSide));
		
		// show input
		FinishVictory.active = visible;
		
		// message bl
		deterReason();
	}
	
	// win condition
	IEnumerator deterRank()
	{
		// Times are compared against elapsed time (timeTotal - currentTime), not against remaining
		// time.
		float condTimePerfect = IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].TimePerfect;
		float condTimeGold = IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].TimeGold;
		// Ranks go from 1 (bronze) to 4 (platin). Each rule runs only while no rank has been set
		// yet, so the first one that matches wins. For example, in theme 0 on difficulty 0 with 6
		// lives and 4 left, the result is rank 3.
		int condLife = lifesByDifficulty;
		int difficulty = IO.Settings.Difficulty;
		if(ThemeID==(int)Theme.Track){
			switch(difficulty) {
				
			case 0:
				if(lifes == condLife && !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && lifes >= (condLife - 2)) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && lifes >= Mathf.CeilToInt(condLife / 3f)) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
				
			case 1:
				if(lifes == condLife && (timeTotal - currentTime) <= condTimeGold	&& !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && (lifes >= (condLife - 1)) && (timeTotal - currentTime) <= condTimeGold) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && ((lifes >= (condLife - 1) || (timeTotal - currentTime) <= condTimeGold))) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
				
			case 2:
				if(lifes == 1	&& (timeTotal - currentTime) <= condTimePerfect && !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && lifes == 1 && (timeTotal - currentTime) <= condTimeGold && !sectorTimer.failed) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && lifes == 1	&& ((timeTotal - currentTime) <= condTimeGold || !sectorTimer.failed)) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
			}
		}else{
			switch(difficulty) {
				
			case 0:
				if(lifes>= (condLife - 2) && !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && lifes >= (condLife - 6)) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && lifes > 1) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
				
			case 1:
				if((lifes >= condLife - 2) && (timeTotal - currentTime) <= condTimeGold	&& !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && (lifes >= (condLife - 4)) && (timeTotal - currentTime) <= condTimeGold) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && (lifes > 1 || (timeTotal - currentTime) <= condTimeGold)) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
				
			case 2:
				if(lifes > 1	&& (timeTotal - currentTime) <= condTimePerfect && !sectorTimer.failed) {
					determinedRank = 4;
				}
				if(determinedRank == 0 && lifes > 1 && (timeTotal - currentTime) <= condTimeGold && !sectorTimer.failed) {
					determinedRank = 3;
				}
				if(determinedRank == 0 && lifes > 0	&& ((timeTotal - currentTime) <= condTimeGold || !sectorTimer.failed)) {
					determinedRank = 2;
				}
				if(determinedRank == 0 && lifes > 0) {
					determinedRank = 1;
				}
				break;
			}
		}
		
		// rank
		var getLastRank = IO.Ranking.getMissionRank(IO.Car[CarID].Name, ThemeID, LoadMissionID + 1);
		
		// Equal ranks are saved again only when the difficulty now is equal to or higher than the
		// stored one, so the stored difficulty never goes down for the same rank.
		if(determinedRank == getLastRank) { // same rank but check difficulty
			var lastDifficulty = IO.Ranking.getMissionDifficulty(IO.Car[CarID].Name, ThemeID, LoadMissionID + 1);
			
			if(difficulty >= lastDifficulty) { // bingo, better difficulty!
				IO.Ranking.setRank(IO.Car[CarID].Name, ThemeID, LoadMissionID + 1, determinedRank, difficulty);
			} else { // still the same level...
				// log rank very hard, huh?
				Debug.Log("[LevelController]:  Not saved because the acutal difficulty '" + difficulty +
					"' is lower than saved difficulty '" + lastDifficulty + "'.");
			}
		} else if(determinedRank > getLastRank) { // ahw yeah he has a better rank
			IO.Ranking.setRank(IO.Car[CarID].Name, ThemeID, LoadMissionID + 1, determinedRank, difficulty);
		} else { // mission is worse and will not be saved
			Debug.Log("[LevelController]: Rank not saved due a better was deteced");
		}
		
		yield return new WaitForEndOfFrame();
		
		FinishVictory.rankControl.callRankAnim(determinedRank);

		determineRank = true;
	}

	void deterReason()
	{
		string resultMessageTime = string.Empty;
		string resultMessageLifeLimits = string.Empty;
		string resultMessageLife0 = string.Empty;
		string resultMessagePerfectTimeLimit = string.Empty;
		string resultMessageStuck = string.Empty;
		
		if(lifes == 0)
		{
			int message = 3;

			switch(language)
			{
			case "English" : resultMessageLife0 = this.multiLangStrings[message].English; break;
			// A translation of one character or less falls back to English.
			case "German" : resultMessageLife0 = this.multiLangStrings[message].German.Length > 1 ? this.multiLangStrings[message].German : this.multiLangStrings[message].English; break;
			case "French" : resultMessageLife0 = this.multiLangStrings[message].French.Length > 1 ? this.multiLangStrings[message].French : this.multiLangStrings[message].English; break;
			case "Russian" : resultMessageLife0 = this.multiLangStrings[message].Russian.Length > 1 ? this.multiLangStrings[message].Russian : this.multiLangStrings[message].English; break;
			default : resultMessageLife0 = this.multiLangStrings[message].English; break;
			}
		}
		
		if(failedByStuck)
		{
			int message = 6;
			
			switch(language)
			{
			case "English" : resultMessageStuck = this.multiLangStrings[message].English; break;
			case "German" : resultMessageStuck = this.multiLangStrings[message].German.Length > 1 ? this.multiLangStrings[message].German : this.multiLangStrings[message].English; break;
			case "French" : resultMessageStuck = this.multiLangStrings[message].French.Length > 1 ? this.multiLangStrings[message].French : this.multiLangStrings[message].English; break;
			case "Russian" : resultMessageStuck = this.multiLangStrings[message].Russian.Length > 1 ? this.multiLangStrings[message].Russian : this.multiLangStrings[message].English; break;
			default : resultMessageStuck = this.multiLangStrings[message].English; break;
			}
		}
		
		// Message 5 is added when the elapsed time reached the gold time, on any difficulty above
		// 0.
		if((timeTotal - currentTime) >= IO.Car[CarID].Theme[ThemeID].Mission[LoadMissionID].TimeGold && IO.Settings.Difficulty > 0)
		{
			int message = 5;
			
			switch(language)
			{
			case "English" : resultMessagePerfectTimeLimit = this.multiLangStrings[message].English; break;
			case "German" : resultMessagePerfectTimeLimit = this.multiLangStrings[message].German.Length > 1 ? this.multiLangStrings[message].German :  this.multiLangStrings[message].English; break;
			case "French" : resultMessagePerfectTimeLimit = this.multiLangStrings[message].French.Length > 1 ? this.multiLangStrings[message].French :  this.multiLangStrings[message].English; break;
			case "Russian" : resultMessagePerfectTimeLimit = this.multiLangStrings[message].Russian.Length > 1 ? this.multiLangStrings[message].Russian :  this.multiLangStrings[message].English; break;
			default : resultMessagePerfectTimeLimit = this.multiLangStrings[message].English; break;
			}
		}
		
		if(lifes < lifesByDifficulty && lifes > 0)
		{
			int message = 4;
			
			switch(language)
			{
			case "English" : resultMessageLifeLimits = this.multiLangStrings[message].English; break;
			case "German" : resultMessageLifeLimits = this.multiLangStrings[message].German.Length > 1 ? this.multiLangStrings[message].German : this.multiLangStrings[message].English; break;
			case "French" : resultMessageLifeLimits = this.multiLangStrings[message].French.Length > 1 ? this.multiLangStrings[message].French : this.multiLangStrings[message].English; break;
			case "Russian" : resultMessageLifeLimits = this.multiLangStrings[message].Russian.Length > 1 ? this.multiLangStrings[message].Russian : this.multiLangStrings[message].English; break;
			default : resultMessageLifeLimits = this.multiLangStrings[message].English; break;
			}
		}
		
		if(this.sectorTimer.failed)
		{
			int message = 2;
			
			switch(language)
			{
			case "English" : resultMessageTime = this.multiLangStrings[message].English; break;
			case "German" : resultMessageTime = this.multiLangStrings[message].German.Length > 1 ? this.multiLangStrings[message].German : this.multiLangStrings[message].English; break;
			case "French" : resultMessageTime = this.multiLangStrings[message].French.Length > 1 ? this.multiLangStrings[message].French : this.multiLangStrings[message].English; break;
			case "Russian" : resultMessageTime = this.multiLangStrings[message].Russian.Length > 1 ? this.multiLangStrings[message].Russian : this.multiLangStrings[message].English; break;
			default : resultMessageTime = this.multiLangStrings[message].English; break;
			}
		}
		
		// choose and set message - later local fine tuning issue for multi-lang
		string finalReasonString = 
			(resultMessageLife0.Length > 0 && FinishFailed.active == true && !failedByStuck 	? resultMessageLife0 + "\n" 
			: string.Empty) +
			
			(resultMessageStuck.Length > 0 && FinishFailed.active == true? resultMessageStuck + "\n" 
			: string.Empty) +
			 
			(resultMessagePerfectTimeLimit.Length > 0 && FinishVictory.active == true 	? resultMessagePerfectTimeLimit + "\n" 
			: string.Empty) +
			
			(resultMessageLifeLimits.Length > 0 && FinishVictory.active == true			? resultMessageLifeLimits + "\n" 
			: string.Empty) + 
			
			(resultMessageTime.Length > 0 && FinishVictory.active == true				? resultMessageTime	+ "\n" 
			: string.Empty);

		// set output
		if(finalReasonString.Length > 0)
		{
			outHUD.Reason.setText(-1, finalReasonString, false);
			outHUD.Reason.blend(true);
		}
		else
			Destroy(outHUD.Reason.gameObject);
	}

	void showLoadOverlay()
	{
		this.simLoad.gameObject.SetActive (true);
		this.PauseDialog.Overlay.color = new Color(0.5f, 0.5f, 0.5f, 1);
		// z = 29 places the overlay in front of the dialogs, which sit at z = 4, so it covers them
		// while the next scene loads.
		PauseDialog.Overlay.transform.position = new Vector3(0, 0, 29);
		this.PauseDialog.Overlay.enabled = true;
		
	}
	
	#region shwubble

	private float BlendInOffset = 0.15f;

	/// <summary>
	/// Enabling fades alpha from 0 up to 0.65, and disabling fades it from 0.65 down to 0. The
	/// element is only switched on or off at the end. Timing uses level time, so a timeScale of 0
	/// does not freeze it.
	/// </summary>
	private IEnumerator dialogOverlay(bool enable, float duration, GUITexture element)
	{
		float timeOffset = Time.timeSinceLevelLoad;
		float durationTotal = duration;
		Color color = enable ? new Color(0.5f, 0.5f, 0.5f, 0) : new Color(0.5f, 0.5f, 0.5f, 0.65f);

		element.color = color;;

		// The loop ends once less than 0.01 seconds remain, so the final alpha can be just short
		// of its target.
		while(duration > 0.01f)
		{
			duration = durationTotal - (Time.timeSinceLevelLoad - timeOffset);

			color.a = enable 
					? Mathf.Lerp(0.65f,	0,		duration / durationTotal)
					: Mathf.Lerp(0,		0.65f,	duration / durationTotal);

			element.color = color;

			yield return new WaitForEndOfFrame();
		}

		element.enabled = enable;
	}

	private IEnumerator Shwubble(MenuTextButton button, bool flyIn, MenuTextButton.ShwubbleProps.Side dir)
	{
		Color color = button.FontColor;
		
		float
		lerp = 0,
		driveSpeed = Mathf.Clamp(button.shwubbleParameter.DriveSpeed, 0.1f, 10);
		
		Vector2 origine = new Vector2(button.Position.x, button.Position.y);
		float outside = 0;
		float fromPos = 0;
		float toPos = 0;
		
		if(dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right)
		{
			// The offscreen position mirrors the origin plus DistanceInPercent onto the negative
			// side for Left and Bottom.
			outside = dir == MenuTextButton.ShwubbleProps.Side.Left
				? (-(origine.x + button.shwubbleParameter.DistanceInPercent))
					: (origine.x + button.shwubbleParameter.DistanceInPercent);
			
			fromPos = flyIn ? outside : origine.x;
			toPos = flyIn ? origine.x : outside;
		}
		else
		{
			outside = dir == MenuTextButton.ShwubbleProps.Side.Bottom
				? (-(origine.y + button.shwubbleParameter.DistanceInPercent))
					: (origine.y + button.shwubbleParameter.DistanceInPercent);
			
			fromPos = flyIn ? outside : origine.y;
			toPos = flyIn ? origine.y : outside;
		}
		
		// blend in with some offset
		yield return new WaitForSeconds(button.shwubbleParameter.CallOffset);
		
		button.guiText.material.color = flyIn
			? new Color(color.r, color.g, color.b, 0)
				: new Color(color.r, color.g, color.b, 1);
		
		button.guiText.enabled = true;
		
		while(lerp < 1)
		{
			// This uses scaled deltaTime, so the slide does not move while timeScale is 0.
			lerp += Time.deltaTime * driveSpeed;
			button.transform.position = (dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right) 
				? new Vector3(Mathf.Lerp(fromPos, toPos, lerp), origine.y, button.Position.zOrder)
					: new Vector3(origine.x, Mathf.Lerp(fromPos, toPos, lerp), button.Position.zOrder);
			
			// On fly-in, alpha rises along lerp squared, which gives a slow start. On fly-out it
			// falls by lerp from the button color's alpha.
			button.guiText.material.color = flyIn
				? new Color(color.r, color.g, color.b, Mathf.Pow(lerp, 2))
					: new Color(color.r, color.g, color.b, (color.a - lerp));
			
			yield return new WaitForEndOfFrame();
		}
		
		button.enabled = flyIn;
	}

	#endregion
	
	#region mission
	
	/// <summary>
	/// Selects the next zone from the collection.
	/// </summary>
	void selectZone()
	{
		// find next zone with exact id
		foreach(ZoneID zone in collectZones)
		{
			// When several zones share an id, the last one wins. When none match, activeZone keeps
			// its previous value.
			if(zone.id == currentZoneID)
				activeZone = zone;
		}
		
		
		// switch zone
		activeZone.distance = 1000;
		activeZone.active = true;
		
		// move arrow
		repositionMarker();
	}
	
	void repositionMarker()
	{
		// reposition marker
		Vector3 zoneOffset = activeZone.transform.position + new Vector3(0, 1.25f, 0);
		arrowMarker.transform.position = zoneOffset;
		
		// remember the static height
		arrowMarkerStaticHeight = zoneOffset.y;
	}

	[System.Serializable]
	public class Mission
	{
		public string Name;
		[HideInInspector]
		public Transform startPos;
		public GameObject Group;
	}

	[System.Serializable]
	public class PauseDialogProps
	{
		public MenuTextButton Head;
		public MenuTextButton Continue;
		public MenuTextButton Restart;
		public MenuTextButton Exit;

		public GUITexture Overlay;
		[HideInInspector]
		public bool active;
	}

	[System.Serializable]
	public class FinishFailedProps
	{
		public MenuTextButton Head;
		public MenuTextButton Restart;
		public MenuTextButton Exit;
		
		public GUITexture Overlay;
		public AudioSource Audio;
		[HideInInspector]
		public bool active;
	}

	[System.Serializable]
	public class FinishVictoryProps
	{
		public MenuTextButton Head;
		public MenuTextButton Restart;
		public MenuTextButton Exit;
		public MenuTextButton Next;
		public RankControl rankControl;

		public GUITexture Overlay;
		public AudioSource Audio;
		[HideInInspector]
		public bool active;
	}

	[System.Serializable]
	public class OutHUD
	{
		public HudElement Lifes;
		public HudElement SectorTime;
		public HudElement Reason;
		public HudElement Zones;
		public HudElement Speedometer;
	}
	
	[System.Serializable]
	public class multiLangString 
	{
		public string usingName;
		public string English;
		public string German;
		public string French;
		public string Russian;
	}

	
	#endregion

	#region util

	[System.Serializable]
	public class SectorTimer
	{
		/// <summary>
		/// Sets the timer activity enabled.
		/// </summary>
		public bool enabled = false;

		public bool failed = false;
		public float offset = 0;
		/// <summary>
		/// total is the length of the sector countdown in seconds.
		/// </summary>
		public float total = 15;
		/// <summary>
		/// The actual current time in sec.
		/// </summary>
		public float current = 15;
	}



	#endregion

	public string lsa= string.Empty;
	/// <summary>
	/// The distance (in unit) from the player's car chassie to the zone.
	/// </summary>
	private float p2zDist = 1000f;

	private bool hudIsShown = true;


	/// <summary>
	/// SetActive is applied to each child as well, which turns on children that were switched off
	/// on their own.
	/// </summary>
	private void setActiveRecursiv(GameObject go, bool state){
		go.SetActive (state);
		foreach(Transform child in go.transform){
			setActiveRecursiv(child.gameObject,state);
		}
	}
}

/*
 * Runs a Unity menu scene with several sub-menus: main, options, control sizes, credits, car
 * selection, theme and missions. Each sub-menu has an active flag that Update reads to route mouse
 * clicks and the Escape key. A change of menu starts two Vis coroutines together: one hides the
 * current menu, and the other waits MenuOutTime and then flies its buttons in through Shwubble,
 * setting its active flag only after the last button has started. csIndex ties the selected car to
 * entry (scene objects and camera positions, read by spawnCar and LateUpdate) and to IO.Car (data,
 * read at csIndex-1). The chosen theme goes into IO.State when a theme is clicked, and the car and
 * mission when a mission button is clicked, after which startNow loads a gameplay scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour
{
	/// <summary>
	/// Passed unchanged to IO.LogActionCall with each logged button action (More and Fakkebuk).
	/// </summary>
	public string laa = string.Empty;
	
	/// <summary>
	/// Appended as a number to the version caption built in Start.
	/// </summary>
	public float Version;
	/// <summary>
	/// Delay in seconds between the staggered steps of each Vis coroutine; Start clamps it to
	/// 0.05–5, so a zero in the inspector still gives a visible stagger.
	/// </summary>
	public float BlendInOffset;
	/// <summary>
	/// Wait before a menu starts flying in, giving the menu being hidden in parallel time to leave;
	/// the main menu waits this plus 0.5 s.
	/// </summary>
	public float MenuOutTime;
	/// <summary>
	/// Starts muted in Start and is faded by MusicVolumeFade, to 0.09 when the main menu shows and
	/// to 0.15 when car selection shows.
	/// </summary>
	public AudioSource Music;
	
	/// <summary>
	/// Each menu group's active flag gates its click handling in Update; the Vis coroutines clear
	/// it at once when hiding and set it only at the end when showing.
	/// </summary>
	public MainMenuProps mainMenu = new MainMenuProps();
	[System.Serializable]
	public class MainMenuProps
	{
		public MenuTextButton Start;
		public MenuTextButton Options;
		public MenuTextButton Credits;
		public MenuTextButton Exit;
		public GUIText Version;
		/// <summary>
		/// More, Fakkebuk and AdSet are plain textures hit-tested in Update; Fakkebuk and AdSet
		/// clicks also require the texture to be enabled.
		/// </summary>
		public GUITexture More;
		public GUITexture Fakkebuk;
		public GUITexture AdSet;
		public bool active;
	}
	
	public OptionsMenuProps optionMenu = new OptionsMenuProps();
	[System.Serializable]
	public class OptionsMenuProps
	{
		/// <summary>
		/// Each setting has a label and a Switch button; clicking either one cycles the setting,
		/// and the Switch shows the value through SwitchAltCaption, so each Switch needs one alt
		/// caption per possible value.
		/// </summary>
		public MenuTextButton MusicMenu;
		public MenuTextButton MusicMenuSwitch;
		public MenuTextButton Quality;
		public MenuTextButton QualitySwitch;
		public MenuTextButton MirrorHud;
		public MenuTextButton MirrorHudSwitch;
		public MenuTextButton InputHud;
		public MenuTextButton InputHudSwitch;
		public MenuTextButton Difficulty;
		public MenuTextButton DifficultySwitch;
		public MenuTextButton Cam;
		public MenuTextButton CamSwitch;
		public MenuTextButton AutoRev;
		public MenuTextButton AutoRevSwitch;
		public MenuTextButton SetControlSize;
		public MenuTextButton Back;
		public bool active;
	}
	
	public ControlSizeMenuProps controlMenu = new ControlSizeMenuProps();
	[System.Serializable]
	public class ControlSizeMenuProps
	{
		public MenuTextButton Back;
		/// <summary>
		/// Its SetActivity is toggled together with the Back button in VisControlMenu.
		/// </summary>
		public SetupControlSizes Node;
		public bool active;
	}
	
	public CreditsMenuProps creditsMenu = new CreditsMenuProps();
	[System.Serializable]
	public class CreditsMenuProps
	{
		public MenuTextButton header;
		public MenuTextButton names;
		public MenuTextButton stHeader;
		public MenuTextButton stNames;
		public MenuTextButton disclaimer;
		public MenuTextButton back;
		/// <summary>
		/// Disabled in Start and enabled one after another, half a BlendInOffset apart, near the
		/// end of VisCredits.
		/// </summary>
		public GUITexture logoA;
		public GUITexture logoB;
		public GUITexture logoC;
		public bool active;
	}
	
	public SelectionMenuProps carSelectionMenu = new SelectionMenuProps();
	[System.Serializable]
	public class SelectionMenuProps
	{
		public MenuTextButton carName;
		public MenuTextButton next;
		public MenuTextButton previous;
		public MenuTextButton start;
		public MenuTextButton locked;
		public MenuTextButton back;
		/// <summary>
		/// rankBase shows the selected car's stars against its maximum when the car is unlocked;
		/// rankRequired shows the total stars against the requirement, only for the
		/// special-condition car at array index 4.
		/// </summary>
		public HudElement rankBase;
		public HudElement rankRequired;
		public bool active;
	}
	
	public ThemeMenuProps themeMenu = new ThemeMenuProps();
	[System.Serializable]
	public class ThemeMenuProps
	{
		public MenuTextButton title;
		public MenuTextButton lockText;
		public MenuTextButton back;
		/// <summary>
		/// Hidden in Start and enabled only at the end of VisThemeMenu.
		/// </summary>
		public HudElement underlay;
		/// <summary>
		/// carpark picks the Track theme and is always clickable; channel picks the Country theme
		/// and is ignored while themeLockState is set.
		/// </summary>
		public HudElement carpark;
		public HudElement channel;
		public HudElement rankCarpark;
		public HudElement rankChannel;
		public bool active;
	}

	public MissionMenuProps MissionMenu = new MissionMenuProps();
	[System.Serializable]
	public class MissionMenuProps
	{
		/// <summary>
		/// When assigned, Start builds a full-screen, fully transparent GUITexture from it and
		/// stores that in guiOverlay, whose alpha MissionMenusOverlay fades.
		/// </summary>
		public Texture2D overlay;
		[HideInInspector] public GUITexture guiOverlay;
		
		public MenuTextButton name;
		public MenuTextButton back;
		public MenuTextButton previous;
		public MenuTextButton next;
		/// <summary>
		/// The six buttons show one page of missions; the mission number is the button's position
		/// (1–6) plus pageIndex*6.
		/// </summary>
		public ComplexButton mButtonA;
		public ComplexButton mButtonB;
		public ComplexButton mButtonC;
		public ComplexButton mButtonD;
		public ComplexButton mButtonE;
		public ComplexButton mButtonF;
		public bool active;
	}

	/// <summary>
	/// entry[csIndex] supplies the camera and target positions for LateUpdate, and entry[i] for i
	/// of 1 or more pairs with IO.Car[i-1]. Entries whose visual is null are skipped by Start and
	/// spawnCar, so they act only as camera positions.
	/// </summary>
	public EntryProps[] entry;
	[System.Serializable]
	public class EntryProps
	{
		public string name;
		public GameObject visual;
		public Rigidbody rigidbody;
		public Transform shadow;
		public Transform spawnPoint;
		public Transform storePoint;
		public Transform CamPos;
		public Transform TarPos;
		public Texture2D bodyTex;
		public Texture2D wheelTex;
		public Texture2D alphaTex;
		public Renderer setBodyTex;
		public Renderer[] setWheelTex;
		public Renderer[] setAlphaTex;
		public bool active;
	}

	/// <summary>
	/// spawnCar puts the selected car's textures into BodyMat, WheelMat and AlphaMat and gives
	/// every other car with a visual DefaultMat, so only one car shows the shared materials at a
	/// time.
	/// </summary>
	public Material BodyMat;
	public Material WheelMat;
	public Material AlphaMat;
	public Material DefaultMat;
	
	/// <summary>
	/// camTarget and camPos (this object's transform, set in Start) are eased by LateUpdate toward
	/// the current entry's TarPos and CamPos.
	/// </summary>
	public Transform camTarget;
	private Transform camPos;
	
	/// <summary>
	/// 0 while the main menu is shown, 1 to csLength while a car is selected; it indexes entry
	/// directly and IO.Car at csIndex-1.
	/// </summary>
	public int csIndex;
	/// <summary>
	/// Highest car index, entry.Length-1; next and previous wrap within 1..csLength.
	/// </summary>
	private int csLength;
	/// <summary>
	/// Zero-based mission page; reset to 0 when Start is pressed on car selection and otherwise
	/// changed only by switchPage.
	/// </summary>
	private int pageIndex;
	private int getRank;
	
	/// <summary>
	/// Both set by refreshCarState; the Start button on car selection works only while both are
	/// false.
	/// </summary>
	private bool specialCondition;
	private bool lockedState;
	/// <summary>
	/// True when the Country theme is locked for the selected car; set by refreshThemeState.
	/// </summary>
	private bool themeLockState;
	/// <summary>
	/// Loop flag for waitForTextField: refreshCarState sets it before starting the coroutine, which
	/// clears it and sets it again once the card count is written.
	/// </summary>
	private bool invoke;

	/// <summary>
	/// Quality at scene start; if Back leaves options with a different value, the menu scene is
	/// reloaded instead of animating back to the main menu.
	/// </summary>
	private int lastQuality;
	
	private float fbGrown;
	private float fbShrink;
	private Rect fbRect;

	/// <summary>
	/// Read from PlayerPrefs in Start; chooses the letter in the version caption and the page that
	/// the More button opens.
	/// </summary>
	private int useBackLink;

	/// <summary>
	/// alignShadow and activeCar are the selected car's shadow and transform, set by spawnCar;
	/// Update keeps the shadow under the car while the main menu is inactive.
	/// </summary>
	private 
	Transform alignShadow;
	Transform activeCar;

	/// <summary>
	/// Star count of the selected car, as last shown by refreshCarState when that car is unlocked.
	/// </summary>
	private int lastStarCount;
	
	// Use this for initialization
	void Start ()
	{
		// Keeps every stagger delay between 0.05 and 5 seconds.
		BlendInOffset = Mathf.Clamp(BlendInOffset, 0.05f, 5.0f);
		IO.Ranking.checkPatchedMissions();
		
		// The overlay is sized from the screen once here and starts at alpha 0, so it is invisible
		// until a fade runs.
		if(MissionMenu.overlay != null)
		{
			GameObject missionsOverlay = new GameObject("missionsOverlay");
			Rect gui_position = new Rect(0, 0, Screen.width, Screen.height);
			Color transparent = new Color(0.5f,0.5f,0.5f,0);

			missionsOverlay.AddComponent("GUITexture");
			missionsOverlay.guiTexture.texture = MissionMenu.overlay;
			missionsOverlay.guiTexture.pixelInset = gui_position;
			missionsOverlay.guiTexture.color = transparent;
			
			MissionMenu.guiOverlay = missionsOverlay.guiTexture;
		}
		
		camPos = this.transform;
		csIndex = 0;
		// Car indices run 1..csLength; for example six entries give csLength 5.
		csLength = entry.Length-1;
	
		// dissabel logos for embedded intro sequence
		creditsMenu.logoA.enabled = creditsMenu.logoB.enabled = creditsMenu.logoC.enabled = false;

		pageIndex = 0;
		useBackLink = PlayerPrefs.GetInt ("GsSBL");

		string bLink;
		// Any stored value other than 0, 1 or 2 puts the text "undefined" in the caption.
		switch (useBackLink)
		{
		case 0: bLink = "G";
			break;
		case 1: bLink = "S";
			break;
		case 2: bLink = "W";
			break;
		default: bLink = "undefined";
			break;
		}
		// R1 only when the stored value is exactly 1; any other value, including an unset key,
		// which GetInt returns as 0, gives R0.
		string lrMod = (PlayerPrefs.GetInt("sysLRAM") == 1) ? "R1" : "R0";
		mainMenu.Version.guiText.text = "© 2015-2017 EXAMPLE GAMES - VERSION " + Version + lrMod + " " + bLink + IO.Settings.SizeMode().ToUpper();

		// Every car with a visual is parked, kinematic, at its store point until spawnCar brings
		// one out.
		for (int i = 0; i < entry.Length; i++) {
			if(entry[i].visual != null){
				entry[i].rigidbody.isKinematic = true;	
				entry[i].rigidbody.transform.position = entry[i].storePoint.position;
			}
		}

		// Volume starts at 0 so that VisMainMenu's fade raises it; with music turned off the
		// source is stopped, and the options toggle later resumes it with Play.
		Music.volume = 0.0f;
		
		if(IO.Settings.Music == 0)
		{
			Music.Stop();
		}

		lastQuality = IO.Settings.Quality;

		themeMenu.underlay.guiTexture.enabled = false;
		
		// Shows the main menu; its input stays off until the whole sequence has run.
		StartCoroutine(VisMainMenu(true));
	}
	
	// Update is called once per frame
	void Update ()
	{
		// StartCoroutine runs a Vis coroutine up to its first yield, so a menu being hidden drops
		// its flag within the same call, and a menu being shown sets its flag only later, so the
		// blocks below ignore the click that caused the change.
		if(mainMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && mainMenu.Start.guiText.HitTest (Input.mousePosition))
			{
				// Opening car selection selects the first car (csIndex 1, shown as IO.Car[0]) and
				// spawns it.
				carSelectionMenu.carName.guiText.text = IO.Car[0].Name;

				StartCoroutine(VisMainMenu(false));
				StartCoroutine(VisCarSelection(true));
				
				csIndex = 1;
				spawnCar();
			}
			if(Input.GetMouseButtonDown(0) && mainMenu.Options.guiText.HitTest (Input.mousePosition))
			{
				StartCoroutine(VisMainMenu(false));
				StartCoroutine(VisOptions(true));
			}
			if(Input.GetMouseButtonDown(0) && mainMenu.Credits.guiText.HitTest (Input.mousePosition))
			{
				StartCoroutine(VisMainMenu(false));
				StartCoroutine(VisCredits(true));
			}
			// && binds tighter than ||, so Escape alone triggers this, still subject to the
			// clickable check; the same holds for every Back handler below.
			if(Input.GetMouseButtonDown(0) && mainMenu.Exit.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(mainMenu.Exit.clickable == true)
				{
					Application.Quit();
				}
			}
			if(Input.GetMouseButtonDown(0) && mainMenu.More.HitTest (Input.mousePosition) )
			{
				IO.LogActionCall(laa, ActionName.MoreGamesButton);
				
				// The page depends on useBackLink; an unknown value opens the same page as 2.
				switch (useBackLink)
				{
				case 0:
					Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Games");
					break;
				case 1:
					Application.OpenURL("http://slideme.org/user/examplegames");
					break;
				case 2:
					Application.OpenURL("http://www.example-games.example");
					break;
				default:
					Application.OpenURL("http://www.example-games.example");
					break;
				}
			}

			if(Input.GetMouseButtonDown(0) && mainMenu.Fakkebuk.HitTest (Input.mousePosition) && mainMenu.Fakkebuk.enabled)
			{
				IO.LogActionCall(laa, ActionName.Fasche);
				
				Application.OpenURL("https://www.facebook.com/ExampleGames");
			}	

			if(Input.GetMouseButtonDown(0) && mainMenu.AdSet.HitTest (Input.mousePosition) && mainMenu.AdSet.enabled)
			{
				// acknowledge false to query cosent state on startup
				IO.PolicyConsented = false;
				Application.LoadLevel("loader_policy");
			}	
			
		}
		
		if(optionMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && optionMenu.Back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(optionMenu.Back.clickable == true)
				{
					if(lastQuality != IO.Settings.Quality)
					{
						Application.LoadLevel("loader_mm");
					}else{
						StartCoroutine(VisMainMenu(true));
						StartCoroutine(VisOptions(false));
					}
				}
			}
			
			//Music
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.MusicMenu.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.MusicMenuSwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Toggles between 0 and 1; pausing keeps the playback position for a later
					// Play.
					IO.Settings.Music = (IO.Settings.Music < 1) ? 1 : 0;
					optionMenu.MusicMenuSwitch.SwitchAltCaption(IO.Settings.Music);

					if(Music.isPlaying == true && IO.Settings.Music == 0)
					{
						Music.Pause();
					}else if(Music.isPlaying == false && IO.Settings.Music == 1){
						Music.Play();
					}
				}
			}
			
			//Quality
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.Quality.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.QualitySwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Cycles through 0, 1, 2, 3 and back to 0.
					IO.Settings.Quality = (IO.Settings.Quality < 3) ? IO.Settings.Quality+1 : 0;
					optionMenu.QualitySwitch.SwitchAltCaption(IO.Settings.Quality);
				}
			}
			
			//MirrorHud
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.MirrorHud.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.MirrorHudSwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					IO.Settings.MirrorHud = (IO.Settings.MirrorHud < 1) ? 1 : 0;
					optionMenu.MirrorHudSwitch.SwitchAltCaption(IO.Settings.MirrorHud);
				}
			}
			
			//InputHud
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.InputHud.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.InputHudSwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Cycles through 0, 1, 2; startNow reads values 0 and 2 to pick a
					// steering-change scene.
					IO.Settings.InputHud = (IO.Settings.InputHud < 2) ? IO.Settings.InputHud+1 : 0;
					optionMenu.InputHudSwitch.SwitchAltCaption(IO.Settings.InputHud);
				}
			}
			
			//Difficulty
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.Difficulty.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.DifficultySwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Cycles through 0, 1, 2; VisMissionMenu uses the value to index the
					// DifficultySwitch captions for the mission title.
					IO.Settings.Difficulty = (IO.Settings.Difficulty < 2) ? IO.Settings.Difficulty+1 : 0;
					optionMenu.DifficultySwitch.SwitchAltCaption(IO.Settings.Difficulty);
				}
			}

			//Cam
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.Cam.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.CamSwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Cycles through 0, 1, 2.
					IO.Settings.DefaultCam = (IO.Settings.DefaultCam < 2) ? IO.Settings.DefaultCam+1 : 0;
					optionMenu.CamSwitch.SwitchAltCaption(IO.Settings.DefaultCam);
				}
			}
			
			//AutoRev
			if(Input.GetMouseButtonDown(0) )
			{
				if(optionMenu.AutoRev.guiText.HitTest (Input.mousePosition) ||
				   optionMenu.AutoRevSwitch.guiText.HitTest (Input.mousePosition) 
				)
				{
					// Toggles between 0 and 1.
					IO.Settings.AutoReverse = (IO.Settings.AutoReverse < 1) ? 1 : 0;
					optionMenu.AutoRevSwitch.SwitchAltCaption(IO.Settings.AutoReverse);
				}
			}
			
			//SetControlSize
			if(Input.GetMouseButtonDown(0) &&
			   optionMenu.SetControlSize.guiText.HitTest (Input.mousePosition)
			)
			{
				StartCoroutine(VisControlMenu(true));
				StartCoroutine(VisOptions(false));
			}

		}
		
		if(controlMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && controlMenu.Back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(controlMenu.Back.clickable == true)
				{
					StartCoroutine(VisOptions(true));
					StartCoroutine(VisControlMenu(false));
				}
			}
		}
		
		if(creditsMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && creditsMenu.back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(creditsMenu.back.clickable == true)
				{
					StartCoroutine(VisMainMenu(true));
					StartCoroutine(VisCredits(false));
				}
			}
		}
		
		if(carSelectionMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && carSelectionMenu.back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(carSelectionMenu.back.clickable == true)
				{
					StartCoroutine(VisMainMenu(true));
					StartCoroutine(VisCarSelection(false));
					// Returning to the main menu resets csIndex so that LateUpdate moves the
					// camera back to entry[0].
					csIndex = 0;
				}
			}
			
			if(Input.GetMouseButtonDown(0) && carSelectionMenu.next.guiText.HitTest (Input.mousePosition) &&
			   carSelectionMenu.next.clickable == true && waitThruBlend == false
			)
			{
				// Wraps around: with csLength 5, next from 5 gives 1, and previous (below) from 1
				// gives 5. Clicks are ignored during the 0.5 s waitThruBlend after each spawn.
				csIndex = (csIndex < csLength) ? Mathf.Clamp(csIndex+1, 1, csLength) : 1;
				carSelectionMenu.carName.guiText.text = IO.Car[csIndex-1].Name;
				spawnCar();
				refreshCarState();
			}

			if(Input.GetMouseButtonDown(0) && carSelectionMenu.previous.guiText.HitTest (Input.mousePosition) &&
			   carSelectionMenu.previous.clickable == true && waitThruBlend == false
			)
			{
				csIndex = (csIndex > 1) ? Mathf.Clamp(csIndex-1, 1, csLength) : csLength;
				carSelectionMenu.carName.guiText.text = IO.Car[csIndex-1].Name;
				spawnCar();
				refreshCarState();
			}

			if(Input.GetMouseButtonDown(0) 
			   && lockedState == false && specialCondition == false 
			   && carSelectionMenu.start.guiText.HitTest (Input.mousePosition) 
			)
			{
				// A fresh entry to the theme menu always starts missions on the first page.
				pageIndex = 0;
				
				StartCoroutine(VisCarSelection(false));
				StartCoroutine(VisThemeMenu(true));
			}
		}
		
		if(themeMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && themeMenu.back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(themeMenu.back.clickable == true)
				{
					StartCoroutine(VisCarSelection(true));
					StartCoroutine(VisThemeMenu(false));
				}
			}
			
			if(Input.GetMouseButtonDown(0) && themeMenu.carpark.guiTexture.HitTest (Input.mousePosition) )
			{
				// Only the theme is stored here; the car and mission are stored when a mission
				// button is clicked.
				IO.State.LoadTheme = (int)Theme.Track;
				StartCoroutine(VisThemeMenu(false));
				StartCoroutine(VisMissionMenu(true));
			}

			if(Input.GetMouseButtonDown(0) && themeLockState == false &&
			   themeMenu.channel.guiTexture.HitTest (Input.mousePosition)
			)
			{
				IO.State.LoadTheme = (int)Theme.Country;
				StartCoroutine(VisThemeMenu(false));
				StartCoroutine(VisMissionMenu(true));
			}
		}
		
		if(MissionMenu.active == true)
		{
			if(Input.GetMouseButtonDown(0) && MissionMenu.back.guiText.HitTest (Input.mousePosition) ||
			   Input.GetKeyUp(KeyCode.Escape)
			)
			{
				if(MissionMenu.back.clickable == true)
				{
					// Back from missions goes straight to car selection, because the theme menu is
					// already hidden.
					StartCoroutine(VisMissionMenu(false));
					StartCoroutine(VisCarSelection(true));
				}
			}

			if(Input.GetMouseButtonDown(0) && MissionMenu.previous.guiText.HitTest (Input.mousePosition) )
			{
				switchPage(-1);
			}

			if(Input.GetMouseButtonDown(0) && MissionMenu.next.guiText.HitTest (Input.mousePosition) )
			{
				switchPage(+1);
			}

			//start mission A
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonA.count.element.guiText.HitTest (Input.mousePosition) )
			{
				// Mission numbers are one-based across pages: button A on page index 1 starts
				// mission 7. Audio is muted before the scene load.
				int tempMission = 1+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}

			//start mission B
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonB.count.element.guiText.HitTest (Input.mousePosition) )
			{
				int tempMission = 2+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}

			//start mission C
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonC.count.element.guiText.HitTest (Input.mousePosition) )
			{
				int tempMission = 3+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}

			//start mission D
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonD.count.element.guiText.HitTest (Input.mousePosition) )
			{
				int tempMission = 4+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}

			//start mission E
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonE.count.element.guiText.HitTest (Input.mousePosition) )
			{
				int tempMission = 5+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}

			//start mission F
			if(Input.GetMouseButtonDown(0) && MissionMenu.mButtonF.count.element.guiText.HitTest (Input.mousePosition) )
			{
				int tempMission = 6+pageIndex*6;
				
				IO.State.LoadCar = csIndex;
				IO.State.LoadMission = tempMission;
				
				AudioListener.volume = 0.0f;
				startNow();
			}
		}
		
		if(mainMenu.active == false && alignShadow != null && activeCar != null)
		{
			// Keeps the shadow flat just above y = 0 and turned only by the car's yaw.
			alignShadow.position = new Vector3(activeCar.position.x, 0.01f, activeCar.position.z);
			alignShadow.rotation = Quaternion.Euler(0, activeCar.rotation.eulerAngles.y, 0);
		}
	}
	
	void LateUpdate ()
	{
		// Frame-rate-based easing: at 60 fps damp is about 0.067, closing roughly 6.7% of the
		// remaining gap each frame; for frames longer than 0.25 s Lerp clamps t to 1 and the
		// camera jumps to the target.
		float damp = Time.deltaTime*4.0f;
		
		camPos.position = Vector3.Lerp(camPos.position, entry[csIndex].CamPos.position, damp);	
		
		camTarget.position = Vector3.Lerp(camTarget.position, entry[csIndex].TarPos.position, damp);	
		
		camPos.LookAt(camTarget.position);
	}
	
	/// <summary>
	/// Picks the scene from theme and InputHud: Track with InputHud 2 and Country with InputHud 0
	/// each go to their own scene, and every other combination loads "loader". IO.State must
	/// already hold the car, mission and theme.
	/// </summary>
	void startNow(){
		if(IO.State.LoadTheme == (int)Theme.Track && IO.Settings.InputHud == 2){
			Application.LoadLevel("_changeSteer_wheel");
		}else{
			if(IO.State.LoadTheme == (int)Theme.Country && IO.Settings.InputHud == 0){
				Application.LoadLevel("_changeSteer_arrow");
			}else{
				Application.LoadLevel("loader");
			}
		}
	}
	
	/// <summary>
	/// Does nothing while waitThruBlend is set. Otherwise the car at csIndex receives the shared
	/// materials with its own textures, is placed upright at its spawn point and made non-kinematic
	/// so physics takes over, while the other cars get DefaultMat and are parked kinematic at their
	/// store points with their shadows reset; then a 0.5 s block starts.
	/// </summary>
	void spawnCar(){
		if(waitThruBlend == false)
		{
			for (int i = 0; i < entry.Length; i++) {
				if(entry[i].visual != null){
					
					if(i == csIndex){
						BodyMat.mainTexture = entry[i].bodyTex;
						WheelMat.mainTexture = entry[i].wheelTex;
						AlphaMat.mainTexture = entry[i].alphaTex;
						
						entry[i].setBodyTex.sharedMaterial = BodyMat;
						foreach (Renderer newWheelTex in entry[i].setWheelTex) {
							newWheelTex.sharedMaterial = WheelMat;
						}
						foreach (Renderer newAlphaTex in entry[i].setAlphaTex) {
							newAlphaTex.sharedMaterial = AlphaMat;
						}
						
						entry[i].rigidbody.transform.position = entry[i].spawnPoint.position;
						entry[i].rigidbody.transform.rotation = Quaternion.identity;
						
						alignShadow = entry[i].shadow;
						activeCar = entry[i].rigidbody.transform;
						
						entry[i].rigidbody.isKinematic = false;
					}else{
						entry[i].setBodyTex.sharedMaterial = DefaultMat;
						
						foreach (Renderer newWheelTex in entry[i].setWheelTex) {
							newWheelTex.sharedMaterial = DefaultMat;
						}
						foreach (Renderer newAlphaTex in entry[i].setAlphaTex) {
							newAlphaTex.sharedMaterial = DefaultMat;
						}
						
						entry[i].rigidbody.isKinematic = true;	
						entry[i].rigidbody.transform.position = entry[i].storePoint.position;
						entry[i].rigidbody.transform.rotation = Quaternion.identity;
						
						entry[i].shadow.localPosition = Vector3.zero;
					}
				}
			}

			StartCoroutine(waitBetween());
		}
	}
	
	/// <summary>
	/// True for 0.5 s after each spawn; blocks spawnCar and the next and previous clicks.
	/// </summary>
	bool waitThruBlend;
	IEnumerator waitBetween()
	{	
		waitThruBlend = true;
		yield return new WaitForSeconds(0.5f);
		waitThruBlend = false;
	}
	
	/// <summary>
	/// When showing, this waits MenuOutTime plus 0.5 s so the outgoing menu can clear first. Hiding
	/// starts at once and turns input off first; when showing, active is only set after the last
	/// button starts, so input stays off during the staggered sequence.
	/// </summary>
	IEnumerator VisMainMenu(bool visible)
	{
		AudioListener.volume = 1.0f;
		
		if(visible == true)
		{
			StartCoroutine(MusicVolumeFade(0.09f));
			yield return new WaitForSeconds(MenuOutTime+0.5f); 
		}else{
			mainMenu.active = visible;
		}
		
		mainMenu.Fakkebuk.GetComponent<HudElement>().blend(visible);
		yield return new WaitForSeconds(BlendInOffset*0.5f);
		mainMenu.More.GetComponent<HudElement>().blend(visible);
		
		yield return new WaitForSeconds(BlendInOffset*0.25f);
		mainMenu.Version.enabled = visible;
		
		StartCoroutine (Shwubble(mainMenu.Start, visible, mainMenu.Start.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(mainMenu.Options, visible, mainMenu.Options.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(mainMenu.Credits, visible, mainMenu.Credits.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(mainMenu.Exit, visible, mainMenu.Exit.shwubbleParameter.fromToSide));

		mainMenu.active = visible;
	}
	
	/// <summary>
	/// Captions are refreshed from IO.Settings before the animation in both directions. Labels fly
	/// one per BlendInOffset, then all Switch buttons together, then Back, and active follows Back.
	/// </summary>
	IEnumerator VisOptions(bool visible)
	{
		optionMenu.MusicMenuSwitch.SwitchAltCaption(IO.Settings.Music);
		optionMenu.QualitySwitch.SwitchAltCaption(IO.Settings.Quality);
		optionMenu.MirrorHudSwitch.SwitchAltCaption(IO.Settings.MirrorHud);
		optionMenu.InputHudSwitch.SwitchAltCaption(IO.Settings.InputHud);
		optionMenu.DifficultySwitch.SwitchAltCaption(IO.Settings.Difficulty);
		optionMenu.CamSwitch.SwitchAltCaption(IO.Settings.DefaultCam);
		optionMenu.AutoRevSwitch.SwitchAltCaption(IO.Settings.AutoReverse);
		
		if(visible == true)
		{
			yield return new WaitForSeconds(MenuOutTime); 
		}else{
			optionMenu.active = visible;
		}
		
		StartCoroutine(Shwubble(optionMenu.MusicMenu, visible, optionMenu.MusicMenu.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.Quality, visible, optionMenu.Quality.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.MirrorHud, visible, optionMenu.MirrorHud.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.InputHud, visible, optionMenu.InputHud.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.Difficulty, visible, optionMenu.Difficulty.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.Cam, visible, optionMenu.Cam.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.AutoRev, visible, optionMenu.AutoRev.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine(Shwubble(optionMenu.SetControlSize, visible, optionMenu.SetControlSize.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);

		StartCoroutine (Shwubble(optionMenu.MusicMenuSwitch, visible, optionMenu.MusicMenuSwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.QualitySwitch, visible, optionMenu.QualitySwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.MirrorHudSwitch, visible, optionMenu.MirrorHudSwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.InputHudSwitch, visible, optionMenu.InputHudSwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.DifficultySwitch, visible, optionMenu.DifficultySwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.CamSwitch, visible, optionMenu.CamSwitch.shwubbleParameter.fromToSide));
		StartCoroutine (Shwubble(optionMenu.AutoRevSwitch, visible, optionMenu.AutoRevSwitch.shwubbleParameter.fromToSide));

		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(optionMenu.Back, visible, optionMenu.Back.shwubbleParameter.fromToSide));

		optionMenu.active = visible;
	}
	
	/// <summary>
	/// Shows or hides the Back button and the SetupControlSizes node together, with no stagger.
	/// </summary>
	IEnumerator VisControlMenu(bool visible)
	{
		if(visible == true)
		{
			yield return new WaitForSeconds(MenuOutTime); 
		}else{
			controlMenu.active = visible;
		}
		
		StartCoroutine (Shwubble(controlMenu.Back, visible, controlMenu.Back.shwubbleParameter.fromToSide));
		
		controlMenu.Node.SetActivity(visible);
		
		controlMenu.active = visible;
	}
	
	/// <summary>
	/// The logos follow the text after a longer pause (BlendInOffset + 0.3 s) with half steps
	/// between them, and are switched on or off directly rather than animated.
	/// </summary>
	IEnumerator VisCredits(bool visible)
	{
		if(visible == true)
		{
			yield return new WaitForSeconds(MenuOutTime); 
		}else{
			creditsMenu.active = visible;
		}
		
		StartCoroutine (Shwubble(creditsMenu.header, visible, creditsMenu.header.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(creditsMenu.names, visible, creditsMenu.names.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(creditsMenu.stHeader, visible, creditsMenu.header.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(creditsMenu.stNames, visible, creditsMenu.names.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(creditsMenu.disclaimer, visible, creditsMenu.disclaimer.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset+0.3f);
		creditsMenu.logoA.enabled = visible;
		yield return new WaitForSeconds(BlendInOffset*0.5f);
		creditsMenu.logoB.enabled = visible;
		yield return new WaitForSeconds(BlendInOffset*0.5f);
		creditsMenu.logoC.enabled = visible;

		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(creditsMenu.back, visible, creditsMenu.back.shwubbleParameter.fromToSide));

		creditsMenu.active = visible;
	}
	
	/// <summary>
	/// When showing, refreshCarState runs after the wait so that the lock and star display match
	/// csIndex. When hiding, the star displays are blended out and the lock, card hint and card
	/// count objects made by refreshCarState are found by their instantiated names and destroyed.
	/// </summary>
	IEnumerator VisCarSelection(bool visible)
	{
		if(visible == true)
		{
			StartCoroutine(MusicVolumeFade(0.15f));
			yield return new WaitForSeconds(MenuOutTime); 
			refreshCarState();
		}else{
			carSelectionMenu.active = visible;
			// removing guitext
			carSelectionMenu.rankBase.blend(false);
			GameObject tempLock = GameObject.Find("gui_car_lock(Clone)");
			if(tempLock != null){Destroy(tempLock);}
			GameObject tempCardHint = GameObject.Find("gui_card_hint(Clone)");
			if(tempCardHint != null){Destroy(tempCardHint);}
			GameObject tempCards = GameObject.Find("gui_total_cards(Clone)");
			if(tempCards != null){Destroy(tempCards);}
			carSelectionMenu.rankRequired.blend(false);
		}

		StartCoroutine (Shwubble(carSelectionMenu.carName, visible, carSelectionMenu.carName.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(carSelectionMenu.next, visible, carSelectionMenu.next.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(carSelectionMenu.previous, visible, carSelectionMenu.previous.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(carSelectionMenu.start, visible, carSelectionMenu.start.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(carSelectionMenu.locked, visible, carSelectionMenu.locked.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(carSelectionMenu.back, visible, carSelectionMenu.back.shwubbleParameter.fromToSide));
		
		carSelectionMenu.active = visible;
	}
	
	/// <summary>
	/// When showing, theme state is refreshed after the wait; the Track star count is always
	/// blended in and the Country count only while that theme is unlocked. The overlay fades with
	/// overlayOnly set, so the mission buttons are not touched.
	/// </summary>
	IEnumerator VisThemeMenu(bool visible)
	{
		if(visible == true)
		{	
			yield return new WaitForSeconds(MenuOutTime); 
			refreshThemeState();
			
			if(themeLockState == true)
			{
				themeMenu.rankCarpark.blend(true);
				themeMenu.rankChannel.blend(false);
			}else{
				themeMenu.rankCarpark.blend(true);
				themeMenu.rankChannel.blend(true);
			}
		}else{
			themeMenu.active = visible;
			// removing guitext
			themeMenu.rankCarpark.blend(false);
			themeMenu.rankChannel.blend(false);
			
			GameObject tempLock = GameObject.Find("gui_theme_lock(Clone)");
			if(tempLock != null){Destroy(tempLock);}
		}

		StartCoroutine(MissionMenusOverlay(visible, true));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(themeMenu.title, visible, themeMenu.title.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		themeMenu.carpark.blend(visible);
		themeMenu.channel.blend(visible);
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(themeMenu.lockText, visible, themeMenu.lockText.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(themeMenu.back, visible, themeMenu.back.shwubbleParameter.fromToSide));
		
		themeMenu.underlay.guiTexture.enabled = visible;
		themeMenu.active = visible;
	}

	/// <summary>
	/// Builds the title before animating: car name, theme name, the alts[1] text and the difficulty
	/// caption, with German, French or Russian falling back to English when that translation is
	/// empty. The result is written into alts[0].English and shown through SwitchAltCaption(0).
	/// </summary>
	IEnumerator VisMissionMenu(bool visible)
	{
		//preset name:
		string genInfo = string.Empty;
		switch (IO.Settings.SysLang)
		{
		case "English": genInfo = MissionMenu.name.caption.alts[1].English;
			break;
		case "German": genInfo = MissionMenu.name.caption.alts[1].German.Length>0 ? MissionMenu.name.caption.alts[1].German : MissionMenu.name.caption.alts[1].English;
			break;
		case "French": genInfo = MissionMenu.name.caption.alts[1].French.Length>0 ? MissionMenu.name.caption.alts[1].French : MissionMenu.name.caption.alts[1].English;
			break;
		case "Russian": genInfo = MissionMenu.name.caption.alts[1].Russian.Length>0 ? MissionMenu.name.caption.alts[1].Russian : MissionMenu.name.caption.alts[1].English;
			break;
		default: genInfo = MissionMenu.name.caption.alts[1].English;
			break;
		}
		string genDiffInfo = string.Empty;
		switch (IO.Settings.SysLang)
		{
		case "English": genDiffInfo = optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].English;
			break;
		case "German": genDiffInfo = optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].German.Length>0 ? optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].German : optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].English;
			break;
		case "French": genDiffInfo = optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].French.Length>0 ? optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].French : optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].English;
			break;
		case "Russian": genDiffInfo = optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].Russian.Length>0 ? optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].Russian : optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].English;
			break;
		default: genDiffInfo = optionMenu.DifficultySwitch.caption.alts[IO.Settings.Difficulty].English;
			break;
		}

		MissionMenu.name.caption.alts[0].English = IO.Car[csIndex-1].Name + "'s " + ((IO.State.LoadTheme == (int)Theme.Track) ? IO.Car[0].Theme[(int)Theme.Track].Name: IO.Car[0].Theme[(int)Theme.Country].Name) + "-" + genInfo + " (" + genDiffInfo + ")";
		MissionMenu.name.SwitchAltCaption(0);
		
		if(visible == true)
		{
			yield return new WaitForSeconds(MenuOutTime); 
		}else{
			
			StartCoroutine(MissionMenusOverlay(visible, false));
			MissionMenu.active = visible;
		}	

		// With overlayOnly false, the overlay coroutine also sets the six mission buttons, shown
		// or hidden by visible, once its fade ends.
		StartCoroutine(MissionMenusOverlay(visible, false));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(MissionMenu.name, visible, MissionMenu.name.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(MissionMenu.previous, visible, MissionMenu.previous.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(MissionMenu.next, visible, MissionMenu.next.shwubbleParameter.fromToSide));
		yield return new WaitForSeconds(BlendInOffset);
		StartCoroutine (Shwubble(MissionMenu.back, visible, MissionMenu.back.shwubbleParameter.fromToSide));

		MissionMenu.active = visible;
	}
	
	/// <summary>
	/// Fades guiOverlay's alpha from 0 to 1 when enabling, or from 1 to 0, at twice frame time,
	/// about 0.5 s. Afterwards, unless overlayOnly is set, each mission button is called with its
	/// rank, difficulty and number for the current page, using the car name shown in the selection
	/// caption.
	/// </summary>
	IEnumerator MissionMenusOverlay(bool enable, bool overlayOnly)
	{
		float lerp = 0f;
		Color tempColor;
		Color minColor = new Color(0.5f,0.5f,0.5f, 0);
		Color maxColor = new Color(0.5f,0.5f,0.5f, 1);
		
		tempColor = (enable == true) ? minColor : maxColor;
		MissionMenu.guiOverlay.color = tempColor;
		
		// The last step can overshoot, so alpha may end slightly above 1 or below 0.
		while (lerp < 1f)
		{
			lerp += Time.deltaTime * 2;
			
			tempColor.a = (enable == true) ? lerp : 1 - lerp;
			
			MissionMenu.guiOverlay.color = tempColor;
			
			yield return new WaitForEndOfFrame();
		}
		
		if(overlayOnly == false)
		{
			string selCar = carSelectionMenu.carName.guiText.text;
			int pageOffset = pageIndex*6;
			MissionMenu.mButtonA.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 1+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 1+pageOffset), 1+pageOffset, enable);
			MissionMenu.mButtonB.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 2+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 2+pageOffset), 2+pageOffset, enable);
			MissionMenu.mButtonC.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 3+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 3+pageOffset), 3+pageOffset, enable);
			MissionMenu.mButtonD.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 4+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 4+pageOffset), 4+pageOffset, enable);
			MissionMenu.mButtonE.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 5+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 5+pageOffset), 5+pageOffset, enable);
			MissionMenu.mButtonF.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 6+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 6+pageOffset), 6+pageOffset, enable);
		}
	}
	
	/// <summary>
	/// Flies a button in or out along one axis while fading its text, and keeps it unclickable
	/// throughout. Example: origin x 0.5 and DistanceInPercent 0.3 give an outside position of -0.8
	/// for Left and 0.8 for Right, and flying in moves from there to 0.5.
	/// </summary>
	IEnumerator Shwubble(MenuTextButton button, bool flyIn, MenuTextButton.ShwubbleProps.Side dir)
	{
		Color fontColor = button.FontColor;
		float lerp = 0.0f;
		
		// The move lasts 1/speed seconds, so the clamp keeps it between about 0.1 and 10 seconds.
		float driveSpeed = Mathf.Clamp(button.shwubbleParameter.DriveSpeed, 0.1f, 10f);
		
		Vector2 origine = new Vector2(button.Position.x, button.Position.y);
		button.clickable = false;
		
		float outside,fromPos,toPos;

		if( dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right ){
			// Left and Bottom move to the negative side of the origin, and Right and Top to the
			// positive side, each by DistanceInPercent beyond the origin.
			outside = ( dir == MenuTextButton.ShwubbleProps.Side.Left ) ? -(origine.x+button.shwubbleParameter.DistanceInPercent) : (origine.x+button.shwubbleParameter.DistanceInPercent);
			fromPos = (flyIn == true) ? outside : origine.x;
			toPos = (flyIn == true) ? origine.x : outside;
		}else{
			outside = ( dir == MenuTextButton.ShwubbleProps.Side.Bottom ) ? -(origine.y+button.shwubbleParameter.DistanceInPercent) : (origine.y+button.shwubbleParameter.DistanceInPercent);
			fromPos = (flyIn == true) ? outside : origine.y;
			toPos = (flyIn == true) ? origine.y : outside;
		}
		
		// CallOffset adds a per-button delay on top of the caller's stagger; the text is made
		// fully transparent (flying in) or opaque before it is enabled, so it does not flash.
		yield return new WaitForSeconds(button.shwubbleParameter.CallOffset);
		
		button.guiText.material.color = (flyIn == true) ? new Color(fontColor.r, fontColor.g, fontColor.b, 0) : new Color(fontColor.r, fontColor.g, fontColor.b, 1);

		button.guiText.enabled = true;
		
		
		while (lerp < 1f)
		{
			lerp += Time.deltaTime * driveSpeed;
		
			button.transform.position = (dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right ) ? new Vector3(Mathf.Lerp(fromPos, toPos, lerp), origine.y, button.Position.zOrder) : new Vector3(origine.x, Mathf.Lerp(fromPos, toPos, lerp), button.Position.zOrder);
			// Fading in uses lerp squared, so alpha rises slowly at first (0.25 at halfway);
			// fading out subtracts lerp from the font's own alpha.
			button.guiText.material.color = (flyIn == true) ? new Color(fontColor.r, fontColor.g, fontColor.b, Mathf.Pow(lerp, 2)) : new Color(fontColor.r, fontColor.g, fontColor.b, fontColor.a-lerp);
			
			yield return new WaitForEndOfFrame();
		}

		// At the end the button is clickable again, and its component stays enabled only after
		// flying in.
		button.clickable = true;
		button.enabled = flyIn;
	}
	
	/// <summary>
	/// Eases from the current volume to the target over about one second; Mathf.Lerp clamps the
	/// final overshoot to the target.
	/// </summary>
	IEnumerator MusicVolumeFade(float newVolume)
	{
		float currentVolume = Music.volume;
		float lerpA = 0.0f;
		
		while (lerpA <= 1.0f)
		{
			lerpA += Time.deltaTime;
			
			Music.volume = Mathf.Lerp(currentVolume, newVolume, lerpA);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	void switchPage(int step){
		int oldPage = pageIndex;
		int missionCount = IO.Car[csIndex-1].Theme[IO.State.LoadTheme].Mission.Length;
		// newPage is the one-based number of the target page. The clamp keeps pageIndex between 0
		// and 100, so "previous" on page 0 leaves the page where it is.
		int newPage = 1+Mathf.Clamp(pageIndex+step,0,100);
		
		// The page changes only if the whole target page fits: with 12 missions, page index 0 goes
		// to 1 (2*6 ≤ 12) but not on to 2 (18 > 12); with 14 missions, missions 13 and 14 never
		// get a page.
		if(newPage*6 <= missionCount){
			pageIndex = newPage-1;
		}else{
			pageIndex = pageIndex;
		}
		
		// The buttons are refreshed only when the page actually changed.
		if(pageIndex != oldPage){
			string selCar = IO.Car[csIndex-1].Name;
			int pageOffset = pageIndex*6;
			MissionMenu.mButtonA.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 1+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 1+pageOffset), 1+pageOffset, true);
			MissionMenu.mButtonB.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 2+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 2+pageOffset), 2+pageOffset, true);
			MissionMenu.mButtonC.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 3+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 3+pageOffset), 3+pageOffset, true);
			MissionMenu.mButtonD.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 4+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 4+pageOffset), 4+pageOffset, true);
			MissionMenu.mButtonE.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 5+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 5+pageOffset), 5+pageOffset, true);
			MissionMenu.mButtonF.call(IO.Ranking.getMissionRank(selCar, IO.State.LoadTheme, 6+pageOffset), IO.Ranking.getMissionDifficulty(selCar, IO.State.LoadTheme, 6+pageOffset), 6+pageOffset, true);
		}
	}
	
	/// <summary>
	/// When the Country theme is locked, the lock text shows its required stars before the
	/// localised caption and a lock prefab is spawned, which VisThemeMenu destroys when hiding.
	/// Each theme's star count is shown against missions × 3, for example /36 for 12 missions.
	/// </summary>
	void refreshThemeState()
	{
		// The theme lock is checked for the Country theme (the channel), the one whose required stars
		// appear in the lock text.
		themeLockState = IO.State.themeLockState(csIndex-1, (int)Theme.Country);

		if(themeLockState == true)
		{
			string genInfo = string.Empty;
			switch (IO.Settings.SysLang)
			{
			case "English": genInfo = themeMenu.lockText.caption.alts[0].English;
				break;
			case "German": genInfo = themeMenu.lockText.caption.alts[0].German.Length>0 ? themeMenu.lockText.caption.alts[0].German : themeMenu.lockText.caption.alts[0].English;
				break;
			case "French": genInfo = themeMenu.lockText.caption.alts[0].French.Length>0 ? themeMenu.lockText.caption.alts[0].French : themeMenu.lockText.caption.alts[0].English;
				break;
			case "Russian": genInfo = themeMenu.lockText.caption.alts[0].Russian.Length>0 ? themeMenu.lockText.caption.alts[0].Russian : themeMenu.lockText.caption.alts[0].English;
				break;
			default: genInfo = themeMenu.lockText.caption.alts[0].English;
				break;
			}
			themeMenu.lockText.button.text = IO.Car[csIndex-1].Theme[(int)Theme.Country].requiredStars + " " + genInfo;
			Instantiate(Resources.Load("Prefabs/Gui/gui_theme_lock"), Vector3.zero, Quaternion.identity);
		}else{
			themeMenu.lockText.button.text = string.Empty;
		}
		
		// LOAD THEME STATES
		//	missions found, total
		themeMenu.rankCarpark.setText(IO.Ranking.getThemeRank(IO.Car[csIndex-1].Name, (int)Theme.Track), "/"+IO.Car[csIndex-1].Theme[(int)Theme.Track].Mission.Length*3, false);
		themeMenu.rankChannel.setText(IO.Ranking.getThemeRank(IO.Car[csIndex-1].Name, (int)Theme.Country), "/"+IO.Car[csIndex-1].Theme[(int)Theme.Country].Mission.Length*3, false);
	}
	
	/// <summary>
	/// Picks one of three displays for csIndex: unlocked, locked by stars, or locked by a special
	/// condition, which overrides lockedState. For a special-condition car, specialCondition stays
	/// true only while IO.State.specialCondState reports the condition unmet. Lock objects left
	/// from the previous car are destroyed first.
	/// </summary>
	void refreshCarState()
	{
		int arrayIndex = csIndex-1;

		specialCondition = IO.Car[arrayIndex].requireSpecialCondition;
		lockedState = IO.State.carLockState(arrayIndex);
		
		if(specialCondition){specialCondition = ! IO.State.specialCondState(IO.Car[arrayIndex].Name); lockedState = specialCondition;}
		
		GameObject tempLock = GameObject.Find("gui_car_lock(Clone)");
		if(tempLock != null){Destroy(tempLock);}
		GameObject tempCardHint = GameObject.Find("gui_card_hint(Clone)");
		if(tempCardHint != null){Destroy(tempCardHint);}
		GameObject tempCards = GameObject.Find("gui_total_cards(Clone)");
		if(tempCards != null){Destroy(tempCards);}
		
		carSelectionMenu.rankRequired.blend(false);
		
		if(specialCondition == false && lockedState == false)
		{
			string selCar = IO.Car[arrayIndex].Name;
			
			//	missions found, total
			int maxMission = 0;
			// Maximum stars are three per mission across all themes; two themes of 12 missions
			// give 72.
			for(int i = 0; i < IO.Car[arrayIndex].Theme.Length; i++){
				maxMission += IO.Car[arrayIndex].Theme[i].Mission.Length;
			}
			 	maxMission = maxMission*3;
			
			carSelectionMenu.start.SwitchAltCaption(0);
			carSelectionMenu.locked.button.text = string.Empty;
			
			lastStarCount = IO.Ranking.getOverallRank(selCar);
			carSelectionMenu.rankBase.setText(lastStarCount, "/"+maxMission, false);
			carSelectionMenu.rankBase.blend(true);			
		}else if(specialCondition == false){
			carSelectionMenu.start.SwitchAltCaption(1);
			carSelectionMenu.rankBase.blend(false);
			
			// The lock text names the car before this one and shows its overall stars against this
			// car's requirement; here any language other than English, Russian or French gets the
			// German caption.
			string selCar = IO.Car[arrayIndex-1].Name;			
			carSelectionMenu.locked.button.text = IO.Ranking.getOverallRank(selCar).ToString() + "/" + IO.Car[arrayIndex].requiredStars.ToString() + " '" + selCar + "'" +
			((IO.Settings.SysLang == "English") ? carSelectionMenu.locked.caption.alts[0].English :
			 (IO.Settings.SysLang == "Russian") ? carSelectionMenu.locked.caption.alts[0].Russian :
			 (IO.Settings.SysLang == "French") ? carSelectionMenu.locked.caption.alts[0].French :
			 carSelectionMenu.locked.caption.alts[0].German);
			
			Instantiate(Resources.Load("Prefabs/Gui/gui_car_lock"), Vector3.zero, Quaternion.identity);
		}else{
			// Array index 4 gets its own display: total stars against the requirement in
			// rankRequired, plus card hint and card count objects, whose text waitForTextField
			// fills in.
			if(arrayIndex==4){
				int requiredStars = IO.Car[arrayIndex].requiredStars;
				
				carSelectionMenu.start.SwitchAltCaption(1);
				carSelectionMenu.locked.button.text = string.Empty;
				carSelectionMenu.rankRequired.setText(IO.Ranking.getTotalRank(), "/"+requiredStars, false);
				
				carSelectionMenu.rankBase.blend(false);
				carSelectionMenu.rankRequired.blend(true);		
				
				Instantiate(Resources.Load("Prefabs/Gui/gui_car_lock"), Vector3.zero, Quaternion.identity);
				Instantiate(Resources.Load("Prefabs/Gui/gui_card_hint"), Vector3.zero, Quaternion.identity);
				Instantiate(Resources.Load("Prefabs/Gui/gui_total_cards"), Vector3.zero, Quaternion.identity);
				
				invoke = true;
				StartCoroutine(waitForTextField());
			}else{
				carSelectionMenu.start.SwitchAltCaption(1);
				carSelectionMenu.rankBase.blend(false);
				
				carSelectionMenu.locked.button.text = IO.Ranking.getTotalRank().ToString() + "/" + IO.Car[arrayIndex].requiredStars.ToString() +
				((IO.Settings.SysLang == "English") ? carSelectionMenu.locked.caption.alts[1].English :
				 (IO.Settings.SysLang == "Russian") ? carSelectionMenu.locked.caption.alts[1].Russian :
				 (IO.Settings.SysLang == "French") ? carSelectionMenu.locked.caption.alts[1].French :
				 carSelectionMenu.locked.caption.alts[1].German);
				
				Instantiate(Resources.Load("Prefabs/Gui/gui_car_lock"), Vector3.zero, Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Waits frame by frame until the card count object's attached text exists, then writes the
	/// stored card count over 12. Comparing the GameObject with false uses Unity's implicit bool,
	/// which is true once the object is found.
	/// </summary>
	IEnumerator waitForTextField()
	{
		invoke = false;
		
		while(invoke == false)
		{
			while(GameObject.Find("gui_total_cards(Clone)_attachedText") == false)
			{
				yield return new WaitForEndOfFrame();
			}
			
			GUIText tcards = GameObject.Find("gui_total_cards(Clone)_attachedText").guiText;
			tcards.text = PlayerPrefs.GetInt("sys_sct").ToString()+"/"+12;
			
			invoke = true;
		}
		
		yield break;
	}
}

/*
 * Drives a loading screen. Start builds a centred caption in the system language with a
 * size-matched font, mutes audio, chooses the target scene and launches Loader. Loader loads the
 * scene asynchronously with activation held back and writes a 1–100 percentage into progress.
 * Update appends that percentage to the caption every frame. Once the real load is nearly done,
 * Loader counts the figure up to 100 before letting the new scene activate.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour
{
	public bool LoadMenuOnly;
	public bool UnloadAll;
	public bool applyQualityLevel;
	public bool CnAic;
	public string FontName;
	public Caption caption;
	public int FontLdOffset;
	public int FontMdOffset;
	public int FontHdOffset;

	/// <summary>
	/// Replaced in Start by either "menu" or the string from IO.State.
	/// </summary>
	private string LevelToLoad = "world";
	private GUIText dynamicText;
	private string defaultText;
	private AsyncOperation asyncOp;
	private bool clickOnce = true;
	private Rect clickRect;
	private int useBackLink;
	/// <summary>
	/// Shown percentage; Loader writes it and Update reads it.
	/// </summary>
	private int	progress;
	
	
	[System.Serializable]
	public class Caption {
		public string English;
		public string German;
		public string French;
		public string Russian;
	}

	void Start() {
		//Create dynamic caption
		dynamicText = new GameObject("dynamicTextField").AddComponent<GUIText>();
		dynamicText.alignment = TextAlignment.Center;
		dynamicText.anchor = TextAnchor.UpperCenter;

		switch (IO.Settings.SysLang)
		{
			case "English":
				dynamicText.text = caption.English;
				break;

			case "German":
				// An empty translated caption falls back to English.
				dynamicText.text = caption.German.Length > 0 ? caption.German : caption.English;
				break;

			case "French":
				dynamicText.text = caption.French.Length > 0 ? caption.French : caption.English;
				break;

			case "Russian":
				dynamicText.text = caption.Russian.Length > 0 ? caption.Russian : caption.English;
				break;
			
			default:
				dynamicText.text = caption.English;
				break;
		}

		Font font;
		int topOffset = 0;
		switch (IO.Settings.SizeMode())
		{
			case "ld" :
				
				font = (Font) Resources.Load("Fonts/"+ FontName + "_LD");
				dynamicText.font = font;
				topOffset = FontLdOffset;
				break;

			// The md size reuses the _LD font but applies its own vertical offset.
			case "md" :
				font = (Font) Resources.Load("Fonts/"+ FontName + "_LD");
				dynamicText.font = font;
				topOffset = FontMdOffset;
				break; 

			case "hd" :
				font = (Font) Resources.Load("Fonts/"+ FontName + "_HD");
				dynamicText.font = font;
				topOffset = FontHdOffset;
				break;

			default :
				font = (Font) Resources.Load("Fonts/"+ FontName + "_LD");
				dynamicText.font = font;
				topOffset = FontLdOffset;
				break;
		}

		// Kept so Update can rebuild caption plus percentage each frame without stacking suffixes.
		defaultText = dynamicText.text;
		// Centred horizontally, a quarter of the screen height from the bottom, moved by the
		// font's offset for the size mode.
		dynamicText.pixelOffset = new Vector2(Screen.width*.5f, Screen.height*.25f + topOffset);
		
	    //Apply backlink and mute sound
	    useBackLink= PlayerPrefs.GetInt("GsSBL");
		AudioListener.volume = 0;

		LevelToLoad = LoadMenuOnly? "menu" : IO.State.getLoadString();

		// Bumps a settings counter each time a loader with CnAic set starts.
		if (CnAic) IO.Settings.Aic++;
		StartCoroutine(Loader());
	}

	void Update(){
		dynamicText.text = defaultText +" "+ progress.ToString() + "%" ;
	}
	
	IEnumerator Loader() {

		if (UnloadAll)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		
		if (applyQualityLevel) QualitySettings.SetQualityLevel(IO.Settings.Quality);
		yield return new WaitForSeconds(1f);

		asyncOp = Application.LoadLevelAsync(LevelToLoad);
		// While activation is held back, Unity's reported progress stops at 0.9, so the loop below
		// waits for 0.85 rather than 1.
		asyncOp.allowSceneActivation = false;

		while (asyncOp.progress < 0.85f)
		{
		    // Sampled before and after each frame wait, so the loop test sees a fresh value; 0.42
		    // shows as 42, and 0 is clamped up to 1.
		    progress = Mathf.Clamp(Mathf.RoundToInt(asyncOp.progress*100), 1, 100);
			yield return new WaitForEndOfFrame();
		    progress = Mathf.Clamp(Mathf.RoundToInt(asyncOp.progress*100), 1, 100);
		}
		yield return new WaitForSeconds(1.5f);
		
		// Counts the rest up in 0.05 s steps: from 90 this takes 10 steps, about half a second,
		// before activation is allowed.
		while(progress < 100)
		{
			progress++;
			yield return new WaitForSeconds(0.05f);
		}
		asyncOp.allowSceneActivation = true;
	}
}

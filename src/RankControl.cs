/*
 * Plays the end-of-level rank display and then any car-unlock notices. Start picks low- or
 * high-resolution textures from the HD setting, centres each GUITexture on its transform through
 * pixelInset, and hides everything. callRankAnim clamps the rank and starts the animateNow
 * coroutine, which reveals one to three stars with sound. Rank 4 also runs PerfectCharge, which in
 * turn starts Rumble. After the stars, each unlock notice is shown only once, and PlayerPrefs keys
 * record which ones have been shown.
 */
using UnityEngine;

using System.Collections;

public class RankControl : MonoBehaviour{
	public GUITexture StarA;
	public GUITexture StarB;
	public GUITexture StarC;
	public GUITexture Perfect;
	public GUITexture PerfectEffect;
	public GUITexture UnlockCar;
	public Texture StarLD;
	public Texture StarHD;
	public Texture PerfectLD;
	public Texture PerfectHD;
	public Texture PerfectFx;
	public Texture UnlockCarLD;
	public Texture UnlockCarHD;
	/// <summary>
	/// Read once in Start. animateNow also uses it to choose between the _hd and _ld animation clip
	/// names.
	/// </summary>
	bool hd;

	public AudioSource AudioStar;
	public AudioSource AudioPerfect;

	void Start(){
		hd = IO.Settings.IsHD;

		// Negative half-size offsets centre the texture on the transform's position. For example,
		// a 64x64 star gives the rect (-32,-32,64,64).
		Rect star = hd ? new Rect( -(StarHD.width/2f),-(StarHD.height/2f),StarHD.width,StarHD.height ) : new Rect( -(StarLD.width/2f),-(StarLD.height/2f),StarLD.width,StarLD.height );
		StarA.texture = StarB.texture = StarC.texture = hd ? StarHD : StarLD;
		StarA.pixelInset = StarB.pixelInset = StarC.pixelInset = star;

		Rect perfect = hd ? new Rect( -(PerfectHD.width/2f),-(PerfectHD.height/2f),PerfectHD.width,PerfectHD.height ) : new Rect( -(PerfectLD.width/2f),-(PerfectLD.height/2f),PerfectLD.width,PerfectLD.height );
		Perfect.texture = hd ? PerfectHD : PerfectLD;
		Perfect.pixelInset = perfect;
		
		// A zero-size inset keeps the effect invisible until PerfectCharge grows it.
		PerfectEffect.pixelInset = new Rect( 0,0,0,0 );
		
		// The y offset Screen.height minus the texture height puts the banner's top edge
		// Screen.height pixels above its transform position.
		Rect unlockCar = hd ? new Rect( -(UnlockCarHD.width/2f),Screen.height-UnlockCarHD.height,UnlockCarHD.width,UnlockCarHD.height ) : new Rect( -(UnlockCarLD.width/2f),Screen.height-UnlockCarLD.height,UnlockCarLD.width,UnlockCarLD.height );
		UnlockCar.texture = hd ? UnlockCarHD : UnlockCarLD;
		UnlockCar.pixelInset = unlockCar;

		// Everything starts hidden, and animateNow enables elements one by one.
		StarA.enabled = StarB.enabled = StarC.enabled = Perfect.enabled = PerfectEffect.enabled = UnlockCar.enabled = false;
	}

	public void callRankAnim( int rank ){
		// Out-of-range ranks still animate. For example, 0 shows one star and 7 shows the perfect
		// sequence.
		rank = Mathf.Clamp( rank, 1, 4 );
		StartCoroutine( animateNow(rank) );
	}

	IEnumerator animateNow( int rank ){
		string starsIn = hd ? "rank_star_in_hd" : "rank_star_in_ld";
		string starsIdle = hd ? "rank_star_idle_hd" : "rank_star_idle_ld";

		switch( rank ){
			case 1:
				StarB.enabled = true;
				// A single star uses the middle slot, StarB.
				StarB.animation.Play( starsIn );
				yield return new WaitForSeconds(.6f);
				StarB.animation.Play( starsIdle );
				AudioStar.Play();
			break;
			
			case 2:
				StarA.enabled = true;
				// For two stars, StarA and StarB are moved to either side of the centre at x .425
				// and .575. The z value of 6 sets their draw order.
				StarA.transform.position = new Vector3(.425f,.5f,6);
				StarA.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.3f);
				StarB.enabled = true;
				StarB.transform.position = new Vector3(.575f,.5f,6);
				StarB.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.6f);
				StarA.animation.Play( starsIdle );
				StarB.animation.Play( starsIdle );
			break;
			
			case 3:
				StarA.enabled = true;
				StarA.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.3f);
				StarB.enabled = true;
				StarB.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.3f);
				StarC.enabled = true;
				StarC.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.6f);
				StarA.animation.Play( starsIdle );
				StarB.animation.Play( starsIdle );
				StarC.animation.Play( starsIdle );
			break;
			
			case 4:
				StarA.enabled = true;
				StarA.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.2f);
				StarB.enabled = true;
				StarB.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.2f);
				StarC.enabled = true;
				StarC.animation.Play( starsIn );
				AudioStar.Play();
				yield return new WaitForSeconds(.3f);
				// PerfectCharge runs in parallel, so the stars switch to idle right away rather
				// than after the charge finishes.
				StartCoroutine( PerfectCharge() );
				AudioPerfect.Play();
				StarA.animation.Play( starsIdle );
				StarB.animation.Play( starsIdle );
				StarC.animation.Play( starsIdle );
			break;
		}

		// Runs only after the star sequence has finished. A notice appears when
		// IO.State.carLockState returns false for the loaded car and its PlayerPrefs key is
		// absent. The stored value 0 is never read, because only HasKey is checked.
		switch( IO.State.LoadCar ){
			case 1:
				if(   ! PlayerPrefs.HasKey("CargoE") ){
				   		if( ! IO.State.carLockState( IO.State.LoadCar ) ){
						UnlockCar.enabled = true;
						UnlockCar.animation.Play();
						suppressReasonField();
							Instantiate( Resources.Load<GameObject>("UI/Unlocks/unlocked_car_cargo") );
							PlayerPrefs.SetInt("CargoE",0);
						Debug.Log("Cargo UNLOCKED!");
					}
				}
			break;
			
			case 2:
				if(   ! PlayerPrefs.HasKey("StrongE") ){
			   		if( ! IO.State.carLockState( IO.State.LoadCar ) ){
						UnlockCar.enabled = true;
						UnlockCar.animation.Play();
						suppressReasonField();
						Instantiate( Resources.Load<GameObject>("UI/Unlocks/unlocked_car_strong") );
						PlayerPrefs.SetInt("StrongE",0);
						Debug.Log("Strong UNLOCKED!");
					}
				}
			break;

			case 3:
				if(   ! PlayerPrefs.HasKey("RapidE") ){
					if( ! IO.State.carLockState( IO.State.LoadCar ) ){
						UnlockCar.enabled = true;
						UnlockCar.animation.Play();
						suppressReasonField();
						Instantiate( Resources.Load<GameObject>("UI/Unlocks/unlocked_car_rapid") );
						PlayerPrefs.SetInt("RapidE",0);
						Debug.Log("Rapid UNLOCKED!");
					}
				}
			break;
		}

		// The Law and Bolt checks do not depend on the loaded car and are separate from each
		// other, so both notices can appear in the same call.
		if(   ! PlayerPrefs.HasKey("LawE") &&  IO.State.specialCondState("Law") ){
			UnlockCar.enabled = true;
			UnlockCar.animation.Play();
			suppressReasonField();
			Instantiate( Resources.Load<GameObject>("UI/Unlocks/unlocked_car_law") );
			PlayerPrefs.SetInt("LawE",0);
			Debug.Log("Law UNLOCKED!");
		}

		if(   ! PlayerPrefs.HasKey("BoltE") &&  IO.State.specialCondState("Bolt") ){
			UnlockCar.enabled = true;
			UnlockCar.animation.Play();
			suppressReasonField();
			Instantiate( Resources.Load<GameObject>("UI/Unlocks/unlocked_car_bolt") );
			PlayerPrefs.SetInt("BoltE",0);
			Debug.Log("Bolt UNLOCKED!");
		}
	}

	void suppressReasonField(){
		HudElement Reason = null;
		// Clears the LevelController's Reason HUD element right away, before an unlock popup is
		// spawned.
		LevelController levcon = FindObjectOfType<LevelController>().GetComponent<LevelController>();
		if( levcon && levcon.outHUD.Reason ){ Reason = levcon.outHUD.Reason; }
		if( Reason ){ Reason.blendInstant(false); }
	}

	IEnumerator PerfectCharge(){
		// Mid grey with zero alpha, so the flash fades in from transparent.
		Color initColor = new Color(.5f,.5f,.5f,0);
		PerfectEffect.color = initColor;
		PerfectEffect.enabled = true;

		float lerpA = 0;
		// lerpA rises by 2.5 per second, so the growth takes about 0.4 s. For example, at lerpA
		// 0.5 on an 800-pixel-wide screen, charge is 800 and the inset is (-400,-400,800,800).
		while( lerpA <= 1 ){
			lerpA += Time.deltaTime * 2.5f;

			float charge = Screen.width*2 * (lerpA);
			PerfectEffect.color = new Color(.5f,.5f,.5f,.65f * (lerpA));
			PerfectEffect.pixelInset = new Rect( -charge*.5f,-charge*.5f,charge,charge );

			yield return new WaitForEndOfFrame(); 
		}

		yield return new WaitForSeconds(.5f);
		Perfect.enabled = true;
		Perfect.animation.Play();
		StartCoroutine( Rumble( Perfect.transform,1 ) );

		// Starts from the alpha actually reached, about 0.65, and fades at 0.5 per second, which
		// takes roughly 1.3 s.
		float lerpB = PerfectEffect.color.a;
		while( lerpB > 0 ){
			lerpB -= Time.deltaTime * .5f;

			PerfectEffect.color = new Color(.5f,.5f,.5f,lerpB);

			yield return new WaitForEndOfFrame(); 
		}
	}


	IEnumerator Rumble(Transform element,float duration){
		element = element.transform;
	 	// The starting position is stored so it can be restored exactly once the shake ends.
	 	Vector3 origine = element.position;
		
		while( duration > 0 ){
			duration -= Time.deltaTime;
			// Each frame moves only a small step, scaled by deltaTime, toward a random point
			// within 0.5 units of the original position.
			element.position = Vector3.Lerp( origine,origine+Random.insideUnitSphere*.5f,Time.deltaTime );
			yield return new WaitForEndOfFrame(); 
		}

		element.position = origine;
	}
}
